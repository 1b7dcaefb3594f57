/*
 * Draws a vertical color legend for height display modes: a column of six value labels, a gradient
 * bar to their right built from the shared data's color mapping, and tick marks with an outline.
 * Nothing is drawn unless the display mode is Surface, WireFrame or TextureSurfaceBlend. Location,
 * Size and Font are plain settable fields that place the labels and the bar and set the label
 * font.
 */
using System;
using System.Drawing;
using MiraTo.D2Model.Drawing;
namespace MiraTo.D3Viewer.Core.D2Model
{
    internal class D2ColorGuide : ID2Model
    {
        private D3ViewerData m_data;
        private bool m_enabled;
        private Point m_location;
        private Size m_size;
        private Font m_font;
        public virtual bool Enabled
        {
            get
            {
                return this.m_enabled;
            }
            set
            {
                this.m_enabled = value;
            }
        }
        public Point Location
        {
            get
            {
                return this.m_location;
            }
            set
            {
                this.m_location = value;
            }
        }
        public Size Size
        {
            get
            {
                return this.m_size;
            }
            set
            {
                this.m_size = value;
            }
        }
        public Font Font
        {
            get
            {
                return this.m_font;
            }
            set
            {
                this.m_font = value;
            }
        }
        public virtual void Draw(Graphics g, Rectangle clipRect)
        {
            if(this.m_data.ApplicationData.D3DispMode == DisplayMethods.Surface || this.m_data.ApplicationData.D3DispMode == DisplayMethods.WireFrame || this.m_data.ApplicationData.D3DispMode == DisplayMethods.TextureSurfaceBlend)
            {
                int textWidth = 0;
                // Top label value: with Z clipping on, the clip maximum scaled by GCalibration;
                // otherwise the model's full ZSize.
                double maxValue;
                if(this.m_data.ApplicationData.ClippingData.ClipZ)
                {
                    double maxZ = this.m_data.ApplicationData.ClippingData.MaxZ;
                    maxValue = this.m_data.ModelData.GCalibration * maxZ;
                }
                else
                {
                    maxValue = this.m_data.ModelData.ZSize;
                }
                int line = 0;
                // Six labels run from i = 5 down to 0, so the top label is maxValue and the bottom
                // one is 0; for maxValue 10 they read 10, 8, 6, 4, 2, 0. Label n is centred on y =
                // Location.Y + Height*n/5, with that integer division done before the half-height
                // offset.
                for(int i = 5; i > -1; i--)
                {
                    double value = (i * maxValue / 5.0);
                    string s = value.ToString(D3ViewerConstants.ValueFormat);
                    SizeF sizeF = g.MeasureString(s, this.m_font);
                    Brush brush = new SolidBrush(this.m_data.ApplicationData.ScaleColor);
                    g.DrawString(s, this.m_font, brush, (float)this.m_location.X, (float)((this.m_location.Y + this.m_size.Height * line / 5) - sizeF.Height * 0.5));
                    brush.Dispose();
                    textWidth = Math.Max(textWidth, (int)sizeF.Width);
                    line++;
                }
                // The bar starts 10 pixels right of the widest label.
                textWidth += 10;
                int y = 1;
                // One 1-pixel row for each y from 1 to Height-2, keeping clear of the outline; the
                // color fraction falls from near 1 at the top to near 0 at the bottom, e.g. Height
                // 100 gives 0.99 at y = 1 and 0.02 at y = 98.
                while(y < this.m_size.Height - 1)
                {
                    Brush brush2 = new SolidBrush(this.m_data.GetColor(1.0 - (double)y / this.m_size.Height));
                    g.FillRectangle(brush2, textWidth + this.m_location.X + 1, this.m_location.Y + y, this.m_size.Width - 1, 1);
                    brush2.Dispose();
                    y++;
                }
                Pen pen = new Pen(this.m_data.ApplicationData.ScaleColor);
                try
                {
                    // Ticks straddle the bar's left edge: long ones (±4 px) at each fifth of the
                    // height and short ones (±2 px) halfway between; Height 100 gives long ticks
                    // at 0, 20, 40, 60, 80 and short ones at 10, 30, 50, 70, 90.
                    for(int j = 0; j < 5; j++)
                    {
                        g.DrawLine(pen, textWidth + this.Location.X + 4, this.Location.Y + this.Size.Height * j * 2 / 5 / 2, textWidth + this.Location.X - 4, this.Location.Y + this.Size.Height * j * 2 / 5 / 2);
                        g.DrawLine(pen, textWidth + this.Location.X + 2, this.Location.Y + this.Size.Height * (j * 2 + 1) / 5 / 2, textWidth + this.Location.X - 2, this.Location.Y + this.Size.Height * (j * 2 + 1) / 5 / 2);
                    }
                    // Closing long tick on the bottom edge, level with the 0 label.
                    g.DrawLine(pen, textWidth + this.Location.X + 4, this.Size.Height + this.Location.Y, textWidth + this.Location.X - 4, this.Size.Height + this.Location.Y);
                    Rectangle rect = new Rectangle(this.Location + new Size(textWidth, 0), this.Size);
                    g.DrawRectangle(pen, rect);
                }
                finally
                {
                    pen.Dispose();
                }
            }
        }
    }
}
