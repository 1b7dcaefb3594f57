/*
 * Gives a panel a title-bar look by regenerating its BackgroundImage when the handle is created
 * and on every resize: the top three fifths is a vertical Gainsboro-to-black gradient and the rest
 * is solid black.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using MiraTo.D3Viewer.Wellatec.CustomControls;

namespace MiraTo.D3Viewer.Wellatec.CustomControls
{
	internal class MenuTitlePanel : Panel
	{
		public MenuTitlePanel()
		{
		}

		#region OnXXX
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			this.SetBackgroundImage();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			this.SetBackgroundImage();
		}
		#endregion

		private void SetBackgroundImage()
		{
			// Skips zero-size layouts, where a Bitmap cannot be created.
			if(this.Width <= 0 || this.Height <= 0)
			{
				return;
			}

			Image oldImage = this.BackgroundImage;
			Image newImage = new Bitmap(this.Width, this.Height);

			using(Graphics g = Graphics.FromImage(newImage))
			{
				// Integer math sets the gradient height, e.g. height 40 gives 24 px of gradient
				// and 16 px of black below it.
				Rectangle rc = new Rectangle(0, 0, newImage.Width, newImage.Height * 3 / 5 );
				using (LinearGradientBrush b = new LinearGradientBrush(rc, Color.Gainsboro, Color.Black, LinearGradientMode.Vertical))
				{
					g.FillRectangle(b, rc);
				}
				g.FillRectangle(Brushes.Black, new Rectangle(rc.Left, rc.Bottom, rc.Width, newImage.Height - rc.Height));
			}

			this.BackgroundImage = newImage;

			// The previous image is disposed only after the new one has been assigned.
			if(oldImage != null)
			{
				oldImage.Dispose();
			}
		}
	}
}
