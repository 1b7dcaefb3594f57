/*
 * @file Shape.cs
 * @brief D3Viewer model
 * @date 2004/07/08 1.0.0 created
 * @version 1.0.0
 */
namespace MiraTo.D3Viewer.Core.D3Model
{
    using MiraTo.D2Model.Roi;
    using System;
    using System.Drawing;
    using Utility;

    /// <summary>
    /// OpenGLに表示する形状モデル
    /// </summary>
    internal class Shape : D3ModelBase
    {
        /// <summary>
        /// OpenGL の定数
        /// </summary>
        private const uint GL_TEXTURE_2D = 0x0DE1;
        private const uint GL_FRONT_AND_BACK = 0x0408;
        private const uint GL_FILL = 0x1B02;
        private const uint GL_LINE = 0x1B01;
        private const uint GL_VERTEX_ARRAY = 0x8074;
        private const uint GL_NORMAL_ARRAY = 0x8075;
        private const uint GL_COLOR_ARRAY = 0x8076;
        private const uint GL_TEXTURE_COORD_ARRAY = 0x8078;
        /// <summary>
        /// GL_DOUBLE and GL_UNSIGNED_BYTE give the element types of the double and byte buffers
        /// passed to the array pointer calls.
        /// </summary>
        private const uint GL_DOUBLE = 0x140A;
        private const uint GL_UNSIGNED_BYTE = 0x1401;
        /// <summary>
        /// GL_TRIANGLES reads the polygon buffer three vertices at a time; GL_LINES reads the line
        /// buffer two at a time.
        /// </summary>
        private const uint GL_TRIANGLES = 0x0004;
        private const uint GL_LINES = 0x0001;

        /// <summary>
        /// 保持するOpenGL
        /// </summary>
        private readonly D3ViewOpenGL m_openGL;
        /// <summary>
        /// 保持するデータ
        /// </summary>
        private readonly D3ViewerData m_data;
        /// <summary>
        /// 頂点の個数
        /// </summary>
        private int m_vertexCount;

        /// <summary>
        /// ポリゴンの頂点表現
        /// </summary>
        private unsafe double* m_polygonVertices;

        /// <summary>
        /// ポリゴンの法線表現
        /// </summary>
        private unsafe double* m_normals;

        /// <summary>
        /// ポリゴンの色表現
        /// </summary>
        private unsafe byte* m_colors;

        /// <summary>
        /// テクスチャの座標
        /// </summary>
        private unsafe double* m_texCoords;

        /// <summary>
        /// ラインの頂点数
        /// </summary>
        private int m_lineVertexCount;

        /// <summary>
        /// ラインの頂点表現
        /// </summary>
        private unsafe double* m_lineVertices;

        /// <summary>
        /// ラインの色表現
        /// </summary>
        private unsafe byte* m_lineColors;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="openGL">形状を通すOpenGL</param>
        /// <param name="data">形状を保持するデータ</param>
        public Shape(D3ViewOpenGL openGL, D3ViewerData data)
        {
            m_openGL = openGL;
            m_data = data;

            // Both buffers are filled only here, from the current vertex grid, D3RatioZ and
            // wireframe visibility. Render draws what was stored and never refills them.
            this.CreateVertexBuffer();
            this.CreateLineBuffer();
        }

        /// <summary>
        /// 解放
        /// </summary>
        public override void Dispose()
        {
            // Each native buffer is freed with Module1.delete and its pointer set to null, so a
            // second Dispose frees nothing twice.
            unsafe
            {
                if(this.m_polygonVertices != null)
                {
                    Module1.delete(m_polygonVertices);
                    m_polygonVertices = null;
                }

                if(this.m_normals != null)
                {
                    Module1.delete(m_normals);
                    m_normals = null;
                }

                if(this.m_colors != null)
                {
                    Module1.delete(m_colors);
                    m_colors = null;
                }

                if(this.m_texCoords != null)
                {
                    Module1.delete(m_texCoords);
                    m_texCoords = null;
                }

                if(this.m_lineVertices != null)
                {
                    Module1.delete(m_lineVertices);
                    m_lineVertices = null;
                }

                if(this.m_lineColors != null)
                {
                    Module1.delete(m_lineColors);
                    m_lineColors = null;
                }
            }
        }

        /// <summary>
        /// 描画
        /// </summary>
        public override void Render()
        {
            // Z is mirrored with glScaled(1, 1, -1) for this draw. The same call in finally
            // multiplies by the mirror again, and since (-1)*(-1) = 1 it cancels without a
            // push/pop.
            if(m_data.ApplicationData.InvertZ == true)
            {
                Module1.glScaled(1, 1, -1);
            }

            try
            {
                // Wireframe uses its own per-vertex colours with texturing disabled, so it skips
                // texture selection.
                if(m_data.ApplicationData.D3DispMode != DisplayMethods.WireFrame)
                {
                    // When MixShading is enabled, its texture takes priority over the plain D3
                    // texture.
                    if(m_data.ApplicationData.MixShadingData.Enabled)
                    {
                        m_openGL.SelectTexture(RenderingTextureType.MixShading);
                    }
                    else
                    {
                        // 下段のD3テクスチャの設定
                        m_openGL.SelectTexture(RenderingTextureType.D3);
                    }
                }

                // Texture, Surface, Brightness and TextureSurfaceBlend share one triangle path;
                // any other mode falls through and draws nothing.
                switch(m_data.ApplicationData.D3DispMode)
                {
                    case DisplayMethods.Texture:
                    case DisplayMethods.Surface:
                    case DisplayMethods.Brightness:
                    case DisplayMethods.TextureSurfaceBlend:
                        this.DrawPolygon();
                        break;

                    case DisplayMethods.WireFrame:
                        this.DrawWireframe();
                        break;
                }

                // 色指定を戻す
                m_openGL.EnableStrictColorLight(false);

                //オマケ
                if(m_data.ApplicationData.D3RatioZ == 0)
                {
                    // With a Z ratio of zero, strict colour lighting is switched back on right
                    // after the reset above and stays on when Render returns.
                    m_openGL.EnableStrictColorLight(true);
                }
            }
            finally
            {
                if(m_data.ApplicationData.InvertZ == true)
                {
                    Module1.glScaled(1, 1, -1);
                }
            }
        }

        /// <summary>
        /// 頂点バッファを作成する
        /// </summary>
        private unsafe void CreateVertexBuffer()
        {
            // Vertices is read once, and both the normals and the triangle data come from this
            // grid, so their indices line up.
            var vertices = m_openGL.Vertices;

            // 各頂点の法線
            Point3D[,] normals = new Point3D[vertices.Width, vertices.Height];

            // i runs over Width, the first GetVertex coordinate, and j runs over Height.
            for(int i = 0; i < vertices.Width; ++i)
            {
                for(int j = 0; j < vertices.Height; ++j)
                {
                    // The vertex normal is the sum of up to four face normals, one for each
                    // neighbouring quadrant that exists, normalised at the end. Corner (0, 0) gets
                    // only the (i+1, j+1) term; an interior vertex gets all four.
                    Point3D normal = new Point3D(0, 0, 0);

                    // 左の三角形の法線
                    if(i > 0)
                    {
                        // 垂直方向カレントにあたる法線があるか
                        if(j > 0)
                        {
                            Point3D d2Vertex1; // カレント
                            Point3D d2Vertex2; // 垂直
                            Point3D d2Vertex3; // 水平

                            d2Vertex2 = vertices.GetVertex(i, j - 1);

                            d2Vertex1 = vertices.GetVertex(i, j);

                            d2Vertex3 = vertices.GetVertex(i - 1, j);

                            // Heights are multiplied by D3RatioZ before the normal is taken, so
                            // shading follows the same exaggerated relief that AddTriangleVertex
                            // stores as positions.
                            var d3Vertex3 =
                                new Point3D(d2Vertex3.X, d2Vertex3.Y,
                                    m_data.ApplicationData.D3RatioZ * d2Vertex3.Z);
                            var d3Vertex2 =
                                new Point3D(d2Vertex2.X, d2Vertex2.Y,
                                    m_data.ApplicationData.D3RatioZ * d2Vertex2.Z);
                            var d3Vertex1 =
                                new Point3D(d2Vertex1.X, d2Vertex1.Y,
                                    m_data.ApplicationData.D3RatioZ * d2Vertex1.Z);

                            // For the (i-1, j-1) quadrant the arguments are current, horizontal,
                            // vertical. The other quadrants swap the last two exactly when one
                            // neighbour direction is reversed relative to this case, so all four
                            // terms keep the same winding.
                            Point3D n = D3Utility.GetNormal(d3Vertex1, d3Vertex3,
                                    d3Vertex2);
                            normal += n;
                        }

                        if(j < vertices.Height - 1)
                        {
                            Point3D d2Vertex1; // カレント
                            Point3D d2Vertex2; // 垂直
                            Point3D d2Vertex3; // 水平

                            d2Vertex2 = vertices.GetVertex(i, j + 1);

                            d2Vertex1 = vertices.GetVertex(i, j);

                            d2Vertex3 = vertices.GetVertex(i - 1, j);

                            var d3Vertex2 =
                                new Point3D(d2Vertex2.X, d2Vertex2.Y,
                                    m_data.ApplicationData.D3RatioZ * d2Vertex2.Z);
                            var d3Vertex1 =
                                new Point3D(d2Vertex1.X, d2Vertex1.Y,
                                    m_data.ApplicationData.D3RatioZ * d2Vertex1.Z);
                            var d3Vertex3 =
                                new Point3D(d2Vertex3.X, d2Vertex3.Y,
                                    m_data.ApplicationData.D3RatioZ * d2Vertex3.Z);

                            // The vertical neighbour is reversed here (j+1), so the order becomes
                            // current, vertical, horizontal.
                            Point3D n = D3Utility.GetNormal(d3Vertex1, d3Vertex2,
                                    d3Vertex3);
                            normal += n;
                        }
                    }

                    // 右の三角形の法線 垂直方向カレントにあたる法線があるか
                    if(i < vertices.Width - 1)
                    {
                        if(j > 0)
                        {
                            Point3D d2Vertex1; // カレント
                            Point3D d2Vertex2; // 垂直
                            Point3D d2Vertex3; // 水平

                            d2Vertex2 = vertices.GetVertex(i, j - 1);

                            d2Vertex1 = vertices.GetVertex(i, j);

                            d2Vertex3 = vertices.GetVertex(i + 1, j);

                            var d3Vertex2 =
                                new Point3D(d2Vertex2.X, d2Vertex2.Y,
                                    m_data.ApplicationData.D3RatioZ * d2Vertex2.Z);
                            var d3Vertex1 =
                                new Point3D(d2Vertex1.X, d2Vertex1.Y,
                                    m_data.ApplicationData.D3RatioZ * d2Vertex1.Z);
                            var d3Vertex3 =
                                new Point3D(d2Vertex3.X, d2Vertex3.Y,
                                    m_data.ApplicationData.D3RatioZ * d2Vertex3.Z);

                            // The horizontal neighbour is reversed here (i+1), so the order is
                            // again current, vertical, horizontal.
                            Point3D n = D3Utility.GetNormal(d3Vertex1, d3Vertex2,
                                    d3Vertex3);
                            normal += n;
                        }

                        // 垂直方向カレントにあたる法線があるか
                        if(j < vertices.Height - 1)
                        {
                            Point3D d2Vertex1; // カレント
                            Point3D d2Vertex2; // 垂直
                            Point3D d2Vertex3; // 水平

                            d2Vertex2 = vertices.GetVertex(i, j + 1);

                            d2Vertex1 = vertices.GetVertex(i, j);

                            d2Vertex3 = vertices.GetVertex(i + 1, j);

                            var d3Vertex2 =
                                new Point3D(d2Vertex2.X, d2Vertex2.Y,
                                    m_data.ApplicationData.D3RatioZ * d2Vertex2.Z);
                            var d3Vertex1 =
                                new Point3D(d2Vertex1.X, d2Vertex1.Y,
                                    m_data.ApplicationData.D3RatioZ * d2Vertex1.Z);
                            var d3Vertex3 =
                                new Point3D(d2Vertex3.X, d2Vertex3.Y,
                                    m_data.ApplicationData.D3RatioZ * d2Vertex3.Z);

                            // Both neighbours are reversed, the reversals cancel, and the order
                            // goes back to current, horizontal, vertical.
                            Point3D n = D3Utility.GetNormal(d3Vertex1, d3Vertex3,
                                    d3Vertex2);

                            normal += n;
                        }
                    }

                    normal.Normalize();

                    normals[i, j] = normal;
                }
            }

            // The count is reset because AddTriangleVertex uses it as the write cursor into all
            // four buffers.
            m_vertexCount = 0;
            // 1四角の三角形２、頂点数３なので
            int totalSquareCount = vertices.Width * vertices.Height * 6;
            // 頂点座標のバッファサイズ
            uint polygonVerticesBufferSize = (uint)(totalSquareCount * 3);
            // Capacity is Width*Height*6 vertices of three doubles each, which exceeds the
            // (Width-1)*(Height-1)*6 vertices the loop writes. A 3 by 3 grid reserves 54 vertex
            // slots and uses 24.
            m_polygonVertices = (double*) Module1.@new(polygonVerticesBufferSize * sizeof(double));

            // 法線のバッファサイズ
            uint normalBufferSize = (uint)(totalSquareCount * 3);
            // Normals are stored per emitted vertex, three doubles each, in step with the
            // positions.
            m_normals = (double*) Module1.@new(normalBufferSize * sizeof(double));
            // 色のバッファサイズ
            uint colorsBufferSize = (uint)(totalSquareCount * 3);
            // Colours take three bytes per vertex, so the byte count needs no sizeof factor.
            m_colors = (byte*) Module1.@new(colorsBufferSize);

            uint texCoordsBufferSize = (uint)(totalSquareCount * 2);
            // Texture coordinates take two doubles per vertex.
            m_texCoords = (double*) Module1.@new(texCoordsBufferSize * sizeof(double));

            // Cells are visited row by row. A grid with fewer than two rows or columns produces no
            // triangles, and m_vertexCount stays 0.
            for(int height = 0; height < vertices.Height - 1; ++height)
            {
                for(int width = 0; width < vertices.Width - 1; ++width)
                {
                    // 1--2
                    // | /|
                    // |/ |
                    // 3--4
                    // である。A(1,2,3),B(4,3,2)の2面の三角形から成る。
                    int p1Height = height;
                    int p1Width = width;

                    int p2Height = height;
                    int p2Width = width + 1;

                    int p3Height = height + 1;
                    int p3Width = width;

                    int p4Height = height + 1;
                    int p4Width = width + 1;

                    // GetModelPoint gives the image pixel used for the height colour and texture
                    // lookup; GetVertex gives the 3D position. Both use the same grid index.
                    var p1d2Point = vertices.GetModelPoint(p1Width, p1Height);
                    var p3d2Point = vertices.GetModelPoint(p3Width, p3Height);
                    var p2d2Point = vertices.GetModelPoint(p2Width, p2Height);
                    var p4d2Point = vertices.GetModelPoint(p4Width, p4Height);

                    var p1 = vertices.GetVertex(p1Width, p1Height);
                    var p3 = vertices.GetVertex(p3Width, p3Height);
                    var p2 = vertices.GetVertex(p2Width, p2Height);
                    var p4 = vertices.GetVertex(p4Width, p4Height);

                    // A の描画
                    // P1
                    AddTriangleVertex(p1d2Point, p1, normals[p1Width, p1Height]);

                    // P2
                    AddTriangleVertex(p2d2Point, p2, normals[p2Width, p2Height]);

                    // P3
                    AddTriangleVertex(p3d2Point, p3, normals[p3Width, p3Height]);

                    // B の描画
                    // P4
                    AddTriangleVertex(p4d2Point, p4, normals[p4Width, p4Height]);

                    // P3
                    AddTriangleVertex(p3d2Point, p3, normals[p3Width, p3Height]);

                    // P2
                    AddTriangleVertex(p2d2Point, p2, normals[p2Width, p2Height]);
                }
            }
        }

        /// <summary>
        /// ポリゴンの頂点情報を追加
        /// </summary>
        /// <param name="d2Point">２次元での座標</param>
        /// <param name="vertex">頂点</param>
        /// <param name="normal">法線</param>
        private unsafe void AddTriangleVertex(Point d2Point, Point3D vertex,
            Point3D normal)
        {
            // The vertex count is the write cursor: three slots per vertex for position, normal
            // and colour, and two for texture coordinates. At vertex 5 these offsets are 15 and
            // 10.
            int index1 = this.m_vertexCount * 3;
            int index2 = this.m_vertexCount * 2;

            // The clipped height is used only to choose the colour; the stored position comes from
            // the vertex argument.
            int height = m_data.GetClippedHeight(d2Point.X, d2Point.Y);

            m_normals[index1] = normal.X;
            m_normals[index1 + 1] = normal.Y;
            m_normals[index1 + 2] = normal.Z;

            System.Drawing.Color color = m_data.GetColor(height);
            m_colors[index1] = color.R;
            m_colors[index1 + 1] = color.G;
            m_colors[index1 + 2] = color.B;

            // u runs left to right across the image width, and v is flipped so image row 0 maps to
            // v = 1. With ImageHeight 480, row 120 gives v = 0.75.
            double u = (double)d2Point.X / m_data.ModelData.ImageWidth;
            double v = (double)(m_data.ModelData.ImageHeight - d2Point.Y) /
                m_data.ModelData.ImageHeight;

            m_texCoords[index2] = u;
            m_texCoords[index2 + 1] = v;

            // Z is scaled by D3RatioZ, the same scaling the normals used; X and Y are stored as
            // given.
            vertex.Z = m_data.ApplicationData.D3RatioZ * vertex.Z;
            m_polygonVertices[index1] = vertex.X;
            m_polygonVertices[index1 + 1] = vertex.Y;
            m_polygonVertices[index1 + 2] = vertex.Z;

            // The count is incremented last so all four buffers for this vertex are written at the
            // same offset.
            ++m_vertexCount;
        }

        /// <summary>
        /// ライン用の頂点バッファを作成
        /// </summary>
        private unsafe void CreateLineBuffer()
        {
            // The line buffer depends on the wireframe visibility at construction; a hidden
            // direction adds neither space nor lines.
            ShapeVertices vertices = m_openGL.Vertices;
            m_lineVertexCount = 0;

            int lineCount = 0;
            // With both directions hidden, lineCount and m_lineVertexCount stay 0, so
            // DrawWireframe draws no lines.
            if(m_data.ApplicationData.WireframeData.XVisible == true)
            {                                                       // X方向のライン数
                // Each grid point counts as two line vertices per direction, more than the
                // (Width-1)*Height*2 that the X loop actually writes.
                lineCount = vertices.Width * vertices.Height * 2;   // 2 == 点の数
            }

            if(m_data.ApplicationData.WireframeData.YVisible == true)
            {
                // Y方向のライン数を足す
                lineCount += vertices.Width * vertices.Height * 2;
            }

            // 各座標圧同じ量用意する
            uint lineVerticesBufferSize = (uint)(lineCount * 3);
            // Positions and colours use the same element count, three per vertex: doubles for
            // positions, bytes for colours.
            m_lineVertices = (double*) Module1.@new(lineVerticesBufferSize * sizeof(double));
            m_lineColors = (byte*) Module1.@new(lineVerticesBufferSize);

            if(m_data.ApplicationData.WireframeData.XVisible == true)
            {
                // X方向の線情報を作成する
                for(int height = 0; height < vertices.Height; ++height)
                {
                    // Each row gives Width-1 segments joining horizontally adjacent points; the
                    // two AddLineVertex calls form one GL_LINES pair.
                    for(int width = 0; width < vertices.Width - 1; ++width)
                    {
                        Point p1 = vertices.GetModelPoint(width, height);
                        Point p2 = vertices.GetModelPoint(width + 1,
                            height);

                        AddLineVertex(p1);
                        AddLineVertex(p2);
                    }
                }
            }

            if(m_data.ApplicationData.WireframeData.YVisible == true)
            {
                //y方向の線情報を作成する
                for(int width = 0; width < vertices.Width; ++width)
                {
                    // Each column gives Height-1 vertical segments, again written as consecutive
                    // vertex pairs.
                    for(int height = 0; height < vertices.Height - 1; ++height)
                    {
                        Point p2 = vertices.GetModelPoint(width, height);
                        Point p1 = vertices.GetModelPoint(width,
                            height + 1);

                        AddLineVertex(p2);
                        AddLineVertex(p1);
                    }
                }
            }
        }

        /// <summary>
        /// ラインの頂点情報を追加
        /// </summary>
        private unsafe void AddLineVertex(Point point)
        {
            // Both line buffers use three slots per vertex at the same offset.
            int index = this.m_lineVertexCount * 3;

            // アウト処理
            int height = m_data.GetClippedHeight(point.X, point.Y);

            // The colour comes from the clipped height at this pixel, the same lookup the
            // triangles use.
            Color color = m_data.GetColor(height);
            m_lineColors[index] = color.R;
            m_lineColors[index + 1] = color.G;
            m_lineColors[index + 2] = color.B;

            // Unlike the triangles, line positions are rebuilt from the pixel and its clipped
            // height through ModelToD3, and then Z is scaled by D3RatioZ.
            var vertex = new Point3(point.X, point.Y, height);// 頂点
            var point3D = m_openGL.ModelToD3(vertex);
            point3D.Z = m_data.ApplicationData.D3RatioZ * point3D.Z;
            m_lineVertices[index] = point3D.X;
            m_lineVertices[index + 1] = point3D.Y;
            m_lineVertices[index + 2] = point3D.Z;

            ++m_lineVertexCount;
        }

        /// <summary>
        /// ポリゴンを描画
        /// </summary>
        private unsafe void DrawPolygon()
        {
            // The material is set to white before the textured, lit triangles are drawn.
            m_openGL.SetMaterialColor(Color.White);

            Module1.glEnable(GL_TEXTURE_2D);

            // Fill mode is set here because DrawWireframe switches polygon mode to lines and does
            // not switch it back.
            Module1.glPolygonMode(GL_FRONT_AND_BACK, GL_FILL);
            // The client arrays are read in parallel by index, so each one must hold m_vertexCount
            // entries in the same order.
            Module1.glEnableClientState(GL_VERTEX_ARRAY);
            Module1.glVertexPointer(3, GL_DOUBLE, 0, m_polygonVertices);

            Module1.glEnableClientState(GL_NORMAL_ARRAY);
            Module1.glNormalPointer(GL_DOUBLE, 0, m_normals);

            // Per-vertex colours are supplied only in Surface mode with VertexColor drawing; every
            // other mode leaves the colour array off.
            if(m_data.ApplicationData.D3DispMode ==
                DisplayMethods.Surface)
            {
                if(m_data.ApplicationData.SurfaceDrawingMethod ==
                    SurfaceDrawingMethods.VertexColor)
                {
                    Module1.glEnableClientState(GL_COLOR_ARRAY);
                    Module1.glColorPointer(3, GL_UNSIGNED_BYTE, 0, m_colors);
                }
            }

            Module1.glEnableClientState(GL_TEXTURE_COORD_ARRAY);
            Module1.glTexCoordPointer(2, GL_DOUBLE, 0, m_texCoords);

            try
            {
                // Vertices are drawn three at a time, giving (Width-1)*(Height-1)*2 triangles.
                Module1.glDrawArrays(GL_TRIANGLES, 0, m_vertexCount);
            }
            finally
            {
                // All four arrays are disabled, including the colour array when it was never
                // enabled, so none stays active for later drawing.
                Module1.glDisableClientState(GL_VERTEX_ARRAY);
                Module1.glDisableClientState(GL_NORMAL_ARRAY);
                Module1.glDisableClientState(GL_COLOR_ARRAY);
                Module1.glDisableClientState(GL_TEXTURE_COORD_ARRAY);
            }
        }

        /// <summary>
        /// ワイヤーフレーム描画
        /// </summary>
        private unsafe void DrawWireframe()
        {
            // Strict colour lighting is on while the lines are drawn and is turned off in finally.
            m_openGL.EnableStrictColorLight(true);
            // Line polygon mode and disabled texturing remain set after this method; DrawPolygon
            // restores fill mode and re-enables texturing itself.
            Module1.glPolygonMode(GL_FRONT_AND_BACK, GL_LINE);
            Module1.glDisable(GL_TEXTURE_2D);

            Module1.glEnableClientState(GL_VERTEX_ARRAY);
            Module1.glVertexPointer(3, GL_DOUBLE, 0, m_lineVertices);

            // Colours come from the byte buffer built together with the line positions, one RGB
            // triple per vertex.
            Module1.glEnableClientState(GL_COLOR_ARRAY);
            Module1.glColorPointer(3, GL_UNSIGNED_BYTE, 0, m_lineColors);

            try
            {
                // Each consecutive pair of stored vertices is drawn as one segment.
                Module1.glDrawArrays(GL_LINES, 0, m_lineVertexCount);
            }
            finally
            {
                Module1.glDisableClientState(GL_VERTEX_ARRAY);
                Module1.glDisableClientState(GL_COLOR_ARRAY);
                m_openGL.EnableStrictColorLight(false);
            }
        }
    }
}
