/*
 * Turns mouse input on the viewer into camera changes on the control's ModelView. A left drag
 * moves the view along z with vertical mouse movement, and a right drag rotates it. Releasing the
 * right button with Ctrl held sets a spin speed that a 50 ms timer applies on every tick until the
 * next right press. Initialize must run before Uninitialize, because it creates the timer that
 * Uninitialize stops. Every handler does nothing until the control reports Ready.
 */
using System;
using System.Windows.Forms;

namespace MiraTo.D3Viewer.Core
{
    public class DefaultD3ViewerControlOperation : ID3ViewerControlOperation
    {
        private ID3ViewerControl m_control;
        /// <summary>
        /// Press position, used for the total drag distance when a spin is set.
        /// </summary>
        private int m_startX;
        private int m_startY;
        /// <summary>
        /// Last mouse position, used for incremental movement during a drag.
        /// </summary>
        private int m_oldX;
        private int m_oldY;
        /// <summary>
        /// Spin applied on each timer tick; both zero means no spin.
        /// </summary>
        private double m_angleX;
        private double m_angleY;
        private double m_cameraZ;
        private System.Windows.Forms.Timer m_timer;
        private OperationMode m_mode;

        public DefaultD3ViewerControlOperation(ID3ViewerControl control)
        {
            m_angleX = 0.0;
            m_angleY = 0.0;
            m_mode = OperationMode.None;
            m_control = control;
        }

        public virtual void Initialize()
        {
            m_timer = new Timer();
            m_timer.Interval = 50;
            m_timer.Enabled = true;
            m_timer.Tick += new EventHandler(timer_Tick);
        }

        public virtual void Uninitialize()
        {
            // Unadvise event
            m_timer.Enabled = false;
            m_timer.Tick -= new EventHandler(timer_Tick);
        }

        /// <summary>
        /// A left press starts translation only while no spin is running; a right press stops any
        /// spin and starts rotation.
        /// </summary>
        public virtual void MouseDown(object sender, MouseEventArgs e)
        {
            if (m_control.Ready == true)
            {
                m_startX = e.X;
                m_startY = e.Y;

                m_oldX = e.X;
                m_oldY = e.Y;

                if (e.Button == MouseButtons.Left)
                {
                    if (m_angleX == 0.0 && m_angleY == 0.0)
                    {
                        m_mode = OperationMode.Translate;
                    }
                }

                else if (e.Button == MouseButtons.Right)
                {
                    m_angleX = 0.0;
                    m_angleY = 0.0;
                    m_mode = OperationMode.Rotate;
                }
            }
        }

        public virtual void MouseUp(object sender, MouseEventArgs e)
        {
            if (m_control.Ready == true)
            {
                Control control = (Control)sender;

                // Example: dragging 100 px right on a 400 px wide surface gives m_angleX =
                // ContinueRotateXRatio × 100 / 400, applied on every tick.
                if (m_mode == OperationMode.Rotate && (Control.ModifierKeys & Keys.Control) != 0)
                {
                    int deltaX = e.X - m_startX;
                    int deltaY = e.Y - m_startY;
                    double angleX = D3ViewerConstants.ContinueRotateXRatio * deltaX;
                    m_angleX = angleX / control.Width;
                    double angleY = D3ViewerConstants.ContinueRotateYRatio * deltaY;
                    m_angleY = angleY / control.Height;
                }
                m_mode = OperationMode.None;
            }            
        }
               
        public virtual void MouseMove(object sender, MouseEventArgs e)
        {
            if (m_control.Ready == true)
            {
                Control control = (Control)sender;

                if (m_mode == OperationMode.Translate)
                {
                    int dy = e.Y - m_oldY;

                    m_control.ModelView.Translate(0, 0, D3ViewerConstants.TranslateRatio * dy / control.Height);
                    m_oldY = e.Y;
                }

                if (m_mode == OperationMode.Rotate)
                {
                    int dx = e.X - m_oldX;
                    int dy = e.Y - m_oldY;

                    // Vertical movement feeds the first rotation argument and horizontal movement
                    // the second; timer_Tick passes the spin values in the same order.
                    m_control.ModelView.Rotate(D3ViewerConstants.RotateXRatio * dy / control.Height, D3ViewerConstants.RotateYRatio * dx / control.Width);
                    m_oldX = e.X;
                    m_oldY = e.Y;
                }
            }
        }

        public virtual void MouseWheel(object sender, MouseEventArgs e)
        {
            // do nothing
        }
        
        private void timer_Tick(object sender, EventArgs e)
        {
            if (m_control.Ready == true)
            {
                if (m_angleX != 0.0 || m_angleY != 0.0)
                {
                    m_control.ModelView.Rotate(m_angleY, m_angleX);
                }
            }
        }

        public void SuppressFinalization()
        {
            GC.SuppressFinalize(this);
        }
    }
}
