using System.IO;
using BrariVo.Common.Environment;

namespace BrariVo.Common
{
	/// <summary>
	/// Fixed keys, hosts and links. The API hosts are the ones SettingsContextLocator uses; keys
	/// of outside services are not part of this source and are left empty.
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

		public string PusherServiceHost => "push.production.example";

		public string BrariVoStagingPusherHost => "push.staging.example";

		public string BrariVoStagingPusherKey => string.Empty;

		public string CloudAltAppStagingPusherHost => "push-alt.staging.example";

		public string BrariVoProductionPusherHost => "push.production.example";

		public string BrariVoProductionPusherKey => string.Empty;

		public string BrariVoApiProductionHost => "app.production.example";

		public string BrariVoApiStagingHost => "app.staging.example";

		public string SlackClientId => string.Empty;

		public string SlackClientSecret => string.Empty;

		public string SlackVerificationToken => string.Empty;

		public string TrelloApiKey => string.Empty;

		public string SupportEmail => "support@app.production.example";

		public string ConnectivityProblemsHelpLink => "https://app.production.example/help/connectivity";
	}
}
