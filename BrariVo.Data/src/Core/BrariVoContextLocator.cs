/*
 * Keeps one context in a static field, so every locator instance shares the same session. The
 * async methods do the same reads and writes as the synchronous ones and return already-completed
 * tasks. GetHostname reads the BrariVoHost environment variable on each call.
 */
using System.Threading.Tasks;

namespace BrariVo.Data.Core
{
    public class BrariVoContextLocator : IBrariVoContextLocator
    {
        #region Methods

        public BrariVoContextLocator()
        {
        }

        /// <summary>
        /// Static, so Set on one instance is seen by Get on any other. Null until Set or SetAsync
        /// runs, and again after Clear.
        /// </summary>
        private static BrariVoContext _context;

        public BrariVoContext Get()
        {
            return _context;
        }

        public string GetHostname()
        {
            string hostname = System.Environment.GetEnvironmentVariable("BrariVoHost");
            // An unset or whitespace-only BrariVoHost variable falls back to the built-in host.
            if (string.IsNullOrWhiteSpace(hostname))
            {
                return "https://my.filehost.example/";
            }

            return hostname;
        }
        /// <summary>
        /// Fixed address; unlike GetHostname, no environment variable can override it.
        /// </summary>
        public string GetJwtExchangeHost()
        {
            return "https://graph.filehost.example/graphql";
        }

        public void Set(BrariVoContext context)
        {
            _context = context;
        }

        public void Clear()
        {
            _context = null;
        }

        public Task ClearAsync()
        {
            Clear();
            // The bool result is only there to make a completed task.
            return Task.FromResult(true);
        }

        public Task<BrariVoContext> GetAsync()
        {
            return Task.FromResult(_context);
        }

        public Task SetAsync(BrariVoContext context)
        {
            _context = context;
            return Task.FromResult(true);
        }

        #endregion
    }
}
