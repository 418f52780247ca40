/*
 * Lists server messages and reports a click, receipt or dismissal of one message, each call
 * returning a BrariVoMessage.
 */
using BrariVo.Data.Core;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVo.Data.Model;
using ZalbeVo;

namespace BrariVo.Data.Services
{
    public interface IServerMessageService
    {
        Task<List<BrariVoMessage>> GetMessagesAsync();
        Task<BrariVoMessage> MessageClickedAsync(BrariVoMessage message);
        Task<BrariVoMessage> MessageReceiveAsync(BrariVoMessage message);
        Task<BrariVoMessage> MessageDismissAsync(BrariVoMessage message);
    }
}
