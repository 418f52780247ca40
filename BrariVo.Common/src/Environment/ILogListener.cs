/*
 * Contract for a log listener that starts asynchronously and stops synchronously, with a flag
 * asking for cleanup.
 */
using System.Threading.Tasks;

namespace BrariVo.Common.Environment
{
    public interface ILogListener
    {
        Task Start();

        void Stop(bool cleanup);
    }
}
