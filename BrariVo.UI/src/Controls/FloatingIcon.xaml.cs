/*
 * Turns a borderless host window into a draggable icon that accepts file drops and opens a flyout
 * when clicked. Mouse-down saves the window position and starts a drag, and mouse-up moves the
 * window back to that position if its top-left corner lands outside the assigned screen's working
 * area. A click on the image counts as a click only when the window is still at the saved
 * position. It then works out which screen quadrant the icon is in and sends the flyout anchor to
 * the view model. Drops are forwarded to the view model unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BrariVo.Common.Data;
using BrariVo.UI.ViewModels;
using BrariVo.UI.Views;

namespace BrariVo.UI.Controls
{
	/// <summary>
	/// Interaction logic for FloatingIcon.xaml
	/// </summary>
	public partial class FloatingIcon : UserControl
	{
		/// <summary>
		/// Window position in device-independent units, saved at each mouse-down; it is used both
		/// to undo an invalid drag and to tell a click from a drag.
		/// </summary>
		private double lastValidTop;
		private double lastvalidLeft;

		public FloatingIcon()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Must be set before any mouse-up or image click, since both read it without a null check;
		/// its Bounds and WorkingArea are in device pixels, which is why positions are scaled by
		/// DPI before comparison.
		/// </summary>
		public System.Windows.Forms.Screen Screen { get; set; }

		private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Save the position before DragMove, which moves the window for as long as the button
			// is held.
			lastValidTop = ((Window)Parent).Top;
			lastvalidLeft = ((Window)Parent).Left;
			((Window)Parent).DragMove();
		}

		private void Grid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			var top = ((Window)Parent).Top;
			var left = ((Window)Parent).Left;

			// Only the top-left corner is tested; at 150% scaling, Left 100 and Top 200 become the
			// device point (150, 300).
			var dpi = VisualTreeHelper.GetDpi(this);
			if (!Screen.WorkingArea.Contains(new System.Drawing.Point((int)(left * dpi.DpiScaleX), (int)(top * dpi.DpiScaleY))))
			{
				((Window)Parent).Top = lastValidTop;
				((Window)Parent).Left = lastvalidLeft;
			}
		}

		/// <summary>
		/// Null when no DataContext is set; the cast throws if DataContext is some other type.
		/// </summary>
		FloatingIconViewModel ViewModel
		{
			get { return (FloatingIconViewModel)DataContext; }
		}

		private void Image_DragOver(object sender, DragEventArgs e)
		{
			// Advertise Copy so the image accepts the drop and Image_Drop runs.
			e.Effects = DragDropEffects.Copy;
		}

		private void Image_Drop(object sender, DragEventArgs e)
		{
			if (ViewModel != null)
			{
				ViewModel.DropCommand.Execute(e);
			}
		}

		private void Image_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (ViewModel != null)
			{
				var top = ((Window)Parent).Top;
				var left = ((Window)Parent).Left;

				// A window that moved since mouse-down was dragged, so no flyout opens.
				if (top == lastValidTop && left == lastvalidLeft)
				{
					FloatingIconPosition position = new FloatingIconPosition();
					position.Screen = this.Screen;
					Window parent = (Window)Parent;
					var dpi = VisualTreeHelper.GetDpi(this);

					//determine where flyout should be positioned
					if (top * dpi.DpiScaleY - Screen.Bounds.Top < Screen.Bounds.Height / 2)
					{
						if (left * dpi.DpiScaleX - Screen.Bounds.Left < Screen.Bounds.Width / 2)
						{
							position.Point = new Point(left + parent.ActualWidth, top + parent.ActualHeight);
							position.Quadrant = ScreenQuadrant.Top1;
						}
						else
						{
							position.Point = new Point(left, top + parent.ActualHeight);
							position.Quadrant = ScreenQuadrant.Top2;
						}
					}
					else
					{
						if (left * dpi.DpiScaleX - Screen.Bounds.Left < Screen.Bounds.Width / 2)
						{
							position.Point = new Point(left + parent.ActualWidth, top);
							position.Quadrant = ScreenQuadrant.Bottom1;
						}
						else
						{
							position.Point = new Point(left, top);
							position.Quadrant = ScreenQuadrant.Bottom2;
						}
					}

					// The anchor is computed in device-independent units and converted here to
					// device pixels to match Screen coordinates.
					position.Point = new Point(position.Point.X * dpi.DpiScaleX, position.Point.Y * dpi.DpiScaleY);
					this.ViewModel.ShowFlyoutCommand.Execute(position);
				}
			}
		}
	}
}
