/*
 * Exception for custom-message failures that keeps its own message and answers stack trace,
 * source, data and help link from the inner exception.
 */
using System;

namespace ZalbeVo
{
    public class BrariVoCustomMessageException : Exception
    {
        public override string StackTrace
        {
            get
            {
                // The trace points into the inner exception's code path; a null inner exception
                // makes all four overrides null.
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

        public BrariVoCustomMessageException(string message, Exception innerException) : base(message, innerException) { }
    }
}
