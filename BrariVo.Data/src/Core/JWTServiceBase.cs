/*
 * Exchanges a session token for a JWT by posting a GraphQL mutation to the locator's JWT exchange
 * host, and keeps the returned payload in JWTToken. TokenRequest mirrors the response path
 * data.exchangeJwt.payload.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;

namespace BrariVo.Data.Core
{
    public class JWTServiceBase : ServiceBase
    {


        private string baseURL => _contextLocator.GetJwtExchangeHost();
        public string JWTToken { get; set; } = string.Empty;

        public JWTServiceBase(IBrariVoContextLocator contextLocator) : base(contextLocator)
        {
        }

        public async Task<string> GetToken(string token)
        {
            var client = GetClient(false, baseURL);
            var request = new RestRequest(Method.POST);
            // JsonConvert.ToString turns the token into a quoted, escaped JSON string literal, so
            // quotes inside it cannot break the query text; a null token becomes an empty literal.
            string query = "mutation JWT {  exchangeJwt (token: " + JsonConvert.ToString(token ?? string.Empty) + ") { payload } }";
            string body = JsonConvert.SerializeObject(new { query = query, operationName = "JWT" });
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            TokenRequest JWTReq = await base.ExecuteAsync<TokenRequest>(client, request);
            // A null result or a missing data or exchangeJwt node keeps the previous JWTToken.
            if (JWTReq?.data?.exchangeJwt != null)
            {
                JWTToken = JWTReq.data.exchangeJwt.payload;
            }
            // This may be a value from an earlier call, or still empty.
            return JWTToken;
        }

    }

    public class TokenRequest
    {
        public Data data { get; set; }
        public class Data
        {
            public ExchangeJwt exchangeJwt { get; set; }
            public class ExchangeJwt
            {
                public string payload { get; set; }
            }
        }
    }
}
