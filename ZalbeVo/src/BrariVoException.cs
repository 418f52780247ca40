/*
 * Bare exception with no message or inner exception of its own.
 */
using System;

namespace ZalbeVo
{
    public class BrariVoException : Exception
    {
        public BrariVoException() {}
    }
}
