using System.Windows.Controls;

namespace BrariVo.UI.Controls
{
	/// <summary>
	/// Toggle of the recording toolbar (full screen, format, audio, webcam); its look comes from
	/// the toolbar's styles.
	/// </summary>
	public class ImageCheckBox : CheckBox
	{
	}
}
