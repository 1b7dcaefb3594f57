/*
 * Holds every display setting the 3D viewer control reads when it draws or handles input:
 * rotation, zoom, height scaling, axes, colors, palettes, mesh and sampling division counts, and
 * the nested light, clipping, wireframe, mix-shading and brightness-clipping objects. Each
 * property setter stores its value and calls FireChange, which raises Change with a
 * D3ViewerApplicationChangedData value naming the setting, unless a BeginUpdate/EndUpdate batch is
 * open. Changes inside the nested objects arrive through FieldChanged and are re-raised under the
 * matching tag. Several setters and methods read m_modelData for texture, brightness and image
 * sizes, so ModelData must be assigned before them. Clone builds an independent copy with its own
 * nested objects and its own event wiring.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using MiraTo.D2Model.Roi;

namespace MiraTo.D3Viewer.Core
{
	/// <summary>
	/// D3Viewerアプリケーションのデータ、状態、機能等を定義します。
	/// </summary>
	/// <remarks>
	/// D3Viewerコントロールは、自身のサーフェースを描画する際、または、ユーザーとの
	/// インタラクションを行う場合に、このオブジェクトのデータ、機能を参照します。
	/// </remarks>
	public class D3ViewerApplicationData : ICloneable
	{
		#region 変更通知

		/// <summary>
		/// Raised through FireChange only; the argument carries one D3ViewerApplicationChangedData
		/// tag per raise, or the Update tag once at the end of a BeginUpdate/EndUpdate batch.
		/// </summary>
		public event D3ViewerApplicationDataChangedEventHandler Change;

		#endregion

		#region フィールド

		private double m_dSliceZPos; //スライスZ位置


		//Display3Dタブ -->
		private double m_dD3DispScaleZ; //高さ倍率
		private bool m_bD3DispZLock; //高さ倍率の固定
		private bool m_bD3DispScaleLine; //スケールライン表示
		private bool m_bD3DispAxes;//軸をひく
		private bool m_bD3DispArrow;	//矢印表示
		private bool m_bD3AxesHideText;//軸の数値を表示する
		private bool m_axesNumberAutoMove;//軸の数値を自動で切り替える
		private int m_graduationXDivide;//左軸の分割数
		private int m_graduationYDivide;//底軸の分割数
		private int m_graduationZDivide;//高さ軸の分割数
		private bool m_bD3RatioZLock;//３Ｄ一括固定表示倍率拡大率固定
		private double m_dD3RatioZ; //３Ｄ一括固定表示倍率
		private bool m_bD3RatioZOptionLock;//軸の数値を表示する。
		private double m_dD3RatioZOption; //軸の比率

		//回転タブ
		private bool m_bAngleLock;	//Ｘ，Ｙ，Ｚ角度一括固定 
		private double m_dAngleX;	//Ｘ角度
		private double m_dAngleY;	//Ｙ角度
		private double m_dAngleZ;	//Ｚ角度

		/// <summary>
		/// Not set in the constructor, so zoom, like the three angles above, starts at 0.0 until a
		/// caller assigns it.
		/// </summary>
		private double m_dZoom;		//拡大率

		private bool m_bSmoothing;	//データ表示で平滑化をするかどうか
		private SmoothingMethods m_enmSmoothingMethod;		//平滑化方法
		private int m_iSmoothingPoint;	//平滑化ポイント数

		private DisplayMethods m_enmD3DispMode;
		private DisplayMethods m_enmD2DispMode;
		private Color m_clrBackgroundColor;	 //３Ｄ画像背景色
		private Color m_clrD2BackgroundColor;//画像データ背景色
		private bool m_d2Visible;

		private double m_dGraphRatioZ;		//グラフ表示のＺ方向表示倍率
		private bool m_bGraphRatioZOptionLock;		//グラフ表示のＺ方向表示の拡大率固定
		private double m_dGraphRatioZOption;	// 拡大率

		private Color m_scaleColor;

		/// <summary>
		/// Both analysis-lock arrays are created with three elements in the constructor, and Clone
		/// copies them element by element at their current length.
		/// </summary>
		private bool[] m_bAnalysisPosLockFlag;	//位置情報固定状態
		private int[] m_iAnalysisPosLock;	//解析位置固定時の位置
		private int m_iProfileRangeMode;		//プロファイル抽出範囲モード
		private int m_iAnalysisMultiLine;	//多重ライン回転数
		//<-- Display3Dタブ

		private PseudoColors m_pseudoColor;	// 3D疑似カラー
		/// <summary>
		/// Consulted only when m_pseudoColor is PseudoColors.User; the PseudoColor and
		/// PseudoPalette setters keep it non-null while User is selected.
		/// </summary>
		private Color[] m_pseudoPalette;	// 3D疑似カラー
		private PseudoColors m_d2PseudoColor;
		private Color[] m_d2PseudoPalette;

		//Graphタブ
		private int m_divideCountX;	 // x軸方向分割数
		private int m_divideCountY;	 // y軸方向分割数

		private bool m_invertZ; // Z軸を反転するかどうか

		private bool m_enablePerspective;		// 透視図法を適用

		// メッシュ線
		private bool m_meshEnable;	// メッシュ線を表示
		private int m_meshDivideCountX;	 	// x軸方向分割数
		private int m_meshDivideCountY;	 	// y軸方向分割数
		private Color m_meshColor;			// メッシュ線色

		// 断面プロファイル
		private LineRoi m_sectionProfileRoi;
		private bool m_showSectionProfile;
		private Color m_sectionProfileColor;

		// ライト
		private D3ViewerLightData m_lightData;

		// クリッピング
		private D3ViewerClippingData m_clippingData;

		// ワイヤーフレーム
		private D3ViewerWireframeData m_wireframeData;

		// 複合陰影
		private D3ViewerMixShadingData m_mixShadingData;

		// 輝度クリッピング
		private D3ViewerBrightnessClippingData m_brightnessClippingData;

		// カラーガイド表示スタイル
		private ColorGuideStyle m_colorGuideStyle;

		// カラーガイド位置(2Dモードでのみ有効)
		private Point m_d2ColorGuideLocation;

		// カラーガイドサイズ(2Dモードでのみ使用)
		private Size m_d2ColorGuideSize;

		private Font m_font;	// 3D画像上に描画する文字のフォント

		// 透視図法
		private double m_perspectiveAngle;	// 視野角

		// 高さレンジを補正するか
		private bool m_expandHeightRange;
		// 面描画方法
		private SurfaceDrawingMethods m_surfaceDrawingMethod;

		// テクスチャー/面情報重ね書きの配合比
		private double m_textureSurfaceBlendRatio;

		// FileImportで使われる
		private D3ViewerModelData m_modelData;
		/// <summary>
		/// While true, FireChange returns at once, so neither property changes nor nested-object
		/// changes reach Change subscribers.
		/// </summary>
		private bool m_updating;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// Defaults are assigned directly to fields; fields not touched here keep their language
		/// defaults (0, false, null), e.g. TextureSurfaceBlendRatio 0 and ExpandHeightRange false.
		/// </summary>
		public D3ViewerApplicationData()
		{
			// 3Dデータ表示は面
			m_enmD3DispMode = DisplayMethods.Surface;
			//2Dデータ表示は面
			m_enmD2DispMode = DisplayMethods.Surface;

			//2Dデータ背景色は黒
			m_clrD2BackgroundColor = Color.Black;
			// Inside the constructor no handler can be attached to Change yet, so this and the
			// following FireChange calls raise nothing.
			FireChange(D3ViewerApplicationChangedData.D2BackgroundColor);

			//2D画像は表示状態
			m_d2Visible = true;
			FireChange(D3ViewerApplicationChangedData.D2Visible);

			//Display3D高さ倍率を設定
			m_dD3RatioZ = 1.0;
			FireChange(D3ViewerApplicationChangedData.D3RatioZ);
            m_dD3RatioZOption = 1.0;
            FireChange(D3ViewerApplicationChangedData.D3RatioZOption);

			//Display3D高さ自動設定の倍率を設定
			m_dD3DispScaleZ = 1.0;
			FireChange(D3ViewerApplicationChangedData.D3DispScaleZ);

			//Display3D スケールラインをつける
			m_bD3DispScaleLine = true;
			FireChange(D3ViewerApplicationChangedData.D3DispScaleLine);

			//Display3Dxyz軸表示
			m_bD3DispAxes = true;
			FireChange(D3ViewerApplicationChangedData.D3DispScaleLine);

			//Display3D スケールラインをつける
			m_bD3DispScaleLine = true;

			//Display3D 矢印をつける
			m_bD3DispArrow = true;

			// 軸の値を点字で表示する。
			m_bD3AxesHideText = true;

			// 軸の値を自動で切り替える
			m_axesNumberAutoMove = true;

			// 軸の分割数
			m_graduationXDivide = GRADUATION_Left_MAXNUM;
			// Default axis division counts come from the private constants at the end of the
			// class: 5 for the left axis, 4 for the bottom and 2 for the height axis.
			m_graduationYDivide = GRADUATION_BOTTOM_MAXNUM;
			m_graduationZDivide = GRADUATION_HEIGHT_MAXNUM;

			//解析位置固定時の位置
			m_bAnalysisPosLockFlag = new bool[3];
			//解析位置固定時の位置
			m_iAnalysisPosLock = new int[3];

			// Built-in palettes are chosen here, so the User checks in the PseudoColor setters are
			// not involved at construction.
			m_pseudoColor = D3ViewerConstants.DefaultPseudoColor;
			m_d2PseudoColor = D3ViewerConstants.DefaultPseudoColor;

			m_divideCountX = D3ViewerConstants.DefaultDivideCount;
			m_divideCountY = D3ViewerConstants.DefaultDivideCount;

			m_enablePerspective = true;

			// メッシュ線
			m_meshEnable = false;
			// Assigned directly, bypassing the MeshDivideCount setters, which would read
			// m_modelData before any model is attached.
			m_meshDivideCountX = 10;
			m_meshDivideCountY = 10;
			m_meshColor = Color.White;

			m_scaleColor = Color.White;

			m_sectionProfileRoi = LineRoi.Empty;
			m_sectionProfileColor = Color.Red;

			// ライト
			m_lightData = new D3ViewerLightData();
			// Each nested object's Change is routed to FieldChanged, which compares the sender
			// against these fields to pick the tag to raise.
			m_lightData.Change += new EventHandler(FieldChanged);

			// クリッピング
			m_clippingData = new D3ViewerClippingData();
			m_clippingData.Change += new EventHandler(FieldChanged);

			// ワイヤーフレーム
			m_wireframeData = new D3ViewerWireframeData();
			m_wireframeData.Change += new EventHandler(FieldChanged);

			// 複合陰影
			m_mixShadingData = new D3ViewerMixShadingData();
			m_mixShadingData.Change += new EventHandler(FieldChanged);

			// 輝度クリッピング
			m_brightnessClippingData = new D3ViewerBrightnessClippingData();
			m_brightnessClippingData.Change += new EventHandler(FieldChanged);

			// カラーガイドはD3スタイル
			m_colorGuideStyle = ColorGuideStyle.D3;

			// カラーガイド
			m_d2ColorGuideLocation = new Point(0, 0);
			// A Size built from a Point takes X as width and Y as height, so the 2D color guide
			// starts 15 wide and 200 high.
			m_d2ColorGuideSize = new Size(new Point(15, 200));

			// 3D画像上のフォント
			m_font = null;

			// 視野角
			m_perspectiveAngle = D3ViewerConstants.DefaultPerspectiveAngle;

			// 面描画方法
			m_surfaceDrawingMethod = SurfaceDrawingMethods.VertexColor;
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// 3Dビューワーがサーフェースに描画するスライスのZ位置を取得または設定します。
		/// </summary>
		/// <value>スライスZ位置(ナノメートル))</value>
		[Obsolete("削除は予定されています。")]
		public double SliceZPos
		{
			// Marked obsolete but still stored, raised and copied by Clone.
			get { return m_dSliceZPos; }
			set
			{
				m_dSliceZPos = value;
				FireChange(D3ViewerApplicationChangedData.SliceZPos);
			}
		}

		#region Display3Dタブ

		/// <summary>
		/// 表示倍率を取得または設定します
		/// </summary>
		public double D3DispScaleZ
		{
			get { return m_dD3DispScaleZ; }
			set
			{
				m_dD3DispScaleZ = value;
				FireChange(D3ViewerApplicationChangedData.D3DispScaleZ);
			}
		}

		/// <summary>
		/// 高さ倍率の固定を取得または設定します
		/// </summary>
		public bool D3DispZLock
		{
			// MarshalAs U1 makes this bool marshal as a single byte when the getter is called
			// across interop; the same attribute is used on every bool getter in this class.
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_bD3DispZLock; }
			set
			{
				m_bD3DispZLock = value;
				FireChange(D3ViewerApplicationChangedData.D3DispZLock);
			}
		}

		/// <summary>
		/// 軸を表示するかを取得または設定します
		/// </summary>
		public bool D3DispAxes
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_bD3DispAxes; }
			set
			{
				m_bD3DispAxes = value;
				FireChange(D3ViewerApplicationChangedData.D3DispAxes);
			}
		}

		/// <summary>
		/// スケールラインを表示するかを取得または設定します
		/// </summary>
		public bool D3DispScaleLine
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_bD3DispScaleLine; }
			set
			{
				m_bD3DispScaleLine = value;
				FireChange(D3ViewerApplicationChangedData.D3DispScaleLine);
			}
		}

		/// <summary>
		/// 矢印を表示するかを取得または設定します
		/// </summary>
		public bool D3DispArrow
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_bD3DispArrow; }
			set
			{
				m_bD3DispArrow = value;
				FireChange(D3ViewerApplicationChangedData.D3DispArrow);
			}
		}

		/// <summary>
		/// 軸の値を点字で表示する
		/// </summary>
		public bool D3AxesHideText
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_bD3AxesHideText; }
			set
			{
				m_bD3AxesHideText = value;
				FireChange(D3ViewerApplicationChangedData.D3AxesHideText);
			}
		}

		/// <summary>
		/// 軸の値を自動で切り替える
		/// </summary>
		public bool AxesNumberAutoMove
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_axesNumberAutoMove; }
			set
			{
				m_axesNumberAutoMove = value;
				FireChange(D3ViewerApplicationChangedData.AxesNumberAutoMove);
			}
		}

		/// <summary>
		/// 左軸の分割数を取得または設定します。
		/// </summary>
		public int GraduationXDivide
		{
			get { return m_graduationXDivide; }
			set
			{
				m_graduationXDivide = value;
				FireChange(D3ViewerApplicationChangedData.GraduationXDivide);
			}
		}

		/// <summary>
		/// 底軸の分割数を取得または設定します。
		/// </summary>
		public int GraduationYDivide
		{
			get { return m_graduationYDivide; }
			set
			{
				m_graduationYDivide = value;
				FireChange(D3ViewerApplicationChangedData.GraduationYDivide);
			}
		}

		/// <summary>
		/// 高さ軸の分割数を取得または設定します。
		/// </summary>
		public int GraduationZDivide
		{
			get { return m_graduationZDivide; }
			set
			{
				m_graduationZDivide = value;
				FireChange(D3ViewerApplicationChangedData.GraduationZDivide);
			}
		}

		/// <summary>
		/// 表示倍率固定を取得または設定します
		/// </summary>
		[Obsolete("削除予定")]
		public bool D3RatioZLock
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_bD3RatioZLock; }
			set
			{
				m_bD3RatioZLock = value;
				FireChange(D3ViewerApplicationChangedData.D3RatioZLock);
			}
		}

		/// <summary>
		/// 表示倍率を取得または設定します
		/// </summary>
		public double D3RatioZ
		{
			// OptimizeRatioZ writes this field directly and raises the same D3RatioZ tag.
			get { return m_dD3RatioZ; }
			set
			{
				m_dD3RatioZ = value;
				FireChange(D3ViewerApplicationChangedData.D3RatioZ);
			}
		}

		/// <summary>
		/// 表示倍率拡大率固定を取得または設定します
		/// </summary>
		[Obsolete("削除予定")]
		public bool D3RatioZOptionLock
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_bD3RatioZOptionLock; }
			set
			{
				m_bD3RatioZOptionLock = value;
				FireChange(D3ViewerApplicationChangedData.D3RatioZOptionLock);
			}
		}

		/// <summary>
		/// 表示倍率拡大率を取得または設定します (相対比倍率)。
		/// </summary>
		[Obsolete("削除予定")]
		public double D3RatioZOption
		{
			get { return m_dD3RatioZOption; }
			set
			{
				m_dD3RatioZOption = value;
				FireChange(D3ViewerApplicationChangedData.D3RatioZOption);
			}
		}

		#endregion

		#region 回転タブ

		/// <summary>
		/// X,Y,Z軸一括固定を取得または設定します
		/// </summary>
		public bool AngleLock
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_bAngleLock; }
			set
			{
				m_bAngleLock = value;
				FireChange(D3ViewerApplicationChangedData.AngleLock);
			}
		}

		/// <summary>
		/// X軸表示角度を取得または設定します 
		/// </summary>
		public double AngleX
		{
			get { return m_dAngleX; }
			set
			{
				m_dAngleX = value;
				FireChange(D3ViewerApplicationChangedData.AngleX);
			}
		}

		/// <summary>
		/// Y軸表示角度を取得または設定します 
		/// </summary>
		public double AngleY
		{
			get { return m_dAngleY; }
			set
			{
				m_dAngleY = value;
				FireChange(D3ViewerApplicationChangedData.AngleY);
			}
		}

		/// <summary>
		/// Z軸表示角度を取得または設定します 
		/// </summary>
		public double AngleZ
		{
			get { return m_dAngleZ; }
			set
			{
				m_dAngleZ = value;
				FireChange(D3ViewerApplicationChangedData.AngleZ);
			}
		}

		#endregion

		/// <summary>
		/// 拡大率を取得または設定します 
		/// </summary>
		public double Zoom
		{
			get { return m_dZoom; }
			set
			{
				m_dZoom = value;
				FireChange(D3ViewerApplicationChangedData.Zoom);
			}
		}

		/// <summary>
		/// 平滑化をするかしないかを取得または設定します。
		/// </summary>
		public bool Smoothing
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_bSmoothing; }
			set
			{
				m_bSmoothing = value;
				FireChange(D3ViewerApplicationChangedData.Smoothing);
			}
		}

		/// <summary>
		/// 平滑化方法を取得または設定します。
		/// </summary>
		public SmoothingMethods SmoothingMethod
		{
			get { return m_enmSmoothingMethod; }
			set
			{
				m_enmSmoothingMethod = value;
				FireChange(D3ViewerApplicationChangedData.SmoothingMethod);
			}
		}

		/// <summary>
		/// 平滑化ポイントを取得または設定します。
		/// </summary>
		public int SmoothingPoint
		{
			get { return m_iSmoothingPoint; }
			set
			{
				m_iSmoothingPoint = value;
				FireChange(D3ViewerApplicationChangedData.SmoothingPoint);
			}
		}

		/// <summary>
		/// 3Dウインドウをサーフェース描画のタイプを取得または設定します。
		/// </summary>
		public DisplayMethods D3DispMode
		{
			get { return m_enmD3DispMode; }
			set
			{
				// テクスチャーが存在していないのにテクスチャーモードに切り替えようとした
				if (!IsValidD3DispMode(value))
				{
					// IsValidD3DispMode rejects Texture or TextureSurfaceBlend without a texture
					// and Brightness without a brightness image; it reads m_modelData, so
					// ModelData must be set first. Unlike D2DispMode, this setter raises
					// D3DispMode even when the value is unchanged.
					throw new InvalidOperationException();
				}

				m_enmD3DispMode = value;
				FireChange(D3ViewerApplicationChangedData.D3DispMode);
			}
		}

		/// <summary>
		/// 2Dウインドウをサーフェース描画のタイプを取得または設定します。
		/// </summary>
		public DisplayMethods D2DispMode
		{
			get { return m_enmD2DispMode; }
			set
			{
				// テクスチャーが存在していないのにテクスチャーモードに切り替えようとした
				// または、輝度画像が存在しないのに輝度モードへ切り替えようとした
				if ((value == DisplayMethods.Texture &&
					m_modelData.DibTexture == null) ||
					(value == DisplayMethods.TextureSurfaceBlend &&
					m_modelData.DibTexture == null) ||
					(value == DisplayMethods.Brightness &&
					m_modelData.DibBrightness == null)||
					(value == DisplayMethods.WireFrame))
				{
					throw new InvalidOperationException();
				}

				// Only a real change is stored and reported, so assigning the current mode raises
				// no event.
				if (m_enmD2DispMode != value)
				{
					m_enmD2DispMode = value;
					FireChange(D3ViewerApplicationChangedData.D2DispMode);
				}
			}
		}

		/// <summary>
		/// 3Dウインドウの背景色を取得または設定します。
		/// </summary>
		public Color BackgroundColor
		{
			get
			{
				return m_clrBackgroundColor;
			}
			set
			{
				m_clrBackgroundColor = value;
				FireChange(D3ViewerApplicationChangedData.BackgroundColor);
			}
		}

		/// <summary>
		/// 3D画像上にカラー画像情報を表示する際に、見やすくなるよう反転した背景色を取得します。
		/// </summary>
		/// <seealso cref="PseudoColors"/>
		/// <seealso cref="PseudoColor"/>
		public Color InvertedBackgroundColor
		{
			get
			{
				// Color.FromArgb with three arguments gives alpha 255; each channel is mirrored,
				// e.g. background (30, 60, 90) becomes (225, 195, 165) and white becomes black.
				return
					Color.FromArgb(255 - m_clrBackgroundColor.R,
					255 - m_clrBackgroundColor.G,
					255 - m_clrBackgroundColor.B);
			}
		}

		/// <summary>
		/// 2Dアイコン用の背景色を取得または設定します。
		/// </summary>
		public Color D2BackgroundColor
		{
			get
			{
				return m_clrD2BackgroundColor;
			}
			set
			{
				m_clrD2BackgroundColor = value;
				FireChange(D3ViewerApplicationChangedData.D2BackgroundColor);
			}
		}

		/// <summary>
		/// 2D画像を表示するか
		/// </summary>
		[Obsolete("削除予定")]
		public bool D2Visible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_d2Visible; }
			set
			{
				m_d2Visible = value;
				FireChange(D3ViewerApplicationChangedData.D2Visible);
			}
		}

		/// <summary>
		/// グラフ表示のＺ方向表示倍率を取得または設定します
		/// </summary>
		[Obsolete("削除予定")]
		public double GraphRatioZ
		{
			get { return m_dGraphRatioZ; }
			set
			{
				m_dGraphRatioZ = value;
				FireChange(D3ViewerApplicationChangedData.GraphRatioZ);
			}
		}

		/// <summary>
		/// グラフ表示のＺ方向表示の拡大率固定を取得または設定します
		/// </summary>
		[Obsolete("削除予定")]
		public bool GraphRatioZOptionLock
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_bGraphRatioZOptionLock; }
			set
			{
				m_bGraphRatioZOptionLock = value;
				FireChange(D3ViewerApplicationChangedData.GraphRatioZOptionLock);
			}
		}

		/// <summary>
		/// グラフ表示のＺ方向表示の拡大率を取得または設定します
		/// </summary>
		[Obsolete("削除予定")]
		public double GraphRatioZOption
		{
			get { return m_dGraphRatioZOption; }
			set
			{
				m_dGraphRatioZOption = value;
				FireChange(D3ViewerApplicationChangedData.GraphRatioZOption);
			}
		}

		public Color ScaleColor
		{
			get { return m_scaleColor; }
			set
			{
				m_scaleColor = value;
				FireChange(D3ViewerApplicationChangedData.ScaleColor);
			}
		}
		/// <summary>
		/// 解析位置固定状態配列を取得または設定します
		/// </summary>
		[Obsolete("削除予定")]
		public bool[] AnalysisPosLockFlag
		{
			get { return m_bAnalysisPosLockFlag; }
			set
			{
				m_bAnalysisPosLockFlag = value;
				FireChange(D3ViewerApplicationChangedData.AnalysisPosLockFlag);
			}
		}

		/// <summary>
		/// 固定解析位置情報を取得または設定します。
		/// </summary>
		[Obsolete("削除予定")]
		public int[] AnalysisPosLock
		{
			get { return m_iAnalysisPosLock; }
			set
			{
				m_iAnalysisPosLock = value;
				FireChange(D3ViewerApplicationChangedData.AnalysisPosLock);
			}
		}

		/// <summary>
		/// プロファイル抽出範囲モードを取得または設定します
		/// </summary>
		[Obsolete("削除予定")]
		public int ProfileRangeMode
		{
			get { return m_iProfileRangeMode; }
			set
			{
				m_iProfileRangeMode = value;
				FireChange(D3ViewerApplicationChangedData.ProfileRangeMode);
			}
		}

		/// <summary>
		/// 多重ライン回転数を取得または設定します。
		/// </summary>
		[Obsolete("削除予定")]
		public int AnalysisMultiLine
		{
			get { return m_iAnalysisMultiLine; }
			set
			{
				m_iAnalysisMultiLine = value;
				FireChange(D3ViewerApplicationChangedData.AnalysisMultiLine);
			}
		}

		/// <summary>
		/// 3D疑似カラーを取得または設定します。
		/// </summary>
		public PseudoColors PseudoColor
		{
			get
			{
				return m_pseudoColor;
			}
			set
			{
				// Selecting User requires a palette first; either assign PseudoPalette before
				// this, or call SetPseudoPalette, which sets both at once.
				if (value == PseudoColors.User && m_pseudoPalette == null)
				{
					throw new InvalidOperationException();
				}
				m_pseudoColor = value;
				FireChange(D3ViewerApplicationChangedData.PseudoColor);
			}
		}

		/// <summary>
		///  疑似カラーで使用する配列を取得または設定します。
		/// </summary>
		/// <remarks>
		/// <seealso cref="MiraTo.D3Viewer.Core.PseudoColors.User"/>	
		/// を設定する前に、このプロパティにパレットを設定してください。
		/// </remarks>
		public Color[] PseudoPalette
		{
			get
			{
				return m_pseudoPalette;
			}
			set
			{
				// An empty array is rejected outright; null is accepted only while a built-in
				// palette is selected, so the User selection can never be left without colors.
				if (value != null && value.Length == 0)
				{
					throw new InvalidOperationException();
				}
				if (m_pseudoColor == PseudoColors.User && value == null)
				{
					throw new InvalidOperationException();
				}
				// The caller's array is stored as is, so later edits to its elements change the
				// displayed palette without raising an event.
				m_pseudoPalette = value;
				FireChange(D3ViewerApplicationChangedData.PseudoPalette);
			}
		}

		/// <summary>
		/// x軸方向の2D画像データ表示状態の3D疑似カラーを取得または設定します。
		/// </summary>
		public PseudoColors D2PseudoColor
		{
			get
			{
				return m_d2PseudoColor;
			}
			set
			{
				// Same rule as PseudoColor, applied to the separate 2D palette pair.
				if (value == PseudoColors.User && m_d2PseudoPalette == null)
				{
					throw new InvalidOperationException();
				}
				m_d2PseudoColor = value;
				FireChange(D3ViewerApplicationChangedData.D2PseudoColor);
			}
		}

		/// <summary>
		/// x軸方向の2D画像データ表示状態の疑似カラーで使用する配列を取得または設定します。
		/// </summary>
		/// <remarks>
		/// <seealso cref="MiraTo.D3Viewer.Core.PseudoColors.User"/>	
		/// を設定する前に、このプロパティにパレットを設定してください。
		/// </remarks>
		public Color[] D2PseudoPalette
		{
			get
			{
				return m_d2PseudoPalette;
			}
			set
			{
				// Same checks as PseudoPalette: no empty arrays, and no null while the 2D color is
				// User.
				if (value != null && value.Length == 0)
				{
					throw new InvalidOperationException();
				}
				if (m_d2PseudoColor == PseudoColors.User && value == null)
				{
					throw new InvalidOperationException();
				}
				m_d2PseudoPalette = value;
				FireChange(D3ViewerApplicationChangedData.D2PseudoPalette);
			}
		}

		/// <summary>
		/// <para>x軸方向(横)の分割数を取得または設定します。</para>
		/// <para>デフォルトは100です。単位はピクセル。1以上数のみを指定できます。</para>
		/// </summary>
		public int DivideCountX
		{
			get { return m_divideCountX; }
			set
			{
				// Values below 1 throw, passing the allowed range 1..ImageWidth to the exception;
				// larger values are silently clamped, e.g. with ImageWidth 512 a request of 1000
				// stores 512.
				if (value < 1) throw new OutOfRangeException(value, 1, m_modelData.ImageWidth);
				value = Math.Min(value, m_modelData.ImageWidth);
				// Comparison happens after clamping, so asking for 1000 twice on a 512-wide image
				// raises DivideCount only once.
				if (m_divideCountX != value)
				{
					m_divideCountX = value;
					// X and Y share the single DivideCount tag, so a handler cannot tell from the
					// tag which axis changed.
					FireChange(D3ViewerApplicationChangedData.DivideCount);
				}
			}
		}

		/// <summary>
		/// <para>y軸方向(高さ)の分割数を取得または設定します。</para>
		/// <para>デフォルトは100です。単位はピクセル。1以上数のみを指定できます。</para>
		/// </summary>
		public int DivideCountY
		{
			get { return m_divideCountY; }
			set
			{
				// Same rule as DivideCountX, bounded by ImageHeight instead of ImageWidth.
				if (value < 1) throw new OutOfRangeException(value, 1, m_modelData.ImageHeight);
				value = Math.Min(value, m_modelData.ImageHeight);
				if (m_divideCountY != value)
				{
					m_divideCountY = value;
					FireChange(D3ViewerApplicationChangedData.DivideCount);
				}
			}
		}

		/// <summary>
		/// <para>縮少サンプリング時に使う分割数を取得または設定します。</para>
		/// <para>縮少サンプリングを使わない場合の分割数とは別です。
		/// <see cref="DivideCountX"/>プロパティおよび<see cref="DivideCountY"/>プロパティを使うと
		/// 分割数を統一したり個別に指定することができます。</para>
		/// </summary>
		[Obsolete("代わりにDivideCountXプロパティとDivideCountYプロパティを使用ください。")]
		public int DivideCount
		{
			// Both accessors always throw NotSupportedException; use DivideCountX and
			// DivideCountY.
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Z軸を反転するかどうかを取得または設定します。
		/// </summary>
		public bool InvertZ
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_invertZ; }
			set
			{
				m_invertZ = value;
				FireChange(D3ViewerApplicationChangedData.InvertZ);
			}
		}


		/// <summary>
		/// 3D画像の透視図法有効無効を取得または設定します。
		/// </summary>
		public bool EnablePerspective
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_enablePerspective; }
			set
			{
				m_enablePerspective = value;
				FireChange(D3ViewerApplicationChangedData.EnablePerspective);
			}
		}

		/// <summary>
		/// メッシュ線を表示するかどうかを取得または設定します。
		/// </summary>
		public bool MeshEnable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_meshEnable; }
			set
			{
				m_meshEnable = value;
				FireChange(D3ViewerApplicationChangedData.MeshEnable);
			}
		}

		/// <summary>
		/// メッシュ線の色を取得または設定します。
		/// </summary>
		public Color MeshColor
		{
			get { return m_meshColor; }
			set
			{
				m_meshColor = value;
				FireChange(D3ViewerApplicationChangedData.MeshColor);
			}
		}

		/// <summary>
		/// <para>メッシュ線のx軸方向(横)の分割数を取得または設定します。</para>
		/// <para>単位はピクセル。1以上数のみを指定できます。</para>
		/// </summary>
		public int MeshDivideCountX
		{
			get { return m_meshDivideCountX; }
			set
			{
				// Same clamp-then-compare rule as DivideCountX, e.g. on a 256-wide image a value
				// of 300 is stored as 256; both axes report the shared MeshDivideCount tag.
				if (value < 1) throw new OutOfRangeException(value, 1, m_modelData.ImageWidth);
				value = Math.Min(value, m_modelData.ImageWidth);
				if (m_meshDivideCountX != value)
				{
					m_meshDivideCountX = value;
					FireChange(D3ViewerApplicationChangedData.MeshDivideCount);
				}
			}
		}

		/// <summary>
		/// <para>メッシュ線のy軸方向(高さ)の分割数を取得または設定します。</para>
		/// <para>単位はピクセル。1以上数のみを指定できます。</para>
		/// </summary>
		public int MeshDivideCountY
		{
			get { return m_meshDivideCountY; }
			set
			{
				// Bounded by ImageHeight, otherwise identical to MeshDivideCountX.
				if (value < 1) throw new OutOfRangeException(value, 1, m_modelData.ImageHeight);
				value = Math.Min(value, m_modelData.ImageHeight);
				if (m_meshDivideCountY != value)
				{
					m_meshDivideCountY = value;
					FireChange(D3ViewerApplicationChangedData.MeshDivideCount);
				}
			}
		}

		/// <summary>
		/// メッシュ線の分割数を取得または設定します。
		/// </summary>
		[Obsolete("代わりにMeshDivideCountXプロパティとMeshDivideCountYプロパティを使用ください。")]
		public int MeshDivideCount
		{
			// Always throws NotSupportedException; use MeshDivideCountX and MeshDivideCountY.
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}


		/// <summary>
		/// 断面プロファイルの位置を取得または設定します。
		/// </summary>
		[Obsolete("本メンバは廃止されました。")]
		public LineRoi SectionProfileRoi
		{
			get { return m_sectionProfileRoi; }
			set
			{
				m_sectionProfileRoi = value;
				FireChange(D3ViewerApplicationChangedData.SectionProfileRoi);
			}
		}

		/// <summary>
		/// 断面プロファイルの表示モードを取得または設定します。
		/// </summary>
		[Obsolete("本メンバは廃止されました。")]
		public bool ShowSectionProfile
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_showSectionProfile; }
			set
			{
				m_showSectionProfile = value;
				FireChange(D3ViewerApplicationChangedData.ShowSectionProfile);
			}
		}

		/// <summary>
		/// 断面プロファイルの線色を取得または設定します。
		/// </summary>
		[Obsolete("本メンバは廃止されました。")]
		public Color SectionProfileColor
		{
			get { return m_sectionProfileColor; }
			set
			{
				m_sectionProfileColor = value;
				FireChange(D3ViewerApplicationChangedData.SectionProfileColor);
			}
		}

		/// <summary>
		/// ライトに関する情報を表す<see cref="D3ViewerLightData"/>オブジェクトを取得します。
		/// </summary>
		public D3ViewerLightData LightData
		{
			// Read-only: the nested object is replaced only by Clone, so callers change lighting
			// through its own members, whose Change events FieldChanged turns into the LightData
			// tag.
			get { return m_lightData; }
		}

		/// <summary>
		/// クリッピングに関する情報を表す<see cref="D3ViewerClippingData"/>オブジェクトを取得
		/// します。
		/// </summary>
		public D3ViewerClippingData ClippingData
		{
			// Same pattern as LightData; edits on the returned object surface as the ClippingData
			// tag.
			get { return m_clippingData; }
		}

		/// <summary>
		/// ワイヤーフレームに関する情報を表す<see cref="D3ViewerWireframeData"/>オブジェ
		/// クトを取得します。
		/// </summary>
		public D3ViewerWireframeData WireframeData
		{
			get { return m_wireframeData; }
		}

		/// <summary>
		/// 複合陰影に関する情報を表す<see cref="D3ViewerMixShadingData"/>オブジェクトを
		/// 取得します。
		/// </summary>
		public D3ViewerMixShadingData MixShadingData
		{
			get { return m_mixShadingData; }
		}

		/// <summary>
		/// 輝度クリッピングに関する情報を表す<see cref="D3ViewerBrightnessClippingData"/>
		/// オブジェクトを取得します。
		/// </summary>
		public D3ViewerBrightnessClippingData BrightnessClippingData
		{
			get { return m_brightnessClippingData; }
		}

		/// <summary>
		/// カラーガイドの表示スタイルを取得または設定します。
		/// </summary>
		public ColorGuideStyle ColorGuideStyle
		{
			// Per the field comments, the 2D location and size below apply only to the 2D mode,
			// whatever style is chosen here.
			get { return m_colorGuideStyle; }
			set
			{
				m_colorGuideStyle = value;
				FireChange(D3ViewerApplicationChangedData.ColorGuideStyle);
			}
		}

		/// <summary>
		/// 2D画像データ表示状態のコントロール内におけるカラーガイドの座標を取得または
		/// 設定します。
		/// </summary>
		public Point D2ColorGuideLocation
		{
			get { return m_d2ColorGuideLocation; }
			set
			{
				m_d2ColorGuideLocation = value;
				FireChange(D3ViewerApplicationChangedData.D2ColorGuideLocation);
			}
		}

		/// <summary>
		/// 2D画像データ表示状態のコントロール内におけるカラーガイドのサイズを取得または
		/// 設定します。
		/// </summary>
		public Size D2ColorGuideSize
		{
			get { return m_d2ColorGuideSize; }
			set
			{
				m_d2ColorGuideSize = value;
				FireChange(D3ViewerApplicationChangedData.D2ColorGuideSize);
			}
		}

		/// <summary>
		/// 画面お描画する文字のフォントを取得または設定します。
		/// </summary>
		public Font Font
		{
			get { return m_font; }
			set
			{
				// Null is accepted and is the constructor default; Clone copies a non-null font
				// with Font.Clone.
				m_font = value;
				FireChange(D3ViewerApplicationChangedData.Font);
			}
		}

		/// <summary>
		/// 透視図法の視野角（ラジアン）を取得または設定します。
		/// </summary>
		public double PerspectiveAngle
		{
			get { return m_perspectiveAngle; }
			set
			{
				// Accepted range is 0 < angle <= π radians, e.g. π/4 is stored while 0 or 4.0
				// throws ArgumentException.
				if (value <= 0 || value > Math.PI) throw new ArgumentException();

				m_perspectiveAngle = value;
				FireChange(D3ViewerApplicationChangedData.PerspectiveAngle);
			}
		}

		/// <summary>
		/// 高さレンジを補正するか否かを取得または設定します。
		/// </summary>
		/// <remarks>拡大表示のためにサーフェースを移動させている場合には
		/// 高さレンジを補正しないように["false"]を指定できます。</remarks>
		public bool ExpandHeightRange
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_expandHeightRange; }
			set
			{
				m_expandHeightRange = value;
				FireChange(D3ViewerApplicationChangedData.ExpandHeightRange);
			}
		}

		/// <summary>
		/// 面情報の描画方法を取得または設定します。
		/// </summary>
		/// <remarks>注意: Device8では本プロパティに<see cref="SurfaceDrawingMethods.MaterialColor"/>を設定すると、<see cref="MiraTo.D3Viewer.TextureRenderer"/>
		/// クラスのDrawSurfaceメソッドは動作しなくなります。</remarks>
		public SurfaceDrawingMethods SurfaceDrawingMethod
		{
			get { return m_surfaceDrawingMethod; }
			set
			{
				m_surfaceDrawingMethod = value;
				FireChange(D3ViewerApplicationChangedData.SurfaceDrawingMethod);
			}
		}

		public double TextureSurfaceBlendRatio
		{
			get { return m_textureSurfaceBlendRatio; }
			set
			{
				// Ratio must lie in [0, 1] inclusive, e.g. 0.5 is accepted and 1.2 throws
				// ArgumentOutOfRangeException.
				if (value < 0 || value > 1) throw new ArgumentOutOfRangeException();
				m_textureSurfaceBlendRatio = value;
				FireChange(D3ViewerApplicationChangedData.TextureSurfaceBlendRatio);
			}
		}

		/// <summary>
		/// Write-only and internal; supplies the texture, brightness image and sizes read by the
		/// mode checks, division setters, OptimizeRatioZ and the SetDivideLength methods.
		/// </summary>
		internal D3ViewerModelData ModelData
		{
			set { m_modelData = value; }
		}

		#endregion

		#region メソッド

		/// <summary>
		/// Clone neither copies m_modelData nor Change subscribers nor m_updating, so the copy
		/// starts with notifications on and needs ModelData assigned before its model-dependent
		/// members are used.
		/// </summary>
		public virtual object Clone()
		{
			//クローン作成
			D3ViewerApplicationData tmp = new D3ViewerApplicationData();

			//メンバーのコピー
			// スライスZ位置
			tmp.m_dSliceZPos = m_dSliceZPos;

			//Display3Dタブ -->
			tmp.m_dD3DispScaleZ = m_dD3DispScaleZ;							//高さ倍率
			tmp.m_bD3DispZLock = m_bD3DispZLock;							//高さ倍率の固定
			tmp.m_bD3DispScaleLine = m_bD3DispScaleLine;						//スケールライン表示
			tmp.m_bD3DispArrow = m_bD3DispArrow;								//矢印表示
			tmp.m_bD3DispAxes = m_bD3DispAxes;								//軸をひく
			tmp.m_bD3AxesHideText = m_bD3AxesHideText;						//軸の数値を表示する
			tmp.m_axesNumberAutoMove = m_axesNumberAutoMove;					//軸の数値を自動で切り替える
			tmp.m_graduationXDivide = m_graduationXDivide;					//左軸の分割数
			tmp.m_graduationYDivide = m_graduationYDivide;					//底軸の分割数
			tmp.m_graduationZDivide = m_graduationZDivide;					//高さ軸の分割数
			tmp.m_bD3RatioZLock = m_bD3RatioZLock;							//３Ｄ一括固定表示倍率拡大率固定
			tmp.m_dD3RatioZ = m_dD3RatioZ;								//３Ｄ一括固定表示倍率
			tmp.m_bD3RatioZOptionLock = m_bD3RatioZOptionLock;				//軸の数値を表示する。
			tmp.m_dD3RatioZOption = m_dD3RatioZOption;							//軸の比率

			//回転タブ
			tmp.m_bAngleLock = m_bAngleLock;									//Ｘ，Ｙ，Ｚ角度一括固定 
			tmp.m_dAngleX = m_dAngleX;											//Ｘ角度
			tmp.m_dAngleY = m_dAngleY;											//Ｙ角度
			tmp.m_dAngleZ = m_dAngleZ;											//Ｚ角度

			tmp.m_dZoom = m_dZoom;									//拡大率

			tmp.m_bSmoothing = m_bSmoothing;									//データ表示で平滑化をするかどうか
			tmp.m_enmSmoothingMethod = m_enmSmoothingMethod;					//平滑化方法
			tmp.m_iSmoothingPoint = m_iSmoothingPoint;							//平滑化ポイント数

			tmp.m_enmD3DispMode = m_enmD3DispMode;
			tmp.m_enmD2DispMode = m_enmD2DispMode;
			tmp.m_clrBackgroundColor = m_clrBackgroundColor;					//３Ｄ画像背景色
			tmp.m_clrD2BackgroundColor = m_clrD2BackgroundColor;				//画像データ背景色
			tmp.m_d2Visible = m_d2Visible;

			tmp.m_dGraphRatioZ = m_dGraphRatioZ;				//グラフ表示のＺ方向表示倍率
			tmp.m_bGraphRatioZOptionLock = m_bGraphRatioZOptionLock;			//グラフ表示のＺ方向表示の拡大率固定
			tmp.m_dGraphRatioZOption = m_dGraphRatioZOption;				// 拡大率
			tmp.m_scaleColor = m_scaleColor;

			tmp.m_iProfileRangeMode = m_iProfileRangeMode;						//プロファイル抽出範囲モード
			tmp.m_iAnalysisMultiLine = m_iAnalysisMultiLine;						//多重ライン回転数
			//<-- Display3Dタブ

			tmp.m_pseudoColor = m_pseudoColor;	// 3D疑似カラー
			if (m_pseudoPalette != null)
			{
				// Color is a value type, so cloning the array gives the copy its own colors; a
				// null palette stays null.
				tmp.m_pseudoPalette = (Color[])m_pseudoPalette.Clone();	// 3D疑似カラー
			}
			tmp.m_d2PseudoColor = m_d2PseudoColor;
			if (m_d2PseudoPalette != null)
			{
				tmp.m_d2PseudoPalette = (Color[])m_d2PseudoPalette.Clone();
			}

			//Graphタブ
			tmp.m_divideCountX = m_divideCountX;			 // x軸方向分割数
			tmp.m_divideCountY = m_divideCountY;			 // y軸方向分割数

			// A new array of the same length is built and filled, so the copy's lock flags are not
			// shared with this instance.
			tmp.m_bAnalysisPosLockFlag = new bool[m_bAnalysisPosLockFlag.Length];	//解析位置固定状態配列
			for (int i = 0; i < tmp.m_bAnalysisPosLockFlag.Length; i++)
				tmp.m_bAnalysisPosLockFlag[i] = m_bAnalysisPosLockFlag[i];

			tmp.m_iAnalysisPosLock = new int[m_iAnalysisPosLock.Length];	//解析位置
			for (int i = 0; i < tmp.m_iAnalysisPosLock.Length; i++)
				tmp.m_iAnalysisPosLock[i] = m_iAnalysisPosLock[i];

			tmp.m_invertZ = m_invertZ;	// Z軸が反転するかどうか

			tmp.m_enablePerspective = m_enablePerspective;	// 透視図法で描画するかどうか

			// メッシュ線
			tmp.m_meshColor = m_meshColor;	// 色
			tmp.m_meshDivideCountX = m_meshDivideCountX;	// x軸方向分割数
			tmp.m_meshDivideCountY = m_meshDivideCountY;	// y軸方向分割数
			tmp.m_meshEnable = m_meshEnable;	// 表示するかどうか

			// 断面プロファイル
			tmp.m_sectionProfileRoi = m_sectionProfileRoi;
			tmp.m_showSectionProfile = m_showSectionProfile;
			tmp.m_sectionProfileColor = m_sectionProfileColor;

			// ライト
			tmp.m_lightData = (D3ViewerLightData)m_lightData.Clone();
			// The cloned nested object is wired to the copy's FieldChanged, so its changes are
			// reported by the copy and not by this instance.
			tmp.m_lightData.Change += new EventHandler(tmp.FieldChanged);

			// クリッピング
			tmp.m_clippingData = (D3ViewerClippingData)m_clippingData.Clone();
			tmp.m_clippingData.Change += new EventHandler(tmp.FieldChanged);

			// ワイヤーフレーム
			tmp.m_wireframeData = (D3ViewerWireframeData)m_wireframeData.Clone();
			tmp.m_wireframeData.Change += new EventHandler(tmp.FieldChanged);

			// 複合陰影
			tmp.m_mixShadingData = (D3ViewerMixShadingData)m_mixShadingData.Clone();
			tmp.m_mixShadingData.Change += new EventHandler(tmp.FieldChanged);

			// 輝度クリッピング
			tmp.m_brightnessClippingData = (D3ViewerBrightnessClippingData)m_brightnessClippingData.Clone();
			tmp.m_brightnessClippingData.Change += new EventHandler(tmp.FieldChanged);

			// カラーガイド
			tmp.m_colorGuideStyle = m_colorGuideStyle;
			tmp.m_d2ColorGuideLocation = m_d2ColorGuideLocation;
			tmp.m_d2ColorGuideSize = m_d2ColorGuideSize;

			// 3D画像上の文字のフォント
			if (m_font != null)
			{
				// A null font is left null on the copy.
				tmp.m_font = (Font)m_font.Clone();
			}

			// 透視図法の視野角
			tmp.m_perspectiveAngle = m_perspectiveAngle;

			// 高さレンジを補正するか
			tmp.m_expandHeightRange = m_expandHeightRange;

			// 面描画方法
			tmp.m_surfaceDrawingMethod = m_surfaceDrawingMethod;

			// テクスチャー面重ね書きの配合比
			tmp.m_textureSurfaceBlendRatio = m_textureSurfaceBlendRatio;

			return tmp;
		}

		/// <summary>
		///  指定したDisplayMethodが有効かどうかを調べます。
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsValidD3DispMode(DisplayMethods dispMode)
		{
			// Modes not listed, such as Surface and WireFrame, are always valid for the 3D view.
			switch (dispMode)
			{
				case DisplayMethods.Texture:
				case DisplayMethods.TextureSurfaceBlend:
					// Dereferences m_modelData, so calling this before ModelData is set throws
					// NullReferenceException.
					if (m_modelData.DibTexture == null)
					{
						return false;
					}
					break;
				case DisplayMethods.Brightness:
					if (m_modelData.DibBrightness == null)
					{
						return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		///  指定したDisplayMethodが有効かどうかを調べます。
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsValidD2DispMode(DisplayMethods dispMode)
		{
			// テクスチャーが存在していないのにテクスチャーモードに切り替えようとした
			// または、輝度画像が存在しないのに輝度モードへ切り替えようとした
			switch (dispMode)
			{
				case DisplayMethods.Texture:
				case DisplayMethods.TextureSurfaceBlend:
					if (m_modelData.DibTexture == null)
					{
						return false;
					}
					break;
				case DisplayMethods.Surface:
					break;
				// Wireframe drawing is never offered in the 2D view, whatever data is loaded.
				case DisplayMethods.WireFrame:
					return false;
				case DisplayMethods.Brightness:
					if (m_modelData.DibBrightness == null)
					{
						return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// 画像データ全体が見やすい高さ倍率を計算して設定します。
		/// </summary>
		public void OptimizeRatioZ()
		{
			// Height ratio is the larger lateral size divided by the height size and by 3, e.g. X
			// 3000 nm, Y 1500 nm, Z 100 nm gives 3000 / 100 / 3 = 10.
			double p = Math.Max(m_modelData.XSizeNM, m_modelData.YSizeNM);
			// The field is written directly, so no validation applies; a ZSizeNM of 0 yields an
			// infinite ratio under floating-point division.
			m_dD3RatioZ = p / m_modelData.ZSizeNM / 3.0;
			FireChange(D3ViewerApplicationChangedData.D3RatioZ);
		}

		/// <summary>
		/// 縮少サンプリング後のデータ点の間隔を指定して分割数を設定します。
		/// </summary>
		/// <param name="xLength">x方向の間隔.</param>
		/// <param name="yLength">y方向の間隔.</param>
		public void SetDivideLength(double xLength, double yLength)
		{
			// Count is the sampled size divided by the spacing, truncated toward zero, e.g. XSize
			// 256 with spacing 10 gives 25. These writes skip the range check and clamp of the
			// DivideCountX and DivideCountY setters.
			m_divideCountX = (int)(m_modelData.XSize / xLength);
			m_divideCountY = (int)(m_modelData.YSize / yLength);
			// One DivideCount tag is raised for both axes, even if neither value changed.
			FireChange(D3ViewerApplicationChangedData.DivideCount);
		}

		/// <summary>
		/// メッシュ線の間隔を指定してメッシュ線の分割数を設定します。
		/// </summary>
		/// <param name="xLength">x方向の間隔.</param>
		/// <param name="yLength">y方向の間隔.</param>
		public void SetMeshDivideLength(double xLength, double yLength)
		{
			// Same truncating division as SetDivideLength, e.g. YSize 100 with spacing 30 gives 3,
			// stored without the clamp of the mesh setters.
			m_meshDivideCountX = (int)(m_modelData.XSize / xLength);
			m_meshDivideCountY = (int)(m_modelData.YSize / yLength);
			FireChange(D3ViewerApplicationChangedData.MeshDivideCount);
		}

		/// <summary>
		/// <para>疑似カラーの使用する配列を同時に設定します。</para>
		/// </summary>
		/// <remarks>
		/// <para><see cref="PseudoColors.User"/>を設定する前にこのメソッドを使って配列を設定してください。</para>
		/// </remarks>
		/// <param name="palette">疑似カラーの使用する色配列</param>
		public void SetPseudoPalette(Color[] palette)
		{
			// This method throws NullReferenceException for null and ArgumentException for an
			// empty array, where the PseudoPalette setter throws InvalidOperationException.
			if (palette == null)
			{
				throw new NullReferenceException();
			}
			if (palette.Length == 0)
			{
				throw new ArgumentException();
			}
			m_pseudoPalette = palette;
			// Writes the field directly; the User check in the PseudoColor setter is already
			// satisfied by the palette just stored. Only the PseudoPalette tag is raised, not
			// PseudoColor.
			m_pseudoColor = PseudoColors.User;
			FireChange(D3ViewerApplicationChangedData.PseudoPalette);
		}

		/// <summary>
		/// <para>疑似カラーの使用する配列を同時に設定します。</para>
		/// </summary>
		/// <remarks>
		/// <para><see cref="PseudoColors.User"/>を設定する前にこのメソッドを使って配列を設定してください。</para>
		/// </remarks>
		/// <param name="palette">疑似カラーの使用する色配列</param>
		public void SetD2PseudoPalette(Color[] palette)
		{
			if (palette == null)
			{
				throw new NullReferenceException();
			}
			if (palette.Length == 0)
			{
				throw new ArgumentException();
			}
			m_d2PseudoPalette = palette;
			// Same as SetPseudoPalette for the 2D pair, raising only the D2PseudoPalette tag.
			m_d2PseudoColor = PseudoColors.User;
			FireChange(D3ViewerApplicationChangedData.D2PseudoPalette);
		}

		/// <summary>
		/// プロパティ変更の通知を抑止します。
		/// </summary>
		public void BeginUpdate()
		{
			// A single flag, not a counter: two BeginUpdate calls are ended by one EndUpdate.
			m_updating = true;
		}

		/// <summary>
		/// プロパティ変更の通知を再開します。
		/// </summary>
		public void EndUpdate()
		{
			m_updating = false;
			// Changes made during the batch are not replayed; subscribers get a single Update tag
			// and must re-read whatever they need.
			FireChange(D3ViewerApplicationChangedData.Update);
		}

		internal void EndUpdateNoEvent()
		{
			// Used when the caller handles redrawing itself; changes made during the batch are
			// never announced.
			m_updating = false;
		}

		private void FireChange(D3ViewerApplicationChangedData state)
		{
			// Checked first, so every setter, FieldChanged and the EndUpdate call all honor an
			// open batch.
			if (m_updating) return;
			if (Change != null)
			{
				Change(this, new D3ViewerApplicationDataChangedEventArgs(state));
			}
		}

		private void SmoothChange()
		{
		}

		private void FieldChanged(object sender, EventArgs e)
		{
			if (Change != null)
			{
				// Sender is compared by reference against the current nested fields, so after
				// Clone only the copy's own nested objects map to tags here.
				if (sender == m_lightData)
				{
					FireChange(D3ViewerApplicationChangedData.LightData);
				}
				else if (sender == m_clippingData)
				{
					FireChange(D3ViewerApplicationChangedData.ClippingData);
				}
				else if (sender == m_wireframeData)
				{
					FireChange(D3ViewerApplicationChangedData.WireframeData);
				}
				else if (sender == m_mixShadingData)
				{
					FireChange(D3ViewerApplicationChangedData.MixShadingData);
				}
				else if (sender == m_brightnessClippingData)
				{
					FireChange(D3ViewerApplicationChangedData.BrightnessClippingData);
				}
			}
		}

		#endregion

		private const int GRADUATION_Left_MAXNUM = 5;
		private const int GRADUATION_BOTTOM_MAXNUM = 4;
		private const int GRADUATION_HEIGHT_MAXNUM = 2;
	}
}
