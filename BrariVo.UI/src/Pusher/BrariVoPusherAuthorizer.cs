/*
 * Authorizes private-channel subscriptions for the PurePusher client. It sends the socket and
 * channel as query parameters in a POST to the configured authorization endpoint, adds an optional
 * token header, and returns the raw reply text for the client to use.
 */
using System;
using System.IO;
using System.Net;
using PurePusher.Interfaces;

namespace BrariVo.UI.Pusher
{
    public class BrariVoPusherAuthorizer : IAuthorizer
    {
        private string _authPoint;
        private string _token;

        public BrariVoPusherAuthorizer(string authPoint, string token)
        {
            _authPoint = authPoint;
            _token = token;
        }

        public string Authorize(string channelName, string socketId)
        {
            var response = string.Empty;
            var request = WebRequest.CreateHttp(
                requestUriString: $"{_authPoint}&socket_id={socketId}&channel_name={channelName}");
            request.Method = "POST";
            request.Accept = "application/json";
            request.ContentType = "application/x-www-form-urlencoded";

            if (!string.IsNullOrEmpty(value: _token))
            {
                request.Headers.Set(name: "Authorization", value: $"Token token=\"{_token}\"");
            }

            try
            {
                using (var responseStream = request.GetResponse().GetResponseStream())
                {
                    using (var streamReader = new StreamReader(stream: responseStream))
                    {
                        response = streamReader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex) { 
                // Any failure, including an HTTP error status, is printed to the console and not
                // rethrown. Authorize then returns the empty string it started with.
                System.Console.WriteLine(value: ex);
            }
            
            return response;
        }
    }
}
