/*
 * Keeps the last few incoming events as timestamped strings in a static queue, which is then
 * attached to cache-exception reports.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;

namespace BrariVo.Common.Environment
{
	public class PusherEventQueue
	{
		/// <summary>
		/// Public and mutable; because Enqueue trims in a loop, lowering it drops the oldest
		/// entries until the queue fits.
		/// </summary>
		public static int MaxCapacity = 5;
		public static Queue<string> IncomingEvents = new Queue<string>();
		public static void Enqueue(IIncomingEvent e)
		{
			if (e == null)
			{
				return;
			}
			// With 5 entries and the default capacity, one entry is dequeued before the new one is
			// added, so the count stays at 5.
			while (IncomingEvents.Count >= MaxCapacity)
			{
				IncomingEvents.Dequeue();
			}
			// Local time with milliseconds, followed by the event name, channel and data,
			// separated by spaces.
			string item = DateTime.Now.ToString("[HH:mm:ss.fff] ", CultureInfo.InvariantCulture) + e.EventName + " " + e.Channel + " " + e.Data;
			IncomingEvents.Enqueue(item);
		}
	}
}
