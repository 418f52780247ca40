/*
 * A limit refusal for an exhausted upload quota, thrown during initialization when no uploads
 * remain or the hard limit is reached.
 */
namespace BrariVo.Data.Uploading
{
    public class UploadCountLimitExceededException : UploadLimitException
    {
        public override string Message => base.Message;

        public override string StackTrace => base.StackTrace;

        public UploadCountLimitExceededException()
        {
            DisplayMesssage = "You've reached the upload limit allowed by the Free plan";
        }
    }
}
