/*
 * Connection contract for a push-event channel that raises EventReceived for each incoming event
 * and reports whether it is connected.
 */
using BrariVo.Common.Environment;
using System;
using System.Threading.Tasks;

namespace BrariVo.Common.Communication
{
	public interface IPusherWrapper : IDisposable
	{
		event EventHandler<IIncomingEvent> EventReceived;

		bool IsConnected { get; }

		Task<bool> Connect();

		Task Disconnect();
	}
}
