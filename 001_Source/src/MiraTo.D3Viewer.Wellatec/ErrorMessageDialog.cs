/*
 * A fixed-size, centered dialog that shows an exception's full text in a read-only scrolling box,
 * with an OK button that closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MiraTo.D3Viewer.Wellatec
{
	/// <summary>
	/// 予期しない例外を知らせるダイアログ
	/// </summary>
	public class ErrorMessageDialog : Form
	{
		private TextBox textDetail_;
		private Exception exception_;

		public ErrorMessageDialog()
		{
			ClientSize = new Size(480, 260);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = false;
			MinimizeBox = false;

			textDetail_ = new TextBox();
			textDetail_.Multiline = true;
			textDetail_.ReadOnly = true;
			textDetail_.ScrollBars = ScrollBars.Both;
			textDetail_.SetBounds(10, 10, 460, 200);
			Controls.Add(textDetail_);

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(390, 222, 80, 26);
			Controls.Add(ok);
			// AcceptButton makes Enter press OK; because ok.DialogResult is OK, clicking it closes
			// a modal ShowDialog and returns DialogResult.OK.
			AcceptButton = ok;
		}

		/// <summary>
		/// 知らせる例外
		/// </summary>
		public Exception Exception
		{
			get { return exception_; }
			set
			{
				exception_ = value;
				// Exception.ToString includes type, message and stack trace; lone \n is turned
				// into Environment.NewLine because a multiline TextBox breaks lines on CRLF. Null
				// clears the box.
				textDetail_.Text = (value != null) ? value.ToString().Replace("\n", Environment.NewLine) : string.Empty;
			}
		}
	}
}
