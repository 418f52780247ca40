/*
 * The common root of the upload exceptions, so one handler can catch a failure from any upload
 * stage.
 */
using System;

namespace BrariVo.Data.Uploading
{
    public class UploadExceptionBase : Exception
    {
        public UploadExceptionBase() : base() { }

        public UploadExceptionBase(string message, Exception innerException) : base(message, innerException) { }
    }
}
