// Plain stand-in for CefSharp's cookie store (ICookieManager, ICookieVisitor, Cookie). The stand-in
// browser loads no pages, so the store never holds a cookie.
using System;
using System.Threading.Tasks;

namespace CefSharp
{
    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
    }

    public interface ICookieVisitor : IDisposable
    {
        /// <summary>Called once per cookie; set deleteCookie to remove it, return false to stop.</summary>
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    public interface ICookieManager
    {
        bool VisitAllCookies(ICookieVisitor visitor);
        Task<int> DeleteCookiesAsync();
    }

    internal class CookieManager : ICookieManager
    {
        public bool VisitAllCookies(ICookieVisitor visitor)
        {
            visitor.Dispose();
            return true;
        }

        public Task<int> DeleteCookiesAsync()
        {
            return Task.FromResult(0);
        }
    }
}
