/*
 * Draws a vertical colour legend over the 3D view with immediate-mode OpenGL. The legend is a
 * stack of one-pixel bands from the data's colour scale, a white frame, and two labels: the
 * clipped top height and zero. Positions are window pixels measured from the top-left. Each corner
 * is unprojected to a 3D point just in front of the eye using the current GL state, so the legend
 * stays fixed on screen however the model turns. Render needs a current GL context, and text needs
 * a display list for each character code.
 */
using System;
using System.Drawing;
using MiraTo.D2Model.Roi;

namespace MiraTo.D3Viewer.Core.D3Model {
    public class D3ColorGuide : D3ModelBase {
        /// <summary>
        /// Primitive modes passed to glBegin.
        /// </summary>
        private const uint GL_LINES = 0x0001;
        private const uint GL_QUADS = 0x0007;

        private D3ViewerData m_data;
        private IRenderer m_renderer;
        /// <summary>
        /// 色帯的左边距
        /// </summary>
        private int m_left;
        /// <summary>
        /// 色帯的上边距
        /// </summary>
        private int m_top;
        /// <summary>
        /// 色帯宽度
        /// </summary>
        private int m_width;
        /// <summary>
        /// 色帯高度
        /// </summary>
        private int m_height;

        public D3ColorGuide(D3ViewerData data, IRenderer renderer) {
            m_data      = data;
            m_renderer  = renderer;

            // The legend starts at the window's top-left corner with the model's image size until
            // Location and Size are set.
            m_left              = 0;
            m_top               = 0;
            m_width             = data.ModelData.ImageWidth;
            m_height            = m_data.ModelData.ImageHeight;
        }

        public int Left {
            get { return m_left; }
            set { m_left = value; }
        }

        public int Top {
            get { return m_top; }
            set { m_top = value; }
        }
        
        public int Right {
            // Right and Bottom are computed on each read, so they follow any change to the
            // position or size.
            get { return m_width + m_left; }
        }

        public int Bottom {
            get { return m_height + m_top; }
        }
        
        /// <summary>
        /// 色带总宽度
        /// </summary>
        public int Width {
            get { return m_width; }
            set { m_width = value; }
        }

        /// <summary>
        /// 色带高度
        /// </summary>
        public int Height {
            get { return m_height; }
            set { m_height = value; }
        }

        /// <summary>
        /// 获取色带的位置
        /// </summary>
        public Point Location {
            get { return new Point(m_left, m_top); }
            set { m_left = value.X; m_top = value.Y; }
        }

        /// <summary>
        /// 获取色带的大小
        /// </summary>
        public Size Size {
            get { return new Size(m_width, m_height); }
            set { m_width = value.Width; m_height = value.Height; }
        }

        /// <summary>
        /// 画一个填充的矩形.
        /// </summary>
        /// <param name="color">要填充的颜色</param>
        /// <param name="x">矩形的左上角图像x坐标</param>
        /// <param name="y">矩形的左上角图像y坐标</param>
        /// <param name="width">矩形高度的宽度</param>
        /// <param name="height">矩形高度</param>
        private void FillRectangle(Color color, int x, int y, int width, int height) {
            // The colour is set before glBegin. Each corner is unprojected separately at the same
            // depth, so the quad is a flat rectangle facing the viewer.
            m_renderer.SetMaterialColor(color);

            //左上
            Point p1        = new Point(x, y);
            Point3D point3D = GetD3Point(p1);
            
            //右上
            Point p2        = new Point(width + x, y);
            Point3D point3D2= GetD3Point(p2);
            
            //右下
            int bottom      = height + y;
            Point p3        = new Point(width + x, bottom);
            Point3D point3D3= GetD3Point(p3);
            
            //左下
            Point p4        = new Point(x, bottom);
            Point3D point3D4= GetD3Point(p4);
            

            // Vertices go top-left, top-right, bottom-right, bottom-left in window terms, where y
            // grows downward.
            Module1.glBegin(GL_QUADS);
                Module1.glVertex3d(point3D.X, point3D.Y, point3D.Z);
                Module1.glVertex3d(point3D2.X, point3D2.Y, point3D2.Z);
                Module1.glVertex3d(point3D3.X, point3D3.Y, point3D3.Z);
                Module1.glVertex3d(point3D4.X, point3D4.Y, point3D4.Z);
            Module1.glEnd();
        }

        /// <summary>
        /// 用指定的颜色画线
        /// </summary>
        /// <param name="x1">线段起始点的x坐标</param>
        /// <param name="y1">线段起始点的y坐标</param>
        /// <param name="x2">线段结束点的x坐标</param>
        /// <param name="y2">线段结束点的y坐标</param>
        private void DrawLine(Color color, int x1, int y1, int x2, int y2) {
            m_renderer.SetMaterialColor(color);

            //左上
            Point p1 = new Point(x1, y1);
            Point3D point3D1 = GetD3Point(p1);

            //右下
            Point p2 = new Point(x2, y2);
            Point3D point3D2 = GetD3Point(p2);

            Module1.glBegin(GL_LINES);
            Module1.glVertex3d(point3D1.X, point3D1.Y, point3D1.Z);
            Module1.glVertex3d(point3D2.X, point3D2.Y, point3D2.Z);
            Module1.glEnd();
        }


        /// <summary>
        /// Draws the text string in the specified color.
        /// </summary>
        /// <param name="text"> string to be drawn</param>
        /// <param name="color">要填充的颜色</param>
        /// <param name="x">x label text drawn starts from x pixel.</param>
        /// <param name="y">x label text drawn starts from y pixel.</param>
        private void DrawString(String text, Color color, int x, int y) {
            m_renderer.SetMaterialColor(color);

            //要写的第一个字符的坐标
            Point p = new Point(x, y);
            Point3D point3D = GetD3Point(p);

            // Only the start position is set here. Each character is drawn by the display list
            // numbered by its character code, so those lists decide the spacing. Empty text draws
            // nothing.
            Module1.glRasterPos3d(point3D.X, point3D.Y, point3D.Z);
            for (int i = 0; i < text.Length; i++) {
                Module1.glCallList(text[i]);
            }
        }


        /// <summary>
        /// 描画: 画面上の指定位置に高さの色帯と枠、上下端の高さを描く
        /// </summary>
        public override void Render() {
            // Strict colour lighting stays on for the whole legend, and the finally block turns it
            // off even if drawing throws.
            m_renderer.EnableStrictColorLight(true);
            Module1.glDisable(0x0DE1u);
            try {
                for (int i = 0; i < m_height; i++) {
                    // Row i gets colour value 1 - i/height, so the top row is 1.0 and the values
                    // fall toward 0 at the bottom. With a height of 100, row 50 uses 0.5. A height
                    // of zero draws no bands.
                    FillRectangle(m_data.GetColor(1.0 - (double)i / m_height), m_left, m_top + i, m_width, 1);
                }
                DrawLine(Color.White, m_left, m_top, Right, m_top);
                DrawLine(Color.White, Right, m_top, Right, Bottom);
                DrawLine(Color.White, Right, Bottom, m_left, Bottom);
                DrawLine(Color.White, m_left, Bottom, m_left, m_top);
                // Scales ZSize by the clipped share of the full height range. For example,
                // ClippedZSizeNM 500, ZSizeNM 1000 and ZSize 40 give a label of 20, formatted with
                // ValueFormat.
                double top = m_data.ClippedZSizeNM / m_data.ModelData.ZSizeNM * m_data.ModelData.ZSize;
                // Labels sit 4 px right of the frame. The top label is 10 px below the top, and
                // the zero label sits at Bottom.
                DrawString(top.ToString(D3ViewerConstants.ValueFormat), Color.White, Right + 4, m_top + 10);
                DrawString("0", Color.White, Right + 4, Bottom);
            } finally {
                m_renderer.EnableStrictColorLight(false);
            }
        }

        /// <summary>
        /// 画面上の点(ピクセル)に、視点のすぐ前で重なる3D座標を求める
        /// </summary>
        private unsafe Point3D GetD3Point(Point point) {
            // The buffers live on the stack, so nothing needs freeing.
            double* model = stackalloc double[16];
            double* projection = stackalloc double[16];
            int* viewport = stackalloc int[4];
            Module1.glGetDoublev(0x0BA6u, model);
            Module1.glGetDoublev(0x0BA7u, projection);
            Module1.glGetIntegerv(0x0BA2u, viewport);
            double x, y, z;
            // Window y is flipped against the viewport height (viewport[3]) because GL counts rows
            // from the bottom. Depth 0.001 lies just past the near plane, which keeps the legend
            // in front of the model.
            Module1.gluUnProject(point.X, viewport[3] - point.Y, 0.001, model, projection, viewport, &x, &y, &z);
            return new Point3D(x, y, z);
        }
    }
}
