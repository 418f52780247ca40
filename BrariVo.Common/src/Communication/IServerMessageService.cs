/*
 * Fetches server messages and reports click, receive and dismiss actions on them, returning the
 * updated message each time.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalbeVo;

namespace BrariVo.Common.Communication
{
    public interface IServerMessageService
    {
        Task<List<BrariVoMessage>> GetMessagesAsync();

        Task<BrariVoMessage> MessageClickedAsync(BrariVoMessage message);

        Task<BrariVoMessage> MessageReceiveAsync(BrariVoMessage message);

        Task<BrariVoMessage> MessageDismissAsync(BrariVoMessage message);
    }
}
