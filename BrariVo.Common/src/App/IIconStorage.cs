/*
 * Supplies a tray icon for each state, with InProgress taking a frame number.
 */
using System.Drawing;

namespace BrariVo.Common.App
{
	public interface IIconStorage
	{
		Icon DefaultAppIcon();

		Icon Error();

		Icon InProgress(int progress = 1);

		Icon Success();

		Icon UpdateAvailable();
	}
}
