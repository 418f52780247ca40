using RestSharp;
using RestSharp.Authenticators;

namespace BrariVo.Data.Core
{
    /// <summary>
    /// Signs requests in with a user name and password. RestSharp's NtlmAuthenticator sets them as
    /// the request credentials, and the web request then answers the server's Digest (or Basic)
    /// challenge with them.
    /// </summary>
    public class DigestAuthenticator : IAuthenticator
    {
        private readonly NtlmAuthenticator _credentials;

        public DigestAuthenticator(string username, string password)
        {
            _credentials = new NtlmAuthenticator(username, password);
        }

        public void Authenticate(IRestClient client, IRestRequest request)
        {
            _credentials.Authenticate(client, request);
        }
    }
}
