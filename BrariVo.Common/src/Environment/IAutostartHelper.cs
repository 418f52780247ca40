/*
 * Enables or disables autostart for direct and WinStore installations and checks it by
 * installation type.
 */
namespace BrariVo.Common.Environment
{
	public interface IAutostartHelper
	{
		bool IsEnabled(string installationType);

		void EnableDirect();

		void DisableDirect();

		void EnableWinStore();

		void DisableWinStore();
	}
}
