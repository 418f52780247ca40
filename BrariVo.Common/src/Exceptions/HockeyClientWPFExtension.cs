/*
 * Casts a HockeyApp client to its internal interface; a client that does not implement it throws
 * InvalidCastException.
 */
using HockeyApp;
using HockeyApp.Internal;

namespace BrariVo.Common.Exceptions
{
    public static class HockeyClientWPFExtension
    {
        public static IHockeyClientInternal AsInternal(this IHockeyClient @this)
        {
            return (IHockeyClientInternal)@this;
        }
    }
}
