/*
 * Code-behind for the board that shows the main image and the annotation shapes. When its
 * DataContext, an AnnotateBoardViewModel, is set, it subscribes to scale and image-loaded events
 * and builds an AnnotatingContext for the drawing board. Zoom is applied as a LayoutTransform on
 * the shape container, and a zoom, a container resize or a successful image load recenters the
 * scroll viewer. Ctrl plus wheel zooms while a plain wheel scrolls vertically, and the context
 * menu drives undo and redo on the view model's history.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BrariVo.UI.Viewer.Controls;
using BrariVo.UI.Viewer.History;
using BrariVo.UI.Viewer.Utilities;
using BrariVo.UI.Viewer.ViewModels;
using BrariVo.UI.Viewer.Services;
using Unity;
using BrariVo.UI.Viewer.Shapes;

namespace BrariVo.UI.Viewer.Views
{
    /// <summary>
    /// Interaction logic for ImageBoardView.xaml
    /// </summary>
    public partial class AnnotateBoardView : UserControl
    {
        public AnnotateBoardView()
        {
            InitializeComponent();
		    this.DataContextChanged += AnnotateBoard_DataContextChanged;
            this.Loaded += AnnotateBoardView_Loaded;
        }

        private void AnnotateBoardView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Wires the board to the view model as soon as it is assigned: events first, then the
        /// current scale, then a drawing context over the shape container, drawing board, main
        /// image and scale service.
        /// </summary>
        private void AnnotateBoard_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
			ViewModel.ScaleChanged += ViewModel_ScaleChanged;
	        ViewModel.MainImageLoaded += ViewModel_MainImageLoaded;
            ApplyScale(ViewModel.Scale.Current);
            DrawingBoard.Context =
                new AnnotatingContext(ViewModel.DIContainer, ShapeContainer, DrawingBoard, MainImage,ViewModel.Scale, ViewModel.StyleService);
            // The dimming overlay is shown only while its service is visible.
            Overlay.DataContext = DrawingBoard.Context.Overlay;
        }

	    private void ViewModel_MainImageLoaded(object sender, System.Windows.Media.ImageSource e)
	    {
		    if (e != null)
		    {
                // A loaded image changes the scrollable extent, so the view is recentered on it.
                CenterScroll();
		    }
			else
		    {
				//if the main image source is not available
			    //notify that property has changed so that 
			    //the main image pickup logic can take over
				MainImage.Source = null;
				UpdateLayout();
		    }

		    // One-shot handler: it detaches itself after the first notification, so later image
		    // loads do not reach it.
		    ViewModel.MainImageLoaded -= ViewModel_MainImageLoaded;
	    }

		/// <summary>
		/// Direct cast, valid only while DataContext is an AnnotateBoardViewModel.
		/// </summary>
		public AnnotateBoardViewModel ViewModel => (AnnotateBoardViewModel)DataContext;

        private void ViewModel_ScaleChanged(object sender, OldNewEventArgs<double, double> e)
        {
            ApplyScale(e.NewValue);
        }

        /// <summary>
        /// A new ScaleTransform with equal X and Y is set as the LayoutTransform, so layout and
        /// scroll extents follow the zoom; UpdateLayout forces that layout pass at once.
        /// </summary>
        public void ApplyScale(double newScale)
        {
            var scale = new ScaleTransform();
            ShapeContainer.LayoutTransform = scale;
            scale.ScaleY = scale.ScaleX = newScale;
            CenterScroll();
            UpdateLayout();
        }


        private void Board_MouseWheel(object sender, MouseWheelEventArgs e)
        {
	        // Only the left Ctrl key counts here; a positive delta zooms in, and a zero or
	        // negative delta zooms out.
	        if (!Keyboard.IsKeyDown(Key.LeftCtrl)) return;
	        if (e.Delta > 0)
		        ViewModel.ZoomIn();
	        else
		        ViewModel.ZoomOut();
        }

        /// <summary>
        /// Depth-first search of the visual tree for the first T whose parent is an ItemsPresenter;
        /// returns default(T) when none is found.
        /// </summary>
        private T FindItemsPanel<T>(Visual visual)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                var child = VisualTreeHelper.GetChild(visual, i) as Visual;

                if (child != null)
                {
                    if (child is T && VisualTreeHelper.GetParent(child) is ItemsPresenter)
                        return (T)(object)child;
                    else
                    {
                        var result = FindItemsPanel<T>(child);
                        if (result != null)
                            return result;
                    }
                }
            }

            return default(T);
        }


        private void ScrollBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scroll = (ScrollViewer)sender; //your scrollpanel  

            // Taken here, before ScrollViewer's own wheel handling: with Ctrl held the wheel zooms instead.
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                Board_MouseWheel(sender, e);
                e.Handled = true;
                return;
            }

            // Scrolls by the raw wheel delta, so a standard notch of 120 moves the offset by 120;
            // a positive delta scrolls up.
            scroll.ScrollToVerticalOffset(scroll.VerticalOffset - e.Delta);
            e.Handled = true;
        }
        

        private void ShapeContainer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var size = e.PreviousSize;
            if (size.IsEmpty) return;

	        // Worked example: width growing from 800 to 1000 at zoom 2 gives xDiff 400, so each
	        // shape below moves by -200 horizontally.
	        double xDiff = e.NewSize.Width - e.PreviousSize.Width;
	        double yDiff = e.NewSize.Height - e.PreviousSize.Height;

	        if (ViewModel != null)
	        {
				xDiff *= ViewModel.Scale.Current;
				yDiff *= ViewModel.Scale.Current;
			}

	        // ToList snapshots the children before any are moved; each shape shifts by minus half
	        // the scaled growth.
	        foreach (var child in ShapeContainer.Children.OfType<ShapeBox>().ToList())
	        {
		        child.Move(-(new System.Windows.Vector(xDiff, yDiff) / 2));
	        }
	        // While BoardSaver renders (zoom set to 1), the image sits in the container: it moves with the shapes.
	        if (MainImage.Parent == ShapeContainer)
	        {
		        // The image shifts by plus half the unscaled growth on each axis.
		        Canvas.SetLeft(MainImage, Canvas.GetLeft(MainImage) + (e.NewSize.Width - size.Width) / 2);
		        Canvas.SetTop(MainImage, Canvas.GetTop(MainImage) + (e.NewSize.Height - size.Height) / 2);
	        }
            CenterScroll();
        }

        private void CenterScroll()
        {
            // Centers both axes by scrolling to half of each scrollable extent.
            ScrollBox.ScrollToVerticalOffset(ScrollBox.ScrollableHeight / 2);
            ScrollBox.ScrollToHorizontalOffset(ScrollBox.ScrollableWidth / 2);
        }

        //UNDO
        private async void Undo_Click(object sender, RoutedEventArgs e)
        {
            var action = sender as MenuItem;
            // Tracking is awaited before Undo runs, so the history changes only after tracking
            // completes; redo keeps the same order.
            await ViewModel.TrackUndo(BrariVo.Common.UserInterface.Tracking.CampaignMedium.none);
            ViewModel.History.Undo();
        }

        //REDO
        private async void Redo_Click(object sender, RoutedEventArgs e)
        {
            var action = sender as MenuItem;
            await ViewModel.TrackRedo(BrariVo.Common.UserInterface.Tracking.CampaignMedium.none);
            ViewModel.History.Redo();
        }

        //CONTEXT MENU OPENED
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Refreshed each time the menu opens, so the items reflect the history at that moment.
            UndoMenuItem.IsEnabled = ViewModel.History.CanUndo;
            RedoMenuItem.IsEnabled = ViewModel.History.CanRedo;
        }


		private void MainImage_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Unlike the scroll handler, either Control key passes this check.
			if ((Keyboard.Modifiers & ModifierKeys.Control) == 0) return;
			var max = ViewModel.Scale.Maximum;
			var min = ViewModel.Scale.Minimum;
			var current = ViewModel.Scale.Current;

			// The zoom range is split into 19 steps, e.g. min 0.1 and max 4 give steps of about
			// 0.205; the result is clamped to the range, and a zero delta reapplies the unchanged
			// scale.
			var increments = (max - min) / 19;

			if (e.Delta > 0)
			{
				current += increments;
				if (current > max)
					current = max;
			} else if (e.Delta < 0)
			{
				current -= increments;
				if (current < min)
					current = min;
			}


			// Stores the new zoom, then applies it to the container at once.
			ViewModel.Scale.Current = current;
            ApplyScale(current);
		}

	}
}
