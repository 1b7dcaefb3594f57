/*
 * Holds a brightness clipping setting made of an on/off flag and two bound values, and raises
 * Change after every write through a setter or SetClipping, even when the new value equals the old
 * one. The bounds are stored in the order given, and Min and Max sort them on read. Clone copies
 * the three values into a new object that has no Change subscribers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>
	/// 3Dビューワの輝度クリッピングデータを格納するクラス
	/// </summary>
	public class D3ViewerBrightnessClippingData : ICloneable
	{
		
			
		private bool m_clip;
	private int m_value1;
	private int m_value2;
	private EventHandler m_changeHandler;
		
	public D3ViewerBrightnessClippingData()
	{
		m_changeHandler = null;
		m_clip = false;
		m_value1 = 0;
		// By default the bounds cover 0 to 65535 and clipping is off.
		m_value2 = 65535;
	}

	public bool Clip
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return m_clip;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			m_clip = value;
			if(m_changeHandler != null) m_changeHandler(this, EventArgs.Empty);
		}
	}
	
	public int Value1
	{
		get
		{
			return m_value1;
		}
		set
		{
			m_value1 = value;
			if(m_changeHandler != null) m_changeHandler(this, EventArgs.Empty);
		}
	}

	public int Value2
	{
		get
		{
			return m_value2;
		}
		set
		{
			m_value2 = value;
			if(m_changeHandler != null) m_changeHandler(this, EventArgs.Empty);
		}
	}
	
	public int Min
	{
		get
		{
			// The bounds may be given in either order: Value1 1000 and Value2 200 give Min 200 and
			// Max 1000.
			return Math.Min(m_value1, m_value2);
		}
	}
	
	public int Max
	{
		get
		{
			return Math.Max(m_value1, m_value2);
		}
	}
	
	public virtual object Clone()
	{
		// The fields are written directly, so building the copy raises no Change.
		D3ViewerBrightnessClippingData brightnessClippingData = new D3ViewerBrightnessClippingData();
		brightnessClippingData.m_clip = m_clip;
		brightnessClippingData.m_value1 = m_value1;
		brightnessClippingData.m_value2 = m_value2;

		return brightnessClippingData;
	}
	
	/// <summary>
	/// Sets both bounds and turns clipping on, then raises Change once instead of once per
	/// property.
	/// </summary>
	public void SetClipping(int value1, int value2)
	{
		m_value1 = value1;
		m_value2 = value2;

		m_clip = true;

		if(m_changeHandler != null) m_changeHandler(this, EventArgs.Empty);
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
