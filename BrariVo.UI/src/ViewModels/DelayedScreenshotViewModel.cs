using GalaSoft.MvvmLight;
using System;
using System.Threading.Tasks;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Counts down before a delayed screenshot, so menus and tooltips can be opened first.
	/// Elapsed is raised when SecondsLeft reaches zero.
	/// </summary>
	public class DelayedScreenshotViewModel : ViewModelBase
	{
		public const int DefaultDelay = 5;

		private const string SecondsLeft_Property = "SecondsLeft";
		private int _SecondsLeft;

		public event EventHandler<EventArgs> Elapsed;

		public int SecondsLeft
		{
			get { return _SecondsLeft; }
			set { Set(SecondsLeft_Property, ref _SecondsLeft, value); }
		}

		public async Task Start(int seconds = DefaultDelay)
		{
			for (SecondsLeft = seconds; SecondsLeft > 0; SecondsLeft--)
			{
				await Task.Delay(1000);
			}

			Elapsed?.Invoke(this, EventArgs.Empty);
		}
	}
}
