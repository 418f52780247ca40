/*
 * Contract for a screen-area selector: show, hide, freeze, close and dispose, plus events raised
 * when a selection starts at a point and when a rectangle is chosen.
 */
using System;
using System.Windows;

namespace BrariVo.UI.ViewModels
{
	public abstract class AreaSelectorBase : IDisposable
	{
		public abstract void Show();
		public abstract void Close();
		public abstract void Hide();
		public abstract void Freeze();

		public event EventHandler<Rect> AreaSelected;
		public event EventHandler<Point> AreaSelectionStarted;

		/// <summary>
		/// Virtual so a subclass can act before or instead of raising AreaSelected.
		/// </summary>
		protected virtual void OnAreaSelected(Rect rect)
		{
			AreaSelected?.Invoke(this, rect);
		}

		protected void OnAreaSelectionStarted(Point p)
		{
			AreaSelectionStarted?.Invoke(this, p);
		}

		public CWorkingContext Context { get; set; }

		public abstract void Dispose();
	}
}
