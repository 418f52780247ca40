/*
 * Passes the wrapper to ServiceBase and adds no members of its own.
 */
using BrariVo.Common.Communication;

namespace BrariVo.Common.Services
{
    public class GoogleAccountService : ServiceBase, IGoogleAccountService
    {
        public GoogleAccountService(IBrariVoWrapper brariVoWrapper) : base(brariVoWrapper)
        {
        }
    }
}
