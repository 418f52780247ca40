/*
 * Sign-in methods; GoogleAccount is an alias with the same value as google.
 */
namespace BrariVo.Common.UserInterface.Tracking
{
    public enum AuthMethod
    {
        email,
        google,
        GoogleAccount = google
    }
}
