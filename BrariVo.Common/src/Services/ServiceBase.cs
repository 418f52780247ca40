/*
 * Base class for the services; it stores the IBrariVoWrapper that subclasses call.
 */
using BrariVo.Common.Communication;

namespace BrariVo.Common.Services
{
    public class ServiceBase
    {
        protected IBrariVoWrapper _brariVoWrapper;

        public ServiceBase(IBrariVoWrapper brariVoWrapper)
        {
            _brariVoWrapper = brariVoWrapper;
        }
    }
}
