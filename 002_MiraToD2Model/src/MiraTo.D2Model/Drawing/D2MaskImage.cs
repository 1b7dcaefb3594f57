/*
 * Overlays a mask bitmap on the image in a single colour with adjustable opacity. The mask is
 * scaled into a working ARGB bitmap of the drawing size, and pixels of TransparencyColor are made
 * transparent. The result is drawn at the mask's own size through an ImageAttributes colour matrix
 * built from Color and Transparency. Setting either property rebuilds that matrix at once unless
 * BeginUpdate is in effect, in which case EndUpdate rebuilds it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace MiraTo.D2Model.Drawing
{
	/// <summary>
	/// 指定した領域をマスク表示するクラス
	/// </summary>
	public class D2MaskImage : ID2Model , IDisposable
	{
		private bool enabled = true;
		private Bitmap bmpMask;
		/// <summary>
		/// Empty by default, and Draw does nothing until a colour is set.
		/// </summary>
		private Color color = Color.Empty;// 指定がない限り、マスクを描かない
		/// <summary>
		/// Percent; the default 100 gives alpha 0, so the mask stays invisible until this is
		/// lowered.
		/// </summary>
		private int iTransparency = 100;

		private Bitmap drawingImage; // 作図用作業画像
		private Color transColor = Color.Black;

		// 属性
		private ImageAttributes imageAttr = new ImageAttributes();

		/// <summary>
		/// True between BeginUpdate and EndUpdate.
		/// </summary>
		private bool bUpdate = false;// True:更新停止中

		public D2MaskImage(Size _drawingSize)
		{
			drawingImage = new Bitmap(_drawingSize.Width, _drawingSize.Height , PixelFormat.Format32bppArgb);
		}
		
		#region IDisposable メンバ

		public void Dispose()
		{
			DisposeMaskBitmap();
			DisposeImageAttr();
			if (drawingImage != null)
			{
				drawingImage.Dispose();
				drawingImage = null;
			}
		}

		#endregion

		/// <summary>
		/// 有効フラグ
		/// </summary>
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
		/// <summary>
		/// マスク画像のビットマップ。
		/// マスクを描く場合は、このプロパティに描く。
		/// </summary>
		public Bitmap MaskBitmap
		{
			set
			{
				// The value is cloned before the old bitmap is disposed, so the caller keeps
				// ownership of the bitmap it passed, and this object disposes only its own clone.
				Bitmap bmpNew = (value != null) ? (Bitmap) value.Clone() : null;
				DisposeMaskBitmap();
				bmpMask = bmpNew;
			}
			get
			{
				return bmpMask;
			}
		}
		/// <summary>
		/// 描画時の色
		/// 同時に、アルファ値として 100 - 透明度(%)が設定される。
		/// </summary>
		public Color Color
		{
			get { return color; }
			set
			{
				 color = value;
				 if (!bUpdate)
				 {
					SetImageAttr();
				 }
			}
		}
		/// <summary>
		/// 透明度 (%) (Colorのアルファ値にも影響がある)
		/// </summary>
		public int Transparency
		{
			get 
			{
				return iTransparency;
			}
			set 
			{ 
				iTransparency = value;
				if (!bUpdate)
				{
					SetImageAttr();
				}
			}
		}
		/// <summary>
		/// 透明色
		/// </summary>
		public Color TransparencyColor
		{
			get { return transColor; }
			set { transColor = value; }
		}

		#region ID2Model メンバ

		public void Draw(Graphics g, Rectangle clipRect)
		{
			if (bmpMask == null || color == Color.Empty)
				return;
			
			using (Graphics g2 = Graphics.FromImage(drawingImage))
			{
				g2.DrawImage(bmpMask, 
					new Rectangle(0, 0, drawingImage.Width, drawingImage.Height),
					0 , 0, bmpMask.Width , bmpMask.Height, 
					GraphicsUnit.Pixel);
			}
			// Black by default, so black mask pixels stay see-through and only other pixels are
			// tinted.
			drawingImage.MakeTransparent(TransparencyColor);

			g.DrawImage(drawingImage, 
				new Rectangle(0, 0 , bmpMask.Width , bmpMask.Height ),//マスク全体が描画対象
				0, 0, drawingImage.Width, drawingImage.Height,
				GraphicsUnit.Pixel, imageAttr);
		}	
		#endregion

		public void BeginUpdate()
		{
			bUpdate = true;
		}
		public void EndUpdate()
		{
			bUpdate = false;
			this.SetImageAttr();
		}
		// イメージの描画属性の設定
		// 色指定は、ColorMatrixを使用
		// 要素 M00、M11、M22 に各赤、緑、青値を設定する
		// 数値は、0～1.0 の範囲で設定する
		// ColorMatrix の詳細は、MSDNを参照
		private void SetImageAttr()
		{
			DisposeImageAttr();
			imageAttr = new ImageAttributes();
			// The matrix multiplies each channel by the colour's fraction: with Color (255,0,0)
			// and Transparency 30, a white mask pixel becomes red at alpha 0.7.
			float fR = (float) color.R / 255.0f;//１６進2桁なので 255.0fで割る
			float fG = (float) color.G / 255.0f;
			float fB = (float) color.B / 255.0f;
			float fA = (float) (100 - iTransparency) / 100.0f;

			// ユーザが透明度をスケールバーで設定するために、
			// fA ==> 0.0fで画が見えなくなって、
			// fA ==> 1.0fで画が濃く見えるように作らないといけず、
			// 順序を転倒させないといけない。

			ColorMatrix mat = new ColorMatrix();
			mat.Matrix00 = fR;
			mat.Matrix11 = fG;
			mat.Matrix22 = fB;
			mat.Matrix33 = fA;
			mat.Matrix44 = 1.0f;
			imageAttr.SetColorMatrix(mat);
		}

		private void DisposeMaskBitmap()
		{
			if (bmpMask != null)
			{
				bmpMask.Dispose();
				bmpMask = null;
			}
		}
		private void DisposeImageAttr()
		{
			if (imageAttr != null)
			{
				imageAttr.Dispose();
				imageAttr = null;
			}
		}
	}
}
