/*
 * Common base of the BrariVo.Data exceptions, so one handler can catch them; each constructor
 * passes its arguments straight to Exception.
 */
using System;

namespace BrariVo.Data.Exceptions
{
    public class BrariVoExceptionBase : Exception
    {
        public BrariVoExceptionBase() : base()
        {
        }

        public BrariVoExceptionBase(string message)
            : base(message)
        {
        }

        public BrariVoExceptionBase(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
