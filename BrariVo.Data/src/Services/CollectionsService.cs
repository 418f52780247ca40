using BrariVo.Data.Core;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVo.Data.Services
{
    /// <summary>
    /// Calls the v4 collections API with a bearer JWT from the current context instead of the
    /// authorized base service's credentials.
    /// </summary>
    public class CollectionsService : JWTServiceBase
    {
        public CollectionsService(IBrariVoContextLocator contextLocator)
            : base(contextLocator) { }

        public async Task<List<Collection>> ListCollections()
        {
            try
            {
                var client = GetClient(false, "");
                var request = new RestRequest($"/v4/collections", Method.GET);
                AddHeaders(request);
                var response = await ExecuteAsync<List<Collection>>(client, request, null);
                return response;
            }
            catch (Exception ex)
            {
                // Every failure, including deserialization and network errors, is wrapped so
                // callers only need to catch CollectionException.
                throw new CollectionException("Exception getting All Collections", ex);
            }
        }

        public async Task<Collection> CreateCollection(string collectionName, bool isPublic)
        {
            try
            {
                var client = GetClient(false, "");
                var request = new RestRequest($"/v4/collections/", Method.POST);
                AddHeaders(request);

                // JsonConvert.ToString quotes and escapes the name, so quotes or backslashes in it
                // cannot break the JSON. The bool is lowercased because JSON literals are
                // "true"/"false", not "True"/"False".
                string bodyString = @"{
  ""collection"": {
    ""name"": " + JsonConvert.ToString(collectionName) + @",
    ""is_public"": " + isPublic.ToString().ToLower() + @"
  }
}";
                request.AddParameter("application/json", bodyString, ParameterType.RequestBody);
                var response = await ExecuteAsync<Collection>(client, request, null);
                return response;
            }
            catch (Exception ex)
            {
                throw new CollectionException("Exception creating Collection", ex);
            }
        }

        public async Task<Collection> UpdateCollection(long collectionId, string collectionName, bool isPublic)
        {
            try
            {
                var client = GetClient(false, "");
                var request = new RestRequest($"/v4/collections/{collectionId}", Method.PUT);
                AddHeaders(request);

                // Same body as create; both name and visibility are always sent, so a caller
                // changing one must pass the current value of the other.
                string bodyString = @"{
  ""collection"": {
    ""name"": " + JsonConvert.ToString(collectionName) + @",
    ""is_public"": " + isPublic.ToString().ToLower() + @"
  }
}";

                request.AddParameter("application/json", bodyString, ParameterType.RequestBody);
                var response = await ExecuteAsync<Collection>(client, request, null);
                return response;
            }
            catch (Exception ex)
            {
                throw new CollectionException("Exception updating Collection", ex);
            }
        }

        public async Task<List<Item>> AddItemToCollection(long collectionId, string slug)
        {
            try
            {
                var client = GetClient(false, "");
                var request = new RestRequest($"/v4/collections/{collectionId}/items", Method.POST);
                AddHeaders(request);

                // Body is {"slugs":["<slug>"]} with the slug escaped; the endpoint accepts a list
                // but only one slug is sent.
                var data = "{\"slugs\":[" + JsonConvert.ToString(slug) + "]}";
                request.AddParameter("application/json", data, ParameterType.RequestBody);
                var response = await ExecuteAsync<List<Item>>(client, request, null);
                return response;
            }
            catch (Exception ex)
            {
                throw new CollectionException("Exception adding item to Collection", ex);
            }
        }

        public async Task<List<Item>> RemoveItemFromCollection(long collectionId, string slug)
        {
            try
            {
                var client = GetClient(false, "");
                // DELETE carries a JSON body here; the slug to remove travels in the body, not the
                // URL.
                var request = new RestRequest($"/v4/collections/{collectionId}/items", Method.DELETE);
                AddHeaders(request);

                var data = "{\"slugs\":[" + JsonConvert.ToString(slug) + "]}";
                request.AddParameter("application/json", data, ParameterType.RequestBody);
                var response = await ExecuteAsync<List<Item>>(client, request, null);
                return response;
            }
            catch (Exception ex)
            {
                throw new CollectionException("Exception deleting Collection item", ex);
            }
        }

        public async Task<Drop> GetDropCollections(string slug)
        {
            try
            {
                var client = GetClient(false, "");
                // Uses the v2 items endpoint and reads the "item" property of the response, which
                // holds the drop with its collections list.
                var request = new RestRequest($"/v2/items/" + slug, Method.GET);
                AddHeaders(request);
                var response = await ExecuteAsync<Drop>(client, request, "item");
                return response;
            }
            catch (Exception ex)
            {
                throw new CollectionException("Exception getting drop's collections", ex);
            }
        }

        public async Task<Collection> GetCollection(long collectionId)
        {
            try
            {
                var client = GetClient(false, "");
                var request = new RestRequest($"/v4/collections/{collectionId}", Method.GET);
                AddHeaders(request);
                var response = await ExecuteAsync<Collection>(client, request, null);
                return response;
            }
            catch (Exception ex)
            {
                throw new CollectionException("Exception getting Collection", ex);
            }
        }

        public async Task<bool> DeleteCollection(long collectionId)
        {
            try
            {
                var client = GetClient(false, "");
                var request = new RestRequest($"/v4/collections/{collectionId}", Method.DELETE);
                AddHeaders(request);
                // Any response without an exception counts as success; the body is not used.
                await ExecuteAsync<Collection>(client, request, null);
                return true;
            }
            catch (Exception ex)
            {
                throw new CollectionException("Exception deleting Collection", ex);
            }
        }

        private void AddHeaders(RestRequest request)
        {
            request.AddHeader("content-type", "application/json");
            // The token is read on every request, so a token refreshed in the context is picked up
            // without recreating the service.
            request.AddHeader("authorization", "Bearer " + _contextLocator.Get().JWTToken);
        }
    }

    public class Collection
    {
        public long id { get; set; }
        public long user_id { get; set; }
        public string name { get; set; }
        public bool shared { get; set; }
        /// <summary>
        /// Nullable because the server may omit visibility.
        /// </summary>
        public bool? is_public { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public string current_user_permission { get; set; }

        public List<Item> items { get; set; }
        public List<Member> members { get; set; }
        public User user { get; set; }
    }

    public class Item
    {
        public long id { get; set; }
        public string slug { get; set; }
        public string name { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        /// <summary>
        /// Property names are lowercase with underscores to match the JSON field names directly.
        /// </summary>
        public bool long_link { get; set; }
        public string item_type { get; set; }
        public int view_counter { get; set; }
        public string content_url { get; set; }
        public string redirect_url { get; set; }
        public object remote_url { get; set; }
        public object source { get; set; }
        public string thumbnail_url { get; set; }
        public string share_url { get; set; }
        public bool favorite { get; set; }
    }

    public class Member
    {
        public long id { get; set; }
        public long collection_id { get; set; }
        public long user_id { get; set; }
        public string email { get; set; }
        public List<string> roles { get; set; }
        public DateTime created_at { get; set; }
    }

    public class User
    {
        public long id { get; set; }
        public string email { get; set; }
    }

    public class Drop
    {
        public long id { get; set; }
        public string slug { get; set; }
        public string name { get; set; }
        public DateTime updated_at { get; set; }
        public int view_counter { get; set; }
        public string thumbnail_url { get; set; }
        public string share_url { get; set; }
        public string mimetype { get; set; }
        public long content_length { get; set; }
        public string source_url { get; set; }
        public string annotation_source_url { get; set; }
        public string file_name { get; set; }
        public long owner_id { get; set; }
        public bool pending { get; set; }
        public string stats_url { get; set; }
        public bool annotatable_type { get; set; }
        public long comments_count { get; set; }
        public bool pro_user { get; set; }
        public bool free_user { get; set; }
        public List<string> collections { get; set; }
        public User user { get; set; }
    }

    public class CollectionException : Exception
    {
        public CollectionException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
