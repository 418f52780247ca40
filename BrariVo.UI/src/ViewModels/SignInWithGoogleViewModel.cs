/*
 * Drives the Google sign-in page in the inner browser and turns its callback page into an app
 * session. The constructor points UrlAddress at the login path on either the staging or the
 * production API host, chosen by the UseStagingEnvironment setting. Each time the page HTML
 * changes, DoHtmlContentChanged checks whether the browser has reached the callback path on that
 * same host. Only then does it record the sign-in, pull the token and email out of the page text,
 * close the view on the UI dispatcher and start the session.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using CommonServiceLocator;
using System;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace BrariVo.UI.ViewModels
{
	public class SignInWithGoogleViewModel : InnerBrowserViewModel
	{
		#region Properties

		private ISessionManager _session;

		private ITrackingService _tracking;

		private ISettingsProvider _settings;

		private IConstants _constants;

		public ICommand SignInCompletedCommand
		{
			get { return _SignInCompletedCommand; }
			set { Set(SignInCompletedCommand_Property, ref _SignInCompletedCommand, value); }
		}

		private const string SignInCompletedCommand_Property = "SignInCompletedCommand";
		private ICommand _SignInCompletedCommand;

		#endregion Properties

		#region Constructors

		public SignInWithGoogleViewModel(ILogger logger, ISessionManager session, ITrackingService tracking, ISettingsProvider settings, IConstants constants) : base(logger)
		{
			_session = session;
			_tracking = tracking;
			_settings = settings;
			_constants = constants;

			Title = "Sign in with Google";

			// DoHtmlContentChanged reads the same setting again, so the callback check uses the
			// host chosen here as long as the setting does not change in between.
			if (_settings.UseStagingEnvironment)
				UrlAddress = "https://" + _constants.BrariVoApiStagingHost + "/auth/google_api_login";
			else
				UrlAddress = "https://" + _constants.BrariVoApiProductionHost + "/auth/google_api_login";
		}

		#endregion Constructors

		#region static Methods

		#endregion static Methods

		#region Methods

		/// <summary>
		/// Being async void, callers cannot await this, and an exception thrown after the first
		/// await is not returned to them.
		/// </summary>
		protected override async void DoHtmlContentChanged(string content)
		{
			base.DoHtmlContentChanged(content);

			// Content changes on any other page, including the login page itself, return here
			// after the base handling, so only the callback page goes further.
			if (_settings.UseStagingEnvironment)
			{
				var match = Regex.IsMatch(UrlAddress, "^https://" + _constants.BrariVoApiStagingHost + "/auth/google_api_login/callback");

				if (!match)
					return;
			}
			else
			{
				var match = Regex.IsMatch(UrlAddress, "^https://" + _constants.BrariVoApiProductionHost + "/auth/google_api_login/callback");

				if (!match)
					return;
			}

			IsBusy = true;

			await _tracking.AppSignedIn(true, null, AuthMethod.GoogleAccount);

			// Both extractions read the raw HTML of the callback page. Either yields an empty
			// string when its pattern is absent, and that empty value is still passed to
			// BeginGoogleSession.
			var token = ExtractToken(content);
			var email = ExtractEmail(content);
			var _windowManager = ServiceLocator.Current.GetInstance<IWindowManager>();

			// OnComplete, the busy flag and the window manager calls run on the dispatcher, while
			// the session is started afterwards on the current context.
			BrariVoApplication.InvokeOnDispatcher(delegate
			{
				OnComplete();
				IsBusy = false;

				_windowManager.Loading();
				_windowManager.ShowFlyout();
			});

			await _session.BeginGoogleSession(email, token);
		}

		private string ExtractEmail(string content)
		{
			return ExtractValue(content, "\"email\",\"value\":\"(?<name>.[^\"]+)");
		}

		private string ExtractToken(string content)
		{
			return ExtractValue(content, "\"token\",\"value\":\"(?<name>[0-9a-zA-Z]+)");
		}

		/// <summary>
		/// Returns the first capture group of the first match, or an empty string when nothing
		/// matches. The single named group is numbered 1, so Groups[1] is that group. With the
		/// token pattern, content containing "token","value":"abc123" yields abc123, because
		/// capture stops at the first non-alphanumeric character.
		/// </summary>
		private string ExtractValue(string content, string regex)
		{
			string value = string.Empty;
			var regexQuota = new Regex(regex);

			var matchObj = regexQuota.Match(content);
			if (matchObj.Success)
			{
				value = matchObj.Groups[1].Value;
			}

			return value;
		}

		#endregion Methods
	}
}
