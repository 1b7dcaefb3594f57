/*
 * Forwards mouse events from the picture box, and wheel events from the viewer control, to the
 * operation object that is currently set, after converting positions to image coordinates.
 * SetOperation uninitializes the previous operation before initializing the new one, so only the
 * latest one receives events. Initialize and Uninitialize repeat those calls on the current
 * operation. With no operation set, every event is ignored.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MiraTo.D3Viewer.Core
{
	// 2Dコントロールのマウスイベントの管理クラス
	//    受け取ったウィンドウのマウスイベントをマウスオペレーションに渡す

	class D2ControlOperationManager
	{
		private PictureBox2DControl m_pictureBox;
		/// <summary>操作対象であるコントロールを取得する</summary>
		private D2ViewerControl m_control;

		private ID2ViewerControlOperation m_operation;

		public D2ControlOperationManager(D2ViewerControl control, PictureBox2DControl pictureBox)
		{
			m_control = control;
			m_pictureBox = pictureBox;

			m_pictureBox.MouseDown += MouseDown;
			m_pictureBox.MouseUp += MouseUp;
			m_pictureBox.MouseMove += MouseMove;
			m_control.MouseWheel += MouseWheel;
			m_pictureBox.MouseEnter += MouseEnter;
			m_pictureBox.MouseLeave += MouseLeave;
		}

		// 指定したマウスオペレーションをセットする
		public void SetOperation(ID2ViewerControlOperation operation)
		{
			m_operation?.Uninitialize();
			m_operation = operation;
			operation?.Initialize();
		}

		public void Initialize()
		{
			m_operation?.Initialize();
		}
		public void Uninitialize()
		{
			m_operation?.Uninitialize();
		}

		private void MouseDown(object sender, MouseEventArgs e)
		{
			if (m_operation != null)
			{
				// ScreenToModel clamps the result into the image, so operations receive in-range
				// coordinates even when the pointer is outside the image.
				Point p1 = new Point(e.X, e.Y);
				Point p2 = m_pictureBox.ScreenToModel(p1);
				D2MouseEventArgs e2 = new D2MouseEventArgs(e, p2.X, p2.Y);
				m_operation.MouseDownOnModel(sender, e2);
			}
		}

		private void MouseUp(object sender, MouseEventArgs e)
		{
			if (m_operation != null)
			{
				Point p1 = new Point(e.X, e.Y);
				Point p2 = m_pictureBox.ScreenToModel(p1);
				D2MouseEventArgs e2 = new D2MouseEventArgs(e, p2.X, p2.Y);

				m_operation.MouseUpOnModel(sender, e2);
			}
		}

		private void MouseMove(object sender, MouseEventArgs e)
		{
			if (m_operation != null)
			{
				Point p1 = new Point(e.X, e.Y);
				Point p2 = m_pictureBox.ScreenToModel(p1);
				D2MouseEventArgs e2 = new D2MouseEventArgs(e, p2.X, p2.Y);

				m_operation.MouseMoveOnModel(sender, e2);
			}
		}

		private void MouseWheel(object sender, MouseEventArgs e)
		{
			if (m_operation != null)
			{
				// The wheel event comes from the owning control rather than the picture box, so
				// its position is shifted by the scroll offset first. AutoScrollPosition is
				// negative when the view is scrolled: for example, X -100 with e.X 50 gives 150.
				Point p1 = m_control.AutoScrollPosition;
				Size scroll = new Size(p1);
				Point p2 = new Point(e.X, e.Y);
				Point p3 = p2 - scroll;
				Point p4 = m_pictureBox.ScreenToModel(p3);
				D2MouseEventArgs e2 = new D2MouseEventArgs(e, p4.X, p4.Y);

				m_operation.MouseWheelOnModel(sender, e2);
			}
		}

		private void MouseEnter(object sender, EventArgs e)
		{
			if (m_operation != null)
			{
				// The operation receives EventArgs.Empty instead of the original arguments.
				m_operation.MouseEnterOnModel(sender, EventArgs.Empty);
			}
		}

		private void MouseLeave(object sender, EventArgs e)
		{
			if (m_operation != null)
			{
				m_operation.MouseLeaveOnModel(sender, EventArgs.Empty);
			}
		}
	}
}
