using RestSharp;

namespace BrariVo.Data.Core
{
    /// <summary>
    /// Base class for all BrariVo services. This should be used whenever an token based authentication is required
    /// </summary>
    public abstract class AuthorizedServiceBase : ServiceBase
    {
        public AuthorizedServiceBase(IBrariVoContextLocator contextLocator) : base(contextLocator)
        {
        }

        /// <summary>
        /// Retrieves the <see cref="RestClient" /> used for querying remote hosts. If the client object is null or createNew is true it creates a new <see cref="RestClient" />
        /// </summary>
        /// <param name="createNew">Should a new objected be created, even if there's no new client</param>
        /// <returns>Preconfigured <see cref="RestClient" /></returns>
        protected override RestClient GetClient(bool createNew = false, string hostName = "")
        {
            // The hostName argument is dropped, so authorized services always use the locator's
            // host.
            var c = base.GetClient(createNew, "");

            // Get returns null until a context is set, which makes ctx.Token throw here.
            BrariVoContext ctx = _contextLocator.Get();

            // Setting the token as default parameter. Possible source of issues in the future
            AddAuthToken(c, ctx.Token);      

            // The header is re-added on every call, so a token changed in the context takes effect
            // on the next request.
            return c;
        }
    }
}
