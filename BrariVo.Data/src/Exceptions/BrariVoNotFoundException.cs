/*
 * Thrown when a response has status 404 Not Found; carries no message.
 */
namespace BrariVo.Data.Exceptions
{
    public class BrariVoNotFoundException : BrariVoExceptionBase
    {
        public BrariVoNotFoundException() : base()
        {
        }
    }
}
