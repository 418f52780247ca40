namespace BrariVo.UI.Common.Converters
{
	/// <summary>
	/// Icon lookup held by DropItemToImageConverter; the converter picks its icons by extension
	/// itself, so no member of this helper is called.
	/// </summary>
	public class FileIconHelper
	{
	}
}
