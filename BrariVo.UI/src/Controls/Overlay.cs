using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace BrariVo.UI.Controls
{
	/// <summary>
	/// Dims the whole screen except the Hole, which the user drags out with the mouse.
	/// SelectionStart gives the press point and SelectionEnd the hole, both in screen pixels.
	/// </summary>
	public class Overlay : FrameworkElement
	{
		// Nearly transparent rather than transparent, so the hole still takes the mouse in a
		// layered window.
		private static readonly Brush HitBrush = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
		private static readonly Brush DimBrush = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
		private static readonly Pen BorderPen = new Pen(Brushes.White, 1);

		private Point? _start;

		public Overlay()
		{
			Width = SystemParameters.VirtualScreenWidth;
			Height = SystemParameters.VirtualScreenHeight;
			Cursor = Cursors.Cross;
		}

		/// <summary>
		/// The selection in this control's coordinates; Rect.Empty while nothing is selected.
		/// </summary>
		public RectangleGeometry Hole { get; } = new RectangleGeometry(Rect.Empty);

		public event EventHandler<EventArgs<Point>> SelectionStart;

		public event EventHandler<EventArgs<Rect>> SelectionEnd;

		/// <summary>
		/// Selects a rectangle given in screen pixels; Rect.Empty clears the selection.
		/// </summary>
		public void ChangeSelectionAbs(Rect rect)
		{
			SetHole(rect.IsEmpty ? Rect.Empty : new Rect(PointFromScreen(rect.TopLeft), PointFromScreen(rect.BottomRight)));
		}

		protected override void OnRender(DrawingContext dc)
		{
			var all = new Rect(0, 0, ActualWidth, ActualHeight);
			dc.DrawRectangle(HitBrush, null, all);
			dc.DrawGeometry(DimBrush, null, new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(all), Hole));
			if (!Hole.Rect.IsEmpty)
			{
				dc.DrawRectangle(null, BorderPen, Hole.Rect);
			}
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			var start = e.GetPosition(this);
			_start = start;
			CaptureMouse();
			SetHole(new Rect(start, start));
			SelectionStart?.Invoke(this, new EventArgs<Point>(PointToScreen(start)));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_start.HasValue)
			{
				SetHole(new Rect(_start.Value, e.GetPosition(this)));
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			if (!_start.HasValue)
			{
				return;
			}
			_start = null;
			ReleaseMouseCapture();
			var hole = Hole.Rect;
			SelectionEnd?.Invoke(this, new EventArgs<Rect>(new Rect(PointToScreen(hole.TopLeft), PointToScreen(hole.BottomRight))));
		}

		private void SetHole(Rect rect)
		{
			Hole.Rect = rect;
			InvalidateVisual();
		}
	}
}
