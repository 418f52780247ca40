/*
 * Sends UI events to Segment analytics as named track calls, each carrying app, device and locale
 * data. Every public event method goes through one TrackAsync overload. Inside a task, that
 * overload builds the fixed properties and context, applies optional caller changes, picks the
 * user id from settings and calls the Segment client. The constructor must run before any event
 * because it initializes that client. Exceptions inside the task are swallowed.
 */
namespace BrariVo.Common.UserInterface
{
    #region

    using System;
    using System.Threading.Tasks;
    using BrariVo.Common.Configuration;
    using BrariVo.Common.Environment;
    using Segment;
    using Segment.Model;

    #endregion

    public class UITracker : IUITracker
    {
        private IClientEnvironment _clientEnvHelper;
        private ISettingsProvider _settings;
        private IConstants _conts;
        private IVersionInfo _versionInfo;

        public UITracker(ISettingsProvider settings, IClientEnvironment clientEnv, IVersionInfo versionInfo, IConstants conts)
        {
            this._settings = settings;
            this._clientEnvHelper = clientEnv;
            this._versionInfo = versionInfo;
            this._conts = conts;
            // Initializes the static Segment client that TrackAsync later reads through
            // Analytics.Client, so it must happen before the first event is tracked.
            Segment.Analytics.Initialize(this._conts.SegmentToken);
        }

        /// <summary>
        /// Fire-and-forget form for events with no extra properties: the returned task is
        /// discarded, so callers cannot observe completion.
        /// </summary>
        public void TrackAsync(string message)
        {
            this.TrackAsync(message, null, null);
        }

        /// <summary>
        /// Core send path: the returned task completes without fault because every exception inside
        /// it is caught and dropped, so a failed event is simply lost.
        /// </summary>
        public Task TrackAsync(string message, Action<Properties> propertiesModif, Action<Options> optionsModif)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    var properties = this.BuildClientProperties();
                    var options = this.BuildClientOptions();

                    // Modifiers run after the defaults are built, so they see appName, appVersion
                    // and the filled context and can add to them.
                    if (propertiesModif != null)
                    {
                        propertiesModif(properties);
                    }

                    if (optionsModif != null)
                    {
                        optionsModif(options);
                    }

                    // The username is read when the task runs, not when the event was raised, and
                    // an empty or whitespace name is sent as Anonymous.
                    var username = this.GetName(this._settings.Username);

                    Segment.Analytics.Client.Track(username, message, properties, options);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Adds a success flag and adds a reason property only when reason has visible text; for
        /// example, success false with reason "  " sends just success=false. The task is returned
        /// so AppSignedOut can hand it on.
        /// </summary>
        private Task TrackAsync(string name, bool success, string reason)
        {
            return this.TrackAsync(name, (p) =>
            {
                p.Add("success", success);
                
                if (!string.IsNullOrWhiteSpace(reason))
                {
                    p.Add("reason", reason);
                }
            }, 
            null);
        }

        /// <summary>
        /// Adds the lower-cased source name and discards the task, so source-tagged events are
        /// fire-and-forget.
        /// </summary>
        private void TrackAsync(string name, UISource uISource)
        {
            this.TrackAsync(name, (p) =>
            {
                // For example, UISource.Shortcut becomes "shortcut". A value outside the enum
                // makes GetName return null, so ToLowerInvariant throws inside the task's try
                // block and the event is not sent.
                p.Add("source", Enum.GetName(typeof (UISource), uISource).ToLowerInvariant());
            },
            null);
        }

        private string GetName(string p)
        {
            if (!string.IsNullOrWhiteSpace(p))
            {
                return p;
            }

            return "Anonymous";
        }

        /// <summary>
        /// Properties common to every event; the callers' modifiers are applied on top of these.
        /// </summary>
        private Properties BuildClientProperties()
        {
            var properties = new Properties();
            properties.Add("appName", "BrariVo for Windows");
            properties.Add("appVersion", this._versionInfo.GetInternal());

            return properties;
        }

        private Options BuildClientOptions()
        {
            var options = new Options();

            this.BuildContext(options.Context);

            return options;
        }

        /// <summary>
        /// Fills the Segment context with device, IP, locale, OS and timezone, each queried from
        /// the client environment again for every event.
        /// </summary>
        private void BuildContext(Context context)
        {
            context.Add("device", this.GetDeviceInfo());
            context.Add("ip", this._clientEnvHelper.GetIPAddress());
            context.Add("locale", this._clientEnvHelper.GetLocale());
            context.Add("os", this.GetOSInfo());
            context.Add("timezone", this._clientEnvHelper.GetTimeZone());
        }

        /// <summary>
        /// The anonymous object makes the device context a nested record with manufacturer and
        /// model fields; GetOSInfo follows the same pattern for the OS name and version.
        /// </summary>
        private object GetDeviceInfo()
        {
            var dict = new
            {
                manufacturer = this._clientEnvHelper.GetManufacturer(),
                model = this._clientEnvHelper.GetModel()
            };
            return dict;
        }

        private object GetOSInfo()
        {
            var dict = new
            {
                name = this._clientEnvHelper.GetOSName(),
                version = this._clientEnvHelper.GetOSVersion()
            };
            return dict;
        }
        
        public void AppLaunched()
        {
            this.TrackAsync("App Launched");
        }

        public void AppSignedIn(bool success, string reason = null)
        {
            this.TrackAsync("App Signed in", success, reason);
        }

        /// <summary>
        /// The only event whose task is returned, letting sign-out code wait until the event has
        /// been passed to the Segment client.
        /// </summary>
        public Task AppSignedOut(bool success, string reason = null)
        {
            return this.TrackAsync("App Signed out", success, reason);
        }

        public void AppSignedUp(bool success, string reason = null)
        {
            this.TrackAsync("App Signed up", success, reason);
        }

        public void SettScreenshotAutoUpload()
        {
            this.TrackAsync("Auto Upload Screenshots Enabled", UISource.Preferences);
        }

        public void SettLaunchAtLogin()
        {
            this.TrackAsync("Launch At Login Enabled", UISource.Preferences);
        }

        public void DropCopyLink(UISource source)
        {
            this.TrackAsync("Drop Copy Link", source);
        }

        public void DropCopyDirectLink(UISource source)
        {
            this.TrackAsync("Drop Copy Direct Link", source);
        }

        public void DropCopyDownloadLink(UISource source)
        {
            this.TrackAsync("Drop Copy Download Link", source);
        }

        /// <summary>
        /// Sent without a source, so the event carries only the default properties, as with
        /// CreateFromDragAndDrop.
        /// </summary>
        public void DropShareViaEmail()
        {
            this.TrackAsync("Share Drop Modal Opened");
        }

        public void DropRename(UISource source)
        {
            this.TrackAsync("Drop Rename", source);
        }

        public void DropOpenInBrowser(UISource source)
        {
            this.TrackAsync("Drop Open In Browser", source);
        }

        public void DropMoveToTrash(UISource source)
        {
            this.TrackAsync("Drop Move To Trash", source);
        }

        public void DropOpenInAnnotationMode(UISource source)
        {
            this.TrackAsync("Drop Open With Annotation", source);
        }

        public void CreateFromScreenshot(UISource source)
        {
            this.TrackAsync("Take Screenshot", source);
        }

        public void CreateFromRecordScreen(UISource source)
        {
            this.TrackAsync("Record Screen", source);
        }

        public void CreateFromDragAndDrop()
        {
            this.TrackAsync("Drag and Drop file");
        }

        public void CreateFromClipboard(UISource uiSource)
        {
            this.TrackAsync("Upload From Pastboard", uiSource);
        }

        public void DropAddComment(UISource uiSource)
        {
            this.TrackAsync("Drop add comment", uiSource);
        }

        public void DropAddTag(UISource uiSource)
        {
            this.TrackAsync("Drop add tag", uiSource);
        }

        public void DropAutoDestroySelected(UISource uiSource)
        {
            this.TrackAsync("Drop auto-destroy selected", uiSource);
        }
    }
}
