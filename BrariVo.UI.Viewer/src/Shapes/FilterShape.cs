/*
 * Pixelates a dragged region of the main image in place. When a drag ends, the area is mapped into
 * image coordinates, clipped to the image, converted for DPI and passed to Pixelate.Apply. The
 * result replaces the main image source, the context is marked as pixelated, and the shape
 * discards itself.
 */
using BrariVo.UI.Viewer.Filters;
using BrariVo.UI.Viewer.Tools;
using BrariVo.UI.Viewer.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BrariVo.UI.Viewer.Shapes
{
    public class FilterShape : MainImageEditShapeBase
    {
        Image _image;
        private const int PIXEL_SIZE = 12;

        public FilterShape(AnnotatingContext context) : base(context)
        {
            // The shape only marks a region, so it cannot be moved or resized afterwards.
            IsResizable = false;
            IsDraggable = false;
        }

        public override ToolKey Key
        {
            get
            {
                return ToolKey.Filter;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Relies on base.Initialize having set Content to a Grid; the cast throws otherwise.
            var content = (Grid)Content;
            _image = new Image();
            _image.HorizontalAlignment = HorizontalAlignment.Stretch;
            _image.VerticalAlignment = VerticalAlignment.Stretch;
            content.Children.Add(_image);
        }

        public override async void OnDragEnd(Rect? area)
        {
            base.OnDragEnd(area);
            if (area == null)
            {
                return;
            }

            Point ptCropStartPoint = new Point(area.Value.Left, area.Value.Top);

            ptCropStartPoint = ToMainImageCoords(ptCropStartPoint);

            var imageBounds = new Rect(0f, 0f, Context.MainImage.Source.Width, Context.MainImage.Source.Height);
            // Size is divided by the zoom scale to get image units before clipping and pixel conversion.
            var imageArea = new Rect(area.Value.X, area.Value.Y, area.Value.Width / _scale.Current, area.Value.Height / _scale.Current);
            var cropRect = GetCropArea(ptCropStartPoint, imageArea, imageBounds.Width, imageBounds.Height);
            // An empty result means there is nothing to pixelate, so the shape is removed without
            // touching the image.
            if (cropRect.Equals(Rect.Empty))
            {
                Discard();
                return;
            }

                
            cropRect.X = ToDpiXDependent(cropRect.X);
            cropRect.Y = ToDpiYDependent(cropRect.Y);
            cropRect.Width = ToDpiXDependent(cropRect.Width);
            cropRect.Height = ToDpiYDependent(cropRect.Height);
            // The await hands control back to the UI while pixelation runs, and the image is
            // replaced only once it completes.
            var bitmap = await Pixelate.Apply((BitmapSource)Context.MainImage.Source, ToInt32Rect(cropRect), PIXEL_SIZE);
            Context.MainImage.Source = bitmap;
            Context.IsMainImagePixelated = true;
            Discard();
        }
    }
}
