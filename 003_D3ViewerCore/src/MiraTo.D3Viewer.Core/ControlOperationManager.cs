/*
 * Routes the mouse events of one Windows Forms control to whichever ID3ViewerControlOperation is
 * current. SetControl moves the four mouse subscriptions from the previous control to the new one.
 * SetOperation swaps the operation, calling Uninitialize on the old one before Initialize on the
 * new one. Each handler passes the original sender and arguments through unchanged and does
 * nothing while no operation is set.
 */
namespace MiraTo.D3Viewer.Core {
    using System.Windows.Forms;

    public class ControlOperationManager {
        private Control m_control;
        private ID3ViewerControlOperation m_operation;

        public ControlOperationManager(Control control) {
            this.SetControl(control);
        }

        public void SetControl(Control control) {
            // Unsubscribing with freshly created delegates works because delegate equality
            // compares the target and the method. A null control skips both steps and leaves
            // nothing hooked.
            if (this.m_control != null) {
                this.m_control.MouseDown -= new MouseEventHandler(this.MouseDown);
                this.m_control.MouseUp -= new MouseEventHandler(this.MouseUp);
                this.m_control.MouseMove -= new MouseEventHandler(this.MouseMove);
                this.m_control.MouseWheel -= new MouseEventHandler(this.MouseWheel);
                this.m_control = null;
            }
            this.m_control = control;
            if (control != null) {
                this.m_control.MouseDown += new MouseEventHandler(this.MouseDown);
                this.m_control.MouseUp += new MouseEventHandler(this.MouseUp);
                this.m_control.MouseMove += new MouseEventHandler(this.MouseMove);
                this.m_control.MouseWheel += new MouseEventHandler(this.MouseWheel);
            }
        }

        /// <summary>
        /// Passing the operation that is already set still runs Uninitialize and then Initialize on
        /// it.
        /// </summary>
        public void SetOperation(ID3ViewerControlOperation operation) {
            if (this.m_operation != null) {
                this.m_operation.Uninitialize();
            }
            this.m_operation = operation;
            if (operation != null) {
                operation.Initialize();
            }
        }

        /// <summary>
        /// Initialize and Uninitialize rerun the current operation's hooks without changing the
        /// operation; D2ViewerControl calls Initialize each time its data is set.
        /// </summary>
        public void Initialize() {
            if (this.m_operation != null) {
                this.m_operation.Initialize();
            }
        }

        public void Uninitialize() {
            if (this.m_operation != null) {
                this.m_operation.Uninitialize();
            }
        }

        private void MouseDown(object sender, MouseEventArgs e) {
            if (this.m_operation != null) {
                this.m_operation.MouseDown(sender, e);
            }
        }

        private void MouseUp(object sender, MouseEventArgs e) {
            if (this.m_operation != null) {
                this.m_operation.MouseUp(sender, e);
            }
        }

        private void MouseMove(object sender, MouseEventArgs e) {
            if (this.m_operation != null) {
                this.m_operation.MouseMove(sender, e);
            }
        }

        private void MouseWheel(object sender, MouseEventArgs e) {
            if (this.m_operation != null) {
                this.m_operation.MouseWheel(sender, e);
            }
        }
    }
}
