/*
 * Layout values for the 3D view in drawing units: the model occupies -1 to 1 on every axis, and
 * axis text, axis tips, graduations and the color guide sit at fixed offsets from those faces.
 * Integer divide counts and interaction ratios are kept alongside.
 */
namespace MiraTo.D3Viewer.Core
{
	internal class D3ViewerConstants
	{
		/// <summary>
		/// These are static fields rather than constants, and the derived fields below are computed
		/// from them once, when the type initializes. Assigning a new ModelXMin at run time does
		/// not move AxisTextXMin or the other derived fields. Initializers run top to bottom, so a
		/// derived field must stay below the fields it reads.
		/// </summary>
		public static double ModelXMin = -1.0;

		public static double ModelXMax = 1.0;

		public static double ModelYMin = -1.0;

		public static double ModelYMax = 1.0;

		public static double ModelZMin = -1.0;

		public static double ModelZMax = 1.0;

		public const int GraduationXDivide = 5;

		public const int GraduationYDivide = 4;

		public const int GraduationZDivide = 2;

		public static double DefaultPerspectiveAngle = 40.0 * 0.017453292519943295;

		public static double ZNearLimit = 0.0001;

		public static double MeshOffset = 0.02;

		public static double AxisTextOffset = 0.2;

		/// <summary>
		/// With the defaults, the text band runs from -1 - 0.2 = -1.2 to 1.2 on each axis.
		/// </summary>
		public static double AxisTextXMin = D3ViewerConstants.ModelXMin - D3ViewerConstants.AxisTextOffset;

		public static double AxisTextXMax = D3ViewerConstants.AxisTextOffset + D3ViewerConstants.ModelXMax;

		public static double AxisTextYMin = D3ViewerConstants.ModelYMin - D3ViewerConstants.AxisTextOffset;

		public static double AxisTextYMax = D3ViewerConstants.AxisTextOffset + D3ViewerConstants.ModelYMax;

		public static double AxisTextZMin = D3ViewerConstants.ModelZMin - D3ViewerConstants.AxisTextOffset;

		public static double AxisTextZMax = D3ViewerConstants.AxisTextOffset + D3ViewerConstants.ModelZMax;

		public static double AxisTopOffset = 0.3;

		/// <summary>
		/// Axis tips sit 0.3 past the positive faces, at 1.3.
		/// </summary>
		public static double AxisXTop = D3ViewerConstants.AxisTopOffset + D3ViewerConstants.ModelXMax;

		public static double AxisYTop = D3ViewerConstants.AxisTopOffset + D3ViewerConstants.ModelYMax;

		public static double AxisZTop = D3ViewerConstants.AxisTopOffset + D3ViewerConstants.ModelZMax;

		public static double GraduationZOffset = -0.004;

		/// <summary>
		/// The color guide is a strip from -1.2 to -1.1, just left of the model.
		/// </summary>
		public static double ColorGuideLeft = D3ViewerConstants.ModelXMin - 0.2;

		public static double ColorGuideRight = D3ViewerConstants.ModelXMin - 0.1;

		public static double ColorGuideY = D3ViewerConstants.ModelYMin;

		public static double ColorGuideStep = 0.05;

		public static double ArrowLength = 0.1;

		public static double ArrowWidth = 0.03;

		public static double AxisXTextX = D3ViewerConstants.ModelXMax + 0.35;

		public static double AxisXTextY = D3ViewerConstants.ModelYMin;

		public static double AxisXTextZ = D3ViewerConstants.ModelZMin;

		public static double AxisYTextX = D3ViewerConstants.ModelXMin;

		public static double AxisYTextY = D3ViewerConstants.ModelYMax + 0.4;

		public static double AxisYTextZ = D3ViewerConstants.ModelZMin;

		public static double AxisZTextX = D3ViewerConstants.ModelXMin;

		public static double AxisZTextY = D3ViewerConstants.ModelYMin;

		public static double AxisZTextZOffset = 0.05;

		public static double OriginGraduationX = D3ViewerConstants.ModelXMin - 0.2;

		public static double OriginGraduationY = D3ViewerConstants.ModelYMin - 0.2;

		public static double OriginGraduationZ = D3ViewerConstants.ModelZMin;

		public static double AxisXGraduationY = D3ViewerConstants.ModelYMin - 0.5;

		public static double AxisXGraduationZ = D3ViewerConstants.ModelZMin - 0.3;

		public static double AxisYGraduationX = D3ViewerConstants.ModelXMin - 0.5;

		public static double AxisYGraduationZ = D3ViewerConstants.ModelZMin;

		public static double AxisZGraduationX = D3ViewerConstants.ModelXMin - 0.5;

		public static double AxisZGraduationY = D3ViewerConstants.ModelYMin;

		public static double AxisZGraduationZOffset = 0.1;

		public static double DefaultZ = -5.0;

		public static double TranslateRatio = 6.0;

		public static double RotateXRatio = 2.4;

		public static double RotateYRatio = 2.4;

		public static double ContinueRotateXRatio = 3.0;

		public static double ContinueRotateYRatio = 3.0;

		public const int D2ModelDrawingTime = 500;

		public const int DefaultDivideCount = 100;

		public static PseudoColors DefaultPseudoColor = PseudoColors.Rainbow;

		/// <summary>
		/// A .NET custom format with at most three decimals and no trailing zeros: 1.5 shows as
		/// 1.5, 2 as 2 and 0.12345 as 0.123.
		/// </summary>
		public static string ValueFormat = "0.###";
	}
}
