/*
 * Turns a WebException into an exception with the fixed message "Forbidden.", keeping the web
 * exception as inner and forwarding its stack trace, source, data and help link.
 */
using System;
using System.Net;

namespace ZalbeVo
{
    public class BrariVoForbiddenException : Exception
    {
        public override string StackTrace
        {
            get
            {
                return InnerException?.StackTrace;
            }
        }

        public override string Source
        {
            get
            {
                return InnerException?.Source;
            }
        }

        public override System.Collections.IDictionary Data
        {
            get
            {
                return InnerException?.Data;
            }
        }

        public override string HelpLink
        {
            get
            {
                return InnerException?.HelpLink;
            }
        }

        /// <summary>
        /// Callers supply only the WebException; the message cannot be changed, and the response
        /// stays reachable through InnerException.
        /// </summary>
        public BrariVoForbiddenException(WebException webException) : base("Forbidden.", webException) { }
    }
}
