/*
 * Lets the user place a section profile line on a 2D viewer control in vertical, horizontal or
 * free mode, chosen from a context menu whose Click handlers set the mode, tick one item and apply
 * that mode's stored line. While dragging, a guide is drawn straight onto the window's device
 * context by complementing pixel colours, so drawing the same line again restores it. On release
 * the screen line goes through ScreenToModel, is kept in the mode's own field, and SetProfileRoi
 * writes it into both the shown D2Line and ApplicationData.SectionProfileRoi. Initialize attaches
 * the menu, builds default lines and picks the starting mode; Uninitialize detaches the menu and
 * removes the line model.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using MiraTo.D2Model.Drawing;
using MiraTo.D2Model.Roi;

namespace MiraTo.D3Viewer.Core
{
	#region SectionProfileOperation
	/// <summary>
	/// 断面プロファイルを処理するクラスです。
	/// </summary>
	[Obsolete]
	public class SectionProfileOperation : ID3ViewerControlOperation
	{
		#region Win32 API
		/// <summary>
		/// ウィンドウのデバイスコンテキストを取得します。
		/// </summary>
		[DllImport("user32.dll")]
		private static extern IntPtr GetDC( IntPtr hWnd );
		/// <summary>
		/// デバイスコンテキストを解放します。
		/// </summary>
		[DllImport("user32.dll")]
		private static extern int ReleaseDC( IntPtr hWnd, IntPtr hDC );
		/// <summary>
		/// ピクセルの色を取得します。
		/// </summary>
		[DllImport("gdi32.dll")]
		private static extern uint GetPixel( IntPtr hDC, int x, int y );
		/// <summary>
		/// ピクセルの色を設定します。
		/// </summary>
		[DllImport("gdi32.dll")]
		private static extern uint SetPixel( IntPtr hDC, int x, int y, uint color );
		#endregion Win32 API

		#region フィールド
		/// <summary>
		/// D2ビューコントロールです。
		/// </summary>
		private D2ViewerControl m_d2Control;
		/// <summary>
		/// D3ビューデータです。
		/// </summary>
		private D3ViewerData m_data;
		/// <summary>
		/// プロファイル線です。
		/// </summary>
		private D2Line m_profileLine;		
		/// <summary>
		/// マウスY座標にある垂直線のＲＯＩです。
		/// </summary>
		private LineRoi m_verticalRoi;
		/// <summary>
		/// マウスX座標にある水平線のＲＯＩです。
		/// </summary>
		private LineRoi m_horizontalRoi;
		/// <summary>
		/// フリー線のＲＯＩです。
		/// </summary>
		private LineRoi m_freeRoi;
		/// <summary>
		/// 自由に線を移動する際の始点座標です。
		/// </summary>
		private Point m_start;
		/// <summary>
		/// プロファイル線の種類です。
		/// </summary>
		private SectionProfileDrawMode m_mode;
		/// <summary>
		/// ガイドを表示させるための線のＲＯＩです。
		/// </summary>
		private LineRoi m_guideRoi;
		/// <summary>
		/// マウスがドラッギング中かを取得します。
		/// </summary>
		private bool m_dragging;
		/// <summary>
		/// コンテキストメニューです。
		/// </summary>
		private ContextMenu m_menu;
		/// <summary>
		/// 垂直線メニューです。
		/// </summary>
		private MenuItem m_mniVertical;
		/// <summary>
		/// 水平線メニューです。
		/// </summary>
		private MenuItem m_mniHorizontal;
		/// <summary>
		/// フリー線メニューです。
		/// </summary>
		private MenuItem m_mniFree;
		#endregion フィールド

		#region コンストラクタ
		/// <summary>
		/// 指定した D2 ビューコントロールで断面プロファイル線を操作します。
		/// </summary>
		/// <param name="d2Control">D2ビューコントロール (データを設定したもの)</param>
		public SectionProfileOperation( D2ViewerControl d2Control )
		{
			// m_data may be null here; the menu handlers then skip SetProfileRoi, which
			// dereferences it.
			m_d2Control = d2Control;
			m_data = d2Control.D3ViewerData;
			m_profileLine = new D2Line();
			m_mniVertical = new MenuItem( "Vertical", new EventHandler( mniVertical_Click ) );
			m_mniHorizontal = new MenuItem( "Horizontal", new EventHandler( mniHorizontal_Click ) );
			m_mniFree = new MenuItem( "Free", new EventHandler( mniFree_Click ) );
			// The menu items are created once, so their Checked states carry over between
			// Initialize calls.
			m_menu = new ContextMenu( new MenuItem[] { m_mniVertical, m_mniHorizontal, m_mniFree } );
		}
		#endregion コンストラクタ

		#region メソッド

		#region 継承されたメソッド
		/// <summary>
		/// 初期化時の処理を行います。
		/// </summary>
		public virtual void Initialize()
		{
			// コンテキストを追加します。
			m_d2Control.ContextMenu = m_menu;

			// Read again so that data assigned to the control after construction is used.
			m_data = m_d2Control.D3ViewerData;
			m_dragging = false;
			
			// Starting empty keeps the first DrawGuideLine from inverting a line that was never
			// drawn.
			m_guideRoi = LineRoi.Empty;

			// 垂直線を作成します
			LineRoi verticalGuideRoi = new LineRoi( m_d2Control.Width / 2, 0, 
				m_d2Control.Width / 2, m_d2Control.Height );
			// The default vertical line runs through the screen centre, e.g. (320, 0) to (320,
			// 480) on a 640 × 480 control, converted to model coordinates.
			LineRoi verticalRoi = m_d2Control.ScreenToModel( verticalGuideRoi );
			m_verticalRoi = verticalRoi;

			// 水平線を作成します
			LineRoi horizontalGuideRoi = new LineRoi( 0, m_d2Control.Height / 2, 
				m_d2Control.Width, m_d2Control.Height / 2 );
			// The horizontal default likewise crosses the screen centre before conversion.
			LineRoi horizontalRoi = m_d2Control.ScreenToModel( horizontalGuideRoi );
			m_horizontalRoi = horizontalRoi;
			
			// 表示されていたプロファイル線をそのまま表示させます。
			if( m_data != null )
			{
				// フリー線を作成します
				LineRoi freeGuideRoi = new LineRoi( 0, 0, 
					m_data.ModelData.ImageWidth, m_data.ModelData.ImageHeight );
				// The default free line is already in image coordinates, corner to corner of the
				// image, so it gets no ScreenToModel conversion.
				LineRoi freeRoi = freeGuideRoi;
				m_freeRoi = freeRoi;

				LineRoi profileRoi = m_data.ApplicationData.SectionProfileRoi;
				// Any stored line reopens in free mode, whichever mode set it, because
				// SetProfileRoi stores every mode's line in this same property.
				if( profileRoi.IsEmpty == false )
				{
					freeRoi = m_data.ApplicationData.SectionProfileRoi;
					m_freeRoi = freeRoi;

					// PerformClick raises Click, so mniFree_Click sets the mode and checks and,
					// with m_data non-null, fills m_profileLine before it is added below.
					m_mniFree.PerformClick();
				}
				else
				{
					m_mniVertical.PerformClick();
				}
			}	
			else
			{
				// Without data vertical mode is chosen but SetProfileRoi is skipped, so the line
				// model is added with no ROI set here.
				m_mniVertical.PerformClick();
			}

			// プロファイル線の表示モデルを生成します。			
			m_d2Control.D2ModelManager.Add( m_profileLine );
		}

		/// <summary>
		/// 終了時の処理を行います。
		/// </summary>
		public virtual void Uninitialize()
		{
			// コンテキストを削除します。
			m_d2Control.ContextMenu = null;
			
			// プロファイル線の表示モデルを除去します。			
			m_d2Control.D2ModelManager.Remove( m_profileLine );
		}


		/// <summary>
		/// マウスを押下した時の処理を行います。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">マウス情報</param>
		public virtual void MouseDown( object sender, MouseEventArgs e )
		{
			// 左ボタンがクリックされた時のみ処理する
			if( ( e.Button & MouseButtons.Left ) != 0 )
			{
				// マウスのある線を表示します。

				if( m_mode == SectionProfileDrawMode.Free )
				{
					// In free mode every left press starts a new line from the press point, with
					// no hit test.
					Point p = new Point( e.X, e.Y );
					m_start = p;
					m_dragging = true;
				}
				else
				{
					// Vertical and horizontal drags start only when the press lands within
					// OnLineMargin pixels of the current line.
					Point p = new Point( e.X, e.Y );

					// ドラッグ操作を開始します。
					if( IsOnLine( p ) )
					{
						m_dragging = true;
					}
				}
			}
		}

		/// <summary>
		/// マウスボタンを離した時の処理を行います。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">マウス情報</param>
		public virtual void MouseUp( object sender, MouseEventArgs e )
		{
			// ドラッグ操作を終了した時にプロファイル線を設定します
			if( m_dragging )
			{
				// Each case rebuilds the final line from the release point in screen coordinates,
				// converts it, stores it for its mode and applies it.
				switch( m_mode )
				{
					// 垂直線の場合はマウスのX座標をガイド垂直線に設定します
					case SectionProfileDrawMode.Vertical:
					{
						// 垂直線にロードをセットします
						LineRoi guide = new LineRoi( e.X, 0, e.X, m_d2Control.Height );
						// Only the release X matters; the line spans the full control height.
						LineRoi roi2 = m_d2Control.ScreenToModel( guide );
						m_verticalRoi = roi2;

						SetProfileRoi(m_verticalRoi);
						
						break;
					}
					// 水平線の場合はマウスのY座標をガイド垂直線に設定します
					case SectionProfileDrawMode.Horizontal:
					{
						// 水平線にロードをセットします
						LineRoi guide = new LineRoi( 0, e.Y, m_d2Control.Width, e.Y );
						LineRoi roi2 = m_d2Control.ScreenToModel( guide );
						m_horizontalRoi = roi2;

						SetProfileRoi(m_horizontalRoi);

						break;
					}
					// フリー線の場合はガイド垂直線の始点と終点をマウスドラッグして移動させます。
					case SectionProfileDrawMode.Free:
					{						
						// ドラッグした位置を終点に設定します
						LineRoi guide = new LineRoi( m_start.X, m_start.Y, e.X, e.Y );
						// m_start is in client coordinates like the release point, so both ends
						// convert together; pressing and releasing at one point gives a
						// zero-length line.
						LineRoi roi2 = m_d2Control.ScreenToModel( guide );
						m_freeRoi = roi2;

						SetProfileRoi(m_freeRoi);

						break;
					}
				}
				// ドラッグ操作を中止します。
				m_dragging = false;
				
				// ガイドを見えなくします
				LineRoi emptyRoi = LineRoi.Empty;
				// With the guide forgotten, the next drag's first DrawGuideLine draws without
				// erasing.
				m_guideRoi = emptyRoi;
			}
		}

		/// <summary>
		/// マウスを移動している時の処理を行います。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">マウス情報</param>
		public virtual void MouseMove( object sender, MouseEventArgs e )
		{
			// ドラッグ操作中のみ実施する
			if( m_dragging )
			{
				// Each move erases the previous guide and draws the new one through DrawGuideLine.
				switch( m_mode )
				{
					// 垂直線の場合はマウスのX座標をガイド垂直線に設定します
					case SectionProfileDrawMode.Vertical:
					{
						// ガイド垂直線をマウスX座標に描画します
						LineRoi roi = new LineRoi( e.X, 0, e.X, m_d2Control.Height );
						DrawGuideLine( roi );

						break;
					}
					// 水平線の場合はマウスのY座標をガイド垂直線に設定します
					case SectionProfileDrawMode.Horizontal:
					{
						// ガイド垂直線をマウスY座標に描画します
						LineRoi roi = new LineRoi( 0, e.Y, m_d2Control.Width, e.Y );
						DrawGuideLine( roi );						

						break;
					}
					// フリー線の場合はガイド垂直線の始点と終点をマウスドラッグして移動させます。
					case SectionProfileDrawMode.Free:
					{						
						// ドラッグした位置を終点に設定し移動させます
						LineRoi roi = new LineRoi( m_start.X, m_start.Y, e.X, e.Y );
						DrawGuideLine( roi );

						break;
					}
				}
			}

			// カーソルをロード線状にあるか確認し、操作できるかをユーザに呈示します
			Point endPoint = new Point( e.X, e.Y );
			// This runs whether or not a drag is active; in free mode IsOnLine is always false, so
			// the hand cursor never shows.
			if( IsOnLine( endPoint ) )
			{
				Cursor.Current = Cursors.Hand;
			}
		}

		/// <summary>
		/// マウスホイールを回転したした時の処理を行います。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">マウス情報</param>
		public virtual void MouseWheel( object sender, MouseEventArgs e )
		{
			// 操作しません。
		}
		#endregion 継承されたメソッド		

		#region メニュー操作処理
		/// <summary>
		/// 垂直線メニューをクリックした時の処理を行います。
		/// </summary>
		/// <param name="sender">垂直線メニュー</param>
		/// <param name="e">イベント情報</param>
		private void mniVertical_Click(object sender, System.EventArgs e)
		{
			// プロファイル線の種類を垂直線に変更します
			m_mode = SectionProfileDrawMode.Vertical;
			// Switching mode cancels any drag under way.
			m_dragging = false;
			
			// ガイドを見えなくします
			LineRoi emptyRoi = LineRoi.Empty;
			m_guideRoi = emptyRoi;

			// Exactly one menu item is ticked after each handler.
			m_mniVertical.Checked = true;
			m_mniHorizontal.Checked = false;
			m_mniFree.Checked = false;

			// 線データがある場合はプロファイル線を垂直線に設定します。			
			if( m_data != null )
			{
				// SetProfileRoi reads m_data.ApplicationData, so it is called only when data
				// exists.
				SetProfileRoi( m_verticalRoi );
			}
		}

		/// <summary>
		/// 水平線メニューをクリックした時の処理を行います。
		/// </summary>
		/// <param name="sender">水平線メニュー</param>
		/// <param name="e">イベント情報</param>
		private void mniHorizontal_Click(object sender, System.EventArgs e)
		{
			// プロファイル線の種類を水平線に変更します
			m_mode = SectionProfileDrawMode.Horizontal;
			m_dragging = false;
			
			// ガイドを見えなくします
			LineRoi emptyRoi = LineRoi.Empty;
			m_guideRoi = emptyRoi;

			m_mniVertical.Checked = false;
			m_mniHorizontal.Checked = true;
			m_mniFree.Checked = false;

			// 線データがある場合はプロファイル線を水平線に設定します。			
			if( m_data != null )
			{
				// Applies the last horizontal line: the screen-centre default from Initialize or
				// the last one dragged.
				SetProfileRoi( m_horizontalRoi );
			}
		}

		/// <summary>
		/// フリー線メニューをクリックした時の処理を行います。
		/// </summary>
		/// <param name="sender">フリー線メニュー</param>
		/// <param name="e">イベント情報</param>
		private void mniFree_Click(object sender, System.EventArgs e)
		{
			// プロファイル線の種類をフリー線に変更します
			m_mode = SectionProfileDrawMode.Free;
			m_dragging = false;
			
			// ガイドを見えなくします
			LineRoi emptyRoi = LineRoi.Empty;
			m_guideRoi = emptyRoi;

			m_mniVertical.Checked = false;
			m_mniHorizontal.Checked = false;
			m_mniFree.Checked = true;

			// 線データがある場合はプロファイル線をフリー線に設定します。			
			if( m_data != null )
			{
				// Applies the last free line: the image diagonal, the restored stored line, or the
				// last one dragged.
				SetProfileRoi( m_freeRoi );
			}
		}
		#endregion メニュー操作処理
				
		#region 描画処理
		/// <summary>
		/// ガイド垂直線を描画します。
		/// </summary>
		/// <param name="roi">ガイドのＲＯＩ</param>
		private void DrawGuideLine( LineRoi roi )
		{
			// 前回位置を消去します
			if( m_guideRoi.IsEmpty == false )
			{
				// Complementing the old line's pixels a second time returns their original
				// colours, which erases it.
				DrawInvertLine( m_guideRoi );
			}
			
			// 新しい位置に線を描画します。
			DrawInvertLine( roi );
			// Kept so the next call can erase this line.
			m_guideRoi = roi;
		}
		
		/// <summary>
		/// 線を正反転で描画します。
		/// </summary>
		/// <param name="roi">線のＲＯＩ</param>
		private void DrawInvertLine( LineRoi roi )
		{
			// 更新領域を更新します
			IntPtr wndHandle = m_d2Control.Handle;
			IntPtr hWnd = wndHandle;
			// This GetDC is paired with the ReleaseDC at the end of the method.
			IntPtr hDC = GetDC(hWnd);
			// When Width exceeds Height the line is walked one pixel per X column, otherwise one
			// per Y row, with the other coordinate taken from the line equation.
			if( roi.Width > roi.Height )
			{
				// 方向を導出します
				int step = 1;
				// step follows the direction from Start to End so the != loop test reaches End.
				if( roi.Start.X > roi.End.X )
				{
					step = -1;
				}
				
				// 線を描くことで点切れが発生します
				// なぜなら1ピクセル毎にインシリアルに描いているから。
				// point y = ax + b (a = (ye - ys) / (xe - xs), b = ys - xs * a)
				double a = (double)( roi.End.Y - roi.Start.Y ) / (double)( roi.End.X - roi.Start.X );
				// Start (10, 20) and End (110, 70) give a = 0.5 and b = 20 - 10 × 0.5 = 15, so
				// column 60 maps to row (int)(30 + 15) = 45.
				double b = roi.Start.Y - roi.Start.X * a;
				// The loop stops before End.X, so the end column itself is not inverted.
				for( int i=roi.Start.X; i!=roi.End.X; i+=step )
				{
					// The cast truncates toward zero.
					int y = (int)( i * a + b );
					uint pixel = GetPixel( hDC, i, y );
					// GetPixel returns a COLORREF of the form 0x00BBGGRR; subtracting from
					// 0xFFFFFF complements each byte without borrow, e.g. 0x00102030 becomes
					// 0x00EFDFCF, and doing it twice gives back the original.
					SetPixel( hDC, i, y, ( 0xffffffu - pixel ) );
				}
			}
			else
			{
				int step = 1;
				if( roi.Start.Y > roi.End.Y )
				{
					step = -1;
				}				
				
				// point x = ay + b (a = (xe - xs) / (ye - ys), b = xs - ys * a)
				double a = (double)( roi.End.X - roi.Start.X ) / (double)( roi.End.Y - roi.Start.Y );
				// If Start equals End, a is 0.0 / 0.0 = NaN in either branch, but neither loop
				// runs because its start already equals its end.
				double b = roi.Start.X - roi.Start.Y * a;
				for( int i=roi.Start.Y; i!=roi.End.Y; i+=step )
				{
					int x = (int)( i * a + b );
					uint pixel = GetPixel( hDC, x, i );
					SetPixel( hDC, x, i, (0xffffffu - pixel) );
				}
			}

			// Released even when no pixel was drawn.
			ReleaseDC( hWnd, hDC );
		}

		/// <summary>
		/// ポイントを反転表示させます。
		/// </summary>
		/// <param name="hDC">デバイスコンテキクストハンドル</param>
		/// <param name="x">X座標</param>
		/// <param name="y">Y座標</param>
		private void InvertPixel( IntPtr hDC, int x, int y )
		{
			// 面積を反転させるための色を取得します。
			uint pixel = GetPixel( hDC, x, y );
			
			// 白からカラー値を引くと補色ができます。
			SetPixel( hDC, x, y, ( 0xffffffu - pixel ) );
		}
		#endregion 描画処理
		
		#region 当たり判定
		/// <summary>
		/// 十字線の上にあるか判断をします。
		/// </summary>
		/// <param name="point">判断する座標</param>
		/// <returns>線の上にあればtrue、そうでなければfalse</returns>
		private bool IsOnLine(Point point)
		{
			// Only vertical and horizontal lines can be hit; free mode always returns false.
			switch( m_mode )
			{
				case SectionProfileDrawMode.Vertical:
				{
					Point linePoint = m_verticalRoi.Start;
					Point newPoint = m_d2Control.ModelToScreen( linePoint );
					// Only the X distance to the line's start, mapped back to screen, is tested
					// and must be under 5, so a line at screen X 200 accepts cursor X 196 to 204.
					return System.Math.Abs( point.X - newPoint.X ) < SectionProfileConstants.OnLineMargin ? true : false;
				}
				case SectionProfileDrawMode.Horizontal:
				{
					Point linePoint = m_horizontalRoi.Start;
					Point newPoint = m_d2Control.ModelToScreen( linePoint );
					
					// The horizontal line uses the same test on Y.
					return System.Math.Abs( point.Y - newPoint.Y ) < SectionProfileConstants.OnLineMargin ? true : false;
				}
				default:
				{
					return false;
				}
			}
		}
		#endregion 当たり判定
		
		#region プロファイル線操作
		/// <summary>
		/// プロファイル線の情報を更新し再描画をします。
		/// </summary>
		/// <param name="roi">新しい線</param>
		private void SetProfileRoi( LineRoi roi )
		{
			// プロファイル線の色を設定します。
			Color color = m_data.ApplicationData.SectionProfileColor;
			// m_data must be non-null here.
			m_profileLine.Color = color;
			m_profileLine.Roi = roi;
			// Initialize restores this shared value on its next call.
			m_data.ApplicationData.SectionProfileRoi = roi;
		}
		#endregion プロファイル線操作
		
		#endregion メソッド
	}
	#endregion SectionProfileOperation
}
