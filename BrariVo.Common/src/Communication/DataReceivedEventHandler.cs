/*
 * Declares the handler signature for events that carry DataReceivedEventArgs.
 */
namespace BrariVo.Common.Communication
{
	public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);
}
