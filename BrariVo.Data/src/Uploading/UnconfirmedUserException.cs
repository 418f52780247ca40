/*
 * A limit refusal whose DisplayMesssage says unconfirmed accounts cannot upload.
 */
namespace BrariVo.Data.Uploading
{
    public class UnconfirmedUserException : UploadLimitException
    {
        public UnconfirmedUserException()
        {
            DisplayMesssage = "The file can not be uploaded with unconfirmed account.";
        }
    }
}
