/*
 * The base of the account-limit refusals; it adds DisplayMesssage, which each subclass sets, while
 * Message keeps the default text.
 */
namespace BrariVo.Data.Uploading
{
    public class UploadLimitException : UploadInitializationException
    {
        public override string Message => base.Message;

        public override string StackTrace => base.StackTrace;

        public string DisplayMesssage { get; set; }

        public UploadLimitException() : base()
        {

        }
    }
}
