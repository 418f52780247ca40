/*
 * Contract for pinning to or unpinning from the taskbar, chosen by the pin flag.
 */
namespace BrariVo.Common.Environment
{
    public interface IPinToTaskbar
    {
        void PinToTaskbar(bool pin);
    }
}
