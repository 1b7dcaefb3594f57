using System;
using System.Windows.Forms;

namespace MiraTo.D2Model.MouseOperation
{
	#region ============================= Documentation =============================
	/// <summary>
	/// ﾺﾸﾶﾯﾅﾩﾊ
	/// </summary>
	#endregion =========================================================================
	public interface IMouseOperation
	{
		#region ======================== IMouseOperation ﾇ ﾆﾄｿ ==========================

		/// <summary>
		/// ﾄﾶｦｺｧ
		/// </summary>
		void Initialize();

		/// <summary>
		/// ﾈﾸｭｦｺｧ
		/// </summary>
		void Uninitialize();

		/// <summary>
		/// ｸﾂﾅﾩ - ﾀﾚﾈﾍ
		/// </summary>
		void MouseDown( object _sender, MouseEventArgs _e);
		/// <summary>
		/// ｸﾂﾅﾩ - ﾆﾈﾘ
		/// </summary>
		void MouseUp( object _sender, MouseEventArgs _e);
		/// <summary>
		/// ｸﾂﾅﾩ - ﾋﾑｧﾌﾔﾘﾏ
		/// </summary>
		void MouseMove( object _sender, MouseEventArgs _e);
		/// <summary>
		/// ｸﾂﾅﾩ - ﾙﾍﾉﾍﾍ
		/// </summary>
		void MouseWheel( object _sender, MouseEventArgs _e);
		/// <summary>
		/// ｸﾂﾅﾩｷﾕﾈﾌﾔﾁﾋﾬﾘﾚﾊ
		/// </summary>
		void MouseEnter( object _sender, EventArgs _e);
		/// <summary>
		/// ｸﾂﾅﾩﾅﾚﾇﾍﾊﾉﾑ
		/// </summary>
		void MouseLeave( object _sender, EventArgs _e);

		#endregion =========================================================================
	}
}
