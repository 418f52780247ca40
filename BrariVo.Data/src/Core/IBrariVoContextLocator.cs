/*
 * Declares context reads, host lookup and clearing; writes go through SetAsync, since no
 * synchronous Set is declared.
 */
using System.Threading.Tasks;

namespace BrariVo.Data.Core
{
    public interface IBrariVoContextLocator
    {
        Task ClearAsync();
        string GetHostname();
        string GetJwtExchangeHost();
        BrariVoContext Get();
        Task<BrariVoContext> GetAsync();
        Task SetAsync(BrariVoContext context);
    }
}
