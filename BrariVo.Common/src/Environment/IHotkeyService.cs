/*
 * Registers and unregisters global hotkeys, with Print Screen handled separately.
 */
namespace BrariVo.Common.Environment
{
	public interface IHotkeyService
	{
		void Register();

		void Unregister();

		void RegisterPrintScreen();

		void UnregisterPrintScreen();
	}
}
