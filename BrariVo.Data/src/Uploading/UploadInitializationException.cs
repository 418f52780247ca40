/*
 * Wraps failures while an upload is being set up. UploadLimitException derives from it, so quota,
 * size and file-type refusals are also caught as initialization failures.
 */
using System;

namespace BrariVo.Data.Uploading
{
    public class UploadInitializationException : UploadExceptionBase
    {
        public override string Message => base.Message;

        public override string StackTrace => base.StackTrace;

        public UploadInitializationException()
        {
        }

        public UploadInitializationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
