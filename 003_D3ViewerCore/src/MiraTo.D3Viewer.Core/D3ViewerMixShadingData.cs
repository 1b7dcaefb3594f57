/*
 * Holds a mixed shading setting made of an enable flag and a ratio that splits lighting between a
 * diffuse part and an ambient part. Each setter raises Change after storing its value, and
 * AmbientPower and DiffusePower are both derived from the ratio on every read. Clone returns a
 * copy that has no Change subscribers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>
	/// 3Ｄビューワの混合シェーディングデータを格納するクラス
	/// </summary>
	public class D3ViewerMixShadingData : ICloneable
	{
		
			
		private bool m_enabled;
	private float m_ratio;
	private EventHandler m_changeHandler;
		
	public D3ViewerMixShadingData()
	{
		m_changeHandler = null;
		m_enabled = false;
		m_ratio = 0;
	}

	public bool Enabled
	{
		// MarshalAs U1 makes the bool cross interop as a single byte.
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return m_enabled;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			m_enabled = value;
			if(m_changeHandler != null) m_changeHandler(this, EventArgs.Empty);
		}
	}
	
	public float Ratio
	{
		get
		{
			return m_ratio;
		}
		set
		{
			m_ratio = value;
			if(m_changeHandler != null) m_changeHandler(this, EventArgs.Empty);
		}
	}
	
	public float AmbientPower
	{
		get
		{
			// The two powers sum to 1, so Ratio 0.3 gives AmbientPower 0.7 and DiffusePower 0.3.
			// Ratio isn't clamped, so Ratio 1.5 gives AmbientPower -0.5.
			return (float)(1.0 - m_ratio);
		}
	}
	
	public float DiffusePower
	{
		get
		{
			return m_ratio;
		}
	}
	
	public virtual object Clone()
	{
		D3ViewerMixShadingData mixShadingData = new D3ViewerMixShadingData();
		// Copying the fields directly raises no Change on the new object.
		mixShadingData.m_enabled = m_enabled;
		mixShadingData.m_ratio = m_ratio;

		return mixShadingData;
	}

	public event EventHandler Change
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add
		{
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
