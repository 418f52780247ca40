/*
 * Serves the Pusher-library client used by PusherWrapper. Each AuthenticateAsync call issues one
 * request built from the stored account's token and authorization URL, and Json.NET maps the reply
 * onto the nested Data type.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using ZalbeVo;
using Newtonsoft.Json;
using Pusher;

namespace BrariVo.UI.Pusher
{
    /// <summary>
    /// Pusher-library counterpart of BrariVoPusherAuthorizer. It sends the same POST and returns
    /// the parsed reply.
    /// </summary>
    public class PusherAuthenticator : IAuthenticator
    {
        private BrariVoUser _user;
        private string _authUrl;

        public PusherAuthenticator(BrariVoUser user, string url)
        {
            _user = user;
            _authUrl = url;
        }

        public async Task<IAuthenticationData> AuthenticateAsync(string socketId, string channelName)
        {
            var request = WebRequest.CreateHttp(
                requestUriString: $"{_authUrl}&socket_id={socketId}&channel_name={channelName}");
            request.Method = "POST";
            request.Accept = "application/json";
            request.ContentType = "application/x-www-form-urlencoded";
	        
            // The header is added only for a non-empty token; for example, token abc gives 'Token
            // token="abc"'.
            if (!string.IsNullOrEmpty(value: _user.Token))
            {
                request.Headers.Set(name: "Authorization", value: $"Token token=\"{_user.Token}\"");
            }

            // Nothing here catches failures. Network errors and HTTP error statuses reach the
            // caller as exceptions, unlike BrariVoPusherAuthorizer, which returns an empty string.
            using (var response = await request.GetResponseAsync())
            using (var stream = response.GetResponseStream())
            using (var sr = new StreamReader(stream: stream))
            {
                var json = await sr.ReadToEndAsync();

                return JsonConvert.DeserializeObject<PusherAuthenticator.Data>(value: json);
            }
        }

        public class Data : IAuthenticationData
        {
            /// <summary>
            /// Json.NET fills these through their internal setters because the properties carry
            /// JsonProperty. The 'channel_data' value is left as an untyped object.
            /// </summary>
            [JsonProperty(propertyName: "auth")]
            public string Auth { get; internal set; }

            [JsonProperty(propertyName: "channel_data")]
            public object ChannelData { get; internal set; }
        }
    }
}
