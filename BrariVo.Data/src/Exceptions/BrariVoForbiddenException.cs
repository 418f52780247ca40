/*
 * Thrown when a response has status 403 Forbidden; carries no message.
 */
namespace BrariVo.Data.Exceptions
{
    public class BrariVoForbiddenException : BrariVoExceptionBase
    {
        public BrariVoForbiddenException() : base()
        {
        }
    }
}
