/*
 * Thrown when a response is empty or cannot be deserialized.
 */
namespace BrariVo.Data.Exceptions
{
    public class BrariVoInvalidDataException : BrariVoExceptionBase
    {
        public BrariVoInvalidDataException(string message) : base(message)
        {
        }
    }
}
