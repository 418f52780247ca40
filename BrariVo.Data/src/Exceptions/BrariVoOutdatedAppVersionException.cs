/*
 * Thrown on status 410, with the server's capitalized error text or a default message.
 */
namespace BrariVo.Data.Exceptions
{
    public class BrariVoOutdatedAppVersionException : BrariVoExceptionBase
    {
        public BrariVoOutdatedAppVersionException(string message) : base(message)
        {
        }
    }
}
