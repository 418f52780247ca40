/*
 * Exception for annotation failures that keeps the caller's message but takes its stack trace,
 * source, data and help link from the wrapped inner exception.
 */
using System;

namespace ZalbeVo
{
    public class BrariVoAnnotationException : Exception
    {
        public override string StackTrace
        {
            get
            {
                // Shows where the inner exception was thrown, not where this wrapper was; null if
                // there is none.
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

        public BrariVoAnnotationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
