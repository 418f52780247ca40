/*
 * Settings contract that adds asynchronous save and reload; AppStarter reloads it before starting
 * other services.
 */
using System.Threading.Tasks;

namespace BrariVo.Common.Configuration
{
	public interface ISettingsProvider : ISettingsBucket
	{
		Task SaveAsync();

		Task ReloadAsync();
	}
}
