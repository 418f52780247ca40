/*
 * Crop tool shape that shows the overlay while active and, when accepted, replaces the main image
 * with the selected region. A drag end stores the selected rectangle and makes this shape the
 * board's current selection. Selecting adds the option adorner, and unselecting or cancelling
 * calls Discard, which hides the overlay. Moving rebuilds the stored rectangle from Start and End.
 * Accepting converts the rectangle to main-image coordinates, copies the overlapping pixels into a
 * new bitmap the size of the selection and sets it as the main image source.
 */
using System;
using BrariVo.Annotate.Adorners;
using BrariVo.Annotate.Properties;
using BrariVo.Annotate.Resizers;
using BrariVo.Annotate.Tools;
using BrariVo.Annotate.Utilities;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Practices.Unity;

namespace BrariVo.Annotate.Shapes
{
    /// <summary>
    /// Crop tool that crops the main image to a drag selection once accepted.
    /// </summary>
    public class CropShape : MainImageEditShapeBase
    {
        /// <summary>
        /// Last selection in board coordinates; null until a drag ends with an area, and both
        /// accept paths do nothing while it is null.
        /// </summary>
        Rect? _area;

        public CropShape(AnnotatingContext context):base(context)
        {
            // IsDraggable and IsResizable are switched back on here after the base constructor
            // turns them off.
            AcceptCommand = new RelayCommand(DoAcceptCommand);
            CancelCommand = new RelayCommand(DoCancelCommand);
            IsDraggable = IsResizable = true;
        }

        public ICommand AcceptCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public override ToolKey Key => ToolKey.Crop;

        public override void Initialize()
        {
            // grid
            var root = new Grid();
            root.RowDefinitions.Add(new RowDefinition());

            // border
            var border = new Rectangle();
            border.HorizontalAlignment = HorizontalAlignment.Stretch;
            border.VerticalAlignment = VerticalAlignment.Stretch;
            border.StrokeDashArray.Add(5);
            border.Stroke = new SolidColorBrush(Color.FromRgb(171,171,171));
            border.StrokeThickness = 1;
            Content = root;

            // Shown here and hidden in Discard; the accept, cancel and unselect paths all end in
            // Discard.
            Context.Overlay.Show(this);
        }

        protected override void OnSelected()
        {
            base.OnSelected();

            // Adds the extended option adorner over the board each time this shape becomes
            // selected.
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(Board);
            adornerLayer.Add(new ExtendedOptionAdorner(_diContainer, this));
        }

        protected override void OnUnselected()
        {
            base.OnUnselected();

            // Losing the selection ends the crop without applying it.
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

            // Stored after the base handling; a null area leaves accept doing nothing.
            _area = area;
            Context.Board.CurrentSelection = this;
        }

        public override void Move(Vector delta)
        {
            base.Move(delta);

            // Keeps the stored area in step with the moved shape, so a later accept uses the new
            // position.
            _area = new Rect(Start, End);

            var toolbarOffset = Board.TranslatePoint(new Point(), Board);
            var boardRect = new Rect(toolbarOffset.X, toolbarOffset.Y, Board.ActualWidth, Board.ActualHeight);

            // determine toolbar position
            var extensionRect = new Rect(Board.TranslatePoint(Start, Board), Board.TranslatePoint(End, Board));
            extensionRect.Inflate(100, 100); // toolbar height, eg assume it has the same height as it is not shown yet

            // Each edge the inflated rectangle crosses adds the flag for the opposite side; e.g.
            // crossing both the left and top board edges gives Center | Right | Bottom.
            ToolbarPosition results = ToolbarPosition.Center;
            if (extensionRect.Left < boardRect.Left)
                results |= ToolbarPosition.Right;
            if (extensionRect.Top < boardRect.Top)
                results |= ToolbarPosition.Bottom;
            if (extensionRect.Right > boardRect.Right)
                results |= ToolbarPosition.Left;
            if (extensionRect.Bottom > boardRect.Bottom)
                results |= ToolbarPosition.Top;
        }

        private bool IsNotEmpty(Rect rectToCompare)
        {
            // Rect.Empty has infinite negative size, so a zero-sized rectangle still counts as not
            // empty here.
            return !rectToCompare.Equals(Rect.Empty);
        }

        Rect Rescale(Rect source)
        {
            // Divides every component by the current scale; e.g. scale 2 turns (100, 40, 60, 20)
            // into (50, 20, 30, 10).
            return new Rect(source.X / _scale.Current, source.Y / _scale.Current, source.Width / _scale.Current, source.Height / _scale.Current);
        }

        Point Rescale(Point source)
        {
            return new Point(source.X / _scale.Current, source.Y / _scale.Current);
        }

        public void CropSelection()
        {
            if(_area.HasValue)
            {
                DoAcceptCommand();
            }
        }

        void DoAcceptCommand()
        {
            if(!_area.HasValue)
            {
                return;
            }

            // get crop area
            var topLeft = new Point(_area.Value.Left, _area.Value.Top);
            ToMainImageCoords(topLeft);

            // main image rect adjusted for DPI
            var mainImage = Context.MainImage.Source;
            // Full image bounds at the origin, in the same DPI-adjusted units as the selection
            // below.
            var mainImageRect = ToDpiDependent(new Rect(0, 0, mainImage.Width, mainImage.Height));

            // new image area adjusted for DPI
            var newImageRect = ToDpiDependent(new Rect(ToMainImageCoords(_area.Value.TopLeft), ToMainImageCoords(_area.Value.BottomRight)));

            // determine area to crop
            var cropArea = Rect.Intersect(mainImageRect, newImageRect);

            // determine location offset on new image
            var cropResult = Rect.Intersect(newImageRect, mainImageRect);

            // Rect.Intersect returns Rect.Empty when the selection misses the image entirely, so
            // nothing is cropped and the tool just closes.
            if (cropArea.Equals(Rect.Empty))
            {
                Discard();
                return;
            }

            // CroppedBitmap needs a whole-pixel Int32Rect, so the overlap is floored first.
            var croppedBitmap = new CroppedBitmap((BitmapSource)Context.MainImage.Source, ToInt32Rect(cropArea));
            // Output size follows the whole selection, not just the overlap, truncated to whole
            // pixels.
            var image = new RenderTargetBitmap((int)newImageRect.Width, (int)newImageRect.Height, Context.DpiX, Context.DpiY, PixelFormats.Pbgra32);

            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext ctx = dv.RenderOpen())
            {
                // red background for any area outside the original image
                ctx.DrawRectangle(Brushes.Red, null, new Rect(0, 0, newImageRect.Width, newImageRect.Height));

                // adjust offset
                var offset = new Vector(-newImageRect.X, -newImageRect.Y);
                // Shifting both rectangles by the selection's negative origin makes drawing start
                // at 0,0; e.g. a selection at (-20, 10) sized 100 by 50 over an image at the
                // origin overlaps at (0, 10, 80, 50), which moves to (20, 0), so the copied pixels
                // land 20 units in from the left.
                newImageRect.Offset(offset);
                cropResult.Offset(offset);

                // white area representing original image
                ctx.DrawRectangle(Brushes.White, null, newImageRect);

                // and finally, cropped image
                ctx.DrawImage(croppedBitmap, new Rect(cropResult.X, cropResult.Y, croppedBitmap.Width, croppedBitmap.Height));
            }

            // Rendering runs after the using block has closed the drawing context, and the result
            // replaces the main image before the tool is discarded.
            image.Render(dv);
            Context.MainImage.Source = image;

            Discard();
        }

        void DoCancelCommand()
        {
            Discard();
        }
    }
}
