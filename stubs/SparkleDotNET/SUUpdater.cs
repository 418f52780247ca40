// Stand-in for SparkleDotNET's SUUpdater: downloads the appcast feed, picks the newest item and
// tells the delegate whether it is newer than the running program. The feed address comes from
// the SUFeedURL environment variable, else the SUFeedURL entry of the program's appSettings, read
// at each check.
// No update window is shown and nothing is installed.
using System;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace SparkleDotNET
{
    public class SUUpdater
    {
        private static readonly object SharedLock = new object();
        private static SUUpdater _shared;
        private readonly object _timerLock = new object();
        private Timer _timer;
        private double _updateCheckInterval;
        private bool _automaticallyChecksForUpdates;

        private Uri _feedURL;

        public SUUpdaterDelegate Delegate { get; set; }

        /// <summary>The appcast address; unless set, read at each check from SUFeedURL (environment, then appSettings).</summary>
        public Uri FeedURL
        {
            get
            {
                if (_feedURL != null)
                    return _feedURL;
                var feed = System.Environment.GetEnvironmentVariable("SUFeedURL");
                if (string.IsNullOrEmpty(feed))
                    feed = ConfigurationManager.AppSettings["SUFeedURL"];
                return Uri.TryCreate(feed, UriKind.Absolute, out var uri) ? uri : null;
            }
            set { _feedURL = value; }
        }

        public static SUUpdater SharedUpdater()
        {
            lock (SharedLock)
                return _shared ?? (_shared = new SUUpdater());
        }

        /// <summary>Seconds between automatic checks; 0 stops them.</summary>
        public double UpdateCheckInterval
        {
            get { return _updateCheckInterval; }
            set { _updateCheckInterval = value; Schedule(); }
        }

        public bool AutomaticallyChecksForUpdates
        {
            get { return _automaticallyChecksForUpdates; }
            set { _automaticallyChecksForUpdates = value; Schedule(); }
        }

        /// <summary>Automatic checks run once at once and then every UpdateCheckInterval seconds.</summary>
        private void Schedule()
        {
            lock (_timerLock)
            {
                _timer?.Dispose();
                _timer = null;
                if (_automaticallyChecksForUpdates && _updateCheckInterval > 0)
                    _timer = new Timer(_ => Check(), null, TimeSpan.Zero, TimeSpan.FromSeconds(_updateCheckInterval));
            }
        }

        /// <summary>Starts a check on the thread pool; the delegate hears the result.</summary>
        public void CheckForUpdates()
        {
            Task.Run(() => Check());
        }

        private void Check()
        {
            var feed = FeedURL;
            var del = Delegate;
            if (feed == null || del == null)
                return;
            SUAppcast appcast;
            try
            {
                using (var client = new WebClient())
                    appcast = SUAppcast.Parse(client.DownloadString(feed));
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SUUpdater: appcast " + feed + " could not be loaded: " + ex.Message);
                return;
            }
            del.UpdaterDidFinishLoadingAppcast(this, appcast);

            var comparator = del.VersionComparatorForUpdater(this) ?? new StandardVersionComparator();
            var best = del.BestValidUpdateInAppcastForUpdater(appcast, this)
                ?? appcast.Items.Aggregate((SUAppcastItem)null,
                    (b, i) => b == null || comparator.CompareVersionToVersion(i.VersionString, b.VersionString) > 0 ? i : b);

            if (best != null && comparator.CompareVersionToVersion(best.VersionString, HostVersion()) > 0)
                del.UpdaterDidFindValidUpdate(this, best);
            else
                del.UpdaterDidNotFindUpdate(this);
        }

        private static string HostVersion()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.GetName().Version.ToString();
        }

        /// <summary>Compares dotted versions part by part, numbers by value, other parts as text.</summary>
        private class StandardVersionComparator : SUVersionComparison
        {
            public int CompareVersionToVersion(string a, string b)
            {
                var pa = a.Split('.', '-', ' ');
                var pb = b.Split('.', '-', ' ');
                for (var i = 0; i < Math.Max(pa.Length, pb.Length); i++)
                {
                    var x = i < pa.Length ? pa[i] : "0";
                    var y = i < pb.Length ? pb[i] : "0";
                    int c = long.TryParse(x, out var nx) && long.TryParse(y, out var ny)
                        ? nx.CompareTo(ny)
                        : string.CompareOrdinal(x, y);
                    if (c != 0)
                        return c;
                }
                return 0;
            }
        }
    }
}
