/*
 * Lets another thread push texture, brightness and height images into the viewer's model. The
 * public Set overloads copy each non-null source buffer into a new Dib on the calling thread,
 * optionally flipping its scan direction. They then queue the private Set on the control's thread
 * with BeginInvoke. That method copies the Dib bits into the model's existing buffers, disposes
 * the temporary Dibs, calls EndUpdate on the model data and renders.
 */
using System;

namespace MiraTo.D3Viewer.Core
{
    public class D3ViewerThreadsafeFacade
    {
        private D3ViewerControl m_control;

        public D3ViewerThreadsafeFacade(D3ViewerControl control)
        {
            m_control = control;
        }

        /// <summary>
        /// Runs on the control's thread. A Dib is copied only when the model already has a matching
        /// target; otherwise it is just disposed. EndUpdate and Render run even when nothing was
        /// copied.
        /// </summary>
        private void Set(Dib dibTexture, Dib dibBrightness, Dib dibHeight)
        {
            int width = m_control.D3ViewerData.ModelData.ImageWidth;
            int height = m_control.D3ViewerData.ModelData.ImageHeight;
            IntPtr pHeight;
            IntPtr pBrightness;

            if ((dibTexture != null) && (m_control.D3ViewerData.ModelData.DibTexture != null))
            {
                IntPtr pTexture = dibTexture.DibBits;
                CopyDibBuffer(m_control.D3ViewerData.ModelData.DibTexture.DibBits, pTexture, height * width * 3);
            }

            if ((dibBrightness != null) && (m_control.D3ViewerData.ModelData.DibBrightness != null))
            {
                pBrightness = dibBrightness.DibBits;
                CopyDibBuffer(m_control.D3ViewerData.ModelData.DibBrightness.DibBits, pBrightness, height * width * 3);
            }

            if ((dibHeight != null) && (m_control.D3ViewerData.ModelData.HeightData != null))
            {
                pHeight = dibHeight.DibBits;
                CopyDibBuffer(m_control.D3ViewerData.ModelData.HeightData.Data, pHeight, height * width * 2);
            }

            if (dibTexture != null)
            {
                dibTexture.Dispose();
            }

            if (dibBrightness != null)
            {
                dibBrightness.Dispose();
            }

            if (dibHeight != null)
            {
                dibHeight.Dispose();
            }

            m_control.D3ViewerData.ModelData.EndUpdate();

            m_control.Render();
        }

        /// <summary>
        /// A zero pointer skips that image. Sizes come from the model's ImageWidth and ImageHeight:
        /// texture and brightness take width × height × 3 bytes and height data width × height × 2;
        /// for 640 × 480 that is 921,600 and 614,400 bytes. The caller's buffers are read only
        /// before this method returns, because they are copied before the call is queued.
        /// BeginInvoke requires the control's handle to exist.
        /// </summary>
        public void Set(IntPtr pTexture, bool invertTextureScan, IntPtr pBrightness, bool invertBrightnessScan, IntPtr pHeight, bool invertHeightScan)
        {
            Dib dibTexture = null;
            Dib dibBrightness = null;
            Dib dibHeight = null;

            int width = m_control.D3ViewerData.ModelData.ImageWidth;
            int height = m_control.D3ViewerData.ModelData.ImageHeight;

            if (pTexture != new IntPtr(0))
            {
                dibTexture = new Dib(width, height, ImageTypes.RGB24);
                CopyDibBuffer(dibTexture.DibBits, pTexture, height * width * 3);

                if (invertTextureScan == true)
                {
                    dibTexture.InvertScanDirection();
                }
            }

            if (pBrightness != new IntPtr(0))
            {
                dibBrightness = new Dib(width, height, ImageTypes.RGB24);
                CopyDibBuffer(dibBrightness.DibBits, pBrightness, height * width * 3);

                if (invertBrightnessScan == true)
                {
                    dibBrightness.InvertScanDirection();
                }
            }

            if (pHeight != new IntPtr(0))
            {
                dibHeight = new Dib(width, height, ImageTypes.Gray16);
                CopyDibBuffer(dibHeight.DibBits, pHeight, height * width * 2);

                if (invertHeightScan == true)
                {
                    dibHeight.InvertScanDirection();
                }
            }

            // The update is queued and this method returns at once, so the model changes later, on
            // the control's thread.
            CopyImageDelegate copyImageDelegate = new CopyImageDelegate(Set);
            m_control.BeginInvoke(copyImageDelegate, new object[] { dibTexture, dibBrightness, dibHeight });
        }

        public void Set(IntPtr pTexture, IntPtr pBrightness, IntPtr pHeight)
        {
            Set(pTexture, false, pBrightness, false, pHeight, false);
        }

        public void SetTextureAndHeight(IntPtr pTexture, IntPtr pHeight)
        {
            IntPtr pBrightness = new IntPtr(0);

            Set(pTexture, false, pBrightness, false, pHeight, false);
        }

        public void SetTextureAndHeight(IntPtr pTexture, bool invertTextureScan, IntPtr pHeight, bool invertHeightScan)
        {
            IntPtr pBrightness = new IntPtr(0);

            Set(pTexture, invertTextureScan, pBrightness, false, pHeight, invertHeightScan);
        }

        /// <summary>
        /// Copies size bytes from pSrc to pDest one byte at a time; the destination is the first
        /// argument. A size of 0 copies nothing.
        /// </summary>
        private static unsafe void CopyDibBuffer(IntPtr pDest, IntPtr pSrc, int size)
        {
            byte* lpSource = (byte*)pSrc.ToPointer();
            byte* lpDestination = (byte*)pDest.ToPointer();

            for (int i = 0; i < size; i++)
                lpDestination[i] = lpSource[i];
        }
    }
}
