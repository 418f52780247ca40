/*
 * Keeps the auth and JWT tokens in the settings store and chooses the service and token-exchange
 * hosts. Get and GetAsync build a context from the stored tokens, while SetAsync and ClearAsync
 * change both tokens and then save. The hosts come from a BrariVoHost environment variable when it
 * is set, and otherwise from the staging flag.
 */
using BrariVo.Common.Configuration;
using BrariVo.Data.Core;
using System;
using System.Threading.Tasks;
using System.Security.Principal;

namespace BrariVo.Common.Communication
{
    public class SettingsContextLocator : IBrariVoContextLocator
    {
        private ISettingsProvider _settings;

        public SettingsContextLocator(ISettingsProvider settings)
        {
            _settings = settings;
        }

        public Task ClearAsync()
        {
            // Both tokens are cleared before a single save, so the stored pair is written
            // together.
            _settings.AuthToken = null;
            _settings.JWTToken = null;
            return _settings.SaveAsync();
        }

        public BrariVoContext Get()
        {
            return new BrariVoContext(_settings.AuthToken, _settings.JWTToken);
        }

        public Task<BrariVoContext> GetAsync()
        {
            return Task.FromResult(Get());
        }

        public string GetHostname()
        {
            // A BrariVoHost variable (user level, else process level) overrides the built-in hosts
            // and the staging flag.
            var environmentVariable = GetHostVariable();
            if (string.IsNullOrWhiteSpace(environmentVariable))
            {
                if (_settings.UseStagingEnvironment)
                    return "https://app.staging.example/";
                else
                    return "https://app.production.example/";
            }
            // The variable must hold an absolute URI, or the Uri constructor throws. The result is
            // normalized, so a bare host gets a trailing slash.
            return new Uri(environmentVariable).ToString();
        }

        internal static string GetHostVariable(string name = "BrariVoHost")
        {
            // The user-level value wins. The process environment is read only when no user-level
            // variable exists.
            return System.Environment.GetEnvironmentVariable(name, EnvironmentVariableTarget.User)
                ?? System.Environment.GetEnvironmentVariable(name);
        }

        public string GetJwtExchangeHost()
        {
            // With BrariVoHost set, the exchange is at "graphql" under that host.
            var host = GetHostVariable();
            // Relative resolution drops the host's last path segment unless the path ends in a
            // slash. A host with path /api gives /graphql at the root, while /api/ gives
            // /api/graphql.
            if (!string.IsNullOrWhiteSpace(host))
                return new Uri(new Uri(host), "graphql").ToString();
            if (_settings.UseStagingEnvironment)
                return "http://auth.staging.example/graphql";
            else
                return "http://auth.production.example/graphql";
        }

        public Task SetAsync(BrariVoContext context)
        {
            // Writes both tokens from context and then saves. A null context throws before
            // anything changes.
            _settings.AuthToken = context.Token;
            _settings.JWTToken = context.JWTToken;
            return _settings.SaveAsync();
        }
    }
}
