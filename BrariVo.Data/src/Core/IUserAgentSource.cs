namespace BrariVo.Data.Core
{
    /// <summary>
    /// Defines the User-Agent the library should use
    /// </summary>
    public interface IUserAgentSource
    {
        /// <returns>The User-Agent</returns>
        string GetUserAgent();
    }
}
