using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Common.ViewModel;
using System;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Asks whether screenshots taken with the Print Screen key are uploaded automatically, and
	/// stores the answer in IsAutoScreenshotUploadEnabled.
	/// </summary>
	public class ConfirmAutoScreenshotViewModel : WindowViewModelBase
	{
		private ISettingsProvider _settings;
		private ITrackingService _tracking;

		#region Bindings Variables

		private const string Message_Property = "Message";
		private string _Message = null;

		private const string EnableCommand_Property = "EnableCommand";
		private WindowCommand _EnableCommand = null;

		private const string DisableCommand_Property = "DisableCommand";
		private WindowCommand _DisableCommand = null;

		#endregion

		public ConfirmAutoScreenshotViewModel(ILogger logger, ISettingsProvider settings, ITrackingService tracking) : base(logger)
		{
			_settings = settings;
			_tracking = tracking;
			Title = "Print Screen upload";
			Message = "Upload the screenshots you take with the Print Screen key automatically and copy their link?";
			CreateCommands();
		}

		private void CreateCommands()
		{
			EnableCommand = new WindowCommand(() => Save(true)) { Title = "Yes, upload them", Type = ButtonType.Primary };
			DisableCommand = new WindowCommand(() => Save(false)) { Title = "No" };
			ButtonList.Add(EnableCommand);
			ButtonList.Add(DisableCommand);
		}

		#region Bindings

		public string Message
		{
			get { return _Message; }
			set { Set(Message_Property, ref _Message, value); }
		}

		public WindowCommand EnableCommand
		{
			get { return _EnableCommand; }
			set { Set(EnableCommand_Property, ref _EnableCommand, value); }
		}

		public WindowCommand DisableCommand
		{
			get { return _DisableCommand; }
			set { Set(DisableCommand_Property, ref _DisableCommand, value); }
		}

		#endregion

		private async void Save(bool enabled)
		{
			try
			{
				_settings.IsAutoScreenshotUploadEnabled = enabled;
				await _settings.SaveAsync();
				await _tracking.PreferencesAutouploadChanged(CampaignMedium.modal, enabled);
			}
			catch (Exception ex)
			{
				_logger.Error("Unable to save the auto screenshot setting", ex, true);
			}
			OnComplete();
		}
	}
}
