/*
 * Builds a coarse grid of 3D vertices over the part of a height map inside the OpenGL view's
 * clipping bounds, and interpolates heights between them. The constructor picks grid columns and
 * rows at even steps of the image size, pins the first and last to the clip edges, maps each pixel
 * coordinate in range to the cell holding it, and converts each grid point's clipped height to a
 * 3D vertex. GetVertex and GetModelPoint read that grid, and GetInterpolatedVertex uses the cell
 * maps to place a pixel on one of two triangles in its cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiraTo.D2Model.Roi;
using System.Drawing;

namespace MiraTo.D3Viewer.Core
{
    class ShapeVertices
    {
        private D3ViewerData m_data;
        private D3ViewOpenGL m_openGL;
        private List<int> m_xList;
        private List<int> m_yList;
        private Dictionary<int, int> m_xIndices;
        private Dictionary<int, int> m_yIndices;
        private List<Point3D> m_vertices;

        public ShapeVertices(D3ViewerData data, D3ViewOpenGL openGL)
        {
            m_data = data;
            m_openGL = openGL;
            Rectangle rect = openGL.GetClippingBounds();

            m_xList = new List<int>();
            double divideCountX = m_data.ModelData.ImageWidth;
            double stepX = divideCountX / m_data.ApplicationData.DivideCountX;
            // Example: ImageWidth 100 and DivideCountX 4 step by 25; clip columns 10..89 keep 25,
            // 50 and 75, then 10 and 89 are added at the ends, giving [10, 25, 50, 75, 89].
            for (double x = 0; x <= m_data.ModelData.ImageWidth; x += stepX)
            {
                int dx = (int)x;
                if (rect.Contains(dx, rect.Top))
                {
                    m_xList.Add(dx);
                }
            }
            // Pins the first and last grid column to the clip edges; Right - 1 is the last column
            // inside.
            if (m_xList.Count == 0 || m_xList[0] != rect.Left)
            {
                m_xList.Insert(0, rect.Left);
            }
            if (m_xList[m_xList.Count - 1] != rect.Right - 1)
            {
                m_xList.Add(rect.Right - 1);
            }
            m_xIndices = new Dictionary<int, int>();

            // Cell i covers pixels from m_xList[i] up to one before the next point, the last cell
            // also taking the final point; in the example 10..24 map to 0 and 75..89 to 3.
            for (int i = 0; i < m_xList.Count - 1; i++)
            {
                int left = m_xList[i];
                int next = i + 1;
                int right = (next == m_xList.Count - 1) ? m_xList[next] : m_xList[next] - 1;

                for (int j = left; j <= right; j++)
                {
                    m_xIndices.Add(j, i);
                }
            }

            // Rows are chosen, pinned and mapped the same way as columns.
            m_yList = new List<int>();
            double divideCountY = m_data.ModelData.ImageHeight;
            double stepY = divideCountY / m_data.ApplicationData.DivideCountY;
            for (double y = 0; y <= m_data.ModelData.ImageHeight; y += stepY)
            {
                int dy = (int)y;
                if (rect.Contains(rect.Left, dy))
                {
                    m_yList.Add(dy);
                }
            }
            if (m_yList.Count == 0 || m_yList[0] != rect.Top)
            {
                m_yList.Insert(0, rect.Top);
            }
            if (m_yList[m_yList.Count - 1] != rect.Bottom - 1)
            {
                m_yList.Add(rect.Bottom - 1);
            }

            m_yIndices = new Dictionary<int, int>();

            for (int i = 0; i < m_yList.Count - 1; i++)
            {
                int top = m_yList[i];
                int next = i + 1;
                int bottom = (next == m_yList.Count - 1) ? m_yList[next] : m_yList[next] - 1;

                for (int j = top; j <= bottom; j++)
                {
                    m_yIndices.Add(j, i);
                }
            }

            // Vertices are stored row by row, matching the index GetVertex computes.
            m_vertices = new List<Point3D>();
            for (int y = 0; y < m_yList.Count; y++)
            {
                for (int x = 0; x < m_xList.Count; x++)
                {
                    int mx = m_xList[x];
                    int my = m_yList[y];

                    int mh = m_data.GetClippedHeight(mx, my);
                    Point3 modelVertex = new Point3(mx, my, mh);

                    Point3D vertex = m_openGL.ModelToD3(modelVertex);
                    m_vertices.Add(vertex);
                }
            }
        }

        /// <summary>
        /// Width and Height count grid points, one more than the cells.
        /// </summary>
        public int Width
        {
            get { return m_xList.Count; }
        }

        public int Height
        {
            get { return m_yList.Count; }
        }

        public Point GetModelPoint(int xIndex, int yIndex)
        {
            Point point = new Point(m_xList[xIndex], m_yList[yIndex]);

            return point;
        }

        public Point3D GetVertex(int xIndex, int yIndex)
        {
            int index = m_xList.Count * yIndex + xIndex;

            return m_vertices[index];
        }

        /// <summary>
        /// Returns Point3D.Empty for a pixel outside the mapped range. Cell indices stop one short
        /// of the last point, so xIndex + 1 and yIndex + 1 are valid.
        /// </summary>
        public Point3D GetInterpolatedVertex(int x, int y)
        {
            if (!m_xIndices.ContainsKey(x))
            {
                return Point3D.Empty;
            }
            int xIndex = m_xIndices[x];

            if (!m_yIndices.ContainsKey(y))
            {
                return Point3D.Empty;
            }
            int yIndex = m_yIndices[y];

            Point mp1 = GetModelPoint(xIndex, yIndex);
            Point mp2 = GetModelPoint(xIndex + 1, yIndex + 1);

            double x1, y1, x2, y2, x3, y3;
            double d1 = (x - mp1.X) / (double)(mp2.X - mp1.X);
            double d2 = (y - mp1.Y) / (double)(mp2.Y - mp1.Y);
            // d1 + d2 < 1 puts the pixel in the triangle at the cell's top-left corner, otherwise
            // in the one at its bottom-right corner; each triangle starts at its right-angle
            // corner.
            if (d1 + d2 < 1.0)
            {
                x1 = mp1.X;
                y1 = mp1.Y;

                x2 = mp2.X;
                y2 = mp1.Y;

                x3 = mp1.X;
                y3 = mp2.Y;
            }
            else
            {
                x1 = mp2.X;
                y1 = mp2.Y;

                x2 = mp1.X;
                y2 = mp2.Y;

                x3 = mp2.X;
                y3 = mp1.Y;
            }

            double z1 = m_data.GetClippedHeight((int)x1, (int)y1);
            double z2 = m_data.GetClippedHeight((int)x2, (int)y2);
            double z3 = m_data.GetClippedHeight((int)x3, (int)y3);

            double dy1 = y3 - y1;
            double dx1 = x2 - x1;
            double dy2 = y2 - y1;
            double dx2 = x3 - x1;

            // Solves the plane through the three corners: for the top-left triangle e = width *
            // height and z = z1 + dz1 * (x - x1) / width + dz2 * (y - y1) / height. Example:
            // corners (0,0), (10,0), (0,10) at heights 100, 120, 140 give 116 at (2, 3).
            double e = dx1 * dy1 - dx2 * dy2;

            int z;
            // A zero e means a cell of zero width or height, so the height is read directly.
            if (e != 0.0)
            {
                double dz1 = z2 - z1;
                double dz2 = z3 - z1;

                double u = dz1 * dx2 - dz2 * dx1;
                double v = dz2 * dy2 - dz1 * dy1;

                z = (int)(z1 - (u * (y - y1) + v * (x - x1)) / e);
            }
            else
            {
                z = m_data.GetClippedHeight(x, y);
            }

            // The height is truncated to an integer before the 3D conversion.
            Point3 point = new Point3(x, y, z);
            Point3D vertexD3 = m_openGL.ModelToD3(point);
            Point3D result = new Point3D(vertexD3.X, vertexD3.Y, vertexD3.Z);

            return result;
        }
    }
}
