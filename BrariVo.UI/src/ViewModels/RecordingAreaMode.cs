namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// What a recording covers: the selected area or a whole screen.
	/// </summary>
	public enum RecordingAreaMode
	{
		Area,
		Fullscreen
	}
}
