/*
 * Defines a mouse event argument that also carries image coordinates, and a double-buffered
 * picture box. The picture box maps between display and image coordinates using the owner's view
 * size and the model's image size. While the owner is not stopping painting, it draws the base
 * image and then lets the owner draw its 2D model. The background is never erased, and exceptions
 * during painting are written to the console and swallowed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;
using MiraTo.D2Model;
using MiraTo.D2Model.Roi;
using MiraTo.D3Viewer.Core.Utility;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>画像座標を持つマウスイベントの引数です。</summary>
	public class D2MouseEventArgs : MouseEventArgs
	{
		private int m_iImageX;
		private int m_iImageY;

		public D2MouseEventArgs(MouseEventArgs src, int iImageX, int iImageY)
			: base(src.Button, src.Clicks, src.X, src.Y, src.Delta)
		{
			m_iImageX = iImageX;
			m_iImageY = iImageY;
		}
		public int ImageX
		{
			get { return m_iImageX; }
		}
		public int ImageY
		{
			get { return m_iImageY; }
		}
	}

	class PictureBox2DControl : PictureBox
	{
		private D2ViewerControl m_pOwner;

		public PictureBox2DControl()
		{
			m_pOwner = null;

			//ダブルバッファを有効
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
		}
		public D2ViewerControl Owner
		{
			get { return m_pOwner; }
			set { m_pOwner = value; }
		}

		/// <summary>画像座標(0-Width, 0-Height)から表示座標(0-画面横幅,0-画面縦幅)に変換する</summary>
		public Point ModelToScreen(Point point)
		{
			// ModelToScreen needs Owner and its data to be set; it has no null check, unlike
			// ScreenToModel.
			Size size = m_pOwner.ImageViewSize;
			// モデルの画像座標(X,Y)をコントロールのスクリーン座標(X,Y)に変換する
			CoordinateScaleConverter converter = new CoordinateScaleConverter(0, m_pOwner.D3ViewerData.ModelData.ImageWidth,
				0, m_pOwner.D3ViewerData.ModelData.ImageHeight, 0, size.Width, 0, size.Height);

			return converter.Convert(point);
		}
		/// <summary>表示座標(0-画面横幅,0-画面縦幅)から画像座標(0-Width, 0-Height)に変換するし、範囲はみ出してたら直す</summary>
		public Point ScreenToModel(Point point)
		{
			D2ViewerControl viewer = m_pOwner;
			if (viewer == null)
			{
				return Point.Empty;
			}
			int iImageW = m_pOwner.D3ViewerData.ModelData.ImageWidth;
			int iImageH = m_pOwner.D3ViewerData.ModelData.ImageHeight;
			// コントロールのスクリーン座標(X,Y)をモデルの画像座標(X,Y)に変換する
			Point modelPoint;
			{
				Size size = m_pOwner.ImageViewSize;
				// The converter uses the same ranges as ModelToScreen with source and target
				// swapped.
				CoordinateScaleConverter converter = new CoordinateScaleConverter(0, size.Width, 0, size.Height, 0, iImageW, 0, iImageH);
				modelPoint = converter.Convert(point);
			}
			// FocusRectが範囲の外に行かないようにする
			if (modelPoint.X < 0)
			{
				modelPoint.X = 0;
			}
			if (modelPoint.X >= iImageW)
			{
				modelPoint.X = iImageW - 1;
			}
			if (modelPoint.Y < 0)
			{
				modelPoint.Y = 0;
			}
			if (modelPoint.Y >= iImageH)
			{
				modelPoint.Y = iImageH - 1;
			}
			return modelPoint;
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			try
			{
				if (!m_pOwner.IsStopPainting)
				{
					base.OnPaint(pe);

					// The owner's model is drawn only when an image is set.
					if (Image != null)
					{
						// 2Dのモデルを書く
						m_pOwner?.Draw2DModel(pe);
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}
		}

		/// <summary>背景を描画しない</summary>
		protected override void OnPaintBackground(PaintEventArgs pEvent)
		{
			// 何もしない
		}

		#region DebugString
		protected void DebugStart(string str)
		{
		}
		protected void DebugEnd()
		{
		}
		protected void DebugWriteLine(string str)
		{
		}
		#endregion
	}
}
