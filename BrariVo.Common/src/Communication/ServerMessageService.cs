/*
 * Implements IServerMessageService by running the client's blocking message calls on the thread
 * pool. The three state-change methods differ only in the MessageTrigger value they hand to
 * ChangeMessageStateAsync, which calls ChangeMessageState and returns the message it gets back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalbeVo;

namespace BrariVo.Common.Communication
{
    public class ServerMessageService : IServerMessageService
    {
        private IBrariVoWrapper _brariVoWrapper;
        
        public ServerMessageService(IBrariVoWrapper brariVoWrapper) 
        {
            _brariVoWrapper = brariVoWrapper;
        }

        public Task<List<BrariVoMessage>> GetMessagesAsync()
        {
            // GetMessages is a synchronous client call, so Task.Run keeps it off the caller's
            // thread.
            return Task.Run(() =>
                {
                    var data = _brariVoWrapper.GetBrariVo().GetMessages();
                    return data;
                });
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
        /// All three state-change methods go through this method; trigger is one of the
        /// MessageTrigger string constants.
        /// </summary>
        private Task<BrariVoMessage> ChangeMessageStateAsync(BrariVoMessage brariVoMessage, string trigger)
        {
            return Task.Run(() =>
            {
                var data = _brariVoWrapper.GetBrariVo().ChangeMessageState(brariVoMessage, trigger);
                return data;
            });
        }


        public Task<BrariVoMessage> MessageDismissAsync(BrariVoMessage message)
        {
            return ChangeMessageStateAsync(message, MessageTrigger.Dismiss);
        }
    }
}
