namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Corner of the recorded area where the webcam thumbnail sits.
	/// </summary>
	public enum Position
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
}
