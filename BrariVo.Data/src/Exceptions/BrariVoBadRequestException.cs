/*
 * Thrown on status 400, with host, endpoint, method and parameters in Data.
 */
namespace BrariVo.Data.Exceptions
{
    public class BrariVoBadRequestException : BrariVoExceptionBase
    {
        public BrariVoBadRequestException(string message) : base(message)
        {
        }
    }
}
