using System.Diagnostics;

namespace BrariVo.Common.Environment
{
    /// <summary>
    /// Hands URLs and mail addresses to the shell, which opens the default browser or mail program.
    /// </summary>
    public class ClientBrowser : IClientBrowser
    {
        public void Open(string url)
        {
            Process.Start(url);
        }

        public void Email(string email)
        {
            Process.Start("mailto:" + email);
        }

        public void Dispose()
        {
        }
    }
}
