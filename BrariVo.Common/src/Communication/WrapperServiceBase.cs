/*
 * Base class that stores the IBrariVoWrapper its subclasses call.
 */
namespace BrariVo.Common.Communication
{
    public abstract class WrapperServiceBase
    {
        protected IBrariVoWrapper _wrapper;

        public WrapperServiceBase(IBrariVoWrapper wrapper)
        {
            _wrapper = wrapper;
        }
    }
}
