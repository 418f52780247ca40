/*
 * Central UI contract that opens every window and dialog (authorization, drop list, onboarding,
 * coachmarks, comments, sharing, security, settings, annotation), controls the flyout, overlay,
 * floating icon and context menu, and runs the user commands for uploads, screenshots, recordings
 * and notes. It also holds UI state flags, the last clicked window handle and the bindable context
 * menu commands. Callers go through it rather than creating windows themselves.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using BrariVo.Common.Data;
using BrariVo.Data.Uploading;
using BrariVo.Common.Model;
using ZalbeVo;
using BrariVo.Common.UserInterface.Tracking;

namespace BrariVo.Common.UserInterface
{
    public interface IWindowManager : IDisposable
    {
        // Represents the main window, if it exists.
        Window Main { get; }

        /// <summary>
        /// Settable flags for onboarding and coachmark state, read and written through this
        /// contract.
        /// </summary>
        bool IsOnboardingInProgress { get; set; }
        bool IsScreenshotCoachingShowing { get; set; }

        bool DoAutoScreenshot { get; set; }

        void SignInWithGoogle();

        void SignInWithSSO(string url);

        void AuthorizeSlack();

        void AuthorizeTrello();

        void RegisterAccount(string defaultUserName = null);

        void ConfirmEmail(string defaultUserName = null);

        void SignIn(string defaultUserName = null, string error = null);

        void ForgotPassword(string defaultUserName = null);

        void DropList();

        void Loading();

        void ConnectionLost();


        void ConfigureMainWindow();

        /// <summary>
        /// automaticLaunch tells apart an onboarding started by the app from one the user asked
        /// for.
        /// </summary>
        void LaunchOnboarding(bool automaticLaunch);
        void FinishOnboarding();
        void CloseOnboardingWindow();

        void ShowScreenshotCoachmarkWindow(object viewModel);
        void FinishScreenshotCoachmark();
        void CloseScreenshotCoachmarkWindow();
        void HideScreenshotCoachmarkWindow();

        /// <summary>
        /// Each of these opens a view for a single drop passed in by the caller.
        /// </summary>
        void Comments(DropItem drop);
        void ShareDrop(DropItem drop);
        void SecureDrop(DropItem drop);
        void DownloadFile(DropItem obj);

        void About();

        void WhatsNew();

        void Support();

        /// <summary>
        /// selectedTabIndex defaults to 0, opening the first tab.
        /// </summary>
        void Settings(int selectedTabIndex = 0);

        void InviteMember(BrariVoTeam team);

        /// <summary>
        /// Takes the UploadLimitException itself, so the upgrade prompt gets the details of the
        /// limit that was hit.
        /// </summary>
        void ShowUpgradeToPro(UploadLimitException ex);

        /// <summary>
        /// The parameter name funcionName is spelled as declared.
        /// </summary>
        void ShowOnlyInPro(string funcionName);

        // This is a backup function for displaying a message box, while the Flyout is not working
        void ShowMessageBox(string header, string message);

        void ExitApp();

        /// <summary>
        /// Annotation starts either from a captured Bitmap or from an existing drop.
        /// </summary>
        void Annotate(Bitmap bitmap);
        void Annotate(DropItem data);

        /// <summary>
        /// Takes the previous id, so a reference keyed by that id can be updated.
        /// </summary>
        void UpdateWindowReference(string previousId);

        /// <summary>
        /// Lookup by the numeric drop id; callers should expect a null result when nothing matches.
        /// </summary>
        DropItem GetDropItemById(long dropId);

        /// <summary>
        /// The view model is typed as object, so the caller must pass one that the popup can bind
        /// to.
        /// </summary>
        void ShowPopupServerMessage(object viewmodel, ServerMessageItem message);

        void EnablePlugins();
        void TriggerPlugin();

        /// <summary>
        /// Native window handle of the last clicked window, read-only here.
        /// </summary>
        IntPtr LastClickedWindow { get; }



        // flyout
        bool IsShowing { get; }
        bool AllowDrop { get; }
        // overlay
        void EnableOverlay();

        void DisableOverlay();

        void ToggleFlyout();

        void ShowFlyout();
        /// <summary>
        /// This overload places the flyout at a given FloatingIconPosition; the other takes no
        /// position.
        /// </summary>
        void ShowFlyout(FloatingIconPosition position);
        void HideFlyout();

        // main icon
        void ShowFloatingIcon();

        void CloseFloatingIcon();

        void SetAutohiding(bool autoHide);

        /// <summary>
        /// Coordinates are doubles, as WPF positions are.
        /// </summary>
        void Relocate(double x, double y);

        void ShowContextMenu();

        void HideContextMenu();

        void UploadFileFromDialog();

        void SaveImageToDisk(String name, Image image);

        /// <summary>
        /// EventHandler&lt;Hotkey&gt; passes the pressed Hotkey as the event argument; from .NET
        /// 4.5 on, the type argument need not derive from EventArgs.
        /// </summary>
        event EventHandler<Hotkey> OnPrintScreenHotKeysPressed;

        void PrintScreenHotKeyPressed(Hotkey hotkey);

        void Onboarding();

        void AddTag(DropItem obj);

        void SendLog();

        void ResetAutoScreenshotCounter();

        /// <summary>
        /// IsSignedIn is read-only here, while IsSendLogVisible can also be set.
        /// </summary>
        bool IsSignedIn { get; }
        bool IsSendLogVisible { get; set; }

        /// <summary>
        /// Most commands take a CampaignMedium; starting or finishing a screen recording and
        /// creating a note take none.
        /// </summary>
        void ExecuteUploadFile(CampaignMedium medium);
        void ExecuteUploadClipboardContents(CampaignMedium medium);
        void ExecuteScreenshot(CampaignMedium medium);
        void ExecuteScreenshotAndAnnotate(CampaignMedium medium);
        void ExecuteScreenshotAndShare(CampaignMedium medium);
        void ExecuteDelayedScreenshot(CampaignMedium medium);
        void ExecuteWindowScreenshot(CampaignMedium medium);
        void ExecuteScreenRecording(CampaignMedium medium);
        void ExecuteStartScreenRecording();
        void ExecuteFinishScreenRecording();
        void ExecuteWebcamRecording(CampaignMedium medium);
        void ExecuteCreateNote();
        void RefreshCommandGestures();

        /// <summary>
        /// Settable so the bound context menu commands can be replaced.
        /// </summary>
        ICommand ShowContextMenuCommand { get; set; }
        ICommand ShowMoreContextMenuCommand { get; set; }
    }
}
