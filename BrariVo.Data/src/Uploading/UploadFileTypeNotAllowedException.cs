using System;

namespace BrariVo.Data.Uploading
{
    /// <summary>
    /// Exception indicates upload denied by file type
    /// </summary>
    public class UploadFileTypeNotAllowedException : UploadLimitException
    {
        public override string Message => base.Message;

        public override string StackTrace => base.StackTrace;

        public UploadFileTypeNotAllowedException()
        {
            DisplayMesssage = "The file can not be uploaded on the Free plan";
        }
    }
}
