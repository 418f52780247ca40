/*
 * Signs a user in and builds the full user object. Password sign-in uses digest authentication
 * with a cookie container, and token sign-in adds the given token to the client. Both go through
 * GetUserAsync, which fetches the account, token, plan, teams, abilities, action bar, one limit
 * message and achievements on the same client. A JWT is then obtained, and the token pair is
 * stored through the context locator. SignOut clears that stored pair.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using BrariVo.Data.Core;
using BrariVo.Data.Exceptions;
using ZalbeVo;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Web;

namespace BrariVo.Data.Services
{
    public class AuthorizationService : ServiceBase
    {
        IBrariVoContextLocator _contextLocator;
        public AuthorizationService(IBrariVoContextLocator contextLocator)
            : base(contextLocator)
        {
            _contextLocator = contextLocator;
        }

        /// <summary>
        /// Shared by every instance and used only to pick which limit message is returned.
        /// </summary>
        static readonly Random _r = new Random();

        public async Task<BrariVoUser> AuthorizeAsync(string email, string password)
        {
            var client = GetClient(true);
            client.Authenticator = new DigestAuthenticator(email.ToLower().TrimStart().TrimEnd(), password.TrimStart().TrimEnd());
            // A fresh cookie container lets cookies set by the server during sign-in be sent on
            // the later calls made with this client.
            client.CookieContainer = new CookieContainer();
            var user  =  await GetUserAsync(client);
            JWTServiceBase service = new JWTServiceBase(_contextLocator);
            // The JWT request needs the token that GetUserAsync just fetched, so it must come
            // after that call, and the context is stored only once both are known.
            user.JWTToken = await service.GetToken(user.Token);
            await _contextLocator.SetAsync(new BrariVoContext() { Token = user.Token , JWTToken = user.JWTToken});
            return user;
        }

        public async Task<BrariVoUser> AuthorizeWithTokenAsync(string email, string token, string jwtToken)
        {
            var client = GetClient(true);
            AddAuthToken(client, token);

            var user =  await GetUserAsync(client);
            // A JWT passed in is reused as is; only a null or empty one causes a new one to be
            // requested.
            if (string.IsNullOrEmpty(jwtToken))
            {
                JWTServiceBase service = new JWTServiceBase(_contextLocator);
                user.JWTToken = await service.GetToken(user.Token);
            }
            else {
                user.JWTToken = jwtToken;
            }
            await _contextLocator.SetAsync(new BrariVoContext() { Token = user.Token, JWTToken = user.JWTToken });
            return user;
        }

        public async Task<string> GetSSOUrl(string email, string host)
        {
            var client = CreateClient(host);
            // The email is URL-encoded, so characters such as + or & don't break the query string.
            var request = CreateRequest("v2/saml_redirect?email=" + HttpUtility.UrlEncode(email), Method.GET);
            string url = await ExecuteAsync<string>(client, request, "url");
            // A null, empty or whitespace result is reported as access denied rather than
            // returned.
            if (string.IsNullOrWhiteSpace(url))
                throw new BrariVoAccessDeniedException();
            return url;
        }

        /// <summary>
        /// For billing modifications - where we have a plan but no username or password
        /// </summary>
        public async Task<BrariVoUser> GetPlanModification(string token)
        {
            var client = GetClient(true);
            AddAuthToken(client, token);

            var user = await ExecuteAsync<BrariVoUser>(client, "account");
            var plan = await GetPlanAsync(client);
            user.Plan = plan;
            var teams = await GetTeamsAsync(client);
            user.Teams = teams;
            var abilities = await GetAbilitiesAsync(client);
            user.Abilities = abilities;
            var actionBar = await GetActionBarAsync(client);
            user.ActionBar = actionBar;
            var limitMessages = await GetRandomLimitMessage(client);
            user.LimitMessages = limitMessages;
            var achievements = await GetAchievementsAsync(client);
            user.Achievements = achievements;
            // Unlike GetUserAsync, this path fetches no token and leaves the socket channel as
            // returned; the caller's token becomes the user's token.
            user.Token = token;
            JWTServiceBase service = new JWTServiceBase(_contextLocator);
            user.JWTToken = await service.GetToken(user.Token);
            await _contextLocator.SetAsync(new BrariVoContext() { Token = token, JWTToken = user.JWTToken});
            return user;
        }

        async Task<BrariVoUser> GetUserAsync(RestClient client)
        {
            var user = await ExecuteAsync<BrariVoUser>(client, "account");
            // The channel name comes from the account ID, e.g. ID 42 gives "private-user_42".
            // Socket and Channels must be present in the account response.
            user.Socket.Channels.user = $"private-user_{user.ID}";
            await GetPlanAsync(client);
            var token = await GetTokenAsync(client);
            user.Token = token;
            var plan = await GetPlanAsync(client);
            user.Plan = plan;
            var teams = await GetTeamsAsync(client);
            user.Teams = teams;
            var abilities = await GetAbilitiesAsync(client);
            user.Abilities = abilities;
            var actionBar = await GetActionBarAsync(client);
            user.ActionBar = actionBar;
            var limitMessages = await GetRandomLimitMessage(client);
            user.LimitMessages = limitMessages;
            var achievements = await GetAchievementsAsync(client);
            user.Achievements = achievements;
            return user;
        }

        Task<string> GetTokenAsync(RestClient client)
        {
            return ExecuteAsync<string>(client, "v2/user/token", Method.GET, null, "token");
        }

        Task<BrariVoPlan> GetPlanAsync(RestClient client)
        {
            return ExecuteAsync<BrariVoPlan>(client, "plan");
        }

        Task<List<BrariVoTeam>> GetTeamsAsync(RestClient client)
        {
            return ExecuteAsync<List<BrariVoTeam>>(client, "teams", Method.GET, null, "teams");
        }

        Task<BrariVoUserAbilities> GetAbilitiesAsync(RestClient client)
        {
            return ExecuteAsync<BrariVoUserAbilities>(client, "v2/user/abilities", Method.GET, null, "abilities");
        }

        Task<BrariVoActionBar> GetActionBarAsync(RestClient client)
        {
            return ExecuteAsync<BrariVoActionBar>(client, "v2/action_bar");
        }

        /// <summary>
        /// Returns one randomly chosen container, not the list, so user.LimitMessages holds at most
        /// one message.
        /// </summary>
        async Task<BrariVoMessageContainer> GetRandomLimitMessage(RestClient client)
        {
            var results = await ExecuteAsync<List<BrariVoMessageContainer>>(client, "messages/limits");
            var numLimitMessages = results.Count;
            // Next's upper bound is exclusive, so the index is in 0..Count-1. An empty list gives
            // no message.
            if (numLimitMessages == 0)
                return null;
            var limitMessageIndex = _r.Next(0, numLimitMessages);
            return results[limitMessageIndex];
        }

        Task<BrariVoAchievements> GetAchievementsAsync(RestClient client)
        {
            return ExecuteAsync<BrariVoAchievements>(client, "v2/achievements");
        }

        /// <summary>
        /// Only clears the stored context; no request is sent to the server.
        /// </summary>
        public Task SignOut()
        {
            return _contextLocator.ClearAsync();
        }
    }
}
