/*
 * System-wide mouse move, up and down events, with Subscribe, Unsubscribe and an EventsEnabled
 * switch.
 */
using System;
using System.Drawing;

namespace BrariVo.Common.Environment
{
	public interface IGlobalMouseListener : IDisposable
	{
		event EventHandler<Point> MouseMove;

		event EventHandler<Point> MouseUp;

		event EventHandler<Point> MouseDown;

		void Subscribe();

		void Unsubscribe();

		bool EventsEnabled { get; set; }
	}
}
