// Stand-in for the `Pusher` client's Channel: a subscribed channel that passes on its events.
using System;

namespace Pusher
{
    public class Channel
    {
        internal Channel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public event EventHandler<IIncomingEvent> EventEmitted;

        internal void Emit(IIncomingEvent e)
        {
            EventEmitted?.Invoke(this, e);
        }
    }

    internal class IncomingEvent : IIncomingEvent
    {
        public string EventName { get; set; }
        public string Channel { get; set; }
        public string Data { get; set; }
    }

    /// <summary>An error the push server sent (pusher:error), with its code.</summary>
    public class PusherException : Exception
    {
        public PusherException(string message, int? code) : base(message)
        {
            Code = code;
        }

        public int? Code { get; }
    }
}
