/*
 * Works out a user's GIF and video recording limits from a GraphQL endpoint, and trades a token
 * for a GraphQL token payload. GraphQLServiceBase keeps one RestClient per instance and refreshes
 * its proxy on every GetClient call. GetRecordingLimits and GetToken each build a POST request
 * with a hand-written JSON body and pass it to ExecuteAsync, which reads the reply into the nested
 * response classes at the end of the file. Those classes mirror the JSON shape of each query.
 * GetToken stores the payload in GraphQLToken, which is state held on the instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalbeVo;
using CommonServiceLocator;
using Newtonsoft.Json;
using RestSharp;


namespace BrariVo.Data.Core
{
    /// <summary>
    /// Simple base class for Service implementation classes
    /// </summary>
    public class GraphQLServiceBase : ServiceBase
    {
        /// <summary>
        /// Client shared by every request on this instance; it is built lazily and replaced only
        /// when createNew is true.
        /// </summary>
        RestClient client;

        /// <summary>
        /// GraphQL authorization token
        /// </summary>
        public string GraphQLToken { get; set; }
        
        

        /// <summary>
        /// Endpoint used each time a client is created; the hostName argument of GetClient plays no
        /// part.
        /// </summary>
        string baseURL = "https://graphql-api.example/production/graphql";

        /// <summary>
        /// Constructor
        /// </summary>
        public GraphQLServiceBase(IBrariVoContextLocator contextLocator) : base(contextLocator) { }


        /// <summary>
        /// Get Client for web traffic
        /// </summary>
        /// <returns>RestClient</returns>
        protected override RestClient GetClient(bool createNew = false, string hostName = "")
        {
            // Reuses the cached client unless there is none yet or the caller asks for a new one.
            if (client == null || createNew)
                client = CreateClient(baseURL);

            // Runs on every call, so even a reused client gets the proxy that Reload returns now;
            // it needs an IProxyHelper registered with the ServiceLocator.
            IProxyHelper h = ServiceLocator.Current.GetInstance<IProxyHelper>();
            client.Proxy = h.Reload();

            return client;

        }

        /// <summary>
        /// Escape a value for use inside a GraphQL string literal within a JSON request body
        /// </summary>
        /// <param name="value">Value to escape</param>
        /// <returns>Escaped value</returns>
        protected static string EscapeGraphQLString(string value)
        {
            // Null and empty strings come back unchanged.
            if (string.IsNullOrEmpty(value)) return value;
            // Escapes in two layers: first backslashes and quotes for the GraphQL literal, then
            // JSON escaping for the body. For a"b the Replace calls give a\"b, and JsonConvert
            // turns that into "a\\\"b"; in the sent JSON this decodes back to a\"b, which GraphQL
            // reads as a"b.
            string quoted = JsonConvert.ToString(value.Replace("\\", "\\\\").Replace("\"", "\\\""));
            // Strips the surrounding double quotes that JsonConvert.ToString adds, because the
            // caller already supplies its own quotes.
            return quoted.Substring(1, quoted.Length - 2);
        }

        /// <summary>
        /// Get Video Recording Limits
        /// </summary>
        /// <param name="user">User to verify</param>
        /// <returns></returns>
        public async Task<VideoLimits> GetRecordingLimits(BrariVoUser user)
        {
            // Both limits start as null and stay null when no usable reply arrives.
            VideoLimits limits = new VideoLimits();
            
            // Any exception is swallowed, so the caller gets whatever limits were set before the
            // failure.
            try
            {
                // A user with no teams gets only the account defaults, looked up by the user's own
                // ID.
                if (user.Teams.Count < 1)
                {
                    #region GraphQL Query
                    RestClient client = GetClient();
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("content-type", "application/json");
                    request.AddParameter("application/json", "{\"query\":\"{\\n  getAccount(ownerId: \\\"" + user.ID + "\\\") \\n\\t{\\n\\t\\tdefaultLimitations{ drops { gifRecordingLimit videoRecordingLimit} }\\n  }\\n}\\n\"}", ParameterType.RequestBody);
                    #endregion

                    DefaultVideoLimitsRequest jsonResponse = await ExecuteAsync<DefaultVideoLimitsRequest>(client, request);
                    // A missing reply or data section leaves both limits null.
                    if (jsonResponse != null && jsonResponse.data != null)
                    {
                        limits.gifRecordingLimit = jsonResponse.data.getAccount.defaultLimitations.drops.gifRecordingLimit;
                        limits.mp4RecordingLimit = jsonResponse.data.getAccount.defaultLimitations.drops.videoRecordingLimit;
                    }
                }
                else
                {
                    // Each team is queried on its own, and the limits build up across all of a
                    // user's teams.
                    foreach (BrariVoTeam team in user.Teams)
                    {
                        #region GraphQL Query
                        RestClient client = GetClient();
                        var request = new RestRequest(Method.POST);
                        request.AddHeader("content-type", "application/json");
                        request.AddParameter("application/json", 
                            "{\"query\":\"{\\n  getAccount(ownerId: \\\"" + team.ReqFormattedTeamId +"\\\") \\n\\t{\\n\\t\\tsubscriptions \\n\\t\\t{  \\n\\t\\t\\tplanCode \\n\\t\\t\\t\\n\\t\\t\\trecurlyData \\n\\t\\t\\t\\n\\t\\t\\tlimitations \\n\\t\\t\\t{ \\n\\t\\t\\t\\tdrops \\n\\t\\t\\t\\t{ \\n\\t\\t\\t\\t\\tgifRecordingLimit\\n\\t\\t\\t\\t\\tvideoRecordingLimit \\t\\t\\t\\t\\t\\n\\t\\t\\t\\t}\\n\\t\\t\\t} \\n\\t\\t}\\t\\t\\n\\t\\t\\n\\t\\tdefaultLimitations\\n\\t\\t{ \\n\\t\\t\\tdrops \\n\\t\\t\\t{ \\n\\t\\t\\t\\tgifRecordingLimit \\n\\t\\t\\t\\tvideoRecordingLimit\\n\\t\\t\\t} \\n\\t\\t}\\n\\t\\t\\n  }\\t\\n}\\n\"}", 
                            ParameterType.RequestBody);
                        #endregion

                        VideoLimitsRequest jsonResponse = await ExecuteAsync<VideoLimitsRequest>(client, request);
                        if (jsonResponse != null && jsonResponse.data != null)
                        {
                            // Set Defaults
                            if (!limits.gifRecordingLimit.HasValue) limits.gifRecordingLimit = jsonResponse.data.getAccount.defaultLimitations.drops.gifRecordingLimit;
                            // Defaults fill only unset values, so the first team reply that has
                            // data decides them.
                            if (!limits.mp4RecordingLimit.HasValue) limits.mp4RecordingLimit = jsonResponse.data.getAccount.defaultLimitations.drops.videoRecordingLimit;


                            // Get Subscription list
                            foreach (Subscription sub in jsonResponse.data.getAccount.subscriptions)
                            {
                                // Only active subscriptions count. A subscription limit replaces
                                // the current one when it is larger or equal to 0; for example, a
                                // current 60 and a subscription 120 give 120, and a subscription 0
                                // replaces 60.
                                if (sub.recurlyData.state == "active")
                                {
                                    // Test GIF Limit Higher OR Unlimited
                                    if (sub.limitations.drops.gifRecordingLimit > limits.gifRecordingLimit || sub.limitations.drops.gifRecordingLimit == 0)
                                        limits.gifRecordingLimit = sub.limitations.drops.gifRecordingLimit;

                                    // Test MP4 Limit Higher OR Unlimited
                                    if (sub.limitations.drops.videoRecordingLimit > limits.mp4RecordingLimit || sub.limitations.drops.videoRecordingLimit == 0)
                                        limits.mp4RecordingLimit = sub.limitations.drops.videoRecordingLimit;
                                }
                            }

                        }
                    }
                }
                
            }
            catch
            {
                // Ignore errors and Use Default
            }

            // Returns the combined limits, or nulls if nothing came back.
            return limits;
        }





        /// <summary>
        /// GetToken request
        /// </summary>
        /// <returns>boolean</returns>
        public async Task<bool> GetToken(string token)
        {
            #region GraphQL Query
            // Reuses the shared client, so the call goes through whatever proxy GetClient set.
            var client = GetClient();
            var request = new RestRequest(Method.POST);
            // The body is sent as JSON, with no authorization header.
            request.AddParameter("application/json", "{\"query\":\"mutation JWT {  exchangeJwt (token: \\\""+ EscapeGraphQLString(token) +"\\\") { payload } }\",\"operationName\":\"JWT\"}", ParameterType.RequestBody);
            #endregion

            // A reply without data or exchangeJwt counts as failure and leaves GraphQLToken as it
            // was.
            var response = await ExecuteAsync<TokenRequest>(client, request);
            if (response?.data?.exchangeJwt != null)
            {
                // Later requests on this instance can read the token from this property.
                GraphQLToken = response.data.exchangeJwt.payload;
                return true;
            }

            return false;
        }



    }

    #region VideoLimits
    /// <summary>
    /// Video Limits Class
    /// </summary>
    public class VideoLimits
    {
        /// <summary>
        /// Null means no limit was found; 0 carries the unlimited meaning used in
        /// GetRecordingLimits.
        /// </summary>
        public int? gifRecordingLimit {get;set;}
        public int? mp4RecordingLimit { get; set; }
    }

    /// <summary>
    /// Drop recording limits
    /// </summary>
    public class Drops
    {
        /// <summary>
        /// Non-nullable, so a field missing from the JSON becomes 0, which GetRecordingLimits
        /// treats as unlimited.
        /// </summary>
        public int gifRecordingLimit { get; set; }
        public int videoRecordingLimit { get; set; }
    }

    /// <summary>
    /// Subscription
    /// </summary>
    public class Subscription
    {
        public string planCode { get; set; }
        public RecurlyData recurlyData { get; set; }
        public Limitations limitations { get; set; }
        public class RecurlyData
        {
            /// <summary>
            /// Compared with "active" to decide whether a subscription's limits apply.
            /// </summary>
            public string state { get; set; }
        }

        public class Limitations
        {
            public Drops drops { get; set; }
        }

    }

    /// <summary>
    /// Video Limits Requests
    /// </summary>
    public class VideoLimitsRequest
    {
        /// <summary>
        /// Matches the team query, which asks for both the subscriptions and the default
        /// limitations.
        /// </summary>
        public Data data { get; set; }


        public class Data
        {
            public GetAccount getAccount { get; set; }

            public class GetAccount
            {
                public List<Subscription> subscriptions { get; set; }
                public DefaultLimitations defaultLimitations { get; set; }


                public class DefaultLimitations
                {
                    public Drops drops { get; set; }
                }
            }

            
        }
    }

    /// <summary>
    /// Default Video Limits Request
    /// </summary>
    public class DefaultVideoLimitsRequest
    {
        /// <summary>
        /// Matches the no-team query, which asks only for the default limitations.
        /// </summary>
        public Data data { get; set; }

        public class Data
        {
            public GetAccount getAccount { get; set; }

            public class GetAccount
            {
                public DefaultLimitations defaultLimitations { get; set; }

                public class DefaultLimitations
                {
                    public Drops drops { get; set; }
                }
            }
        }
    }
    #endregion
}
