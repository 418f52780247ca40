/*
 * Onboarding steps numbered 0 to 8, Unknown at -1, and PascalCase aliases for four steps;
 * default(OnboardingWelcomeStep) is basic, not Unknown.
 */
namespace BrariVo.Common.UserInterface.Tracking
{
    public enum OnboardingWelcomeStep
    {
        basic = 0,
        grab_screenshot = 1,
        take_screen_recording = 2,
        annotate = 3,
        computer_upload = 4,
        drag = 5,
        url = 6,
        url_focuse = 7,
        get_started = 8,
        Unknown = -1,
        Basic = basic,
        ScreenshotDemo = grab_screenshot,
        RecordingExperienced = take_screen_recording,
        DragDemo = drag
    }
}
