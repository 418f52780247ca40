namespace BrariVo.Common.WebCam
{
	/// <summary>
	/// One webcam in the recording toolbar's source menu: the name shown and the device moniker
	/// that opens it.
	/// </summary>
	public class ContextMenuItem
	{
		public string ItemContent { get; set; }

		public string MonikerString { get; set; }
	}
}
