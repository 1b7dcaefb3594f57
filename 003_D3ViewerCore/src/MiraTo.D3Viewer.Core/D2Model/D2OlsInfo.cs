/*
 * Shows a text block describing the format-dependent data as a 2D overlay, through a wrapped
 * D2Text that holds visibility, position, colors and font. Text appears only when that data is an
 * OlsFormatDependentData; for any other format, or none, the text is empty.
 */
using System;
using System.Drawing;
using MiraTo.D2Model.Drawing;
namespace MiraTo.D3Viewer.Core.D2Model
{
    [Obsolete]
    public partial class D2OlsInfo : ID2Model
    {
        private D2Text m_text;
        private D3ViewerData m_data;
        public virtual bool Enabled
        {
            get
            {
                return this.m_text.Enabled;
            }
            set
            {
                this.m_text.Enabled = value;
            }
        }
        public Point Location
        {
            get
            {
                return this.m_text.Location;
            }
            set
            {
                this.m_text.Location = value;
            }
        }
        public Size Size
        {
            get
            {
                // The text is rebuilt before measuring so the size matches what Draw will show.
                this.m_text.Text = this.GetString();
                return this.m_text.Size;
            }
        }
        public float FontSize
        {
            get
            {
                return this.m_text.Font.Size;
            }
            set
            {
                // Builds a new Font from the current family and style with the new size.
                Font font = new Font(this.m_text.Font.FontFamily, value, this.m_text.Font.Style);
                this.m_text.Font = font;
            }
        }
        public Color Color
        {
            get
            {
                return this.m_text.Color;
            }
            set
            {
                this.m_text.Color = value;
            }
        }
        public Color BackColor
        {
            get
            {
                return this.m_text.BackColor;
            }
            set
            {
                this.m_text.BackColor = value;
            }
        }

        public D2OlsInfo(D3ViewerData data)
        {
            this.m_data = data;
            this.m_text = new D2Text();
        }

        public virtual void Draw(Graphics g, Rectangle clipRect)
        {
            // Reads the horizontal and vertical scale from the current transform, divides them out
            // while the text is drawn, then reapplies them, so zooming the view leaves the text
            // size unchanged.
            float scaleX = g.Transform.Elements[0];
            float scaleY = g.Transform.Elements[3];
            g.ScaleTransform((float)(1.0 / scaleX), (float)(1.0 / scaleY));
            this.m_text.Text = this.GetString();
            this.m_text.Draw(g, clipRect);
            g.ScaleTransform(scaleX, scaleY);
        }

        private string GetString()
        {
            // ToString of the OLS data supplies the whole text.
            return (this.m_data.FormatDependentData is OlsFormatDependentData) ? this.m_data.FormatDependentData.ToString() : string.Empty;
        }
    }
}
