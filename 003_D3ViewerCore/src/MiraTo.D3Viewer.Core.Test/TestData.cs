using System;
using System.Drawing;
using System.Windows.Forms;

namespace MiraTo.D3Viewer.Core.Test
{
    /// <summary>
    /// Height maps and forms that the tests make for themselves.
    /// </summary>
    internal static class TestData
    {
        /// <summary>A dome: highest in the middle, 0 at the corners.</summary>
        public static int Dome(int x, int y, int width, int height)
        {
            // These are offsets from the centre, scaled by the size. For a 100x100 map the corner
            // gives dx = dy = -0.495, the sum of squares is 0.49, and the height is 65535*0.02 =
            // 1310. The centre gives 65535.
            double dx = (x - (width - 1) / 2.0) / width;
            double dy = (y - (height - 1) / 2.0) / height;
            return (int)(65535 * Math.Max(0.0, 1.0 - 2.0 * (dx * dx + dy * dy)));
        }

        /// <summary>A D3ViewerData holding a dome, 1 um per pixel and 1 nm per height step;
        /// withImages adds a green texture and a brightness image that grows from left to right.</summary>
        public static unsafe D3ViewerData MakeData(int width, int height, bool withImages)
        {
            Dib texture = null;
            Dib brightness = null;
            if (withImages)
            {
                brightness = new Dib(width, height, ImageTypes.RGB24);
                byte* b = (byte*)brightness.DibBits.ToPointer();
                for (int i = 0; i < width * height; i++)
                {
                    // Grey rises from 0 in the left column to 255*(width-1)/width in the right
                    // column. Multiplying before dividing keeps integer division from collapsing
                    // every value to 0.
                    b[i * 3] = b[i * 3 + 1] = b[i * 3 + 2] = (byte)(255 * (i % width) / width);
                }
                texture = new Dib(width, height, ImageTypes.RGB24);
                byte* t = (byte*)texture.DibBits.ToPointer();
                for (int i = 0; i < width * height; i++)
                {
                    t[i * 3] = 0;
                    t[i * 3 + 1] = 200;
                    t[i * 3 + 2] = 0;
                }
            }
            D3ViewerData data = new D3ViewerData(new Size(width, height), texture, brightness, new Size(0, 0), true);
            ushort* p = (ushort*)data.ModelData.HeightData.Data.ToPointer();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Rows are stored bottom-up: row y goes to buffer row height-1-y, so y=0 is
                    // the last row in memory.
                    p[width * (height - 1 - y) + x] = (ushort)Dome(x, y, width, height);
                }
            }
            data.ModelData.RealSizePerPixX = 1.0;
            data.ModelData.RealSizePerPixY = 1.0;
            data.ModelData.CalibrationUnit = "um";
            data.ModelData.GCalibration = 0.001;
            data.ModelData.GCalibrationUnit = "nm";
            // EndUpdate comes only after every calibration field has been set.
            data.EndUpdate();
            return data;
        }

        /// <summary>Shows a D3ViewerControl holding the data in a form, as the program does.</summary>
        public static Form ShowControl(D3ViewerData data, out D3ViewerControl control)
        {
            Form form = new Form();
            form.ClientSize = new Size(240, 200);
            control = new D3ViewerControl();
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            control.SetData(data);
            // Lets the form handle its pending messages, so the control has shown the data before
            // a test reads it.
            Application.DoEvents();
            return form;
        }

        /// <summary>How many pixels of two images differ.</summary>
        public static int CountDifferentPixels(Bitmap a, Bitmap b)
        {
            int count = 0;
            // Only the overlapping area is compared. Pixels outside the smaller image are never
            // counted.
            for (int y = 0; y < Math.Min(a.Height, b.Height); y++)
            {
                for (int x = 0; x < Math.Min(a.Width, b.Width); x++)
                {
                    if (a.GetPixel(x, y).ToArgb() != b.GetPixel(x, y).ToArgb())
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }
}
