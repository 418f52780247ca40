/*
 * Gives Slack services the API base address and one lazily created RestClient per instance, reused
 * unless createNew is true, whose proxy is reloaded from the registered IProxyHelper on every
 * GetClient call.
 */
using BrariVo.Data.Core;
using CommonServiceLocator;
using RestSharp;

namespace BrariVo.Data.Integrations
{
    public class SlackServiceBase : ServiceBase
    {
        protected string baseURL = "https://slack.com/api/";
        private RestClient client = null;

        public SlackServiceBase(IBrariVoContextLocator contextLocator) : base(contextLocator)
        {
        }

        protected override RestClient GetClient(bool createNew = false, string hostName = "")
        {
            if (client == null || createNew)
            {
                client = CreateClient();
            }
            var proxyHelper = ServiceLocator.Current.GetInstance<IProxyHelper>();
            client.Proxy = proxyHelper.Reload();
            return client;
        }
    }
}
