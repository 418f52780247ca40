/*
 * Wraps failures while file data streams and keeps the cause as InnerException; a cancelled
 * request is raised as OperationCanceledException instead.
 */
using System;

namespace BrariVo.Data.Uploading
{
    public class UploadInProgressException : UploadExceptionBase
    {
        public override string Message => base.Message;

        public override string StackTrace => base.StackTrace;

        public UploadInProgressException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
