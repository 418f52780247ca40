/*
 * Declares the application states and the contract for switching the displayed state.
 */
using System.Threading.Tasks;

namespace BrariVo.Common.App
{
	public enum AppState
	{
		Default,
		DropCreated,
		Uploading,
		Error,
		UpdateAvailable
	}

	public interface IAppStateNotifier
	{
		void Initialize();

		Task ChangeState(AppState state);
	}
}
