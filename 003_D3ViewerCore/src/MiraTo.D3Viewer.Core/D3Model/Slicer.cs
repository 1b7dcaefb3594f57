/*
 * Draws a translucent vertical wall through the 3D scene between two model points, rising from the
 * Z of the model origin to 10% above the model's top corner, plus an optional cover plane. Points
 * are set in model pixels and converted with the renderer's ModelToD3; setters cap them at the
 * image size (X, Y) or 65535 (Z) but leave negatives as they are. TopLeft and BottomRight return
 * the wall's raised upper corners in scene space. Render needs the renderer to be a D3ViewOpenGL
 * and restores the GL state it changes in finally blocks.
 */
using MiraTo.D2Model.Roi;

namespace MiraTo.D3Viewer.Core.D3Model
{
    public class Slicer : D3ModelBase
    {
        private IRenderer m_openGL;
        private D3ViewerData m_data;
        private int m_x1;
        private int m_y1;
        private int m_z1;
        private int m_x2;
        private int m_y2;
        private int m_z2;
        private SlicerPlane m_plane;
        private System.Drawing.Color m_color;
        private double m_alpha;
        private bool m_coverEnabled;
        /// <summary>
        /// Starts on the XY plane, white and half transparent, with the cover on and both points at
        /// the model origin.
        /// </summary>
        public Slicer(IRenderer openGL, D3ViewerData data)
        {
            this.m_openGL = openGL;
            this.m_data = data;
            this.m_x1 = 0;
            this.m_y1 = 0;
            this.m_z1 = 0;
            this.m_x2 = 0;
            this.m_y2 = 0;
            this.m_z2 = 0;
            this.m_plane = SlicerPlane.OrthogonalXY;
            this.m_color = System.Drawing.Color.White;
            this.m_alpha = 0.5;
            this.m_coverEnabled = true;
        }
        public int X1
        {
            get
            {
                return this.m_x1;
            }
            set
            {
                // Only the upper bound is enforced: for an image 640 wide, 700 becomes 639 while
                // -5 is kept.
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
        public int Z1
        {
            get
            {
                return this.m_z1;
            }
            set
            {
                // 65535 is also the model Z of the top corner used in TopLeft, BottomRight and
                // Render.
                this.m_z1 = System.Math.Min(value, 65535);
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
        public int Z2
        {
            get
            {
                return this.m_z2;
            }
            set
            {
                this.m_z2 = System.Math.Min(value, 65535);
            }
        }
        public SlicerPlane Plane
        {
            get
            {
                return this.m_plane;
            }
            set
            {
                // Only OrthogonalXY is accepted; any other plane throws NotSupportedException and
                // leaves the current plane unchanged.
                switch(value)
                {
                case SlicerPlane.OrthogonalXY:
                    this.m_plane = value;
                    return;
                default:
                    throw new System.NotSupportedException();
                }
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
        public double Alpha
        {
            get
            {
                return this.m_alpha;
            }
            set
            {
                // Alpha is the opacity later passed to glColor4d; both 0 and 1 are allowed.
                if(value < 0.0 || 1.0 < value)
                {
                    throw new System.ArgumentOutOfRangeException();
                }
                this.m_alpha = value;
            }
        }
        public Point3D TopLeft
        {
            get
            {
                // The first point, in scene space, supplies X and Y; the model's far corner (last
                // pixel, Z 65535) with its Z raised by 10% supplies the height. On the XY plane
                // the result is the top of the wall above the first point; if the corner maps to Z
                // 2.0, the returned Z is 2.2.
                Point3 point = new Point3(this.m_x1, this.m_y1, this.m_z1);
                Point3D point2 = this.m_openGL.ModelToD3(point);
                Point3 model = new Point3(this.m_data.ModelData.ImageWidth - 1, this.m_data.ModelData.ImageHeight - 1, 65535);
                Point3D point3D = this.m_openGL.ModelToD3(model);
                point3D.Z *= 1.1;
                switch(this.m_plane)
                {
                case SlicerPlane.OrthogonalXY:
                    return new Point3D(point2.X, point2.Y, point3D.Z);
                case SlicerPlane.OrthogonalXZ:
                    return new Point3D(point2.X, point3D.Y, point2.Z);
                case SlicerPlane.OrthogonalYZ:
                    return new Point3D(point3D.X, point2.Y, point2.Z);
                }
                throw new System.InvalidOperationException();
            }
        }
        public Point3D BottomRight
        {
            get
            {
                // Same as TopLeft, but for the second point.
                Point3 point = new Point3(this.m_x2, this.m_y2, this.m_z2);
                Point3D point2 = this.m_openGL.ModelToD3(point);
                Point3 model = new Point3(this.m_data.ModelData.ImageWidth - 1, this.m_data.ModelData.ImageHeight - 1, 65535);
                Point3D point3D = this.m_openGL.ModelToD3(model);
                point3D.Z *= 1.1;
                switch(this.m_plane)
                {
                case SlicerPlane.OrthogonalXY:
                    return new Point3D(point2.X, point2.Y, point3D.Z);
                case SlicerPlane.OrthogonalXZ:
                    return new Point3D(point2.X, point3D.Y, point2.Z);
                case SlicerPlane.OrthogonalYZ:
                    return new Point3D(point3D.X, point2.Y, point2.Z);
                }
                throw new System.InvalidOperationException();
            }
        }
        public bool CoverEnabled
        {
            get
            {
                return this.m_coverEnabled;
            }
            set
            {
                this.m_coverEnabled = value;
            }
        }
        public override void Render()
        {
            // With a renderer of any other type this cast throws InvalidCastException before any
            // GL state is changed.
            D3ViewOpenGL d3ViewOpenGL = (D3ViewOpenGL)this.m_openGL;
            Module1.glDisable(3553u);
            Module1.glDisable(2896u);
            // Z ratio scaling is applied only when nonzero, so the reciprocal in finally never
            // divides by zero; a ratio of 2 doubles Z here and halves it again on the way out.
            if(this.m_data.ApplicationData.D3RatioZ != 0.0)
            {
                Module1.glScaled(1.0, 1.0, this.m_data.ApplicationData.D3RatioZ);
            }
            // Flag mask 4 of the renderer turns on extra GL state and sets glBlendFunc here; the
            // same test in finally turns that state off again.
            if((d3ViewOpenGL.Flags & 4u) != 0u)
            {
                Module1.glEnable(3042u);
                Module1.glBlendFunc(770u, 771u);
            }
            Module1.glPolygonMode(1032u, 6914u);
            try
            {
                // Depth writes stay off while the translucent wall is drawn and come back on in
                // the inner finally, even if drawing throws.
                Module1.glDepthMask(0);
                try
                {
                    System.Drawing.Color color = this.Color;
                    Module1.glColor4d(color.R / 255.0, color.G / 255.0, color.B / 255.0, this.m_alpha);
                    Module1.glBegin(7u);
                    try
                    {
                        Point3D point = this.m_openGL.ModelToD3(new Point3(this.m_x1, this.m_y1, this.m_z1));
                        Point3D point2 = this.m_openGL.ModelToD3(new Point3(this.m_x2, this.m_y2, this.m_z2));
                        // The origin's scene Z is the wall's bottom; the far corner's Z raised by
                        // 10% is its top.
                        Point3D point3D = this.m_openGL.ModelToD3(new Point3(0, 0, 0));
                        Point3D point3D2 = this.m_openGL.ModelToD3(new Point3(this.m_data.ModelData.ImageWidth - 1, this.m_data.ModelData.ImageHeight - 1, 65535));
                        point3D2.Z *= 1.1;
                        // Vertices run first point bottom, first point top, second point top,
                        // second point bottom, giving a vertical quad whose base is the segment
                        // between the two points; no other plane can be set, so only this case
                        // draws.
                        if(this.m_plane == SlicerPlane.OrthogonalXY)
                        {
                            Module1.glVertex3d(point.X, point.Y, point3D.Z);
                            Module1.glVertex3d(point.X, point.Y, point3D2.Z);
                            Module1.glVertex3d(point2.X, point2.Y, point3D2.Z);
                            Module1.glVertex3d(point2.X, point2.Y, point3D.Z);
                        }
                    }
                    finally
                    {
                        Module1.glEnd();
                    }
                }
                finally
                {
                    Module1.glDepthMask(1);
                }
                // The cover is drawn only when CoverEnabled and flag mask 4 are both set, after
                // depth writes are back on: a quad with alpha 0 at the model's top Z (not raised)
                // spanning twice the model's X and Y limits, so it writes depth at that height
                // across the whole model.
                if(this.m_coverEnabled && (d3ViewOpenGL.Flags & 4u) != 0u)
                {
                    Module1.glColor4d(1.0, 1.0, 1.0, 0.0);
                    Module1.glBegin(7u);
                    try
                    {
                        Point3D point4 = this.m_openGL.ModelToD3(new Point3(this.m_data.ModelData.ImageWidth - 1, this.m_data.ModelData.ImageHeight - 1, 65535));
                        Module1.glVertex3d(D3ViewerConstants.ModelXMin * 2.0, D3ViewerConstants.ModelYMin * 2.0, point4.Z);
                        Module1.glVertex3d(D3ViewerConstants.ModelXMax * 2.0, D3ViewerConstants.ModelYMin * 2.0, point4.Z);
                        Module1.glVertex3d(D3ViewerConstants.ModelXMax * 2.0, D3ViewerConstants.ModelYMax * 2.0, point4.Z);
                        Module1.glVertex3d(D3ViewerConstants.ModelXMin * 2.0, D3ViewerConstants.ModelYMax * 2.0, point4.Z);
                    }
                    finally
                    {
                        Module1.glEnd();
                    }
                }
            }
            finally
            {
                // Undoes the flag-guarded state and then the Z scale, the reverse of setup, and
                // re-enables the capability switched off in the second step of Render.
                if((d3ViewOpenGL.Flags & 4u) != 0u)
                {
                    Module1.glDisable(3042u);
                }
                if(this.m_data.ApplicationData.D3RatioZ != 0.0)
                {
                    Module1.glScaled(1.0, 1.0, 1.0 / this.m_data.ApplicationData.D3RatioZ);
                }
                Module1.glEnable(2896u);
            }
        }
    }
}
