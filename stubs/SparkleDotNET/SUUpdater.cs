// Stand-in for SparkleDotNET's SUUpdater: downloads the appcast feed, picks the newest item and
// tells the delegate whether it is newer than the running program. The feed address comes from
// the SUFeedURL environment variable, else the SUFeedURL entry of the program's appSettings, read
// at each check.
// As the library does, a found update that the delegate does not take is shown, and a check asked
// for by hand (CheckForUpdates) also says when the program is up to date or the appcast could not
// be read; the update window is a plain message box with the newer version and its download link.
// Nothing is installed.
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
                    _timer = new Timer(_ => Check(false), null, TimeSpan.Zero, TimeSpan.FromSeconds(_updateCheckInterval));
            }
        }

        /// <summary>The check the user asks for: on the thread pool; the delegate hears the result and the user sees it.</summary>
        public void CheckForUpdates()
        {
            Task.Run(() => Check(true));
        }

        private void Check(bool userInitiated)
        {
            var feed = FeedURL;
            var del = Delegate;
            if (feed == null || del == null)
            {
                if (userInitiated)
                    Show("An error occurred in retrieving update information: no appcast feed is set.");
                return;
            }
            SUAppcast appcast;
            try
            {
                using (var client = new WebClient())
                    appcast = SUAppcast.Parse(client.DownloadString(feed));
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SUUpdater: appcast " + feed + " could not be loaded: " + ex.Message);
                if (userInitiated)
                    Show("An error occurred in retrieving update information: " + ex.Message);
                return;
            }
            del.UpdaterDidFinishLoadingAppcast(this, appcast);

            var comparator = del.VersionComparatorForUpdater(this) ?? new StandardVersionComparator();
            var best = del.BestValidUpdateInAppcastForUpdater(appcast, this)
                ?? appcast.Items.Aggregate((SUAppcastItem)null,
                    (b, i) => b == null || comparator.CompareVersionToVersion(i.VersionString, b.VersionString) > 0 ? i : b);

            if (best != null && comparator.CompareVersionToVersion(best.VersionString, HostVersion()) > 0)
            {
                // True means the delegate has taken the update over; else the updater shows it.
                if (!del.UpdaterDidFindValidUpdate(this, best))
                    Show("A new version of " + HostName() + " is available: " + best.VersionString + " (you have " + HostVersion() + ")."
                        + System.Environment.NewLine + "Download it from " + best.FileURL);
            }
            else
            {
                del.UpdaterDidNotFindUpdate(this);
                if (userInitiated)
                    Show("You're up to date! " + HostName() + " " + HostVersion() + " is currently the newest version available.");
            }
        }

        private static void Show(string text)
        {
            System.Windows.Forms.MessageBox.Show(text, "Software Update");
        }

        private static string HostVersion()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.GetName().Version.ToString();
        }

        private static string HostName()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.GetName().Name;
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
