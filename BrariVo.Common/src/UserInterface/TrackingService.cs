/*
 * Turns user-interface events into named tracking records and hands them to storage. Each public
 * event method builds a PropList of string properties and then calls Send with an event name and
 * an optional CampaignMedium. Flags become lowercase "true"/"false", most enum values become
 * member names and numbers become decimal text. Send asks the injected TrackingBucketFactory for a
 * bucket built from those three inputs, passes it to the injected ITrackingStorage and returns
 * that storage task without awaiting it. The only state is the two collaborators set in the
 * constructor, and the methods need no calling order; a few of them send nothing and return an
 * already completed task.
 */
using BrariVo.Common.Data;
using BrariVo.Common.UserInterface.Tracking;
using ZalbeVo;
using GalaSoft.MvvmLight;
using System;
using System.Linq;
using System.Threading.Tasks;


namespace BrariVo.Common.UserInterface
{
    using Tracking;


    /// <summary>
    /// None of the event methods is async. Each one builds its properties and returns the storage
    /// task, so an exception raised while building properties, such as reading a property of a null
    /// tracking object, reaches the caller directly rather than being held in a task.
    /// </summary>
    public class TrackingService : ITrackingService
    {
        /// <summary>
        /// Builds each bucket from the event name, the medium and the properties. It is set once in
        /// the constructor and never reassigned here; there is no null check, so a null factory
        /// fails at the first Send.
        /// </summary>
        private TrackingBucketFactory _bucketFactory;
        /// <summary>
        /// Receives every bucket, and the task it returns is what each event method hands back to
        /// its caller.
        /// </summary>
        private ITrackingStorage _storage;


        public TrackingService(TrackingBucketFactory bucketFactory, ITrackingStorage storage)
        {
            _bucketFactory = bucketFactory;
            _storage = storage;
        }

        /// <summary>
        /// Copies the six campaign fields of an action-bar tracking object into properties under
        /// snake_case keys, passing each value through unchanged, so a null field is added with a
        /// null value. A null tracking object throws here as soon as its first property is read.
        /// </summary>
        private PropList GetTrackingParms(BrariVoActionBarTracking tracking)
        {
            return
                new PropList
                {
                    {"campaign_name", tracking.CampaignName},
                    {"campaign_source", tracking.CampaignSource},
                    {"campaign_medium", tracking.CampaignMedium},
                    {"campaign_term", tracking.CampaignTerm},
                    {"plan", tracking.Plan},
                    {"user_subscription_type", tracking.UserSubscriptionType}
                };
        }

        /// <summary>
        /// Formats a flag as lowercase text: true gives "True" from bool.ToString and then "true".
        /// Using the invariant culture keeps the result the same whatever the machine locale is.
        /// </summary>
        private string ToString(bool value)
        {
            return value.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// The member's first declared name. Enum.GetName may give any of the names that share a
        /// value, so for an enum with later aliases it would send the alias; null for a value that
        /// has no member, as Enum.GetName gives.
        /// </summary>
        private static string GetName<TEnum>(TEnum value) where TEnum : struct
        {
            // Lists the enum's public static fields, which are its members, and boxes each
            // member's value through GetValue(null). Each boxed value is compared to the boxed
            // argument, and Equals on boxed enums matches only the same type and underlying value.
            // The null-conditional operator turns an unmatched value into null instead of
            // throwing.
            return typeof(TEnum).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                .FirstOrDefault(field => field.GetValue(null).Equals(value))?.Name;
        }

        /// <summary>
        /// The central path for named events. medium and params default to null, so an event with
        /// no medium or no extra properties still goes through the factory, which receives nulls
        /// for them.
        /// </summary>
        public Task Send(string eventName, CampaignMedium? medium = null, PropList @params = null)
        {
            var bucket = _bucketFactory.Get(eventName, medium, @params);
            // Delegates to the bucket overload, so prebuilt buckets and named events reach storage
            // in the same way.
            return Send(bucket);
        }

        public Task Send(TrackingBucket bucket)
        {
            // The storage task is returned as is, with no wrapping or await. A failure inside
            // storage shows up in that task, or directly to the caller if storage throws before
            // returning it.
            return _storage.Send(bucket);
        }

        public Task AppLaunched(bool loggedIn, bool launchAtLogin)
        {
            // No medium is attached to the launch event, and both flags go through the lowercase
            // formatter.
            return
                Send(
                    "app_launched",
                    null,
                    new PropList
                    {
                        {"logged", ToString(loggedIn)},
                        {"launch_at_login", ToString(launchAtLogin)}
                    });
        }

        public Task AppSignedIn(bool success, string reason, AuthMethod authMethod)
        {
            // auth_method holds the first declared member name, so an AuthMethod value with no
            // defined member adds a null value.
            var props = new PropList
                {
                    {"success", ToString(success)},
                    {"auth_method", GetName(authMethod)}
                };

            // A null, empty or whitespace-only reason leaves the "reason" key out entirely rather
            // than sending a blank value.
            if (!string.IsNullOrWhiteSpace(reason))
                props.Add("reason", reason);

            return
                Send(
                    "app_signed_in",
                    null,
                    props);
        }

        /// <summary>
        /// Events like this one carry only the medium; the factory receives null for the
        /// properties.
        /// </summary>
        public Task UserSignedOut(CampaignMedium medium)
        {
            return
                Send(
                    "user_signed_out",
                    medium);
        }

        public Task OnboardingLaunched(CampaignMedium medium)
        {
            return
                Send(
                    "onboarding_launched",
                    medium);
        }

        /// <summary>
        /// step is sent as its decimal text, so 3 becomes "3", and no range check is made.
        /// </summary>
        public Task OnboardingStepShown(CampaignMedium medium, int step)
        {
            return
                Send(
                    "onboarding_step_shown",
                    medium,
                    new PropList
                    {
                        {"step", step.ToString()}
                    });
        }

        public Task OnboardingSkipped(CampaignMedium medium, int step)
        {
            return
                Send(
                    "onboarding_skipped",
                    medium,
                    new PropList
                    {
                        {"step", step.ToString()}
                    });
        }

        public Task OnboardingFinished(CampaignMedium medium)
        {
            return
                Send(
                    "onboarding_finished",
                    medium);
        }

        /// <summary>
        /// The four screenshot coachmark events share their event names with the annotations ones
        /// and differ only in the "type" property. Shown and displayed are tagged with the auto
        /// medium and dismissal with the button medium; only execution takes the caller's medium.
        /// </summary>
        public Task ScreenshotCoachmarkShowed()
        {
            return
                Send("coachmark_shown",
                    CampaignMedium.auto,
                    new PropList
                    {
                        { "type", "screenshot"}
                    });
        }

        public Task ScreenshotCoachmarkDisplayed()
        {
            return
                Send("coachmark_displayed",
                    CampaignMedium.auto,
                    new PropList
                    {
                        { "type", "screenshot"}
                    });
        }

        public Task ScreenshotCoachmarkExecuted(CampaignMedium medium)
        {
            return
                Send("coachmark_action_executed",
                    medium,
                    new PropList
                    {
                        { "type", "screenshot"}
                    });
        }

        public Task ScreenshotCoachmarkDismissed()
        {
            return
                Send("coachmark_dismissed",
                    CampaignMedium.button,
                    new PropList
                    {
                        { "type", "screenshot"}
                    });
        }

        /// <summary>
        /// Uses the same event names as the screenshot coachmark methods; the "annotations" type
        /// value is the only thing that tells the two apart.
        /// </summary>
        public Task AnnotationsCoachmarkShowed()
        {
            return
                Send("coachmark_shown",
                    CampaignMedium.auto,
                    new PropList
                    {
                        { "type", "annotations"}
                    });
        }

        public Task AnnotationsCoachmarkDisplayed()
        {
            return
                Send("coachmark_displayed",
                    CampaignMedium.auto,
                    new PropList
                    {
                        { "type", "annotations"}
                    });
        }

        public Task AnnotationsCoachmarkExecuted(CampaignMedium medium)
        {
            return
                Send("coachmark_action_executed",
                    medium,
                    new PropList
                    {
                        { "type", "annotations"}
                    });
        }

        public Task AnnotationsCoachmarkDismissed()
        {
            return
                Send("coachmark_dismissed",
                    CampaignMedium.button,
                    new PropList
                    {
                        { "type", "annotations"}
                    });
        }

        public Task ModalPreferencesOpened(CampaignMedium medium)
        {
            return
                Send("modal_preferences_opened", medium);
        }

        public Task PreferencesLaunchedAtLoginChanged(CampaignMedium medium, bool enabled)
        {
            return
                Send("launch_at_login_enabled",
                    medium,
                    new PropList
                    {
                        {"enabled", ToString(enabled)}
                    });
        }

        public Task PreferencesAutouploadChanged(CampaignMedium medium, bool enabled)
        {
            return
                Send("screenshots_auto_upload_enabled",
                    medium,
                    new PropList
                    {
                        {"enabled", ToString(enabled)}
                    });
        }

        /// <summary>
        /// Uses Enum.GetName directly rather than the GetName helper, so the name keeps its
        /// declared casing and may be an alias rather than the first declared name. A value with no
        /// member adds null here instead of throwing.
        /// </summary>
        public Task PreferencesGifQualityChanged(CampaignMedium medium, GifQuality quality)
        {
            return
                Send("recording_quality_changed",
                    medium,
                    new PropList
                    {
                        {
                            "quality", Enum.GetName(typeof(GifQuality), quality)
                        }
                    });
        }

        public Task PreferencesAutoSaveFilesChanged(CampaignMedium medium, bool autosave)
        {
            return
                Send("auto_save_drops_enabled",
                    medium,
                    new PropList
                    {
                        {"autosave", ToString(autosave)}
                    });
        }

        /// <summary>
        /// Unlike CtaShown, this method has no null guard, so a null tracking object throws inside
        /// GetTrackingParms before any task is returned.
        /// </summary>
        public Task CtaClicked(BrariVoActionBarTracking tracking)
        {
            return
                Send("cta_clicked",
                    null,
                    GetTrackingParms(tracking));
        }

        public Task CtaShown(BrariVoActionBarTracking tracking)
        {
            // A null tracking object means there is nothing to report, so storage is not called.
            // Task.FromResult(false) is an already finished Task<bool>, which fits the Task return
            // type.
            if (tracking == null) return Task.FromResult(false);

            return
                Send("cta_shown",
                    null,
                    GetTrackingParms(tracking));
        }

        public Task FileListOpened(CampaignMedium medium, bool loggedIn, bool showing)
        {
            // The event is sent only when showing is false. When showing is true, the method
            // returns a completed task and never calls storage.
            if (!showing) { 
                return
                    Send("file_list_opened",
                        medium,
                        new PropList
                        {
                            {"logged", ToString(loggedIn)}
                        });
            }

            return Task.FromResult(false);
        }

        public Task FileDownloaded(CampaignMedium medium)
        {
            return
                Send("drop_download",
                    medium);
        }

        public Task FileShared(CampaignMedium medium)
        {
            return
                Send("file_shared",
                    medium);
        }

        public Task FileOpenedInBrowser(CampaignMedium medium)
        {
            return
                Send("drop_open_in_browser",
                    medium);
        }

        /// <summary>
        /// type is the first declared member name of ContentCopyType, or null for a value that has
        /// no member.
        /// </summary>
        public Task ItemCopied(CampaignMedium medium, ContentCopyType contentType)
        {
            return
                Send("item_copied",
                    medium,
                    new PropList
                    {
                        {"type", GetName(contentType)}
                    });
        }

        public Task ItemLinkLengthChanged(CampaignMedium medium)
        {
            return
                Send("item_link_length_changed",
                    medium);
        }

        public Task DropRenamed(CampaignMedium medium)
        {
            return
                Send("drop_renamed",
                    medium);
        }

        public Task DropDeleted(CampaignMedium medium)
        {
            return
                Send("drop_deleted",
                    medium);
        }

        /// <summary>
        /// The only event in this class sent with neither a medium nor properties, so the factory
        /// receives null for both.
        /// </summary>
        public Task ItemMoreMenuOpened()
        {
            return
                Send("item_more_menu_opened");
        }

        public Task MoreButtonClicked(CampaignMedium medium)
        {
            return
                Send("more_clicked",
                    medium);
        }

        public Task ModalShareOpened(CampaignMedium medium)
        {
            return
                Send("share_drop_modal_opened",
                    medium);
        }

        public Task ModalCommentsOpened(CampaignMedium medium)
        {
            return
                Send("comments_modal_opened",
                    medium);
        }

        public Task MenuSettingsOpened(CampaignMedium medium)
        {
            return
                Send("menu_settings_opened",
                    medium);
        }

        public Task UploadFromComputerStarted(CampaignMedium medium)
        {
            return
                Send("upload_from_computer_started",
                    medium);
        }

        public Task SearchClicked(CampaignMedium medium)
        {
            return
                Send("search_clicked",
                    medium);
        }

        public Task OpenWebAppClicked(CampaignMedium medium)
        {
            return
                Send("open_web_app_clicked",
                    medium);
        }

        public Task GetSupportClicked(CampaignMedium medium)
        {
            return
                Send("get_support_clicked",
                    medium);
        }

        public Task CheckForUpdatesClicked(CampaignMedium medium)
        {
            return
                Send("check_for_updates_clicked",
                    medium);
        }

        /// <summary>
        /// The ScreenshotStartedType value goes through the first-declared-name helper, as in
        /// ItemCopied.
        /// </summary>
        public Task ScreenshotStarted(CampaignMedium medium, ScreenshotStartedType type)
        {
            return
                Send("screenshot_started",
                    medium,
                    new PropList
                    {
                        {"type", GetName(type)}
                    });
        }

        public Task ScreenRecordingViewOpened(CampaignMedium medium)
        {
            return
                Send("screen_recording_view_opened", medium);
        }

        /// <summary>
        /// The quality must be a defined VideoQuality member. GetName returns null for any
        /// other value, and calling ToLower on that null throws before anything is sent. The same
        /// holds for every recording method below that lowercases the quality.
        /// </summary>
        public Task ScreenRecordingStarted(CampaignMedium medium,
            bool sound,
            VideoQuality quality,
            bool fullscreen,
            bool hardwreAcceleration,
            int imageQuality,
            int framerate,
            bool includeCursor,
            bool includeClicks,
            bool includeKeystrokes,
            bool countdown)
        {
            // Several keys differ from the parameter names: hardwreAcceleration goes to
            // "hardware_acceleration", imageQuality to "compression", framerate to
            // "frames_per_second", includeClicks to "highlight_clicks" and includeKeystrokes to
            // "key_strokes". The quality name is lowercased with the current culture's ToLower,
            // whereas flags are lowercased with the invariant culture.
            return
                Send("screen_recording_started",
                    medium,
                    new PropList
                    {
                        {"sound", ToString(sound)},
                        {"quality", GetName(quality).ToLower()},
                        {"fullscreen", ToString(fullscreen)},
                        {"hardware_acceleration", ToString(hardwreAcceleration)},
                        {"compression", imageQuality.ToString()},
                        {"frames_per_second", framerate.ToString()},
                        {"cursor_included", ToString(includeCursor)},
                        {"highlight_clicks", ToString(includeClicks)},
                        {"key_strokes", ToString(includeKeystrokes)},
                        {"countdown", ToString(countdown)}
                    });
        }

        public Task ScreenRecordingFinished(CampaignMedium medium,
            bool sound,
            VideoQuality quality,
            bool fullscreen,
            TimeSpan duration,
            bool hardwareAcceleration,
            int imageQuality,
            int framerate,
            bool includeCursor,
            bool includeClicks,
            bool includeKeystrokes,
            bool countdown,
            bool pip)
        {
            // Sends the same keys as the start event plus "duration", in whole seconds, and "pip".
            // For example, a recording of 95.8 seconds sends "duration" = "95".
            return
                Send("screen_recording_finished",
                    medium,
                    new PropList
                    {
                        {"sound", ToString(sound)},
                        {"quality", GetName(quality).ToLower()},
                        {"fullscreen", ToString(fullscreen)},
                        {"duration", RoundDuration(duration)},
                        {"hardware_acceleration", ToString(hardwareAcceleration)},
                        {"compression", imageQuality.ToString()},
                        {"frames_per_second", framerate.ToString()},
                        {"cursor_included", ToString(includeCursor)},
                        {"highlight_clicks", ToString(includeClicks)},
                        {"key_strokes", ToString(includeKeystrokes)},
                        {"countdown", ToString(countdown)},
                        {"pip", ToString(pip)}
                    });
        }

        /// <summary>
        /// Pause, resume and cancel send only the medium, with no recording settings and no
        /// duration.
        /// </summary>
        public Task ScreenRecordingPaused(CampaignMedium medium)
        {
            return
                Send("screen_recording_paused", medium);
        }

        public Task ScreenRecordingResumed(CampaignMedium medium)
        {
            return
                Send("screen_recording_resumed", medium);
        }

        public Task ScreenRecordingCanceled(CampaignMedium medium)
        {
            return
                Send("screen_recording_canceled", medium);
        }

        /// <summary>
        /// Casting TotalSeconds to int drops the fraction toward zero instead of rounding, so 59.99
        /// seconds gives "59" and -1.5 seconds gives "-1". Both the screen and the webcam finish
        /// events use this conversion.
        /// </summary>
        string RoundDuration(TimeSpan duration)
        {
            var result = ((int)duration.TotalSeconds).ToString();
            return result;
        }

        public Task WebcamRecordingViewOpened(CampaignMedium medium)
        {
            return
                Send("webcam_recording_modal_opened", medium);
        }

        public Task WebcamRecordingStarted(CampaignMedium medium,
            bool sound,
            VideoQuality quality,
            bool fullscreen)
        {
            // A webcam start sends only sound, quality and fullscreen, and quality follows the
            // same lowercase-name rule as screen recording.
            return
                Send("webcam_recording_started",
                    medium,
                    new PropList
                    {
                        {"sound", ToString(sound)},
                        {"quality", GetName(quality).ToLower()},
                        {"fullscreen", ToString(fullscreen)},
                    });
        }

        public Task WebcamRecordingFinished(CampaignMedium medium,
            bool sound,
            VideoQuality quality,
            TimeSpan duration)
        {
            // duration is sent as whole seconds, truncated the same way as in RoundDuration.
            return
                Send("webcam_recording_finished",
                    medium,
                    new PropList
                    {
                        {"sound", ToString(sound)},
                        {"quality", GetName(quality).ToLower()},
                        {"duration", RoundDuration(duration)}
                    });
        }

        public Task WebcamRecordingPaused(CampaignMedium medium)
        {
            return
                Send("webcam_recording_paused", medium);
        }

        public Task WebcamRecordingResumed(CampaignMedium medium)
        {
            return
                Send("webcam_recording_resumed", medium);
        }

        public Task WebcamRecordingCanceled(CampaignMedium medium)
        {
            return
                Send("webcam_recording_canceled", medium);
        }

        public Task AnnotateStarted(CampaignMedium medium)
        {
            return
                Send("annotations_started",
                    medium);
        }

        /// <summary>
        /// The event name comes entirely from the caller, so each tool supplies its own; nothing
        /// checks it, and no properties are added.
        /// </summary>
        public Task AnnotationToolChanged(string trackingEventName, CampaignMedium medium)
        {
            return
                Send(trackingEventName,
                    medium);
        }

        public Task AnnotateCancel(CampaignMedium medium)
        {
            return
                Send("annotations_cancel",
                    medium);
        }

        public Task AnnotateSave(CampaignMedium medium, bool includesAnnotations)
        {
            // This event name is sent exactly as written, with a space and a capital letter,
            // unlike the snake_case names used elsewhere, so anything matching on event names must
            // use the same text.
            return
                Send("Annotations save",
                    medium,
                    new PropList
                    {
                        {"annotations",
                            ToString(includesAnnotations)}
                    });
        }

        public Task AnnotationsRedo(CampaignMedium medium)
        {
            return
                Send("annotations_redo",
                    medium);
        }

        public Task AnnotationsUndo(CampaignMedium medium)
        {
            return
                Send("annotations_undo",
                    medium);
        }

        public Task AnnotationsRemove(CampaignMedium medium)
        {
            return
                Send("annotations_remove",
                    medium);
        }

        public Task VideoPlayed(CampaignMedium medium)
        {
            return
                Send("video_played",
                    medium);
        }

        /// <summary>
        /// contentType is passed through as given, without validation.
        /// </summary>
        public Task ViewerLaunched(CampaignMedium medium, string contentType)
        {
            return
                Send("viewer_launched",
                    medium,
                    new PropList
                    {
                        {"content_type", contentType}
                    });
        }

        public Task SetFavoriteChanged(CampaignMedium medium, bool favorite)
        {
            return
                Send("set_favorite_changed",
                    medium,
                    new PropList
                    {
                        {"set_favorite", ToString(favorite)}
                    });
        }

        public Task CollectionsOpened(CampaignMedium medium)
        {
            return
                Send("collections_opened",
                    medium);
        }

        public Task CollectionCreated(CampaignMedium medium)
        {
            return
                Send("new_collection_created",
                    medium);
        }

        public Task CollectionRenamed(CampaignMedium medium)
        {
            return
                Send("collection_renamed",
                    medium);
        }

        /// <summary>
        /// The flag becomes "selected" or "unselected" rather than the "true"/"false" text used for
        /// the other boolean properties.
        /// </summary>
        public Task CollectionSelected(CampaignMedium medium, bool selected)
        {
            return
                Send("collection_selected",
                    medium,
                    new PropList
                    {
                        {"collection", selected ? "selected" : "unselected"}
                    });
        }

        public Task ViewerMoreMenuOpened(CampaignMedium medium)
        {
            return
                Send("viewer_more_menu_opened",
                    medium);
        }

        public Task ShareToModalOpened(CampaignMedium medium)
        {
            return
                Send("share_to_modal_opened",
                    medium);
        }

        /// <summary>
        /// Both flags go through the lowercase formatter, and embedType is sent unchanged.
        /// </summary>
        public Task EmbedCodeCopied(CampaignMedium medium, bool hideTitle, bool hideBranding, string embedType)
        {
            return
                Send("embed_code_copied",
                    medium,
                    new PropList
                    {
                        {"title_hidden", ToString(hideTitle)},
                        {"branding_hidden", ToString(hideBranding)},
                        {"type_of_embed", embedType}
                    });
        }

        public Task ShareInSlack(CampaignMedium medium)
        {
            return
                Send("share_in_slack",
                    medium);
        }

        public Task ShareInTrello(CampaignMedium medium)
        {
            return
                Send("share_in_trello",
                    medium);
        }

        public Task PipShowWebcamChanged(CampaignMedium medium, bool enabled)
        {
            return
                Send("pip_show_webcam_changed",
                    medium,
                    new PropList
                    {
                        {
                            "show_webcam",
                            ToString(enabled)
                        }
                    });
        }

        /// <summary>
        /// The webcam name is sent verbatim, including when it is null.
        /// </summary>
        public Task PipWebcamSelected(CampaignMedium medium, string name)
        {
            return
                Send("pip_webcam_selected",
                    medium,
                    new PropList
                    {
                        {
                            "webcam_name",
                            name
                        }
                    });
        }

        /// <summary>
        /// size is sent as its decimal text and is not range-checked.
        /// </summary>
        public Task PipWebcamSizeChanged(CampaignMedium medium, int size)
        {
            return
                Send("pip_webcam_size_changed",
                    medium,
                    new PropList
                    {
                        {
                            "webcam_size",
                            size.ToString()
                        }
                    });
        }

        public Task PipShowWebcamFullscreenChanged(CampaignMedium medium, bool fullscreen)
        {
            return
                Send("pip_show_webcam_fullscreen_changed",
                    medium,
                    new PropList
                    {
                        {
                            "show_fullscreen",
                            ToString(fullscreen)
                        }
                    });
        }

        public Task PipImageOrientationhChanged(CampaignMedium medium, bool normal)
        {
            return
                Send("pip_image_orientation_changed",
                    medium,
                    new PropList
                    {
                        {
                            "webcam_image_flipped",
                            ToString(normal)
                        }
                    });
        }

        public Task SelectionEnded(CampaignMedium medium)
        {
            return Send("selection_ended", medium);
        }

        public Task DropSecurityAndPrivacyOpened(CampaignMedium medium)
        {
            return Send("drop_security_and_privacy_opened", medium);
        }

        /// <summary>
        /// mode is sent unchanged under "security_privacy_level".
        /// </summary>
        public Task DropSecurityAndPrivacyChanged(CampaignMedium medium, string mode)
        {
            return
                Send("drop_security_and_privacy_changed",
                    medium,
                    new PropList
                    {
                        {"security_privacy_level", mode}
                    });
        }

        public Task DragAndDropFile(CampaignMedium medium, DragAndDropSource source)
        {
            // source is formatted with its own ToString rather than GetName, and both the event
            // name and the property key contain spaces and capitals, so anything matching on them
            // must use this exact text.
            return
                 Send(
                    "Drag and Drop File",
                    medium,
                    new PropList
                    {
                        { "Drag and Drop File Source", source.ToString()}
                    });
        }
    }
}
