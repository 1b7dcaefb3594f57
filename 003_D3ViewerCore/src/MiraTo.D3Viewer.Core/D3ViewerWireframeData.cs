/*
 * Holds visibility flags for the X and Y directions of a wireframe, both true by default. Each
 * setter raises Change after storing its value, whether or not the value changed. Clone copies
 * both flags into a new object that starts with no Change subscribers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>
	/// 3Dビューワのワイヤーフレームデータを格納するクラス
	/// </summary>
	public class D3ViewerWireframeData : ICloneable
	{		
			
		private bool m_xVisible;
	private bool m_yVisible;
	private EventHandler m_changeHandler;
		
	public D3ViewerWireframeData()
	{
		m_changeHandler = null;
		m_xVisible = true;
		m_yVisible = true;
	}

	public bool XVisible
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return m_xVisible;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			m_xVisible = value;
			// This is raised even when the new value equals the old one.
			if(m_changeHandler != null) m_changeHandler(this, EventArgs.Empty);
		}
	}
	
	public bool YVisible
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return m_yVisible;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			m_yVisible = value;
			if(m_changeHandler != null) m_changeHandler(this, EventArgs.Empty);
		}
	}
	
	public virtual object Clone()
	{
		D3ViewerWireframeData wireframeData = new D3ViewerWireframeData();

		// The fields are written directly, so no Change is raised, and subscribers of this object
		// are not carried over.
		wireframeData.m_xVisible = m_xVisible;
		wireframeData.m_yVisible = m_yVisible;

		return wireframeData;
	}

	public event EventHandler Change
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add
		{
			// Synchronized locks on the instance, so concurrent add and remove calls don't lose
			// handlers.
			m_changeHandler = (EventHandler) System.Delegate.Combine(m_changeHandler, value);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove
		{
			m_changeHandler = (EventHandler) System.Delegate.Remove(m_changeHandler, value);
		}
	}
	[System.Runtime.CompilerServices.SpecialName]
	protected void raise_Change(object sender, EventArgs e)
	{
		// The local copy keeps the delegate from changing between the null check and the call.
		EventHandler eventHandler = m_changeHandler;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	}
}
