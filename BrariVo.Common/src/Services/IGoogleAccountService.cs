namespace BrariVo.Common.Services
{
    /// <summary>
    /// Marker for the Google account service; it declares no members.
    /// </summary>
    public interface IGoogleAccountService
    {
    }
}
