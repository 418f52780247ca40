/*
 * Wraps the item endpoints of the service API: paging through items, fetching one, changing
 * privacy, name or favorite state, deleting, and fetching the new-item and edit-item parameters
 * that AwsDataProvider uses before uploading. Requests go through the authorized ExecuteAsync
 * helpers of AuthorizedServiceBase, addressed either by a relative resource or by the item's own
 * Href. GetV3ItemAsync differs: it builds a fresh client for a host the caller supplies and
 * attaches the context token itself.
 */
using BrariVo.Data.Core;
using ZalbeVo;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVo.Data;

namespace BrariVo.Data.Services
{
    public class ItemService : AuthorizedServiceBase, IItemService
    {
        public ItemService(IBrariVoContextLocator contextLocator) : base(contextLocator)
        {

        }

        public async Task<List<BrariVoItem>> GetItemsAsync(int? perPage = null, int? page = null)
        {
            var request = CreateRequest("items");
            // A null perPage or page leaves that query parameter off the request.
            if (perPage.HasValue)
            {
                request.AddParameter("per_page", perPage.Value.ToString(), ParameterType.QueryString);
            }
            if (page.HasValue)
            {
                request.AddParameter("page", page.Value.ToString(), ParameterType.QueryString);
            }
            
            return await ExecuteAsync<List<BrariVoItem>>(request);
        }

        public Task<BrariVoItem> GetItemAsync(string uri)
        {
            return ExecuteAsync<BrariVoItem>(CorrectUri(uri));
        }

        public async Task<BrariVoItem> SetPrivacyAsync(BrariVoItem item, bool isPrivate)
        {
            // Sends {item:{isprivate}} as the PUT body to the item's own Href.
            return await this.ExecuteAsync<BrariVoItem>(item.Href, Method.PUT, new { item = new { isprivate = isPrivate } });            
        }

        public async Task<BrariVoItem> DeleteAsync(BrariVoItem item)
        {
            return await this.ExecuteAsync<BrariVoItem>(item.Href, Method.DELETE);
        }

        public async Task<BrariVoItem> RenameAsync(BrariVoItem item, string newName)
        {
            return await this.ExecuteAsync<BrariVoItem>(item.Href, Method.PUT, new { item = new { name = newName } });
        }

        public async Task SetFavorite(BrariVoItem item)
        {
            // Sends the opposite of the current Favorite as "true" or "false", so each call
            // toggles it: an item with Favorite true posts "false". The response is ignored.
            var slug = ExtractSlug(item.Url);
            var resource = $"drops/{slug}/favorite";
            await this.ExecuteAsync<object>(resource, Method.POST, new { favorite = (!item.Favorite).ToString().ToLowerInvariant() });
        }
        public async Task<BrariVoNewItem> GetNewItem()
        {
            // Returns the upload URL, form parameters and account limits that AwsDataProvider
            // checks before a new upload.
            var request = CreateRequest("items/new");

            return await ExecuteAsync<BrariVoNewItem>(request);
        }

        public async Task<BrariVoEditItem> GetEditItem(BrariVoItem item)
        {
            var slug = ExtractSlug(item.Url);

            // Fetches the same kind of parameters for replacing the item identified by its slug.
            var request = CreateRequest($"annotations/{slug}/edit");

            return await ExecuteAsync<BrariVoEditItem>(request);
        }

        public async Task<BrariVoItemApiV3Collection> GetV3ItemAsync(long id, string host)
        {
            var client = GetClient(true);
            client.BaseUrl = new Uri($"https://{host}");
            var cxt = _contextLocator.Get();
            AddAuthToken(client, cxt.Token);
            return await ExecuteAsync<BrariVoItemApiV3Collection>(client,
              $"drops/{id}", RestSharp.Method.GET);
        }
    }
}
