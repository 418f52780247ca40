/*
 * System-wide key up and down events, with a settable list of keys to block.
 */
using System;
using System.Windows.Input;

namespace BrariVo.Common.Environment
{
	public interface IGlobalKeyboardListener : IDisposable
	{
		event EventHandler<EventArgs<Key>> KeyUp;

		event EventHandler<EventArgs<Key>> KeyDown;

		Key[] BlockedKeys { get; set; }
	}
}
