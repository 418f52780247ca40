/*
 * Calls two Slack Web API methods, one listing channels and one posting a message, using the user
 * token set through UserToken. Each call takes the cached client from SlackServiceBase, repoints
 * its BaseUrl at the method's endpoint, adds the token as a request parameter and awaits the
 * inherited ExecuteAsync. Neither method throws: a missing token gives an empty result, and any
 * exception turns into null or false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVo.Data.Core;
using RestSharp;

namespace BrariVo.Data.Integrations
{
    public class SlackService : SlackServiceBase
    {
        private string userToken = string.Empty;

        public string UserToken { get { return userToken; } set { userToken = value; } }

        public SlackService(IBrariVoContextLocator contextLocator) : base(contextLocator)
        {
        }

        /// <summary>
        /// Get channels from slack api
        /// </summary>
        /// <returns>
        /// A list of all channels in the team. Each channel object contains all of the standard fields for conversation objects, and an additional fields: is_archived
        /// 
        /// </returns>
        public async Task<SlackChannelListResponse> GetChannelList()
        {
            // An empty or null token returns a blank response whose ok is false, which differs
            // from the null returned when the request fails.
            if (string.IsNullOrEmpty(userToken))
            {
                return new SlackChannelListResponse();
            }
            SlackChannelListResponse response;
            try
            {
                var client = GetClient();
                // The client is shared across calls, so BaseUrl must be set on every call;
                // otherwise the previous call's endpoint would still be on it.
                client.BaseUrl = new Uri(baseURL + "channels.list?");
                var request = new RestRequest(Method.GET);
                request.AddParameter("exclude_archived", true);
                request.AddParameter("token", userToken);
                response = await this.ExecuteAsync<SlackChannelListResponse>(client, request);
            }
            catch
            {
                return null;
            }
            return response;
        }

        public async Task<bool> PostMessage(string channel, string text, string dropUrl)
        {
            if (string.IsNullOrEmpty(userToken))
            {
                return false;
            }
            try
            {
                var client = GetClient();
                client.BaseUrl = new Uri(baseURL + "chat.postMessage?");
                var request = new RestRequest(Method.POST);
                
                request.AddParameter("channel", channel);
                // The message text and the drop URL go out as one text, separated by a blank line.
                request.AddParameter("text", text + "\n\n" + dropUrl);
                request.AddParameter("token", userToken);

                var response = await this.ExecuteAsync<SlackPostMessageResponse>(client, request);
                // A null response throws here and lands in the catch, so it also returns false.
                return response.ok;
            }
            catch
            {
                return false;
            }
        }
    }
}
