/*
 * Wraps failures while the upload request is built and keeps the cause as InnerException;
 * AwsDataProvider.Prepare throws it.
 */
using System;

namespace BrariVo.Data.Uploading
{
    public class UploadPreparationException : UploadExceptionBase
    {
        public override string Message => base.Message;

        public override string StackTrace => base.StackTrace;

        public UploadPreparationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
