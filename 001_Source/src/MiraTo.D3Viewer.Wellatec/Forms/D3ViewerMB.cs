/*
 * Shows error message boxes titled with the app name. The box is owned by the main form when that
 * form exists and is not disposed, and has no owner otherwise.
 */
using System.Windows.Forms;

namespace MiraTo.D3Viewer.Wellatec.Forms
{
	public sealed class D3ViewerMB
	{
		public static void  ShowError(string message)
		{
			MessageBox.Show(GetForm(D3ViewerApp.Instance.Form), 
					message, D3ViewerApp.AppName, 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Hand);
		}
		
		private D3ViewerMB()
		{
		}

		private static Form GetForm(Form f)
		{
			// Null or disposed forms become null, so MessageBox.Show opens the box without an
			// owner.
			if(f == null || f.IsDisposed)
			{
				return null;
			}

			return f;
		}
	}
}
