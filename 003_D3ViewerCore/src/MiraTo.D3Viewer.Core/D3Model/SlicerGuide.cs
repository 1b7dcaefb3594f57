/*
 * Draws a single line in the 3D scene between two model points, lifted to 10% above the model's
 * top corner so it floats over the surface. Points are set in model pixels and capped at the image
 * size. Render sets the material color, strict color lighting, Z scale, depth writes and line
 * width, and undoes the lighting, scale, depth and width changes in finally.
 */
using MiraTo.D2Model.Roi;

namespace MiraTo.D3Viewer.Core.D3Model
{
    public class SlicerGuide : D3ModelBase
    {
        private IRenderer m_openGL;
        private D3ViewerData m_data;
        private int m_x1;
        private int m_y1;
        private int m_x2;
        private int m_y2;
        private System.Drawing.Color m_color;
        private float m_width;
        public SlicerGuide(IRenderer openGL, D3ViewerData data)
        {
            this.m_openGL = openGL;
            this.m_data = data;
            this.m_x1 = 0;
            this.m_y1 = 0;
            this.m_x2 = 0;
            this.m_y2 = 0;
            this.m_color = System.Drawing.Color.White;
            this.m_width = 1f;
        }
        public int X1
        {
            get
            {
                return this.m_x1;
            }
            set
            {
                // Values past the last column become ImageWidth - 1; negative values are kept.
                this.m_x1 = System.Math.Min(value, this.m_data.ModelData.ImageWidth - 1);
            }
        }
        public int Y1
        {
            get
            {
                return this.m_y1;
            }
            set
            {
                this.m_y1 = System.Math.Min(value, this.m_data.ModelData.ImageHeight - 1);
            }
        }
        public int X2
        {
            get
            {
                return this.m_x2;
            }
            set
            {
                this.m_x2 = System.Math.Min(value, this.m_data.ModelData.ImageWidth - 1);
            }
        }
        public int Y2
        {
            get
            {
                return this.m_y2;
            }
            set
            {
                this.m_y2 = System.Math.Min(value, this.m_data.ModelData.ImageHeight - 1);
            }
        }
        public System.Drawing.Color Color
        {
            get
            {
                return this.m_color;
            }
            set
            {
                this.m_color = value;
            }
        }
        public float Width
        {
            get
            {
                return this.m_width;
            }
            set
            {
                this.m_width = value;
            }
        }
        public override void Render()
        {
            // Strict color lighting stays on for the whole draw and is switched off as the last
            // step of finally.
            this.m_openGL.SetMaterialColor(this.m_color);
            this.m_openGL.EnableStrictColorLight(true);
            // Skipped when the ratio is 0 so the reciprocal rescale in finally cannot divide by
            // zero.
            if(this.m_data.ApplicationData.D3RatioZ != 0.0)
            {
                Module1.glScaled(1.0, 1.0, this.m_data.ApplicationData.D3RatioZ);
            }
            Module1.glPolygonMode(1032u, 6913u);
            Module1.glDisable(3553u);
            Module1.glLineWidth(this.m_width);
            try
            {
                // Depth writes are off, so the line leaves the depth buffer unchanged for geometry
                // drawn after it.
                Module1.glDepthMask(0);
                Module1.glBegin(1u);
                try
                {
                    // Both ends use model Z 0 only to get their X and Y; the height comes from the
                    // far corner (last pixel, Z 65535) raised by 10%, so a corner at scene Z 2.0
                    // puts the line at 2.2.
                    Point3D point = this.m_openGL.ModelToD3(new Point3(this.m_x1, this.m_y1, 0));
                    Point3D point2 = this.m_openGL.ModelToD3(new Point3(this.m_x2, this.m_y2, 0));
                    Point3D point3D2 = this.m_openGL.ModelToD3(new Point3(this.m_data.ModelData.ImageWidth - 1, this.m_data.ModelData.ImageHeight - 1, 65535));
                    point3D2.Z *= 1.1;
                    Module1.glVertex3d(point.X, point.Y, point3D2.Z);
                    Module1.glVertex3d(point2.X, point2.Y, point3D2.Z);
                }
                finally
                {
                    Module1.glEnd();
                }
            }
            finally
            {
                Module1.glDepthMask(1);
                // Line width returns to 1, not to the width that was set before Render.
                Module1.glLineWidth(1f);
                if(this.m_data.ApplicationData.D3RatioZ != 0.0)
                {
                    Module1.glScaled(1.0, 1.0, 1.0 / this.m_data.ApplicationData.D3RatioZ);
                }
                this.m_openGL.EnableStrictColorLight(false);
            }
        }
    }
}
