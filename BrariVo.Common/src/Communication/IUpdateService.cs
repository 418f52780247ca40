/*
 * Update-check contract with manual or automatic checks, an availability flag, and an event
 * carrying a string when an update is found.
 */
using System;
using System.Threading.Tasks;

namespace BrariVo.Common.Communication
{
	public interface IUpdateService : IDisposable
	{
		bool IsUpdateAvailable { get; }

		event System.EventHandler<EventArgs<string>> UpdateAvailable;

		void SetAutomaticallyChecksForUpdates(bool auto);

		bool IsAutomaticallyChecksForUpdates();

		void CheckForUpdates();

		Task Initialize();
	}
}
