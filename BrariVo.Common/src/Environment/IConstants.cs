/*
 * Read-only configuration strings: a temp directory, keys and ids for analytics and
 * error-reporting services, push hosts and keys for staging and production, API hosts, integration
 * credentials, a support email and a help link.
 */
namespace BrariVo.Common.Environment
{
	public interface IConstants
	{
		string TempDirectory { get; }

		string SegmentToken { get; }

		string AirbrakeApiKey { get; }

		string AirbrakeEnvironment { get; }

		string AirbrakeServerUri { get; }

		string AirbrakeId { get; }

		string RollbarAppId { get; }

		string HockeyAppId { get; }

		string PusherAppId { get; }

		string PusherServiceHost { get; }

		string BrariVoStagingPusherHost { get; }

		string BrariVoStagingPusherKey { get; }

		string CloudAltAppStagingPusherHost { get; }

		string BrariVoProductionPusherHost { get; }

		string BrariVoProductionPusherKey { get; }

		string BrariVoApiProductionHost { get; }

		string BrariVoApiStagingHost { get; }

		string SlackClientId { get; }

		string SlackClientSecret { get; }

		string SlackVerificationToken { get; }

		string TrelloApiKey { get; }

		string SupportEmail { get; }

		string ConnectivityProblemsHelpLink { get; }
	}
}
