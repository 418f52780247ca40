/*
 * Fetches server messages and reports what the user did with each one. Click, receive and dismiss
 * all go through ChangeMessageStateAsync. It PUTs a message_state value from MessageTrigger to the
 * message's own Href and returns the updated message.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVo.Data.Core;
using ZalbeVo;
using RestSharp;

namespace BrariVo.Data.Services
{
    public class ServerMessageService : AuthorizedServiceBase, IServerMessageService
    {
        public ServerMessageService(IBrariVoContextLocator contextLocator)
            : base(contextLocator)
        {
        }

        public Task<List<BrariVoMessage>> GetMessagesAsync()
        {
            return ExecuteAsync<List<BrariVoMessage>>("messages", Method.GET);
        }

        public Task<BrariVoMessage> MessageClickedAsync(BrariVoMessage brariVoMessage)
        {
            return ChangeMessageStateAsync(brariVoMessage, MessageTrigger.Click);
        }

        public Task<BrariVoMessage> MessageReceiveAsync(BrariVoMessage brariVoMessage)
        {
            return ChangeMessageStateAsync(brariVoMessage, MessageTrigger.Receive);
        }

        /// <summary>
        /// The message's Href is the request URL, so only messages received with an Href can change
        /// state.
        /// </summary>
        Task<BrariVoMessage> ChangeMessageStateAsync(BrariVoMessage brariVoMessage, string messageState)
        {
            var content = new { message_state = messageState };
            return ExecuteAsync<BrariVoMessage>(brariVoMessage.Href, Method.PUT, content);
        }

        public Task<BrariVoMessage> MessageDismissAsync(BrariVoMessage message)
        {
            return ChangeMessageStateAsync(message, MessageTrigger.Dismiss);
        }
    }
}
