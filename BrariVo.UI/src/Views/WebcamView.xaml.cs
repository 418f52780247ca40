/*
 * Lets the user drag a webcam preview border around a canvas and, on release, animates it to the
 * nearest corner with a 20-unit margin, recording that corner in the view model's Position. Other
 * methods resize the preview, switch it between a full-canvas mode and a square thumbnail, and
 * fade it in or out. Moves and resizes run through two storyboards, movementSb and modeChangeSb,
 * whose animations are rebuilt on each call. Drag handlers are detached while one of them plays
 * and reattached by its Completed handler, so a drag cannot fight an animation. The completion
 * handlers write the animated values back as local values, because stopping a storyboard removes
 * its animated values.
 */
using AForge.Video.DirectShow;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for WebcamView.xaml
    /// </summary>
    public partial class WebcamView : UserControl
    {
        /// <summary>
        /// True from left-button down until left-button up on the border; MouseMove ignores the
        /// pointer while it is false, so hovering without pressing never moves the preview.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// Casts DataContext on every access, so it throws InvalidCastException when the
        /// DataContext is of another type and gives null when it is unset.
        /// </summary>
        public WebcamViewModel ViewModel => (WebcamViewModel)DataContext;

        public WebcamView()
        {
            InitializeComponent();

            // Drag handlers start attached. Later calls to AddDragHandlers and RemoveDragHandlers
            // are kept paired so each handler is subscribed only once.
            this.AddDragHandlers();

            // The completion handlers are attached once here. The storyboards themselves are
            // reused, and only their Children are replaced per call.
            this.movementSb.Completed += new EventHandler(this.Movement_Completed);
            this.modeChangeSb.Completed += new EventHandler(this.ModeChangeSb_Completed);
        }

        private void AddDragHandlers()
        {
            webcamBorder.MouseLeftButtonDown += new MouseButtonEventHandler(this.webcamBorder_MouseLeftButtonDown);
            webcamBorder.MouseLeftButtonUp += new MouseButtonEventHandler(this.webcamBorder_MouseLeftButtonUp);
            webcamBorder.MouseMove += new MouseEventHandler(this.webcamBorder_MouseMove);
        }

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegates compare equal by
        /// target and method.
        /// </summary>
        private void RemoveDragHandlers()
        {
            webcamBorder.MouseLeftButtonDown -= new MouseButtonEventHandler(this.webcamBorder_MouseLeftButtonDown);
            webcamBorder.MouseLeftButtonUp -= new MouseButtonEventHandler(this.webcamBorder_MouseLeftButtonUp);
            webcamBorder.MouseMove -= new MouseEventHandler(this.webcamBorder_MouseMove);
        }

        private void webcamBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isDragging = true;
            // Capturing the mouse keeps MouseMove and MouseLeftButtonUp coming to the border even
            // if the pointer leaves it during a fast drag, so the release is not lost.
            webcamBorder.CaptureMouse();
        }

        private void webcamBorder_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDragging)
                return;

            // Centers the border on the pointer in canvas coordinates. For example, with a 200x150
            // border and the pointer at (400, 300), Left becomes 300 and Top becomes 225.
            var point = e.GetPosition(canvas);
            Canvas.SetLeft(webcamBorder, point.X - webcamBorder.ActualWidth / 2);
            Canvas.SetTop(webcamBorder, point.Y - webcamBorder.ActualHeight / 2);
        }

        private void webcamBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            webcamBorder.ReleaseMouseCapture();
            _isDragging = false;

            // Every drop ends in a snap to a corner, so the preview never rests where it was
            // released.
            this.RelocateThumbWithAnimation();
        }


        #region animations

        /// <summary>
        /// Shared by corner snapping and resizing. Its Completed handler, Movement_Completed,
        /// commits the final position and reattaches the drag handlers.
        /// </summary>
        Storyboard movementSb = new Storyboard();
        /// <summary>
        /// Used by the full-screen and thumbnail switches. ModeChangeSb_Completed commits the final
        /// size and position.
        /// </summary>
        Storyboard modeChangeSb = new Storyboard();
        /// <summary>
        /// Holds the opacity fades. They are begun with webcamBorder as the containing object.
        /// </summary>
        Storyboard fadeSb = new Storyboard();

        /// <summary>
        /// Measures from the border's center to each canvas corner and animates the border to the
        /// strictly closest corner, leaving a 20-unit margin from both edges.
        /// </summary>
        public void RelocateThumbWithAnimation()
        {
            // TranslatePoint gives the border's rendered top-left in canvas coordinates. Adding
            // half the actual size turns it into the center used for the distances.
            Point buttonCoordinates = webcamBorder.TranslatePoint(new Point(0, 0), canvas);
            buttonCoordinates.X += webcamBorder.ActualWidth / 2;
            buttonCoordinates.Y += webcamBorder.ActualHeight / 2;

            Point topLeft = new Point(0, 0);
            Point topRight = new Point(this.canvas.ActualWidth, 0);
            Point bottomLeft = new Point(0, this.canvas.ActualHeight);
            Point bottomRight = new Point(this.canvas.ActualWidth, this.canvas.ActualHeight);
            Point center = new Point(this.canvas.ActualWidth / 2, this.canvas.ActualHeight / 2);

            Vector distToTopLeft = Point.Subtract(topLeft, buttonCoordinates);
            Vector distToTopRight = Point.Subtract(topRight, buttonCoordinates);
            Vector distToBottomLeft = Point.Subtract(bottomLeft, buttonCoordinates);
            Vector distToBottomRight = Point.Subtract(bottomRight, buttonCoordinates);
            Vector distToCenter = Point.Subtract(center, buttonCoordinates);

            // Clearing drops the previous call's animations, so only the new target values play.
            movementSb.Children.Clear();

            // Each branch requires its corner to be strictly nearer than the other three. For
            // example, on an 800x600 canvas with the center at (100, 500), the distances are about
            // 510, 860, 141 and 707 for top-left, top-right, bottom-left and bottom-right, so
            // bottom-left wins.
            if (distToTopLeft.Length < distToTopRight.Length &&
                    distToTopLeft.Length < distToBottomLeft.Length &&
                    distToTopLeft.Length < distToBottomRight.Length)
            {
                // The duration in milliseconds equals the center-to-corner distance, so a corner
                // 141 units away takes 141 ms. The animation has only a To value, so it starts
                // from the current Canvas.Top.
                DoubleAnimation myDoubleAnimation = new DoubleAnimation(20, new Duration(TimeSpan.FromMilliseconds(distToTopLeft.Length)));
                Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Top)"));
                movementSb.Children.Add(myDoubleAnimation);

                myDoubleAnimation = new DoubleAnimation(20, new Duration(TimeSpan.FromMilliseconds(distToTopLeft.Length)));
                Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Left)"));
                movementSb.Children.Add(myDoubleAnimation);

                // The chosen corner is stored so that RelocateThumbWithNoAnimation, the resize and
                // the thumbnail switch place the border at the same corner.
                this.ViewModel.Position = Position.TopLeft;
            }
            else if (distToTopRight.Length < distToTopLeft.Length &&
                    distToTopRight.Length < distToBottomLeft.Length &&
                    distToTopRight.Length < distToBottomRight.Length)
            {
                DoubleAnimation myDoubleAnimation = new DoubleAnimation(20, new Duration(TimeSpan.FromMilliseconds(distToTopRight.Length)));
                Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Top)"));
                movementSb.Children.Add(myDoubleAnimation);

                // The right-side Left is the canvas width minus the border width minus the margin,
                // for example 800 - 200 - 20 = 580.
                myDoubleAnimation = new DoubleAnimation(this.canvas.ActualWidth - this.webcamBorder.ActualWidth - 20, new Duration(TimeSpan.FromMilliseconds(distToTopRight.Length)));
                Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Left)"));
                movementSb.Children.Add(myDoubleAnimation);

                this.ViewModel.Position = Position.TopRight;
            }
            else if (distToBottomLeft.Length < distToTopLeft.Length &&
                    distToBottomLeft.Length < distToTopRight.Length &&
                    distToBottomLeft.Length < distToBottomRight.Length)
            {
                // The bottom-side Top is the canvas height minus the border height minus the
                // margin, for example 600 - 150 - 20 = 430.
                DoubleAnimation myDoubleAnimation = new DoubleAnimation(this.canvas.ActualHeight - this.webcamBorder.ActualHeight - 20, new Duration(TimeSpan.FromMilliseconds(distToBottomLeft.Length)));
                Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Top)"));
                movementSb.Children.Add(myDoubleAnimation);

                myDoubleAnimation = new DoubleAnimation(20, new Duration(TimeSpan.FromMilliseconds(distToBottomLeft.Length)));
                Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Left)"));
                movementSb.Children.Add(myDoubleAnimation);

                this.ViewModel.Position = Position.BottomLeft;
            }
            else if (distToBottomRight.Length < distToTopLeft.Length &&
                    distToBottomRight.Length < distToTopRight.Length &&
                    distToBottomRight.Length < distToBottomLeft.Length)
            {
                DoubleAnimation myDoubleAnimation = new DoubleAnimation(this.canvas.ActualHeight - this.webcamBorder.ActualHeight - 20, new Duration(TimeSpan.FromMilliseconds(distToBottomRight.Length)));
                Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Top)"));
                movementSb.Children.Add(myDoubleAnimation);

                myDoubleAnimation = new DoubleAnimation(this.canvas.ActualWidth - this.webcamBorder.ActualWidth - 20, new Duration(TimeSpan.FromMilliseconds(distToBottomRight.Length)));
                Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Left)"));
                movementSb.Children.Add(myDoubleAnimation);

                this.ViewModel.Position = Position.BottomRight;
            }

            // Dragging stays off until Movement_Completed runs, so a press during the snap cannot
            // grab a moving target.
            RemoveDragHandlers();
            movementSb.Begin();
        }

        /// <summary>
        /// Reads the final rendered position and stores it as local Canvas.Left/Top values before
        /// stopping the storyboard. Stopping removes the animated values, so without this step the
        /// border would fall back to where the drag left it.
        /// </summary>
        void Movement_Completed(object sender, EventArgs e)
        {
            var point = webcamBorder.TranslatePoint(new Point(0, 0), canvas);
            Canvas.SetLeft(webcamBorder, point.X);
            Canvas.SetTop(webcamBorder, point.Y);
            movementSb.Stop();

            AddDragHandlers();
        }

        /// <summary>
        /// Puts the border at its stored corner at once, with no animation. When IsMaximized is
        /// true, it instead sizes the view model to fill the canvas and leaves the position
        /// unchanged.
        /// </summary>
        public void RelocateThumbWithNoAnimation()
        {
            if (ViewModel.IsMaximized)
            {
                ViewModel.WebCamHeight = this.canvas.ActualHeight;
                ViewModel.WebCamWidth = this.canvas.ActualWidth;
                return;
            }

            // If Position matches none of the cases, left and top stay 0 and the border lands at
            // the canvas origin with no margin.
            double left = 0;
            double top = 0;

            switch (this.ViewModel.Position)
            {
                case Position.TopLeft:
                    {
                        left = 20;
                        top = 20;

                        break;
                    }
                case Position.TopRight:
                    {
                        left = this.canvas.ActualWidth - this.webcamBorder.ActualWidth - 20;
                        top = 20;

                        break;
                    }
                case Position.BottomLeft:
                    {
                        left = 20;
                        top = this.canvas.ActualHeight - this.webcamBorder.ActualHeight - 20;

                        break;
                    }
                case Position.BottomRight:
                    {
                        left = this.canvas.ActualWidth - this.webcamBorder.ActualWidth - 20;
                        top = this.canvas.ActualHeight - this.webcamBorder.ActualHeight - 20;

                        break;
                    }
            }

            Canvas.SetLeft(webcamBorder, left);
            Canvas.SetTop(webcamBorder, top);
        }

        /// <summary>
        /// Stores the new thumbnail size first. It then animates the width and height to newSize
        /// over 500 ms while moving the border so it keeps its corner and 20-unit margin.
        /// </summary>
        public void ModifyThumbSizeWithAnimation(double newSize)
        {
            this.ViewModel.WebCamThumbnailSize = newSize;

            double left = 0;
            double top = 0;

            switch (ViewModel.Position)
            {
                case Position.TopLeft:
                    {
                        left = 20;
                        top = 20;

                        break;
                    }
                case Position.TopRight:
                    {
                        // Corner targets use newSize rather than the current size, so the end
                        // point fits the new box. For example, bottom-right on an 800x600 canvas
                        // with newSize 160 ends at (620, 420).
                        left = this.canvas.ActualWidth - newSize - 20;
                        top = 20;

                        break;
                    }
                case Position.BottomLeft:
                    {
                        left = 20;
                        top = this.canvas.ActualHeight - newSize - 20;

                        break;
                    }
                case Position.BottomRight:
                    {
                        left = this.canvas.ActualWidth - newSize - 20;
                        top = this.canvas.ActualHeight - newSize - 20;

                        break;
                    }
            }

            // The start values come from the rendered position, so the animation begins where the
            // border is now.
            Point thumbCanvasPos = this.webcamBorder.TranslatePoint(new Point(0, 0), this.canvas);
            Point newThumbCanvasPos = new Point(left, top);
            Vector dist = Point.Subtract(thumbCanvasPos, newThumbCanvasPos);

            // The height animation also starts from ActualWidth. In thumbnail mode,
            // ModeChangeSb_Completed sets both the height and the width to WebCamThumbnailSize, so
            // the two values match.
            double width = this.webcamBorder.ActualWidth;

            this.movementSb.Children.Clear();

            DoubleAnimation myDoubleAnimation = new DoubleAnimation(width, newSize, new Duration(TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Border.Height)"));
            this.movementSb.Children.Add(myDoubleAnimation);

            myDoubleAnimation = new DoubleAnimation(width, newSize, new Duration(TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Border.Width)"));
            this.movementSb.Children.Add(myDoubleAnimation);

            myDoubleAnimation = new DoubleAnimation(thumbCanvasPos.X, newThumbCanvasPos.X, new Duration(TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Left)"));
            this.movementSb.Children.Add(myDoubleAnimation);

            myDoubleAnimation = new DoubleAnimation(thumbCanvasPos.Y, newThumbCanvasPos.Y, new Duration(TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Top)"));
            this.movementSb.Children.Add(myDoubleAnimation);

            // This runs on movementSb, so Movement_Completed also handles the end of a resize by
            // committing the position and reattaching the drag handlers.
            RemoveDragHandlers();

            movementSb.Begin();
        }

        /// <summary>
        /// Grows the border from its current box to cover the whole canvas at (0, 0) over 500 ms.
        /// If IsMaximized is true when the animation ends, ModeChangeSb_Completed commits the
        /// full-canvas size and keeps dragging off.
        /// </summary>
        public void ChangeToFullScreenMode()
        {
            Point thumbCanvasPos = this.webcamBorder.TranslatePoint(new Point(0, 0), this.canvas);

            double width = this.webcamBorder.ActualWidth;
            this.modeChangeSb.Children.Clear();
            DoubleAnimation myDoubleAnimation = new DoubleAnimation(width, this.canvas.ActualHeight, new Duration(TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Border.Height)"));
            this.modeChangeSb.Children.Add(myDoubleAnimation);

            myDoubleAnimation = new DoubleAnimation(width, this.canvas.ActualWidth, new Duration(TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Border.Width)"));
            this.modeChangeSb.Children.Add(myDoubleAnimation);

            myDoubleAnimation = new DoubleAnimation(thumbCanvasPos.X, 0, new Duration(TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Left)"));
            this.modeChangeSb.Children.Add(myDoubleAnimation);

            myDoubleAnimation = new DoubleAnimation(thumbCanvasPos.Y, 0, new Duration(TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Top)"));
            this.modeChangeSb.Children.Add(myDoubleAnimation);

            RemoveDragHandlers();

            modeChangeSb.Begin();
        }

        /// <summary>
        /// Sets the corner radius to the thumbnail size, then animates the border back to a square
        /// of WebCamThumbnailSize at the stored corner over 500 ms.
        /// </summary>
        public void ChangeToThumbnailMode()
        {
            ViewModel.WebCamRadius = this.ViewModel.WebCamThumbnailSize;

            double left = 0;
            double top = 0;

            switch (ViewModel.Position)
            {
                case Position.TopLeft:
                    {
                        left = 20;
                        top = 20;

                        break;
                    }
                case Position.TopRight:
                    {
                        left = this.canvas.ActualWidth - this.ViewModel.WebCamThumbnailSize - 10;
                        top = 20;

                        break;
                    }
                case Position.BottomLeft:
                    {
                        left = 20;
                        top = this.canvas.ActualHeight - this.ViewModel.WebCamThumbnailSize - 20;

                        break;
                    }
                case Position.BottomRight:
                    {
                        left = this.canvas.ActualWidth - this.ViewModel.WebCamThumbnailSize - 10;
                        top = this.canvas.ActualHeight - this.ViewModel.WebCamThumbnailSize - 20;

                        break;
                    }
            }

            Point thumbCanvasPos = this.webcamBorder.TranslatePoint(new Point(0, 0), this.canvas);
            Point newThumbCanvasPos = new Point(left, top);
            Vector dist = Point.Subtract(thumbCanvasPos, newThumbCanvasPos);

            double width = this.webcamBorder.ActualWidth;

            // Rebuilt on each call, so leftover full-screen animations never play alongside the
            // thumbnail ones.
            this.modeChangeSb.Children.Clear();

            DoubleAnimation myDoubleAnimation = new DoubleAnimation(width, this.ViewModel.WebCamThumbnailSize, new Duration(TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Border.Height)"));
            this.modeChangeSb.Children.Add(myDoubleAnimation);

            myDoubleAnimation = new DoubleAnimation(width, this.ViewModel.WebCamThumbnailSize, new Duration(TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Border.Width)"));
            this.modeChangeSb.Children.Add(myDoubleAnimation);

            myDoubleAnimation = new DoubleAnimation(thumbCanvasPos.X, newThumbCanvasPos.X, new Duration(TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Left)"));
            this.modeChangeSb.Children.Add(myDoubleAnimation);

            myDoubleAnimation = new DoubleAnimation(thumbCanvasPos.Y, newThumbCanvasPos.Y, new Duration(TimeSpan.FromMilliseconds(500)));
            Storyboard.SetTarget(myDoubleAnimation, this.webcamBorder);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Top)"));
            this.modeChangeSb.Children.Add(myDoubleAnimation);

            RemoveDragHandlers();

            modeChangeSb.Begin();
        }

        /// <summary>
        /// In maximized mode this pins the border to (0, 0), sizes it to the canvas through the
        /// view model, sets the radius to 0 and leaves dragging off. Otherwise it keeps the
        /// rendered position, restores the square thumbnail size and reattaches dragging.
        /// </summary>
        void ModeChangeSb_Completed(object sender, EventArgs e)
        {
            this.modeChangeSb.Stop();

            if (ViewModel.IsMaximized)
            {
                Canvas.SetLeft(webcamBorder, 0);
                Canvas.SetTop(webcamBorder, 0);
                ViewModel.WebCamHeight = this.canvas.ActualHeight;
                ViewModel.WebCamWidth = this.canvas.ActualWidth;
                ViewModel.WebCamRadius = 0;
                RemoveDragHandlers();
            }
            else
            {
                var point = webcamBorder.TranslatePoint(new Point(0, 0), canvas);
                Canvas.SetLeft(webcamBorder, point.X);
                Canvas.SetTop(webcamBorder, point.Y);
                ViewModel.WebCamHeight = this.ViewModel.WebCamThumbnailSize;
                ViewModel.WebCamWidth = this.ViewModel.WebCamThumbnailSize;
                AddDragHandlers();
            }
        }

        /// <summary>
        /// Animates Opacity from 0 to 1 over 600 ms. The target is set by name and resolved when
        /// Begin is called with webcamBorder.
        /// </summary>
        public void FadeInWebCam()
        {
            TimeSpan duration = TimeSpan.FromMilliseconds(600);

            DoubleAnimation da = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = new Duration(duration),
                BeginTime = TimeSpan.FromSeconds(0)
            };

            Storyboard.SetTargetName(da, webcamBorder.Name);
            Storyboard.SetTargetProperty(da, new PropertyPath("Opacity", 1));
            fadeSb.Children.Add(da);
            fadeSb.Begin(webcamBorder);
        }

        /// <summary>
        /// The reverse fade, taking Opacity from 1 to 0 over 600 ms, with the target resolved the
        /// same way as in FadeInWebCam.
        /// </summary>
        public void FadeOutWebCam()
        {
            TimeSpan duration = TimeSpan.FromMilliseconds(600);

            DoubleAnimation da = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = new Duration(duration),
                BeginTime = TimeSpan.FromSeconds(0)
            };

            Storyboard.SetTargetName(da, webcamBorder.Name);
            Storyboard.SetTargetProperty(da, new PropertyPath("Opacity", 0));
            fadeSb.Children.Add(da);
            fadeSb.Begin(webcamBorder);
        }

        private void FadeSb_Completed(object sender, EventArgs e)
        {
            this.fadeSb.Stop();
        }

        #endregion
    }
}
