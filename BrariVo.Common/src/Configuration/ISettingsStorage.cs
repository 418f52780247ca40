/*
 * Reads and stores a whole settings bucket asynchronously.
 */
using System.Threading.Tasks;

namespace BrariVo.Common.Configuration
{
	public interface ISettingsStorage
	{
		Task<ISettingsBucket> GetSettings();

		Task StoreSettings(ISettingsBucket bucket);
	}
}
