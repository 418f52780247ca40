using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using BrariVo.Data.Exceptions;
using BrariVo.Data.Model;
using BrariVo.Data.Services;
using CommonServiceLocator;
using BrariVo.Data.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace BrariVo.Data.Core
{
    /// <summary>
    /// Shared request plumbing: client creation, connectivity checks, execution, deserialization
    /// and mapping of HTTP status to typed exceptions.
    /// </summary>
    public abstract class ServiceBase
    {
        /// <summary>
        /// Workaround for not being callable from Service, but this should change
        /// </summary>
        public ServiceBase(IBrariVoContextLocator contextLocator)
        {
            _contextLocator = contextLocator;

        }
        /// <summary>
        /// One client per service instance; it keeps the base URL it was created with until
        /// createNew is passed.
        /// </summary>
        private RestClient _client;
        protected IBrariVoContextLocator _contextLocator;

        /// <summary>
        /// Retrieves the <see cref="RestClient" /> used for querying remote hosts. If the client object is null or createNew is true it creates a new <see cref="RestClient" />
        /// </summary>
        /// <param name="createNew">Should a new objected be created, even if there's no new client</param>
        /// <returns>Preconfigured <see cref="RestClient" /></returns>
        protected virtual RestClient GetClient(bool createNew = false, string hostName = "")
        {
            // hostName is used only when a client is created; an existing client keeps its
            // original base URL.
            if (_client == null || createNew) {
                _contextLocator.GetHostname();
                _client = CreateClient(string.IsNullOrEmpty(hostName) ? _contextLocator.GetHostname() : hostName);
            }

            // Configuring proxy
            IProxyHelper proxyHelper = ServiceLocator.Current.GetInstance<IProxyHelper>();
            // The proxy is reloaded on every call so proxy setting changes apply without
            // recreating the client.
            _client.Proxy = proxyHelper.Reload();
            return _client;
        }

        /// <summary>
        /// Creates a base <see cref="RestClient" /> with configurations from library
        /// </summary>
        /// <returns>Preconfigured <see cref="RestClient" /></returns>
        protected RestClient CreateClient()
        {
            // No base URL is set, so requests need absolute resources.
            RestClient client = new RestClient();

            // Configuring user-agent
            IUserAgentSource userAgentSource = ServiceLocator.Current.GetInstance<IUserAgentSource>();
            client.UserAgent = userAgentSource.GetUserAgent();
            
            

            return client;
        }

        protected RestClient CreateClient(string baseUrl)
        {
            RestClient client = new RestClient(baseUrl);
            
            // Configuring user-agent
            IUserAgentSource userAgentSource = ServiceLocator.Current.GetInstance<IUserAgentSource>();
            client.UserAgent = userAgentSource.GetUserAgent();
           
            return client;
        }

        /// <summary>
        /// Executes a request asynchronously and serializes it to an object of a given type
        /// </summary>
        /// <typeparam name="TResult">Expected type of return</typeparam>
        /// <param name="request">Request object</param>
        /// <returns>Serialization of the server response</returns>
        protected Task ExecuteAsync(RestRequest request)
        {
            // Deserializes as object, so an empty or unparsable body still throws unless the
            // endpoint is exempt.
            return ExecuteAsync<object>(request);
        }

        /// <summary>
        /// Executes a request asynchronously and serializes it to an object of a given type
        /// </summary>
        /// <typeparam name="TResult">Expected type of return</typeparam>
        /// <param name="request">Request object</param>
        /// <returns>Serialization of the server response</returns>
        protected Task<TResult> ExecuteAsync<TResult>(RestRequest request)
        {
            // Uses the cached client, which may carry a different host if the first call chose
            // one.
            var client = GetClient();
            return ExecuteAsync<TResult>(client, request);
        }

        /// <summary>
        /// Executes a request asynchronously and serializes it to an object of a given type
        /// </summary>
        /// <typeparam name="TResult">Expected type of return</typeparam>
        /// <param name="endpoint">Endpoint path to be pinged</param>
        /// <param name="method">HTTP Method to be used in the query</param>
        /// <param name="data"></param>
        /// <returns>Serialization of the server response</returns>
        protected Task<TResult> ExecuteAsync<TResult>(string endpoint, Method method = Method.GET, object data = null, string responseRootElement = null)
        {
            var client = GetClient();
            return ExecuteAsync<TResult>(client, endpoint, method, data, responseRootElement);
        }

        /// <summary>
        /// Executes a request asynchronously and serializes it to an object of a given type
        /// </summary>
        /// <typeparam name="TResult">Expected type of return</typeparam>
        /// <param name="client">Client to sent the request</param>
        /// <param name="endpoint">Endpoint path to be pinged</param>
        /// <param name="method">HTTP Method to be used in the query</param>
        /// <param name="data"></param>
        /// <returns>Serialization of the server response</returns>
        protected Task<TResult> ExecuteAsync<TResult>(RestClient client, string endpoint, Method method = Method.GET, object data = null, string responseRootElement = null)
        {
            var request = CreateRequest(endpoint, data, method);
            return ExecuteAsync<TResult>(client, request, responseRootElement);
        }

        /// <summary>
        /// Per-instance request count driving the connectivity check; it is not thread-safe and can
        /// overflow after int.MaxValue requests, turning the modulo negative.
        /// </summary>
        int counter = 0;
        /// <summary>
        /// Executes a request asynchronously and serializes it to an object of a given type
        /// </summary>
        /// <typeparam name="TResult">Expected type of return</typeparam>
        /// <param name="client">Client to sent the request</param>
        /// <param name="request">Request object</param>
        /// <returns>Serialization of the server response</returns>
        protected async Task<TResult> ExecuteAsync<TResult>(RestClient client, RestRequest request, string rootElement = null)
        {
           
            // every 20 requests we test the connection
            if (counter % 20 == 0)
            {
                // Check for network connectivity
                if (!NetworkInterface.GetIsNetworkAvailable())
                    throw new ZalbeVo.BrariVoConnectionException("No connection available", null);

                // The check runs on the first request and every 20th after (0, 20, 40...), not on
                // each call.
                try
                {
                    // Attempt to see if server is reachable. If there's a proxy does nothing
                    // -potential issue if remote hosts are not reachable because firewall
                    // -localhost potentially doesn't get resolved
                    if (client.Proxy == null)
                        await Dns.GetHostAddressesAsync(client.BaseUrl.DnsSafeHost);
                }
                catch
                {
                    // Any DNS failure becomes a connection exception; the original error is
                    // discarded.
                    throw new ZalbeVo.BrariVoConnectionException("Cannot reach host", null);
                }
            }
            // Incremented before the request runs, so failed requests also count toward the
            // interval.
            counter++;

            // create the task
            IRestResponse response = await client.ExecuteTaskAsync(request);

            // Status mapping comes first, so error bodies are never deserialized.
            HandleResponseStatus(response, client, request);

            // Treatment of empty contents
            if (string.IsNullOrWhiteSpace(response.Content))
            {
                // These endpoints answer with an empty body on success and return default(TResult)
                // instead of throwing.
                if (request.Resource.Equals("contact/support"))
                    return default(TResult);

                if (request.Resource.Contains("comments") && request.Method.Equals(Method.DELETE))
                    return default(TResult);
               
                if (request.Resource.Equals("reset"))
                    return default(TResult);

                // Data keys must be unique; Add throws if a duplicate key is added.
                BrariVoInvalidDataException e = new BrariVoInvalidDataException($"{request.Resource} - Empty response to request");
                e.Data.Add("hostname", client.BaseUrl);
                e.Data.Add("endpoint", request.Resource);
                e.Data.Add("data_received", "[empty]");
                e.Data.Add("method", request.Method);
                e.Data.Add("status_code", response.StatusCode);
                e.Data.Add("status_description", response.StatusDescription);
                e.Data.Add("response_status", response.ResponseStatus);

                int i = 0;
                foreach (Parameter parameter in request.Parameters)
                {
                    // Parameter values, including request bodies with credentials, are copied into
                    // the exception data.
                    e.Data.Add($"param_{i++}", $"'{parameter.Name}' = '{parameter.Value}'");
                }

                throw e;
            }

            // Deserialization of the given object
            string content = response.Content;

            // Deserialize swallows parse errors and returns default, which is checked just below.
            TResult result = Deserialize<TResult>(content, rootElement);

            // Error handling
            if (result == null ||
                (!string.IsNullOrEmpty(rootElement) && rootElement.Equals("token") && string.IsNullOrWhiteSpace(result.ToString())))
            {
                BrariVoInvalidDataException e = new BrariVoInvalidDataException($"{request.Resource} - Couldn't cast response from server");
                e.Data.Add("hostname", client.BaseUrl);
                e.Data.Add("endpoint", request.Resource);
                e.Data.Add("data_received", response.Content);
                e.Data.Add("method", request.Method);
                e.Data.Add("status_code", response.StatusCode);
                e.Data.Add("status_description", response.StatusDescription);
                e.Data.Add("response_status", response.ResponseStatus);

                int i = 0;
                foreach (Parameter parameter in request.Parameters)
                {
                    e.Data.Add($"param_{i++}", $"'{parameter.Name}' = '{parameter.Value}'");
                }

                throw e;
            }

            return result;
        }

        /// <summary>
        /// Returns the raw body, or string.Empty for a blank body, with no connectivity check or
        /// deserialization.
        /// </summary>
        protected async Task<string> ExecuteAsync(RestClient client, RestRequest request)
        {
            IRestResponse response = await client.ExecuteTaskAsync(request);

            HandleResponseStatus(response, client, request);

            if (string.IsNullOrWhiteSpace(response.Content))
                return string.Empty;

            return response.Content;
        }

        /// <summary>
        /// Attempts to deserialize a JSON to a type serializable by Json.NET. If it fails it will return the default for this type
        /// </summary>
        /// <typeparam name="TResult">Type to be serialized</typeparam>
        /// <param name="json">JSON string</param>
        /// <param name="rootElement">Root element to be used. On nested JSON this gives the starting object</param>
        /// <returns>The object of the type provided from this JSON</returns>
        private TResult Deserialize<TResult>(string json, string rootElement = null)
        {
            // Any JSON or path failure returns default(TResult), so callers cannot tell bad JSON
            // from a missing element.
            TResult obj = default(TResult);

            if (string.IsNullOrEmpty(rootElement))
            {
                try
                {
                    obj = JsonConvert.DeserializeObject<TResult>(json);
                }
                catch
                {
                    return default(TResult);
                }
            }
            else
            {
                try
                {
                    // SelectToken with errorWhenNoMatch true throws when the path is missing,
                    // which falls to the catch.
                    obj = JObject.Parse(json).SelectToken(rootElement, true).ToObject<TResult>();
                }
                catch
                {
                    return default(TResult);
                }
            }

            return obj;
        }

        /// <summary>
        /// Given a response evaluates if the request was successful and throws an exception if it wasn't.
        /// <para>
        /// The exceptions thrown will vary upon the status codes. If an 401, 403 or 404 occurs the response all already return this errors.
        /// If the server responds with an 400 an exception will be returned containing the status message and all parameters and configurations of the application upon the request
        /// </para>
        /// </summary>
        /// <param name="response">HTTP Response from server to be tested</param>
        /// <param name="client">Client used for the request. This will help debug what's the hostname and its configurations</param>
        /// <param name="request">Request sent. This will help debug what's the data and endpoints</param>
        /// <exception cref="BrariVoAccessDeniedException">401 - Unauthorized exception</exception>
        /// <exception cref="BrariVoForbiddenException">403 - Forbidden exception</exception>
        /// <exception cref="BrariVoNotFoundException">404 - Not found exception</exception>
        /// <exception cref="BrariVoBadRequestException">400 - Bad request exception</exception>
        protected void HandleResponseStatus(IRestResponse response, RestClient client, RestRequest request)
        {
            // Situation where there's no status code, means a connection might have become available mid way
            if (response.StatusCode == 0)
                throw new ZalbeVo.BrariVoConnectionException("Connection lost", null);

            if (response.StatusCode == HttpStatusCode.NotFound)
                throw new BrariVoNotFoundException();

            if (response.StatusCode == HttpStatusCode.Unauthorized)
                throw new BrariVoAccessDeniedException();

            if (response.StatusCode == HttpStatusCode.Forbidden)
                throw new BrariVoForbiddenException();

            // 410 Gone signals that the client version is rejected by the server.
            if (response.StatusCode == HttpStatusCode.Gone)
            {
                string message = Deserialize<string>(response.Content, "error");

                if (string.IsNullOrEmpty(message))
                {
                    message = "Your app version is no longer supported. Please update.";
                }
                else
                {
                    // Capitalises the first letter: "update required" becomes "Update required".
                    // Requires a non-empty message, checked above.
                    message = message.Substring(0, 1).ToUpper() + message.Substring(1);
                }

                throw new BrariVoOutdatedAppVersionException(message);
            }


            // Only 400 is reported here; other 4xx and 5xx codes fall through and are handled by
            // content checks.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                BrariVoBadRequestException e = new BrariVoBadRequestException("Bad request");
                e.Data.Add("hostname", client.BaseUrl);
                e.Data.Add("endpoint", request.Resource);
                e.Data.Add("method", request.Method);
                e.Data.Add("status_code", response.StatusCode);

                int i = 0;
                foreach (Parameter parameter in request.Parameters)
                {
                    e.Data.Add($"param_{i++}", $"'{parameter.Name}' = '{parameter.Value}'");
                }

                throw e;
            }
        }

        /// <summary>
        /// Creates a new <see cref="RestRequest" /> with the given parameters
        /// </summary>
        /// <param name="endpoint">Endpoint of the request</param>
        /// <param name="method">HTTP Method of the request</param>
        /// <returns>Newly configured request</returns>
        protected RestRequest CreateRequest(string endpoint, Method method = Method.GET)
        {
            // Absolute URLs are cut down to path and query so they resolve against the client's
            // base URL.
            endpoint = CorrectUri(endpoint);

            RestRequest request = new RestRequest(endpoint, method)
            {
                RequestFormat = DataFormat.Json,
                DateFormat = "u" // This one processes the AddBody to a "2008-09-15T15:53:00Z" (ISO 8601) format
            };

            return request;
        }

        /// <summary>
        /// Creates a new <see cref="RestRequest" /> with the given parameters
        /// </summary>
        /// <param name="endpoint">Endpoint of the request</param>
        /// <param name="data">Any parameters wished to be posted</param>
        /// <param name="method">HTTP Method of the request</param>
        /// <returns>Newly configured request</returns>
        protected RestRequest CreateRequest(string endpoint, object data, Method method = Method.POST)
        {
            RestRequest request = CreateRequest(endpoint, method);

            // Json.NET writes null data as "null", so the body is the literal null rather than
            // empty.
            string body = JsonConvert.SerializeObject(data);

            // Every "Private" in the body becomes lowercase, including inside values, e.g.
            // "Private notes" becomes "private notes".
            request.AddParameter("application/json; charset=utf-8", body.Replace("Private", "private"), ParameterType.RequestBody);

            return request;
        }

        /// <summary>
        /// Corrects an URI if they begin with an http prefix
        /// </summary>
        /// <param name="uri">URI to be corrected</param>
        /// <returns>Correct URI</returns>
        protected string CorrectUri(string uri)
        {
            // Builds the cached client as a side effect before the request exists.
            GetClient();
            // Also matches "https"; a relative path starting with "http" would be treated as a URL
            // too.
            if (uri.StartsWith("http"))
            {
                UriBuilder b = new UriBuilder(uri);

                return b.Uri.PathAndQuery;
            }

            return uri;
        }

        protected string ExtractSlug(string url)
        {
            int lastIndexOf = url.LastIndexOf("/");
            return url.Substring(lastIndexOf + 1, url.Length - lastIndexOf - 1);
        }

        /// <summary>
        /// Removing first keeps exactly one Authorization default, since AddDefaultHeader adds
        /// rather than replaces.
        /// </summary>
        protected void AddAuthToken(RestClient client, string token)
        {
            // Clear any authorization headers
            client.RemoveDefaultParameter("Authorization");

            // Add the authorization header
            client.AddDefaultHeader("Authorization", $"Token token={token}");
        }

    }
}
