/*
 * Pixelation tool: once a drag ends, the selected area is converted to main-image coordinates,
 * clipped to the image, converted to DPI-dependent pixels and passed to Pixelate.Apply. The result
 * replaces the main image, and then the shape is discarded. The shape cannot be dragged or
 * resized, and its content adds an Image above the dashed border from the base Initialize.
 */
using BrariVo.Annotate.Filters;
using BrariVo.Annotate.Properties;
using BrariVo.Annotate.Tools;
using BrariVo.Annotate.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BrariVo.Annotate.Shapes
{
    public class FilterShape : MainImageEditShapeBase
    {
        Image _image;
        /// <summary>
        /// Passed to Pixelate.Apply as its pixel size.
        /// </summary>
        const int PIXEL_SIZE = 10;

        public FilterShape(AnnotatingContext context) : base (context)
        {
            IsResizable = false;
            IsDraggable = false;
        }

        public override ToolKey Key => ToolKey.Filter;

        public override void Initialize()
        {
            base.Initialize();

            // The base Initialize sets Content to a Grid, so this cast depends on that call
            // running first.
            Grid root = (Grid)Content;

            _image = new Image();
            _image.HorizontalAlignment = HorizontalAlignment.Stretch;
            _image.VerticalAlignment = VerticalAlignment.Stretch;

            root.Children.Add(_image);
        }

        public override async void OnDragEnd(Rect? area)
        {
            base.OnDragEnd(area);

            // if no area defined, return
            if (!area.HasValue)
            {
                return;
            }

            var topLeft = new Point(area.Value.Left, area.Value.Top);
            topLeft = ToMainImageCoords(topLeft);

            var mainImage = Context.MainImage.Source;
            // Only the width and height of the second argument are read, each divided by the
            // scale; e.g. 200 by 100 at scale 2 becomes 100 by 50 starting at topLeft.
            var cropArea = GetCropArea(topLeft, new Rect(area.Value.X, area.Value.Y, area.Value.Width / _scale.Current, area.Value.Height / _scale.Current), mainImage.Width, mainImage.Height);
            // No overlap with the image yields Rect.Empty, so the tool closes without filtering.
            if (cropArea.Equals(Rect.Empty))
            {
                Discard();
                return;
            }

            // adjust offsets
            cropArea.X = ToDpiXDependent(cropArea.X);
            cropArea.Y = ToDpiYDependent(cropArea.Y);
            cropArea.Width = ToDpiXDependent(cropArea.Width);
            cropArea.Height = ToDpiYDependent(cropArea.Height);

            // apply filter
            var pixelatedImageArea = await Pixelate.Apply((BitmapSource)Context.MainImage.Source, ToInt32Rect(cropArea), PIXEL_SIZE);
            Context.MainImage.Source = pixelatedImageArea;
            Discard();
        }
    }
}
