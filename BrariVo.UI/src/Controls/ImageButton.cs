using System.Windows.Controls;

namespace BrariVo.UI.Controls
{
	/// <summary>
	/// Button of a drop row; the list dims it to 0.4 opacity until the row is hovered.
	/// </summary>
	public class ImageButton : Button
	{
	}
}
