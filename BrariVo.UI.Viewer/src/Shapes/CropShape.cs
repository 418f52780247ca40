using BrariVo.UI.Viewer.Adorners;
using BrariVo.UI.Viewer.Tools;
using BrariVo.UI.Viewer.Utilities;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace BrariVo.UI.Viewer.Shapes
{
    /// <summary>
    /// Crop selection: an overlay masks the image, and accepting replaces the main image with the
    /// selected area.
    /// </summary>
    public class CropShape : MainImageEditShapeBase
    {
        public ICommand AcceptCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        private Rect? _area;
        public CropShape(AnnotatingContext context) : base(context)
        {
            AcceptCommand = new RelayCommand(DoAcceptCommand);
            CancelCommand = new RelayCommand(DoCancelCommand);
            // Can be moved and resized after drawing, unlike the pixelate shape.
            this.IsDraggable = this.IsResizable = true;
        }
        public override ToolKey Key
        {
            get
            {
                return ToolKey.Crop;
            }
        }

        public override void Initialize()
        {
            var content = new Grid();
            content.RowDefinitions.Add(new RowDefinition());
            var rect = new System.Windows.Shapes.Rectangle
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                StrokeDashArray = { 5.0 },
                Stroke = new SolidColorBrush(Color.FromRgb(171, 171, 171)),
                StrokeThickness = 1
            };

            Content = content;

            // The overlay is shown as soon as the shape is set up; Discard hides it.
            Context.Overlay.Show(this);
        }
        protected override void OnSelected()
        {
            base.OnSelected();
            //Adorner is on the app level, toolbars are layered under adorners.
            AdornerLayer.GetAdornerLayer(Board).Add(new ExtendedOptionAdorner(_diContainer, this));
        }

        protected override void OnUnselected()
        {
            base.OnUnselected();
            // Losing selection cancels the crop, so a crop is never left pending.
            Discard();
        }

        public override void Discard()
        {
            Context.Overlay.Hide();
            base.Discard();
        }

        public override void OnDragEnd(Rect? area)
        {
            base.OnDragEnd(area);
            _area = area;
            // Selecting the shape at drag end shows its accept/cancel adorner at once.
            Context.Board.CurrentSelection = this;
        }

        public override void Move(Vector delta)
        {
            base.Move(delta);
            // The stored area follows moves so accepting uses the current position.
            _area = new Rect(Start, End);
            Point originPoint = Board.TranslatePoint(new Point(0, 0), Board);
            var boardRect = new Rect(originPoint.X, originPoint.Y, Board.ActualWidth, Board.ActualHeight);
            var shapeRect = new Rect(Board.TranslatePoint(Start, Board), Board.TranslatePoint(End, Board));
            // Inflating by 100 on each side tests whether the toolbar would fit around the shape
            // within the board.
            shapeRect.Inflate(100.0, 100.0);

            var position = ToolbarPosition.Center;
            if (shapeRect.Left < boardRect.Left)
                position |= ToolbarPosition.Right;
            if (shapeRect.Top < boardRect.Top)
                position |= ToolbarPosition.Bottom;
            if (shapeRect.Right > boardRect.Right)
                position |= ToolbarPosition.Left;
            if (shapeRect.Bottom > boardRect.Bottom)
                position |= ToolbarPosition.Top;
        }

        private bool IsNotEmpty(Rect rectToCompare)
        {
            var emptyRect = Rect.Empty;
            return rectToCompare.Equals(emptyRect) == false;
        }

        private Rect Rescale(Rect source)
        {
            return new Rect(source.X / _scale.Current, source.Y / _scale.Current, source.Width / _scale.Current, source.Height / _scale.Current);
        }

        private Point Rescale(Point source)
        {
            return new Point(source.X / _scale.Current, source.Y / _scale.Current);
        }

        /// <summary>
        /// Attempts to crop the selected region and accepts the changes.
        /// </summary>
        public void CropSelection()
        {
            if (_area.HasValue)
            {
                DoAcceptCommand();
            }
        }

        private void DoAcceptCommand()
        {
            // Accepting with no drawn area does nothing.
            if (!_area.HasValue)
            {
                return;
            }

            base.ToMainImageCoords(new Point(_area.Value.Left, _area.Value.Top));

            // Both rectangles are converted to pixel units so they match the bitmap's pixel grid.
            var imageBounds = ToDpiDependent(new Rect(0f, 0f, Context.MainImage.Source.Width, Context.MainImage.Source.Height));

            var scaledArea = ToDpiDependent(new Rect(ToMainImageCoords(_area.Value.TopLeft), ToMainImageCoords(_area.Value.BottomRight)));

            var intersectingBounds = Rect.Intersect(imageBounds, scaledArea);

            var scaledAreaOffset = Rect.Intersect(scaledArea, imageBounds);

            // A selection wholly outside the image discards the crop and leaves the image
            // unchanged.
            if (intersectingBounds.Equals(Rect.Empty))
            {
                Discard();
                return;
            }

            var croppedMainImage = new CroppedBitmap((BitmapSource)Context.MainImage.Source, ToInt32Rect(intersectingBounds));

            // First we render the 'destination' image that the cropped image will be placed in.
            var rtb = new RenderTargetBitmap((int)scaledArea.Width, (int)scaledArea.Height, Context.DpiX, Context.DpiY, PixelFormats.Pbgra32);
            var dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                // Clear the context before we use it.
                dc.DrawRectangle(Brushes.Red, null, new Rect(0f, 0f, scaledArea.Width, scaledArea.Height));

                // We need to first bring the selected areas back to 0, so it's understood as the new origin (0,0) of the image.
                var offset = new Vector(-scaledArea.X, -scaledArea.Y);
                // Shifting both rectangles by the selection origin places the image part at its
                // offset in the new bitmap.
                scaledArea.Offset(offset);
                scaledAreaOffset.Offset(offset);
                dc.DrawRectangle(Brushes.White, null, scaledArea);

                //Here we're drawing the cropped image inside the context that will create our destination image.
                dc.DrawImage(croppedMainImage, new Rect(scaledAreaOffset.X, scaledAreaOffset.Y, croppedMainImage.Width, croppedMainImage.Height));
            }
            rtb.Render(dv);

            //At this point our destination image has a cropped image on the correct section. we need to change the mainImage as the source image for all the rendering of anntotations to work (if we crop after some annotations were made, they would go flying away.)
            Context.MainImage.Source = rtb;
            Context.IsMainImageCropped = true;


            //Cleanup and remove the crop tool
            Discard();
        }

        public override void Created()
        {
        }

        public override void MoveCompleted()
        {
        }

        public override void ResizeCompleted()
        {
        }

        public override void StyleChangeCompleted()
        {
        }

        public override void Deleted()
        {
        }

        private void DoCancelCommand()
        {
            Discard();
        }
    }
}
