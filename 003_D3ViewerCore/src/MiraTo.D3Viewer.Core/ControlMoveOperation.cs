/*
 * Lets the user move or resize a WinForms control by dragging it with the left button. MouseDown
 * records the press point in client coordinates and the control's size, then picks a DragMode from
 * the border band the press landed in. MouseMove applies that mode on each left-button move and
 * refreshes the cursor on every move. MouseUp leaves the mode as it is, and the next press chooses
 * again. Resizing needs AllowResize and moving needs AllowMove, and Initialize and Uninitialize do
 * nothing, so the host must route the mouse events itself.
 */
using System.Windows.Forms;
using System.Drawing;

namespace MiraTo.D3Viewer.Core {
    /// <summary>
    /// Summary description for ControlMoveOperation.
    /// </summary>
    public class ControlMoveOperation : ID3ViewerControlOperation {
        private Control m_control;
        private bool m_allowMove = true;
        private bool m_allowResize = true;

        /// <summary>
        /// Chosen on a left-button press and read by MouseMove. None makes drags do nothing.
        /// </summary>
        private DragMode m_dragMode = DragMode.None;
        /// <summary>
        /// The press point, in the control's own client coordinates rather than the parent's.
        /// </summary>
        private Point m_startLocation;
        /// <summary>
        /// The size at press time. Drags on the right and bottom edges size from this value, not
        /// from the live size.
        /// </summary>
        private Size m_startSize;

        public ControlMoveOperation(Control control) {
            this.m_control = control;
        }

        #region Initialize and Uninitialize
        public virtual void Initialize() {
            // noop
        }

        public virtual void Uninitialize() {
            // noop
        }
        #endregion

        public bool AllowMove {
            set { m_allowMove = value; }
            get { return m_allowMove; }
        }

        public bool AllowResize {
            set { m_allowResize = value; }
            get { return m_allowResize; }
        }

        #region MouseEventHandlers
        public virtual void MouseDown(object sender, MouseEventArgs e) {
            // Only a press that includes the left button starts a drag. Other presses keep the
            // previous mode.
            if ((e.Button & MouseButtons.Left) != 0) {
                m_startLocation = new Point(e.X, e.Y);
                m_startSize = new Size(m_control.Width, m_control.Height);

                int top = e.Y;
                int left = e.X;
                // Distances from each edge. With ResizeWidth 5 and a 200x150 control, a press at
                // (3,148) has left 3 and bottom 2, so it lands in the bottom-left corner.
                int right = m_control.Width - e.X;
                int bottom = m_control.Height - e.Y;

                m_dragMode = DragMode.None;
                // Corners are tested before single edges, so a press inside two bands resizes
                // both. On a tiny control that puts the point near every edge, the top-left case
                // wins because it is tested first.
                if (left <= D2ViewerConstants.ResizeWidth && top <= D2ViewerConstants.ResizeWidth && m_allowResize) {
                    m_dragMode = DragMode.SizeTopLeft;
                } else if (left <= D2ViewerConstants.ResizeWidth && bottom <= D2ViewerConstants.ResizeWidth && m_allowResize) {
                    m_dragMode = DragMode.SizeBottomLeft;
                } else if (right <= D2ViewerConstants.ResizeWidth && top <= D2ViewerConstants.ResizeWidth && m_allowResize) {
                    m_dragMode = DragMode.SizeTopRight;
                } else if (right <= D2ViewerConstants.ResizeWidth && bottom <= D2ViewerConstants.ResizeWidth && m_allowResize) {
                    m_dragMode = DragMode.SizeBottomRight;
                } else if (left <= D2ViewerConstants.ResizeWidth && m_allowResize) {
                    m_dragMode = DragMode.SizeLeft;
                } else if (right <= D2ViewerConstants.ResizeWidth && m_allowResize) {
                    m_dragMode = DragMode.SizeRight;
                } else if (top <= D2ViewerConstants.ResizeWidth && m_allowResize) {
                    m_dragMode = DragMode.SizeTop;
                } else if (bottom <= D2ViewerConstants.ResizeWidth && m_allowResize) {
                    m_dragMode = DragMode.SizeBottom;
                } else if (m_allowMove) {
                    m_dragMode = DragMode.Move;
                }
                SetCursor(new Point(e.X, e.Y));
            }
        }
        public virtual void MouseUp(object sender, MouseEventArgs e) {
            //noop
        }
        public virtual void MouseMove(object sender, MouseEventArgs e) {
            if ((e.Button & MouseButtons.Left) != 0) {
                switch (m_dragMode) {
                    case DragMode.None:
                        break;
                    case DragMode.Move: {
                        // Keeps the press point under the pointer, because the new Left is Left +
                        // (e.X - start.X). For example, Left 100, a press at x 20 and a move at x
                        // 30 give Left 110. The next e.X is then measured against the moved
                        // control.
                        int moveX = m_control.Left - m_startLocation.X;
                        int moveY = m_control.Top - m_startLocation.Y;

                        m_control.Left = e.X + moveX;
                        m_control.Top = e.Y + moveY;
                        break;
                    }
                    case DragMode.SizeTopLeft: {
                        // Left and top follow the pointer as in Move, while the width shrinks by
                        // the same amount (Width + start.X - e.X). Dragging 10 px right therefore
                        // narrows the control by 10 and keeps the right edge fixed.
                        int leftDelta = m_control.Left - m_startLocation.X;
                        int topDelta = m_control.Top - m_startLocation.Y;
                        int rightDelta = m_control.Width - e.X;
                        int bottomDelta = m_control.Height - e.Y;

                        m_control.Left = e.X + leftDelta;
                        m_control.Width = m_startLocation.X + rightDelta;
                        m_control.Top = e.Y + topDelta;
                        m_control.Height = m_startLocation.Y + bottomDelta;
                        break;
                    }
                    case DragMode.SizeBottomLeft: {
                        int leftDelta = m_control.Left - m_startLocation.X;
                        int rightDelta = m_control.Width - e.X;
                        // The bottom edge uses the saved size, Height = e.Y + (startHeight -
                        // start.Y), so the gap between the pointer and the bottom edge stays as it
                        // was at the press.
                        int bottomDelta = m_startSize.Height - m_startLocation.Y;
                        m_control.Left = e.X + leftDelta;
                        m_control.Width = m_startLocation.X + rightDelta;
                        m_control.Height = e.Y + bottomDelta;
                        break;
                    }
                    case DragMode.SizeTopRight: {
                        int widthDelta = m_startSize.Width - m_startLocation.X;
                        int topDelta = m_control.Top - m_startLocation.Y;
                        int bottomDelta = m_control.Height - e.Y;
                        m_control.Width = e.X + widthDelta;
                        m_control.Top = e.Y + topDelta;
                        m_control.Height = m_startLocation.Y + bottomDelta;
                        break;
                    }
                    case DragMode.SizeBottomRight: {
                        // Both edges come only from the saved size and the press point. A press at
                        // (195,145) on a 200x150 control gives deltas of 5 and 5, so a pointer at
                        // (215,165) sets the size to 220x170.
                        int widthDelta = m_startSize.Width - m_startLocation.X;
                        int heightDelta = m_startSize.Height - m_startLocation.Y;
                        m_control.Width = e.X + widthDelta;
                        m_control.Height = e.Y + heightDelta;
                        break;
                    }
                    case DragMode.SizeLeft: {
                        int leftDelta = m_control.Left - m_startLocation.X;
                        int rightDelta = m_control.Width - e.X;
                        m_control.Left = e.X + leftDelta;
                        m_control.Width = m_startLocation.X + rightDelta;
                        break;
                    }
                    case DragMode.SizeTop: {
                        int topDelta = m_control.Top - m_startLocation.Y;
                        int bottomDelta = m_control.Height - e.Y;
                        m_control.Top = e.Y + topDelta;
                        m_control.Height = m_startLocation.Y + bottomDelta;
                        break;
                    }
                    case DragMode.SizeRight: {
                        int widthDelta = m_startSize.Width - m_startLocation.X;
                        m_control.Width = e.X + widthDelta;
                        break;
                    }
                    case DragMode.SizeBottom: {
                        int heightDelta = m_startSize.Height - m_startLocation.Y;
                        m_control.Height = e.Y + heightDelta;
                        break;
                    }
                }
            }
            // The cursor is refreshed on every move, even with no button held, so hovering shows
            // what a press would do.
            SetCursor(new Point(e.X, e.Y));
        }
        public virtual void MouseWheel(object sender, MouseEventArgs e) {
            // noop
        }

        /// <summary>
        /// Repeats MouseDown's band tests in the same order, so the cursor shown matches the mode a
        /// press at that point would pick. Corners get the diagonal sizing cursors, edges the
        /// horizontal or vertical ones, and the interior the four-way cursor. When no branch
        /// matches, the cursor is left unchanged.
        /// </summary>
        private void SetCursor(Point mouse) {
            int top = mouse.Y;
            int left = mouse.X;
            int right = m_control.Width - mouse.X;
            int bottom = m_control.Height - mouse.Y;

            if (left <= D2ViewerConstants.ResizeWidth && top <= D2ViewerConstants.ResizeWidth && m_allowResize) {
                Cursor.Current = Cursors.SizeNWSE;
            } else if (left <= D2ViewerConstants.ResizeWidth && bottom <= D2ViewerConstants.ResizeWidth && m_allowResize) {
                Cursor.Current = Cursors.SizeNESW;
            } else if (right <= D2ViewerConstants.ResizeWidth && top <= D2ViewerConstants.ResizeWidth && m_allowResize) {
                Cursor.Current = Cursors.SizeNESW;
            } else if (right <= D2ViewerConstants.ResizeWidth && bottom <= D2ViewerConstants.ResizeWidth && m_allowResize) {
                Cursor.Current = Cursors.SizeNWSE;
            } else if ((left <= D2ViewerConstants.ResizeWidth || right <= D2ViewerConstants.ResizeWidth) && m_allowResize) {
                Cursor.Current = Cursors.SizeWE;
            } else if ((top <= D2ViewerConstants.ResizeWidth || bottom <= D2ViewerConstants.ResizeWidth) && m_allowResize) {
                Cursor.Current = Cursors.SizeNS;
            } else if (m_allowMove) {
                Cursor.Current = Cursors.SizeAll;
            }
        }
        #endregion
    }
}
