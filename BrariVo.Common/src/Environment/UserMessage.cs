using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace BrariVo.Common.Environment
{
    public class UserMessage
    {
        public int? Timeout { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public ToolTipIcon Icon { get; set; }
        public string Code { get; set; }
        public object Data { get; set; }

        public static void Send(string title, string message, ToolTipIcon icon, object data)
        {
            Send(CreateMessage(title, message, icon, data));
        }

        /// <summary>
        /// Data is left null; this overload carries a code instead.
        /// </summary>
        public static void Send(string title, string message, ToolTipIcon icon, string code)
        {
            var userMessage = CreateMessage(title, message, icon, null);
            userMessage.Code = code;
            Send(userMessage);
        }

        private static UserMessage CreateMessage(string title, string message,
            ToolTipIcon icon, object data)
        {
            return new UserMessage {
                Title = title,
                Message = message,
                Icon = icon,
                Data = data
            };
        }

        /// <summary>
        /// Process-wide and unsynchronized. Handlers run synchronously in registration order on the
        /// sender's thread.
        /// </summary>
        private static readonly List<Action<UserMessage>> _handlers = new List<Action<UserMessage>>();

        /// <summary>
        /// With no handlers registered, the message is silently dropped.
        /// </summary>
        public static void Send(UserMessage message)
        {
            // A handler must not register or dispose handlers during Send; changing the list
            // mid-loop throws.
            foreach (var handler in _handlers)
            {
                handler(message);
            }
        }

        public static IDisposable RegisterHandler(Action<UserMessage> handler)
        {
            _handlers.Add(handler);
            // Remove drops the first matching delegate, so a handler registered twice needs two
            // disposals.
            return Disposable.Create(() => _handlers.Remove(handler));
        }
    }
}
