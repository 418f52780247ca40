// Stand-in for PurePusher's Channel: one subscription, and the handlers bound to all its events.
using System;
using System.Collections.Generic;

namespace PurePusher
{
    public class Channel
    {
        private readonly PurePusherClient _client;
        private readonly List<Action<string, object>> _allHandlers = new List<Action<string, object>>();

        internal Channel(PurePusherClient client, string name)
        {
            _client = client;
            Name = name;
        }

        public string Name { get; }

        /// <summary>True once the server confirmed the subscription (pusher_internal:subscription_succeeded).</summary>
        public bool IsSubscribed { get; internal set; }

        /// <summary>The handler gets each event's name and data (the data as the server sent it, JSON text).</summary>
        public void BindAll(Action<string, object> eventHandler)
        {
            lock (_allHandlers)
                _allHandlers.Add(eventHandler);
        }

        public void Unsubscribe()
        {
            IsSubscribed = false;
            _client.SendUnsubscribe(Name);
        }

        internal void Emit(string eventName, object data)
        {
            Action<string, object>[] handlers;
            lock (_allHandlers)
                handlers = _allHandlers.ToArray();
            foreach (var handler in handlers)
                handler(eventName, data);
        }
    }
}
