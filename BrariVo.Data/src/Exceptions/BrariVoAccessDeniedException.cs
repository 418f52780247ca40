/*
 * Thrown when a response has status 401 Unauthorized; carries no message.
 */
namespace BrariVo.Data.Exceptions
{
    public class BrariVoAccessDeniedException : BrariVoExceptionBase
    {
        public BrariVoAccessDeniedException() : base()
        {
        }
    }
}
