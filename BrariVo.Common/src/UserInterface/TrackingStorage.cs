/*
 * Sends tracking events to Segment, for signed-in users only. Send copies a TrackingBucket into
 * Segment Properties, creates the static Analytics client on a worker thread if needed, identifies
 * the current account, then tracks the event under that user id with the settings' UniqueId as the
 * anonymous id. _userId keeps the tracked id between calls and is cleared when the session closes,
 * which lets Identify alias a previous id to a new one. Failures are logged and not passed to
 * callers.
 */
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface.Tracking;
using Segment;
using Segment.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrariVo.Common.UserInterface
{
    public class TrackingStorage : ITrackingStorage, IDisposable
    {
        private ILogger _logger;
        private IConstants _consts;
        private ISessionManager _session;
        private ISettingsProvider _settings;

        /// <summary>
        /// Static, so every instance shares it; only SessionClosed takes it.
        /// </summary>
        private static readonly object padLock = new object();

        private const string KEY_APP_NAME = "appName";
        private const string KEY_APP_VERSION = "appVersion";
        private const string KEY_CAMPAIGN_SOURCE = "campaign_source";
        private const string KEY_CAMPAIGN_MEDIUM = "campaign_medium";
        private const string KEY_PLAN = "plan";
        private string _userId;
        private bool _isAnonymous = true;

        public TrackingStorage(ILogger logger, ISessionManager session, IConstants consts, ISettingsProvider settings)
        {
            _logger = logger;
            _session = session;
            _consts = consts;
            _settings = settings;

            _session.SessionClosed += SessionClosed;
        }

        /// <summary>
        /// Analytics.Client is a process-wide static: the first call initializes it with the
        /// Segment token and asynchronous sending, and later calls reuse it. Task.Run keeps that
        /// initialization off the calling thread.
        /// </summary>
        private Task<Client> GetClient()
        {
            return Task.Run(() =>
            {
                if (Analytics.Client == null)
                {
                    Analytics.Initialize(_consts.SegmentToken, new Config().SetAsync(true));
                }
                return Analytics.Client;
            });
        }

        /// <summary>
        /// With _userId cleared, the next Identify has no previous id, so no alias is sent after a
        /// sign-out.
        /// </summary>
        private void SessionClosed(object sender, EventArgs e)
        {
            lock (padLock)
            {
                _userId = null;
                _logger.Info("Tracking UserId: " + _userId);
                _isAnonymous = !_session.IsSignedIn;
            }
        }

        /// <summary>
        /// A changed account id is aliased from old to new; for example, signing in as account 42
        /// after 17 without a session close sends Alias("17", "42"). Identify is not sent when
        /// there is no user id.
        /// </summary>
        protected virtual void Identify(Client client)
        {
            var traits = new Traits();
            if (_session.IsSignedIn)
            {
                var prevUserId = _userId;
                _userId = _session.Session.Account.ID.ToString();
                if (prevUserId != null && string.Compare(prevUserId, _userId) != 0)
                {
                    client.Alias(prevUserId, _userId);
                }
                traits.Add("email", _session.Session.Account.Email);
            }
            else
            {
                _userId = null;
            }

            _isAnonymous = !_session.IsSignedIn;
            if (!string.IsNullOrEmpty(_userId))
            {
                client.Identify(_userId, traits, GetOptions());
            }
            _logger.Info("Tracking UserId: " + _userId);
        }

        /// <summary>
        /// Built fresh for each call, so Identify and Track carry the same anonymous id value.
        /// </summary>
        private Options GetOptions()
        {
            var options = new Options();
            options.SetAnonymousId(_settings.UniqueId);
            return options;
        }

        public async Task Send(TrackingBucket bucket)
        {
            // Events from signed-out users are dropped silently, before any client is created.
            if (!_session.IsSignedIn)
            {
                return;
            }

            var properties = new Properties();
            properties.Add(KEY_APP_NAME, bucket.AppName);
            properties.Add(KEY_APP_VERSION, bucket.AppVersion);
            properties.Add(KEY_CAMPAIGN_SOURCE, bucket.CampaignSource);
            if (bucket.CampaignMedium != null)
            {
                properties.Add(KEY_CAMPAIGN_MEDIUM, ToString(bucket.CampaignMedium.Value));
            }
            if (bucket.Plan != null)
            {
                properties.Add(KEY_PLAN, bucket.Plan.Name);
            }

            // Bucket properties take precedence over the standard keys: an existing key is removed
            // first, so the bucket's value replaces it.
            foreach (var p in bucket.Properties)
            {
                if (properties.ContainsKey(p.Key))
                {
                    properties.Remove(p.Key);
                }
                properties.Add(p.Key, p.Value);
            }

            try
            {
                var client = await GetClient();

                Identify(client);
                client.Track(_userId, bucket.EventName, properties, GetOptions());
                _logger.Debug(string.Format("[TRACKING] Event <'{0}'> sent with <{1}> properties", bucket.EventName, string.Join(", ", properties.Select(x => x.Key + ":" + x.Value))));
            }
            catch (Exception ex)
            {
                // Any failure, client initialization included, is logged rather than propagated,
                // so tracking does not fail the caller's operation.
                _logger.Error(ex, true);
            }
        }

        /// <summary>
        /// Enum.GetName returns null for a value with no named member, so such a medium is sent as
        /// null.
        /// </summary>
        private string ToString<TEnum>(TEnum value) where TEnum : struct
        {
            return Enum.GetName(typeof(TEnum), value);
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_session != null)
                    {
                        _session.SessionClosed -= SessionClosed;
                    }
                    // Disposes the static Analytics client, which affects every other user of it
                    // in the process.
                    Analytics.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
