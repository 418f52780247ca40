/*
 * Shares an item with a list of addresses and a message by POSTing them to the item's
 * DropShareUrl.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVo.Data.Core;
using ZalbeVo;
using RestSharp;

namespace BrariVo.Data.Services
{
    public class ShareService : AuthorizedServiceBase, IShareService
    {
        public ShareService(IBrariVoContextLocator contextLocator)
            : base(contextLocator)
        {
        }

        public Task Share(BrariVoItem brariVoItem, string[] addresses, string message)
        {
            // A null list completes at once without sending a request.
            if (addresses == null)
                return Task.FromResult(false);

            addresses = addresses
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => x.Trim())
                .Distinct()
                .ToArray();

            var content = new {addresses, message };

            return ExecuteAsync<object>(brariVoItem.DropShareUrl, Method.POST, content);
        }
    }
}
