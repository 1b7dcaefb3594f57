/*
 * Spins the model at a steady rate from a WinForms timer, and every mouse event is ignored.
 * Initialize starts a 50 ms timer. Each tick rotates the control's ModelView by the three speeds,
 * scaled to one tick, but only while the control is Ready. Uninitialize detaches the handler and
 * stops the timer. The speeds can change at any time through the properties and take effect on the
 * next tick.
 */
using System;
using System.Windows.Forms;

namespace MiraTo.D3Viewer.Core {
    /// <summary>
    /// Summary description for AutoRotateOperation.
    /// </summary>
    public class AutoRotateOperation : ID3ViewerControlOperation {
        private ID3ViewerControl m_control;

        private double m_speedX = 0;
        private double m_speedY = 0;
        private double m_speedZ = 0;
        private double m_cameraZ;
        private Timer  m_timer;
        public AutoRotateOperation(ID3ViewerControl control) {
            this.m_control = control;
        }

        public virtual void Initialize() {
            // Initialize must run before Uninitialize, because the timer is created only here.
            this.m_timer          = new Timer();
            this.m_timer.Interval = 50;
            this.m_timer.Enabled  = true;
            this.m_timer.Tick    += new EventHandler(timer_Tick);
        }

        public virtual void Uninitialize() {
            // Removing a fresh delegate works because delegates compare equal when their target
            // and method match.
            this.m_timer.Tick   -= new EventHandler(timer_Tick);
            this.m_timer.Enabled = false;
        }

        #region Utility

        public double SpeedX {
            get { return m_speedX; }
            set { m_speedX = value; }
        }
        public double SpeedY {
            get { return m_speedY; }
            set { m_speedY = value; }
        }
        public double SpeedZ {
            get { return m_speedZ; }
            set { m_speedZ = value; }
        }

        #endregion
        #region MouseEventHandlers
        public virtual void MouseDown(object sender, MouseEventArgs e) {
            //noop
        }
        public virtual void MouseUp(object sender, MouseEventArgs e) {
            //noop
        }
        public virtual void MouseMove(object sender, MouseEventArgs e) {
            //noop
        }
        public virtual void MouseWheel(object sender, MouseEventArgs e) {
            //noop
        }
        #endregion
        #region Events Handler

        void timer_Tick(object sender, EventArgs e) {
            // Ticks that arrive while the control is not Ready are dropped, not queued.
            if (m_control.Ready) {
                // Each speed is a per-second amount, and 50/1000 gives the share for one 50 ms
                // tick. For example, SpeedX 90 rotates by 4.5 on each tick.
                this.m_control.ModelView.Rotate(this.m_speedX * 50d / 1000d, this.m_speedY * 50d / 1000d, this.m_speedZ * 50d / 1000d);
            }
        }
        #endregion
    }
}
