using System;
using System.IO;
using BrariVo.Common.Communication;
using BrariVo.Common.Environment;

namespace BrariVo.Common
{
	/// <summary>
	/// Fixed keys, hosts and links. The API hosts are the ones SettingsContextLocator uses, so the
	/// BrariVoHost setting gives both its host (with port); BrariVoPushHost (host:port) and BrariVoPushKey
	/// give the push hosts and key in the same way. Keys of outside services are not part of this source
	/// and are left empty.
	/// </summary>
	public class AppConstants : IConstants
	{
		/// <summary>
		/// Also read statically by StorageManager, which deletes only inside this folder.
		/// </summary>
		public static string TempDirectory
		{
			get { return Path.Combine(Path.GetTempPath(), "BrariVo"); }
		}

		string IConstants.TempDirectory
		{
			get { return TempDirectory; }
		}

		public string SegmentToken => string.Empty;

		public string AirbrakeApiKey => string.Empty;

		public string AirbrakeEnvironment => "production";

		public string AirbrakeServerUri => string.Empty;

		public string AirbrakeId => string.Empty;

		public string RollbarAppId => string.Empty;

		public string HockeyAppId => string.Empty;

		public string PusherAppId => string.Empty;

		/// <summary>
		/// True when BrariVoPushHost names a push host: both push clients then take their host and key from
		/// these constants, whatever UseBrarivoPusher says.
		/// </summary>
		public static bool HasPushHostSetting => Setting("BrariVoPushHost") != null;

		public string PusherServiceHost => Setting("BrariVoPushHost")?.Split(':')[0] ?? "push.production.example";

		public string BrariVoStagingPusherHost => Setting("BrariVoPushHost") ?? "push.staging.example";

		public string BrariVoStagingPusherKey => Setting("BrariVoPushKey") ?? string.Empty;

		public string CloudAltAppStagingPusherHost => Setting("BrariVoPushHost") ?? "push-alt.staging.example";

		public string BrariVoProductionPusherHost => Setting("BrariVoPushHost") ?? "push.production.example";

		public string BrariVoProductionPusherKey => Setting("BrariVoPushKey") ?? string.Empty;

		public string BrariVoApiProductionHost => ApiHostSetting ?? "app.production.example";

		public string BrariVoApiStagingHost => ApiHostSetting ?? "app.staging.example";

		private static string ApiHostSetting => Setting("BrariVoHost") is string host ? new Uri(host).Authority : null;

		private static string Setting(string name) =>
			SettingsContextLocator.GetHostVariable(name) is string value && value.Trim().Length > 0 ? value : null;

		public string SlackClientId => string.Empty;

		public string SlackClientSecret => string.Empty;

		public string SlackVerificationToken => string.Empty;

		public string TrelloApiKey => string.Empty;

		public string SupportEmail => "support@app.production.example";

		public string ConnectivityProblemsHelpLink => "https://app.production.example/help/connectivity";
	}
}
