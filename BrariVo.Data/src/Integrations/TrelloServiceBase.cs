using BrariVo.Data.Core;
using CommonServiceLocator;
using RestSharp;

namespace BrariVo.Data.Integrations
{
    /// <summary>
    /// Keeps one RestClient for Trello calls and sets a fresh proxy before each use.
    /// </summary>
    public class TrelloServiceBase : ServiceBase
    {
        protected string baseURL = "https://api.trello.com/1/";
        private RestClient client = null;

        public TrelloServiceBase(IBrariVoContextLocator contextLocator) : base(contextLocator)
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
