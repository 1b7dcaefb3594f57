/*
 * Button that paints itself through a ButtonDrawer. On every paint it picks a disabled, on or off
 * background image and a text color from Enabled and a set of mouse-state flags. The static
 * constructor loads default images from resources, then replaces each one for which
 * CustomControlUtil.GetControlImage returns a non-null image for its name. The mouse handlers set
 * or clear the flags before calling the base handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MiraTo.D3Viewer.Wellatec.Resources;
namespace MiraTo.D3Viewer.Wellatec.CustomControls
{
	internal class StandardButton : Button
	{
		private static readonly Image OnImage;
		private static readonly Image OffImage;
		private static readonly Image DisableImage;
		private static readonly Color TextOnColor;
		private ButtonDrawer drawer;

		/// <summary>
		/// Bit flags: Over while the pointer is inside, and ButtonDown while the left button is
		/// held; any set flag selects the on image.
		/// </summary>
		private ButtonMouseStatuses mouseStatus;


		static StandardButton()
		{
			OnImage 		= CustomControlResource.StandardButton_On;
			OffImage 		= CustomControlResource.StandardButton_Off;
			DisableImage	= CustomControlResource.StandardButton_Disable;
			TextOnColor		= System.Drawing.Color.White;

			Image img = CustomControlUtil.GetControlImage("button.b.png");
			if(img != null)
			{
				OnImage = img;
			}

			img = CustomControlUtil.GetControlImage("button.png");
			if(img != null)
			{
				OffImage = img;
			}

			img = CustomControlUtil.GetControlImage("button.l.png");
			if(img != null)
			{
				DisableImage = img;
			}
		}


		public StandardButton()
		{
			// Flat style, no border and transparent hover and press colors leave the whole visual
			// feedback to the drawer.
			this.FlatStyle = FlatStyle.Flat;
			this.FlatAppearance.BorderSize = 0;
			this.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.DoubleBuffered = true;

			// The drawer is bound to this button here; its Image is copied only when the handle is
			// created.
			this.drawer = new ButtonDrawer(this);
			this.drawer.FocusBorderType = ButtonDrawer.FocusBorderTypes.TextOrImage;
		}

		#region OnXXX
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			// Image is copied to the drawer once, then OnResize lets the drawer compute its layout
			// for the current size.
			this.drawer.Image = this.Image;
			this.drawer.OnResize();
		}

		protected override void OnResize(EventArgs e)
		{
			// The drawer recomputes its layout before the base resize handling runs.
			this.drawer.OnResize();
			base.OnResize(e);
		}
		protected override void OnPaint(PaintEventArgs pevent)
		{
			// Disabled takes priority over mouse state, e.g. hovering a disabled button still
			// shows DisableImage with TextDisableColor.
			if(!this.Enabled)
			{
				this.drawer.BackgroundImage = DisableImage;
				this.drawer.TextColor = CustomControlUtil.TextDisableColor;
			}
			else if(this.mouseStatus != ButtonMouseStatuses.None)
			{
				this.drawer.BackgroundImage = OnImage;
				this.drawer.TextColor = TextOnColor;
			}
			else
			{
				this.drawer.BackgroundImage = OffImage;
				this.drawer.TextColor = this.ForeColor;
			}

			// Base OnPaint is never called, so the drawer does all of the painting.
			this.drawer.Draw(pevent.Graphics, pevent.ClipRectangle);
		}

		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			// Only the left button sets or clears ButtonDown; other buttons leave the flag as it
			// was.
			if((mevent.Button & MouseButtons.Left)== MouseButtons.Left)
			{
				this.mouseStatus |= ButtonMouseStatuses.ButtonDown;
			}
			base.OnMouseDown(mevent);
		}

		protected override void OnMouseUp(MouseEventArgs mevent)
		{
			if((mevent.Button & MouseButtons.Left)== MouseButtons.Left)
			{
				this.mouseStatus &= ~ButtonMouseStatuses.ButtonDown;
			}
			base.OnMouseUp(mevent);
		}

		protected override void OnMouseEnter(EventArgs eventargs)
		{
			this.mouseStatus |= ButtonMouseStatuses.Over;
			base.OnMouseEnter(eventargs);
		}

		protected override void OnMouseLeave(EventArgs eventargs)
		{
			this.mouseStatus &= ~ButtonMouseStatuses.Over;
			base.OnMouseLeave(eventargs);
		}
		#endregion
	}

}
