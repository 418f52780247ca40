using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Common.ViewModel;
using GalaSoft.MvvmLight.CommandWpf;
using System;

using System.Windows.Input;

using CommonServiceLocator;

using System.Windows;
using BrariVo.Common;
using BrariVo.Data.Services;
using Microsoft.WindowsAPICodePack.Dialogs;

using CefSharp;

namespace BrariVo.UI.ViewModels
{
	public class AboutViewModel : WindowViewModelBase
	{
		private ITrackingService _tracking;
		private IVersionInfo _versionInfo;
		private IWindowManager _windowManager;
		private IUpdateService _updateService;
		private readonly string SupportCommand_Property = "SupportCommand";
		private ICommand _SupportCommand;
		public ICommand SupportCommand
		{
			get
			{
				return _SupportCommand;
			}
			set
			{
				Set(() => SupportCommand, ref _SupportCommand, value);
			}
		}
		private readonly string CopyrightDescription_Property = "CopyrightDescription";
		private string _CopyrightDescription;
		public string CopyrightDescription
		{
			get
			{
				return _CopyrightDescription;
			}
			set
			{
				Set(() => CopyrightDescription, ref _CopyrightDescription, value);
			}
		}

		private readonly string SupportDescription_Property = "SupportDescription";
		private string _SupportDescription;
		public string SupportDescription
		{
			get
			{
				return _SupportDescription;
			}
			set
			{
				Set(() => SupportDescription, ref _SupportDescription, value);
			}
		}
		private readonly string CheckForUpdatesDescription_Property = "CheckForUpdatesDescription";
		private string _CheckForUpdatesDescription;
		public string CheckForUpdatesDescription
		{
			get
			{
				return _CheckForUpdatesDescription;
			}
			set
			{
				Set(() => CheckForUpdatesDescription, ref _CheckForUpdatesDescription, value);
			}
		}
		private bool _IsCheckForUpdates;
		private readonly string IsCheckForUpdates_Property = "IsCheckForUpdates";
		public bool IsCheckForUpdates
		{
			get
			{
				return _IsCheckForUpdates;
			}
			set
			{
				// Set returns true only when the value actually changed, so re-binding the same
				// value does not call the update service again.
				if (Set(() => IsCheckForUpdates, ref _IsCheckForUpdates, value))
				{
					_updateService.SetAutomaticallyChecksForUpdates(value);
				}
			}
		}
		private readonly string VersionDescription_Property = "VersionDescription";
		private string _VersionDescription;
		public string VersionDescription
		{
			get
			{
				return _VersionDescription;
			}
			set
			{
				Set(() => VersionDescription, ref _VersionDescription, value);
			}
		}
		private readonly string InstallationSource_Property = "InstallationSource";
		private string _InstallationSource;
		public string InstallationSource
		{
			get
			{
				return _InstallationSource;
			}
			set
			{
				Set(() => InstallationSource, ref _InstallationSource, value);
			}
		}
		public AboutViewModel(
			ILogger logger,
			IUpdateService updateService,
			IVersionInfo versionInfo,
			IWindowManager windowManager,
			ITrackingService tracking) : base(logger)
		{
			_tracking = tracking;
			_versionInfo = versionInfo;
			_windowManager = windowManager;
			_updateService = updateService;
			Title = string.Empty;
			// The services must already be stored because ApplyDefaultValues reads _versionInfo
			// and _updateService; CreateCommands runs last.
			ApplyDefaultValues();
			CreateCommands();
		}
		private void CreateCommands()
		{
			SupportCommand = new RelayCommand(DoSupportCommand);
		}
		private void DoSupportCommand()
		{
			// The click is recorded before the support window is requested.
			_tracking.GetSupportClicked(CampaignMedium.LoggedIn_about);
			_windowManager.Support();
		}
		private void ApplyDefaultValues()
		{
			_VersionDescription = $"Version {_versionInfo.GetPublic()} ({_versionInfo.GetInternal()})";
			_SupportDescription = "support@drophost.example";
			_CopyrightDescription = "©2017 BrariVo";
			// Two known source codes get readable labels and any other value is shown unchanged;
			// unlike the fields above, this goes through the property setter.
			if (_versionInfo.InstallationSource.Equals("Direct"))
			{
				InstallationSource = "Direct download";
			}
			else if (_versionInfo.InstallationSource.Equals("WinStore"))
			{
				InstallationSource = "Windows Store";
			}
			else
			{
				InstallationSource = _versionInfo.InstallationSource;
			}
			// Written to the field so that loading the stored value does not run the setter, which
			// would push the same value straight back to the update service.
			_IsCheckForUpdates = _updateService.IsAutomaticallyChecksForUpdates();
		}
		private void DoCheckForUpdatesCommand()
		{
			_updateService.CheckForUpdates();
		}
	}
}
