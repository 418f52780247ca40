/*
 * Reads and changes collections through a GraphQL endpoint. Each method builds a RestRequest by
 * hand: a POST with a bearer header from GraphQLToken and a JSON body whose query text is literal
 * GraphQL with escaped values spliced in. The three queries run inside Task.Run and map the reply
 * onto nested classes whose lowercase property names follow the GraphQL fields. The five mutations
 * return true when the reply contains no "errors" text. Exceptions thrown inside each try are
 * rethrown as CollectionException with a message naming the operation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVo.Data.Core;
using RestSharp;

namespace BrariVo.Data.Services
{
    /// <summary>
    /// Service to manage Collections
    /// </summary>
    public class CollectionService : GraphQLServiceBase
    {
        /// <summary>
        /// Constructor to Create with Context
        /// </summary>
        /// <param name="contextLocator">Service Locator</param>
        public CollectionService(IBrariVoContextLocator contextLocator) : base(contextLocator) { }

        
        

        /// <summary>
        /// Get all CollectionsWithItemsRequest for account
        /// </summary>
        /// <returns>CollectionsWithItemsRequest request object</returns>
        public async Task<CollectionsWithItemsRequest> GetCollectionsWithItems()
        {
            // Task.Run given a lambda that returns a Task unwraps to that inner task, so awaiting
            // it yields the deserialized result, not a nested task.
            return await Task.Run(() =>
            {
                try
                {
                    #region GraphQL Query
                    // The request has no resource path, so the query is posted to the client's
                    // base URL.
                    var client = GetClient();
                    var request = new RestRequest(Method.POST);
                    AddHeaders(request);
                    // The body is fixed JSON; operationName must equal the query's own name,
                    // Collections, for the server to pick that operation.
                    request.AddParameter("application/json", 
                        "{\"query\":\"query Collections{collections{ id name items{ id slug name } } }\",\"operationName\":\"Collections\"}", 
                        ParameterType.RequestBody);
                    #endregion
                    return ExecuteAsync<CollectionsWithItemsRequest>(client, request);
                }
                catch (Exception ex)
                {
                    throw new CollectionException("Exception getting All Collections", ex);
                }
            });
        }

        /// <summary>
        /// Get the list of collections for the account
        /// </summary>
        public async Task<CollectionListRequest> GetCollectionList()
        {
            return await Task.Run(() =>
            {
                try
                {
                    #region GraphQL Query
                    var client = GetClient();
                    var request = new RestRequest(Method.POST);
                    AddHeaders(request);
                    // Asks for currentUserPermission as well, so CanEdit can be worked out for
                    // each collection without another request.
                    request.AddParameter("application/json",
                        "{\"query\":\"query item {collections {id name currentUserPermission} }\",\"operationName\":\"item\"}",
                        ParameterType.RequestBody);
                    #endregion

                    return ExecuteAsync<CollectionListRequest>(client, request);
                }
                catch (Exception ex)
                {
                    throw new CollectionException("Exception getting Collection List", ex);

                }
            });
        }

        /// <summary>
        /// Get the collections a drop belongs to
        /// </summary>
        public async Task<CollectionListOfDropRequest> GetCollectionListOfDrop(string slug)
        {
            return await Task.Run(() =>
            {
                try
                {
                    #region GraphQL Query
                    var client = GetClient();
                    var request = new RestRequest(Method.POST);
                    AddHeaders(request);
                    // The slug passes through EscapeGraphQLString and sits between \" sequences,
                    // which become quotes once the JSON is read. For example, slug abc gives the
                    // GraphQL text item (slug: "abc"). This query has no name, so no operationName
                    // is sent.
                    request.AddParameter("application/json",
                        "{\"query\":\"query { item (slug: \\\"" + EscapeGraphQLString(slug) + "\\\") { collections { id name } } }" + "\"}",
                        ParameterType.RequestBody);
                    #endregion

                    return ExecuteAsync<CollectionListOfDropRequest>(client, request);
                }
                catch (Exception ex)
                {
                    throw new CollectionException("Exception getting Drop's Collections", ex);
                }
            });
        }

        /// <summary>
        /// Create a new collection request
        /// </summary>
        public async Task<bool> CreateCollectionAsync(string name, bool ispublic)
        {
            // Mutations await their request directly instead of going through Task.Run, and send
            // no operationName.
            try
            {
                #region GraphQL Query
                var client = GetClient();
                var request = new RestRequest(Method.POST);
                AddHeaders(request);
                request.AddParameter("application/json",
                    "{\"query\":\"mutation { createCollection ( name: \\\"" + EscapeGraphQLString(name) + "\\\", isPublic: " + ispublic.ToString().ToLower() + " ) { name isPublic } }\"}",
                    ParameterType.RequestBody);
                #endregion

                var response = await ExecuteAsync(client, request);
                // Success means the reply does not contain "errors", the key GraphQL uses to
                // report failures; no other part of the reply is checked.
                return (response.Contains(("errors")) == false);
            }
            catch (Exception ex)
            {
                throw new CollectionException("Exception creating Collection", ex);
            }
        }

        /// <summary>
        /// Rename a collection
        /// </summary>
        public async Task<bool> RenameCollectionAsync(Int64 id, string name)
        {
            try
            {
                #region GraphQL Query
                var client = GetClient();
                var request = new RestRequest(Method.POST);
                AddHeaders(request);
                request.AddParameter("application/json",
                    "{\"query\":\"mutation { updateCollection (id: " + id + " name: \\\"" + EscapeGraphQLString(name) + "\\\") { id name } }\"}",
                    ParameterType.RequestBody);
                #endregion

                var response = await ExecuteAsync(client, request);
                return (response.Contains(("errors")) == false);
            }
            catch (Exception ex)
            {
                throw new CollectionException("Exception renaming Collection", ex);
            }
        }

        /// <summary>
        /// Delete Collection
        /// </summary>
        public async Task<bool> DeleteCollectionAsync(Int64 id)
        {
            try
            {
                #region GraphQL Query
                var client = GetClient();
                var request = new RestRequest(Method.POST);
                AddHeaders(request);
                request.AddParameter("application/json",
                    "{\"query\":\"mutation { removeCollection ( id: " + id + " )\\t{ id } }\"}",
                    ParameterType.RequestBody);
                #endregion

                var response = await ExecuteAsync(client, request);
                return (response.Contains(("errors")) == false);
            }
            catch (Exception ex)
            {
                throw new CollectionException("Exception deleting Collection", ex);
            }
        }

        /// <summary>
        /// Insert drop into Collection
        /// </summary>
        /// <param name="id">Collection Id</param>
        /// <param name="slug">Drop Slug</param>
        /// <returns></returns>
        public async Task<bool> InsertDropIntoCollectionAsync(long id, string slug)
        {
            try
            {
                #region GraphQL Query
                var client = GetClient();
                var request = new RestRequest(Method.POST);
                AddHeaders(request);
                // Links a drop to a collection by collection id and drop slug; the selection asks
                // the server to send both back.
                request.AddParameter("application/json",
                    "{\"query\":\"mutation { createCollectionItem ( collectionId: " + id + ", slug: \\\"" + EscapeGraphQLString(slug) + "\\\" ) { collectionId slug } }\"}",
                    ParameterType.RequestBody);
                #endregion

                var response = await ExecuteAsync(client, request);
                return (response.Contains(("errors")) == false);
            }
            catch (Exception ex)
            {
                throw new CollectionException("Exception inserting drop into Collection", ex);
            }
        }

        /// <summary>
        /// Remove Drop From Collection
        /// </summary>
        /// <param name="id">Collection Id</param>
        /// <param name="slug">Drop Slug</param>
        /// <returns></returns>
        public async Task<bool> RemoveDropFromCollectionAsync(long id, string slug)
        {
            try
            {
                #region GraphQL Query
                var client = GetClient();
                var request = new RestRequest(Method.POST);
                AddHeaders(request);
                // Mirrors createCollectionItem with the same arguments and selection, again with a
                // tab before the selection set.
                request.AddParameter("application/json",
                    "{\"query\":\"mutation { removeCollectionItem ( collectionId: " + id + ", slug: \\\"" + EscapeGraphQLString(slug) + "\\\" )\\t{ collectionId slug } }\"}",
                    ParameterType.RequestBody);
                #endregion

                var response = await ExecuteAsync(client, request);
                return (response.Contains(("errors")) == false);
            }
            catch (Exception ex)
            {
                throw new CollectionException("Exception removing drop from Collection", ex);
            }
        }
        /// <summary>
        /// Add Headers to request
        /// </summary>
        /// <param name="request"></param>
        private void AddHeaders(RestRequest request)
        {
            // GraphQLToken is empty until GetToken succeeds, so calls made before that send
            // "Bearer " with no token.
            request.AddHeader("authorization", "Bearer " + GraphQLToken);
            // The body parameter is already named application/json; the header states the same
            // content type explicitly.
            request.AddHeader("content-type", "application/json");
        }
    }

    #region CollectionsWithItemsRequest

    /// <summary>
    /// Collections with their items
    /// </summary>
    public class CollectionsWithItemsRequest
    {
        /// <summary>
        /// The response holds the GraphQL data object; names stay lowercase so they match the JSON
        /// fields.
        /// </summary>
        public Data data { get; set; }
        /// <summary>
        /// Set when the server returns GraphQL errors with the reply.
        /// </summary>
        public List<Error> errors { get; set; }



        /// <summary>
        /// Collections
        /// </summary>
        public class Data
        {
            /// <summary>
            /// One entry per collection in the account, each with its items.
            /// </summary>
            public List<Collection> collections { get; set; }

            public class Collection
            {
                public int id { get; set; }
                public string name { get; set; }
                /// <summary>
                /// Each item carries the id, slug and name requested in the query.
                /// </summary>
                public List<Item> items { get; set; }

                public class Item
                {
                    public int id { get; set; }
                    public string slug { get; set; }
                    public string name { get; set; }
                }

            }

        }

    }


    #endregion

    #region CollectionListRequest
    /// <summary>
    /// Collection List Request Object
    /// </summary>
    public class CollectionListRequest
    {
        /// <summary>
        /// Same layout as the other responses: data for results and errors for GraphQL failures.
        /// </summary>
        public Data data { get; set; }
        public List<Error> errors { get; set; }


        /// <summary>
        /// Collections
        /// </summary>
        public class Data
        {
            public List<Collection> collections { get; set; }

            public class Collection
            {
                public int id { get; set; }
                public string name { get; set; }
                /// <summary>
                /// Raw permission text from the server, read by CanEdit.
                /// </summary>
                public string currentUserPermission { get; set; }

                /// <summary>
                /// Get can edit status for collection
                /// </summary>
                public bool CanEdit
                {
                    get
                    {
                        // Only the exact, case-sensitive value "edit" gives true; null, empty or
                        // any other value gives false.
                        if (!string.IsNullOrEmpty(this.currentUserPermission) && this.currentUserPermission.Equals("edit")) return true;
                        return false;
                    }
                }

            }

        }

    }
    #endregion

    #region CollectionListOfDropRequest
    /// <summary>
    /// CollectionListOfDropRequest
    /// </summary>
    public class CollectionListOfDropRequest
    {
        public Data data { get; set; }

        /// <summary>
        /// Collections
        /// </summary>
        public class Data
        {
            /// <summary>
            /// The collections sit one level down, under item, matching the query's item (slug) {
            /// collections } shape.
            /// </summary>
            public Item item { get; set; }

            public class Item
            {
                public List<Collection> collections { get; set; }

                public class Collection
                {
                    public int id { get; set; }
                    public string name { get; set; }
                }


            }

        }

    }
    #endregion

    #region Errors
    /// <summary>
    /// Graph QL Error
    /// </summary> 
    public class Error
    {
        /// <summary>
        /// Text of one GraphQL error.
        /// </summary>
        public string message { get; set; }
        public List<Location> locations { get; set; }
        /// <summary>
        /// Field names leading from the root to the field that failed.
        /// </summary>
        public List<string> path { get; set; }

        /// <summary>
        /// Location of Error
        /// </summary>
        public class Location
        {
            /// <summary>
            /// Line and column point into the query text where the error was found.
            /// </summary>
            public int line { get; set; }
            public int column { get; set; }
        }


    }



    #endregion
}
