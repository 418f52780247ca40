namespace BrariVo.Common.Data
{
	/// <summary>
	/// Corners of a screen; values run from 0 to 3.
	/// </summary>
	public enum ScreenQuadrant
	{
		/// <summary>
		/// Upper left corner of the screen
		/// </summary>
		UpperLeft = 0,

		/// <summary>
		/// Upper right corner of the screen
		/// </summary>
		UpperRight = 1,

		/// <summary>
		/// Lower left corner of the screen
		/// </summary>
		LowerLeft = 2,

		/// <summary>
		/// Lower right corner of the screen
		/// </summary>
		LowerRight = 3,
		TopLeft = UpperLeft,
		TopRight = UpperRight,
		BottomLeft = LowerLeft,
		BottomRight = LowerRight,
		Top1 = UpperLeft,
		Top2 = UpperRight,
		Bottom1 = LowerLeft,
		Bottom2 = LowerRight
	}
}
