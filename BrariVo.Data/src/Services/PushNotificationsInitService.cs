/*
 * Fetches push settings for a host and token. It GETs drops/stream, reads the name/value pairs at
 * collection.items[0].data, and copies the api_key, auth_url, app_id and channel entries into a
 * PusherConfiguration.
 */
using BrariVo.Data.Core;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVo.Data.Services {
    public class PushNotificationsInitService : ServiceBase {
        IBrariVoContextLocator _contextLocator;

        public PushNotificationsInitService(IBrariVoContextLocator contextLocator)
            : base(contextLocator) {
            _contextLocator = contextLocator;
        }

        public async Task<PusherConfiguration> GetPusherConfiguration(string host, string token) {
            var client = CreateClient(host);
            var request = CreateRequest("drops/stream?token=" + token, Method.GET);
            
            var d = await ExecuteAsync<List<Datum>>(client, request, "collection.items[0].data");
            // A null result throws here. If one of the four names is missing, Find returns null
            // and reading .value throws NullReferenceException.
            if (d == null) throw new Exception("Could not retrieve Pusher Configuration");
            

            // Names are matched with case-sensitive Equals; when a name appears twice, Find takes
            // the first.
            return new PusherConfiguration() {
                ApiKey = d.Find((x) => x.name.Equals("api_key")).value,
                AuthorizationUrl = d.Find((x) => x.name.Equals("auth_url")).value,
                AppId = d.Find((x) => x.name.Equals("app_id")).value,
                Channel = d.Find((x) => x.name.Equals("channel")).value

            };
        }
    }

    /// <summary>
    /// One name/value pair from the response; both are strings, so numeric settings arrive as text.
    /// </summary>
    public class Datum {
        public string name { get; set; }
        public string value { get; set; }
    }

    public class PusherConfiguration {
        public string AuthorizationUrl { get; set; }
        public string ApiKey { get; set; }
        public string AppId { get; set; }
        public string Channel { get; set; }
    }
}
