/*
 * Reads Dib pixels through the raw bit buffer: GetPixel reads a single point, GetSectionData
 * builds a sampled line profile from it, and InvertScanDirection swaps rows in place to flip the
 * image top to bottom.
 */
namespace MiraTo.D3Viewer.Core
{
    using System;

    /// <summary>
    /// DIBの種類
    /// </summary>
    internal enum DIBType
    {
        Gray = 0,
        Draw = 1,
        GrayDeep = 3,
        RGBDeep = 4
    }

    public partial class Dib
    {
        #region 画素アクセス

        // 指定位置(左上原点)の画素値を取得する
        public unsafe int GetPixel(int x, int y, Plane plane)
        {
            return PeepPixel((sbyte*)m_pDibBits.ToPointer(), x, y, (int)plane);
        }

        // 始点から終点までの線分上の画素値(Rプレーン)を取得する
        internal SectionData GetSectionData(int x1, int y1, int x2, int y2)
        {
            int dx = x2 - x1;
            int dy = y2 - y1;
            // One sample per step along the longer axis, with both endpoints included; the flag
            // records whether x is that axis.
            int count = Math.Max(Math.Abs(dx), Math.Abs(dy)) + 1;
            SectionData sectionData = new SectionData(count, Math.Abs(dx) >= Math.Abs(dy));
            for (int i = 0; i < count; i++)
            {
                // The count == 1 guard avoids dividing by zero when both ends coincide; Math.Round
                // rounds halves to even, so from (0,0) to (4,2) y runs 0, 0, 1, 2, 2.
                int x = (count == 1) ? x1 : x1 + (int)Math.Round((double)dx * i / (count - 1));
                int y = (count == 1) ? y1 : y1 + (int)Math.Round((double)dy * i / (count - 1));
                x = GetValidExist(x, m_size.Width - 1);
                y = GetValidExist(y, m_size.Height - 1);
                sectionData.SetData(i, GetPixel(x, y, Plane.R), x, y);
            }
            return sectionData;
        }

        // 走査方向(上下)を反転する
        public unsafe void InvertScanDirection()
        {
            // Rows are addressed as back-to-back runs of this many bytes; with an odd height the
            // middle row stays where it is.
            int line = m_size.Width * m_iBytes * m_iRGBPlane;
            byte[] buffer = new byte[line];
            byte* p = (byte*)m_pDibBits.ToPointer();
            for (int y = 0; y < m_size.Height / 2; y++)
            {
                byte* top = p + line * y;
                byte* bottom = p + line * (m_size.Height - y - 1);
                for (int i = 0; i < line; i++)
                {
                    buffer[i] = top[i];
                    top[i] = bottom[i];
                    bottom[i] = buffer[i];
                }
            }
        }

        #endregion
    }
}
