/*
 * Wraps the framed-text annotation base as a plain text item: Text and Color read and write the
 * base Annotation and ForeColor, and Size measures the current text in the current font.
 */
using System.Drawing;

namespace MiraTo.D2Model.Drawing
{
	/// <summary>
	/// 画像上に文字列を表示するクラス（D2Annotation の枠付き文字列で描く）
	/// </summary>
	public class D2Text : D2Annotation
	{
		public D2Text()
			: base(Point.Empty, string.Empty, new Font(FontFamily.GenericSansSerif, 9f))
		{
		}

		/// <summary>
		/// 表示する文字列
		/// </summary>
		public string Text
		{
			get { return Annotation; }
			set { Annotation = value; }
		}

		/// <summary>
		/// 文字色
		/// </summary>
		public Color Color
		{
			get { return ForeColor; }
			set { ForeColor = value; }
		}

		/// <summary>
		/// 現在の文字列とフォントから求めた表示サイズ
		/// </summary>
		public Size Size
		{
			// Each read creates and disposes a 1x1 bitmap and its Graphics just to measure, and
			// truncates fractions, so 40.7 by 13.9 gives 40 by 13.
			get
			{
				using (Bitmap image = new Bitmap(1, 1))
				using (Graphics graphics = Graphics.FromImage(image))
				{
					SizeF size = graphics.MeasureString(Text, Font);
					return new Size((int)size.Width, (int)size.Height);
				}
			}
		}
	}
}
