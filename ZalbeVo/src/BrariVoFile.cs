/*
 * Two exceptions, one for file failures and one for upload failures, share one shape: the caller's
 * message, with stack trace, source, data and help link forwarded to the inner exception.
 */
using System;

namespace ZalbeVo
{
    public class BrariVoFileException : Exception
    {
        public override string StackTrace
        {
            get
            {
                // The trace of the inner exception, not of this wrapper's throw; null when there
                // is no inner exception.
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

        public BrariVoFileException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Derives from Exception, not BrariVoFileException, so a catch of the file exception does not
    /// catch this one.
    /// </summary>
    public class BrariVoFileUploadException : Exception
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
        /// Same forwarding as above: a null inner exception leaves all four overrides null.
        /// </summary>
        public BrariVoFileUploadException(string message, Exception innerException) : base(message, innerException) { }
    }
}
