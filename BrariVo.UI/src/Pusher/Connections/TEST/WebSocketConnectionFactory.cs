/*
 * Creates one WebSocketConnection for each endpoint the Pusher-library client asks for. Every
 * connection gets the logger this factory was built with.
 */
using BrariVo.Common.Environment;
using System;

namespace BrariVo.UI.Pusher.Connections.TEST
{
    public class WebSocketConnectionFactory : global::Pusher.IConnectionFactory
    {
        private ILogger _logger;

        public WebSocketConnectionFactory(ILogger logger)
        {
            _logger = logger;
        }

         public global::Pusher.IConnection Create(Uri endpoint)
        {
            return new WebSocketConnection(endpoint, _logger);
        }
    }
}
