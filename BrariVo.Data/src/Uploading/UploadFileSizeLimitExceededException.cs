/*
 * A limit refusal for a file over the account's maximum size, with a message that names the limit.
 */
namespace BrariVo.Data.Uploading
{
    public class UploadFileSizeLimitExceededException : UploadLimitException
    {
        public override string Message => base.Message;

        public override string StackTrace => base.StackTrace;

        public UploadFileSizeLimitExceededException(long limit)
        {
            // Limits above 0.9 GiB show in GB with one decimal, others as whole MB: 1,000,000,000
            // gives "0.9 GB" and 104857600 gives "100 MB".
            var convertedLimit =
                (limit / 1024.0) / 1024 / 1024 > 0.9 ? (limit / 1024.0 / 1024 / 1024).ToString("0.0 GB") : (limit / 1024 / 1024).ToString() + " MB";
            DisplayMesssage = $"This file is too large. You can upload files up to {convertedLimit}. Do you need more?";
        }
    }
}
