using System.Windows.Forms;
using MiraTo.D3Viewer.Core.Utility;
using MiraTo.D2Model.Roi;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>
	/// ライトをマウスで操作するクラスです。
	/// </summary>
	public class LightControlOperation : ID3ViewerControlOperation
	{
		/// <summary>
		/// テーブル上で回転する時のX座標のコントロール側稼動幅の倍率です。
		/// </summary>
		private static double RotateXRatio = 2.4;
		/// <summary>
		/// テーブル上で回転する時のY座標のコントロール側稼動幅の倍率です。
		/// </summary>
		private static double RotateYRatio = 2.4;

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
		/// ライトを回転操作中かを取得または設定します。
		/// </summary>
		private bool m_isRotate;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="control">D3ビューコントロール</param>
		public LightControlOperation(ID3ViewerControl control)
		{
			m_isRotate = false;

			m_control = control;
		}

		/// <summary>
		/// 初期化時の処理を行います。
		/// </summary>
		public virtual void Initialize()
		{
			m_isRotate = false;
		}

		/// <summary>
		/// 終了時の処理を行います。
		/// </summary>
		public virtual void Uninitialize()
		{
		}

		/// <summary>
		/// マウスを押下した時の処理を行います。
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">マウス情報</param>
		public virtual void MouseDown( object sender, MouseEventArgs e )
		{
			// Events that arrive before the control is ready are ignored, so the press position is
			// not recorded and no rotation starts.
			if( m_control.Ready )
			{
				// マウスダウンした時点ではどの操作かわからないので覚える程度
				m_startX = e.X;
				m_startY = e.Y;

				// Resetting the previous position to the press point makes the first move delta
				// start from the press, not from a move before it.
				m_oldX = e.X;
				m_oldY = e.Y;

				// Only the left button rotates the light; other buttons only record the position.
				if( e.Button == MouseButtons.Left )
				{
					// ライトの比例操作状態にします。
					m_isRotate = true;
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
				/// マウスダウンを終了します。
				m_isRotate = false;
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
				// The sender must be a Control; any other sender throws InvalidCastException.
				Control control = (Control)sender;

				int diffX = e.X - m_oldX;
				int diffY = e.Y - m_oldY;
			
				// ライト本体を動かす場合
				if( m_isRotate )
				{
					/// 回転する角度をXYコントロールサイズから算出します。
					double angleX = RotateXRatio * diffX;
					double angleY = RotateYRatio * diffY;
			
					double diffAngleX = angleX / control.Width;
					// The vertical term is negated, so dragging down lowers angle X. Example: a
					// 100 px drag in a 480 px wide control adds 2.4*100/480 = 0.5 to angle Y.
					double diffAngleY = -(angleY / control.Height);

					Point3D lightPosition = new Point3D( m_control.D3ViewerData.ApplicationData.LightData.X,
						m_control.D3ViewerData.ApplicationData.LightData.Y, m_control.D3ViewerData.ApplicationData.LightData.Z );

					// The drag is applied in angle space: the position is turned into angles, the
					// deltas are added, and the result is turned back into a position. Horizontal
					// drag changes angle Y and vertical drag changes angle X.
					Point3D lightAngle = D3Utility.PositionToAngle(lightPosition);
					lightAngle.Y = lightAngle.Y + diffAngleX;
					lightAngle.X = lightAngle.X + diffAngleY;

					Point3D position = D3Utility.AngleToPosition(lightAngle.X, lightAngle.Y, lightAngle.Z );

					m_control.D3ViewerData.ApplicationData.LightData.SetPosition(position.X, position.Y, position.Z);
				}
			
				// The previous position is updated on every move, even when not rotating, so the
				// next delta covers only the latest step.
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
			/// 操作しません。
		}
	}
}
