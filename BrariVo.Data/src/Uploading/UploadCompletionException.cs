/*
 * Wraps failures in the final upload step and keeps the cause as InnerException;
 * AwsDataProvider.Complete throws it.
 */
using System;

namespace BrariVo.Data.Uploading
{
    public class UploadCompletionException : UploadExceptionBase
    {
        public override string Message => base.Message;

        public override string StackTrace => base.StackTrace;

        public UploadCompletionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
