/*
 * Analytics contract: a general Send for any named event, plus typed methods for app launch and
 * sign-in, onboarding, coachmarks, preferences, file and drop actions, screenshots, screen and
 * webcam recording, annotation, collections, sharing, picture-in-picture, security and
 * drag-and-drop. Most methods take a CampaignMedium as context, and each returns a Task that
 * callers can await.
 */
using BrariVo.Common.Data;
using BrariVo.Common.UserInterface.Tracking;
using ZalbeVo;
using System;
using System.Threading.Tasks;

namespace BrariVo.Common.UserInterface
{
    public interface ITrackingService
    {
        Task Send(
            string eventName,
            CampaignMedium? medium = null,
            PropList @params = null);

        /// <summary>
        /// Reports a launch with whether the user was signed in and whether launch at login is on.
        /// </summary>
        Task AppLaunched(bool loggedIn, bool launchAtLogin);
        /// <summary>
        /// Reports a sign-in attempt with its success flag, a reason string and the AuthMethod
        /// used, email or google.
        /// </summary>
        Task AppSignedIn(bool success, string reason, AuthMethod authMethod);
        Task UserSignedOut(CampaignMedium medium);

        /// <summary>
        /// Shown and Skipped take the step as a plain int, not as an enum such as
        /// OnboardingWelcomeStep.
        /// </summary>
        Task OnboardingLaunched(CampaignMedium medium);
        Task OnboardingStepShown(CampaignMedium medium, int step);
        Task OnboardingSkipped(CampaignMedium medium, int step);
        Task OnboardingFinished(CampaignMedium medium);

        /// <summary>
        /// Coachmark events come in Showed, Displayed, Executed and Dismissed forms; only Executed
        /// takes a medium.
        /// </summary>
        Task ScreenshotCoachmarkShowed();

        Task ScreenshotCoachmarkDisplayed();
        Task ScreenshotCoachmarkExecuted(CampaignMedium medium);
        Task ScreenshotCoachmarkDismissed();

        Task AnnotationsCoachmarkShowed();
        Task AnnotationsCoachmarkDisplayed();

        Task AnnotationsCoachmarkExecuted(CampaignMedium medium);
        Task AnnotationsCoachmarkDismissed();

        /// <summary>
        /// Preference events report the new value: a bool for toggles, and GifQuality for the GIF
        /// quality setting.
        /// </summary>
        Task ModalPreferencesOpened(CampaignMedium medium);
        Task PreferencesLaunchedAtLoginChanged(CampaignMedium medium, bool enabled);
        Task PreferencesAutouploadChanged(CampaignMedium medium, bool enabled);
        Task PreferencesGifQualityChanged(CampaignMedium medium, GifQuality quality);
        Task PreferencesAutoSaveFilesChanged(CampaignMedium medium, bool autosave);

        /// <summary>
        /// CTA events take a BrariVoActionBarTracking object instead of a medium.
        /// </summary>
        Task CtaClicked(BrariVoActionBarTracking tracking);
        Task CtaShown(BrariVoActionBarTracking tracking);

        Task FileListOpened(CampaignMedium medium, bool loggedIn, bool showing);
        Task FileDownloaded(CampaignMedium medium);
        Task FileShared(CampaignMedium medium);
        Task FileOpenedInBrowser(CampaignMedium medium);

        /// <summary>
        /// ContentCopyType records which form was copied: a normal, direct or download link, or the
        /// content itself.
        /// </summary>
        Task ItemCopied(CampaignMedium medium, ContentCopyType contentType);
        Task ItemLinkLengthChanged(CampaignMedium medium);
        Task DropRenamed(CampaignMedium medium);
        Task DropDeleted(CampaignMedium medium);
        Task ItemMoreMenuOpened();

        Task MoreButtonClicked(CampaignMedium medium);

        Task ModalShareOpened(CampaignMedium medium);
        Task ModalCommentsOpened(CampaignMedium medium);
        Task MenuSettingsOpened(CampaignMedium medium);

        Task UploadFromComputerStarted(CampaignMedium medium);
        Task SearchClicked(CampaignMedium medium);
        Task OpenWebAppClicked(CampaignMedium medium);
        Task GetSupportClicked(CampaignMedium medium);
        Task CheckForUpdatesClicked(CampaignMedium medium);

        /// <summary>
        /// ScreenshotStartedType records which kind of screenshot was started.
        /// </summary>
        Task ScreenshotStarted(CampaignMedium medium, ScreenshotStartedType type);

        Task ScreenRecordingViewOpened(CampaignMedium medium);
        /// <summary>
        /// A long run of positional bools and ints, so argument order must match exactly; named
        /// arguments guard against swaps. The parameter name hardwreAcceleration is spelled as
        /// declared.
        /// </summary>
        Task ScreenRecordingStarted(CampaignMedium medium, bool sound, VideoQuality quality, bool fullscreen, 
            bool hardwreAcceleration, int imageQuality, int framerate, bool includeCursor, bool includeClicks, bool includeKeystrokes, bool countdown);
        /// <summary>
        /// Repeats the start settings in a different order, with duration inserted after fullscreen
        /// and a pip flag added at the end.
        /// </summary>
        Task ScreenRecordingFinished(CampaignMedium medium, bool sound, VideoQuality quality, bool fullscreen, TimeSpan duration, 
            bool hardwreAcceleration, int imageQuality, int framerate, bool includeCursor, bool includeClicks, bool includeKeystrokes,
            bool countdown, bool pip);
        Task ScreenRecordingPaused(CampaignMedium medium);
        Task ScreenRecordingResumed(CampaignMedium medium);
        Task ScreenRecordingCanceled(CampaignMedium medium);

        Task WebcamRecordingViewOpened(CampaignMedium medium);
        /// <summary>
        /// Webcam events carry fewer settings: Started has sound, quality and fullscreen, while
        /// Finished has sound, quality and duration but no fullscreen.
        /// </summary>
        Task WebcamRecordingStarted(CampaignMedium medium, bool sound, VideoQuality quality, bool fullscreen);
        Task WebcamRecordingFinished(CampaignMedium medium, bool sound, VideoQuality quality, TimeSpan duration);
        Task WebcamRecordingPaused(CampaignMedium medium);
        Task WebcamRecordingResumed(CampaignMedium medium);
        Task WebcamRecordingCanceled(CampaignMedium medium);

        Task AnnotateStarted(CampaignMedium medium);
        /// <summary>
        /// Unlike the other annotation calls, the caller supplies the event name here.
        /// </summary>
        Task AnnotationToolChanged(string trackingEventName, CampaignMedium medium);
        Task AnnotateCancel(CampaignMedium medium);
        /// <summary>
        /// includesAnnotations is sent with the save event.
        /// </summary>
        Task AnnotateSave(CampaignMedium medium, bool includesAnnotations);
        Task AnnotationsRedo(CampaignMedium medium);
        Task AnnotationsUndo(CampaignMedium medium);
        Task AnnotationsRemove(CampaignMedium medium);

        Task VideoPlayed(CampaignMedium medium);
        /// <summary>
        /// contentType is a free string, not an enum.
        /// </summary>
        Task ViewerLaunched(CampaignMedium medium, string contentType);

        Task SetFavoriteChanged(CampaignMedium medium, bool setfavorite);

        Task CollectionsOpened(CampaignMedium medium);
        Task CollectionCreated(CampaignMedium medium);
        Task CollectionRenamed(CampaignMedium medium);
        Task CollectionSelected(CampaignMedium medium, bool selected);

        Task ViewerMoreMenuOpened(CampaignMedium medium);
        Task ShareToModalOpened(CampaignMedium medium);

        /// <summary>
        /// embedType is a free string; the two hide flags report the chosen embed options.
        /// </summary>
        Task EmbedCodeCopied(CampaignMedium medium, bool hideTitle, bool hideBranding, string embedType);
        Task ShareInSlack(CampaignMedium medium);
        Task ShareInTrello(CampaignMedium medium);

        /// <summary>
        /// Picture-in-picture settings: webcam on/off, the webcam's name, its size as an int,
        /// fullscreen and orientation.
        /// </summary>
        Task PipShowWebcamChanged(CampaignMedium medium, bool enabled);
        Task PipWebcamSelected(CampaignMedium medium, string name);
        Task PipWebcamSizeChanged(CampaignMedium medium, int size);
        Task PipShowWebcamFullscreenChanged(CampaignMedium medium, bool fullscreen);
        Task PipImageOrientationhChanged(CampaignMedium medium, bool normal);

        Task SelectionEnded(CampaignMedium medium);

        Task DropSecurityAndPrivacyOpened(CampaignMedium medium);
        /// <summary>
        /// mode is a free string naming the chosen security mode.
        /// </summary>
        Task DropSecurityAndPrivacyChanged(CampaignMedium medium, string mode);

        /// <summary>
        /// DragAndDropSource records whether the file came in through the tray icon, the flyout or
        /// the app.
        /// </summary>
        Task DragAndDropFile(CampaignMedium medium, DragAndDropSource source);
    }
}
