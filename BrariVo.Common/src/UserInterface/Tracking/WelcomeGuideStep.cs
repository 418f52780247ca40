/*
 * Welcome guide steps numbered 0 to 7; the PascalCase aliases share the values of the sign-in,
 * account creation, password reset and confirmation steps.
 */
namespace BrariVo.Common.UserInterface.Tracking
{
    public enum WelcomeGuideStep
    {
        general = 0,
        grab_screenshot = 1,
        take_screen_recording = 2,
        signin = 3,
        create_account = 4,
        forgot_password = 5,
        confirm_account = 6,
        drag_and_drop = 7,
        Login = signin,
        Register = create_account,
        ForgotPassword = forgot_password,
        ConfirmEmail = confirm_account
    }
}
