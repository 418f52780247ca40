// Stand-in for the `Pusher` client's interfaces and event arguments: the connection the program's
// factory supplies, the channel authenticator, and the events handed to channel listeners.
using System;
using System.Threading.Tasks;
using Pusher.Events;

namespace Pusher
{
    /// <summary>Gives the client a text-message connection to the push endpoint.</summary>
    public interface IConnectionFactory
    {
        IConnection Create(Uri endpoint);
    }

    public interface IConnection
    {
        event EventHandler<ExceptionEventArgs> OnError;
        event EventHandler<EventArgs> OnClose;
        event EventHandler<EventArgs> OnOpen;
        event EventHandler<DataReceivedEventArgs> OnData;

        Task Open();
        void Close();
        Task SendMessage(string data);
    }

    /// <summary>Signs a private channel subscription for the socket.</summary>
    public interface IAuthenticator
    {
        Task<IAuthenticationData> AuthenticateAsync(string socketId, string channelName);
    }

    public interface IAuthenticationData
    {
        string Auth { get; }
        object ChannelData { get; }
    }

    public interface IIncomingEvent
    {
        string EventName { get; }
        string Channel { get; }
        string Data { get; }
    }

    public class Options
    {
        public IAuthenticator Authenticator { get; set; }

        /// <summary>Push host, with ":port" when not 80; the endpoint is ws://Host/app/{key}.</summary>
        public string Host { get; set; } = "ws.pusherapp.com";
    }
}

namespace Pusher.Events
{
    public class ExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
    }

    public class DataReceivedEventArgs : EventArgs
    {
        public string TextData { get; set; }
    }
}
