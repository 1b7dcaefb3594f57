/*
 * Turns mouse input on a 3D viewer control into ModelView changes: a left drag rotates by each
 * move's pixel delta, a right drag pans by a fixed fraction of the control size, moving with Shift
 * held and no drag shifts along Z, and the wheel rescales the eye distance through
 * D3ViewerControl. Releasing a left drag with Ctrl held sets a spin rate from the whole drag, and
 * a 50 ms timer created in Initialize keeps applying it until the next left press. Every handler
 * does nothing while the control is not Ready.
 */
using System.Windows.Forms;
using System;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>
	/// 3Dを操作するクラスです。
	/// </summary>
	public class V2D3ViewerControlOperation : ID3ViewerControlOperation
	{
		#region 定数(クラス)

		/// <summary>
		/// テーブル上で回転する時のX座標のコントロール側稼動幅の倍率です。
		/// </summary>
		private static double RotateXRatio = 2.4; 
		/// <summary>
		/// テーブル上で回転する時のY座標のコントロール側稼動幅の倍率です。
		/// </summary>
		private static double RotateYRatio = 2.4; 

		/// <summary>
		/// 残像で回転する時のX座標のコントロール側稼動幅の倍率です。
		/// </summary>
		private static double ContinueRotateXRatio = 3;
		/// <summary>
		/// 残像で回転する時のY座標のコントロール側稼動幅の倍率です。
		/// </summary>
		private static double ContinueRotateYRatio = 3;
		
		/// <summary>
		/// 平行移動する時のX座標のコントロール側稼動幅に対しての倍率です。
		/// </summary>
		private static double TranslateXRatio = 2; 
		/// <summary>
		/// 平行移動する時のY座標のコントロール側稼動幅に対しての倍率です。
		/// </summary>
		private static double TranslateYRatio = 2; 
		
		/// <summary>
		/// Zスケーリングのコントロール側稼動幅に対しての倍率です。
		/// </summary>
		private static double MoveScaleRatio = 3; 
		/// <summary>
		/// ホイール操作に対してのスケーリング倍率です。
		/// </summary>
		private static double WheelScaleRatio = 0.001;
		#endregion 定数(クラス)

		#region 定数

		/// <summary>
		/// タイマーの間隔です。
		/// </summary>
		private const int TimerInterval = 50;
		#endregion 定数

		#region フィールド
		
		/// <summary>
		/// D3ビューコントロールです。
		/// </summary>
		private ID3ViewerControl m_control;
		
		/// <summary>
		/// マウスダウン時のX座標です。
		/// </summary>
		private int m_startX;	
		/// <summary>
		/// マウスダウン時のY座標です。
		/// </summary>
		private int m_startY;	
		/// <summary>
		/// 前回記録したマウスのX座標です。
		/// </summary>
		private int m_oldX;
		/// <summary>
		/// 前回記録したマウスのY座標です。
		/// </summary>
		private int m_oldY;
		
		/// <summary>
		/// テーブルをX方向に回転する時の角度です。
		/// </summary>
		private double m_angleX;
		/// <summary>
		/// テーブルをY方向に回転する時の角度です。
		/// </summary>
		private double m_angleY;

		/// <summary>
		/// テーブルを移動中かを取得します。
		/// </summary>
		private bool m_isRotate;

		/// <summary>
		/// テーブルを平行移動中かを取得します。
		/// </summary>
		private bool m_isTranslate;

		/// <summary>
		/// テーブルを再描画させるためのタイマーです。
		/// </summary>
		private Timer m_timRotate;

		/// <summary>
		/// 回転する軸です。
		/// </summary>
		private D3RotateAxis m_rotateAxis;
		#endregion フィールド

		#region コンストラクタ
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="control">D3ビューコントロール</param>
		public V2D3ViewerControlOperation( ID3ViewerControl control )
		{
			m_angleX = 0.0;
			m_angleY = 0.0;

			m_isRotate = false;
			
			m_control = control;

			m_rotateAxis = D3RotateAxis.Free;
		}
		#endregion コンストラクタ

		#region プロパティ

		/// <summary>
		/// 回転軸を設定または取得します。
		/// </summary>
		public D3RotateAxis RotateAxis
		{
			get { return m_rotateAxis; }
			set { m_rotateAxis = value; }
		}
		#endregion プロパティ
		
		#region 継承されたメソッド
		/// <summary>
		/// 初期化時の処理を行います。
		/// </summary>
		public virtual void Initialize()
		{
			m_angleX = 0.0;
			m_angleY = 0.0;

			m_isRotate = false;
			m_isTranslate = false;

			// Initialize must run before Uninitialize, which disables and unhooks this timer; its
			// Tick runs on the UI thread.
			m_timRotate = new Timer();
			m_timRotate.Interval = TimerInterval;
			m_timRotate.Enabled = true;
			m_timRotate.Tick += new EventHandler(timRotate_Tick);
		}

		/// <summary>
		/// 終了時の処理を行います。
		/// </summary>
		public virtual void Uninitialize()
		{
			m_timRotate.Enabled = false;
			// A new delegate to the same method compares equal, so this removes the handler added
			// in Initialize.
			m_timRotate.Tick -= new EventHandler(timRotate_Tick);
		}

		/// <summary>
		/// マウスを押下した時の処理を行います。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">マウス情報</param>
		public virtual void MouseDown( object sender, MouseEventArgs e )
		{
			if( m_control.Ready )
			{
				// マウスダウンした時点ではどの操作かわからないので覚える程度
				m_startX = e.X;
				// The press point is kept for the Ctrl spin computed in MouseUp.
				m_startY = e.Y;

				m_oldX = e.X;
				m_oldY = e.Y;
				
				// Buttons are compared exactly, so a press with both left and right held starts
				// neither rotation nor panning.
				if( e.Button == MouseButtons.Left )
				{
					// A new left press stops any spin from an earlier Ctrl release.
					m_angleX = 0.0;
					m_angleY = 0.0;
					
					// マウスの比例操作状態にします。
					m_isRotate = true;
				}
				else if( e.Button == MouseButtons.Right )
				{
					// マウスの比例操作状態にします。
					m_isTranslate = true;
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
			if( m_control.Ready )
			{
				// 残像も欲しい場合は回転時にこの処理を入れる
				if( m_isRotate )
				{
					// Ctrlキーが押されてたら
					if( ( Control.ModifierKeys & Keys.Control ) != 0 )
					{
						Control control = (Control)sender;

						// The spin uses the whole drag from the press point, in client
						// coordinates.
						int diffX = e.X - m_startX;
						int diffY = e.Y - m_startY;
			
						// 回転する角度をXYコントロールサイズから算出します。
						double angleX = ContinueRotateXRatio * diffX;
						double angleY = ContinueRotateYRatio * diffY;
			
						// A 200 pixel drag across a 600 pixel wide control gives 3 × 200 / 600 =
						// 1.0, applied on every 50 ms tick.
						m_angleX = angleX / control.Width;
						m_angleY = angleY / control.Height;
					}
				}

				// マウスダウンを終了します。
				m_isRotate = false;
				// Both drag states end on any button release, so the next move falls through to
				// the Shift branch or does nothing.
				m_isTranslate = false;
			}
		}

		/// <summary>
		/// マウスを移動している時の処理を行います。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">マウス情報</param>
		public virtual void MouseMove( object sender, MouseEventArgs e )
		{
			if( m_control.Ready )
			{
				Control control = (Control)sender;

				// Deltas come from the previous event, so each move applies only its own
				// increment.
				int diffX = e.X - m_oldX;
				int diffY = e.Y - m_oldY;
			
				// テーブルを回転させる場合
				if( m_isRotate )
				{
					// 回転する角度をXYコントロールサイズから算出します。
					double angleX = RotateXRatio * diffX;
					double angleY = RotateYRatio * diffY;
			
					// A 100 pixel horizontal move in a 480 pixel wide control gives 2.4 × 100 /
					// 480 = 0.5.
					double diffAngleX = angleX / control.Width;
					double diffAngleY = angleY / control.Height;

					ModelView view = m_control.ModelView;

					// 回転する軸で挙動を変える
					switch( m_rotateAxis )
					{
						// Vertical motion feeds the first Rotate argument and horizontal motion
						// the second.
						case D3RotateAxis.Free:
							view.Rotate( diffAngleY, diffAngleX );
							break;
						// With one axis locked, X uses only vertical motion, while Y and Z both
						// use only horizontal motion.
						case D3RotateAxis.X:
							view.Rotate( diffAngleY, 0.0, 0.0 );
							break;
						case D3RotateAxis.Y:
							view.Rotate( 0.0, diffAngleX, 0.0 );
							break;
						case D3RotateAxis.Z:
							view.Rotate( 0.0, 0.0, diffAngleX );
							break;
					}
				}
				
				// テーブルを平行移動させるか、ズームする場合
				else if( m_isTranslate )
				{
					// COP2上の移動量にマウスの移動量を反映します。
					double moveX = TranslateXRatio * diffX;
					// Screen Y grows downward, hence the negation.
					double moveY = TranslateYRatio * -diffY;

					// A 50 pixel move in a 500 pixel wide control pans X by 2 × 50 / 500 = 0.2,
					// whatever the current zoom.
					double diffX2 = moveX / control.Width;
					double diffY2 = moveY / control.Height;

					m_control.ModelView.Translate( diffX2, diffY2, 0.0 );
				}
				else if( ( Control.ModifierKeys & Keys.Shift ) != 0 )
				{
					// Z方向に操作します。
					ModelView view = m_control.ModelView;
					// Reached only when no drag is active, so plain movement with Shift held
					// shifts Z by 3 × diffY / Height.
					double diff = MoveScaleRatio * diffY;
					
					view.Translate( 0.0, 0.0, diff / control.Height);
				}
			
				m_oldX = e.X;
				m_oldY = e.Y;
			}
		}

		/// <summary>
		/// マウスホイールを回転したした時の処理を行います。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">マウス情報</param>
		public virtual void MouseWheel( object sender, MouseEventArgs e )
		{
			if( m_control.Ready )
			{
				// ホイールの回転方向に応じて視点距離を変更します
				double ret;
				// m_control must be a D3ViewerControl; any other ID3ViewerControl makes this cast
				// throw InvalidCastException.
				D3ViewerControl d3 = (D3ViewerControl)m_control;
				ret = d3.GetShapeRatio(0);

                // A positive Delta divides the ratio by 1.1 and any other, including 0, multiplies
                // it, so 2.0 becomes about 1.818 or 2.2; each event is one step whatever its Delta
                // size.
                if ( e.Delta > 0 ) 
				{ 
					ret = ret / 1.1; 
				} 
				else 
				{ 
					ret = ret * 1.1; 
				} 

				d3.AdjustEyeDistance( ret, 0 );
			}
		}
		#endregion 継承されたメソッド

		#region メソッド
		/// <summary>
		/// タイマー動作のイベントハンドラです。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント発生情報</param>
		private void timRotate_Tick(object sender, EventArgs e)
		{
			// Ticks while not Ready leave the spin angles untouched, so spinning resumes once the
			// control is Ready.
			if( m_control.Ready )
			{
				// テーブルを回転させる場合
				if( m_angleX != 0.0 || m_angleY != 0.0 )
				{
					// The spin repeats every tick until a left press zeroes the angles;
					// right-button panning does not stop it.
					m_control.ModelView.Rotate( m_angleY , m_angleX );
				}
			}
		}		
		#endregion メソッド

	}
}
