/*
 * Exception with a message only and no inner exception.
 */
using System;

namespace ZalbeVo
{
    public class BrariVoMissingNotificationException : Exception
    {
        public BrariVoMissingNotificationException(string message) : base(message) { }
    }
}
