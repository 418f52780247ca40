/*
 * Renders the annotation surface, meaning the main image with the shapes over it, into a bitmap at
 * the image's own DPI or shrunk to a thumbnail, and can convert that render into a System.Drawing
 * image. GetRender moves the main image out of its Grid into the shape container, clears the
 * container's layout transform and sets the shared scale to 1. It then lays everything out again,
 * reads the descendant bounds and paints the container through a VisualBrush into a
 * RenderTargetBitmap. Afterwards it puts the image, the transform and the scale back, so the
 * on-screen view ends as it began.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BrariVo.UI.Viewer.Utilities;
using SWM = System.Windows.Media;
using SD = System.Drawing;
using System.Drawing.Imaging;

namespace BrariVo.UI.Viewer.Utilities
{
    public class BoardSaver
    {
        /// <summary>
        /// GetRender is called without resizing, so its result is a RenderTargetBitmap and the
        /// as-cast to BitmapSource returns it.
        /// </summary>
        public SD.Image GetBitmap(AnnotatingContext context)
        {
            return BitmapFromSource(GetRender(context) as BitmapSource);
        }

        public ImageSource GetRender(AnnotatingContext context, bool resizeForThumbnail = false)
        {
            // Remove main image from its parent
            // We want to remove the container contents back to the main image only to avoid saving all the toolbox UI.
            var containerPosition = context.MainImage.TranslatePoint(new Point(), context.Container);
            // The direct cast requires the image's parent to be a Grid; any other parent throws an
            // InvalidCastException.
            Grid parent = (Grid)context.MainImage.Parent;
            parent.Children.Remove(context.MainImage);

            // Kept so it can be put back after rendering; clearing it makes the render use
            // unscaled coordinates.
            var layout = context.Container.LayoutTransform;
            context.Container.LayoutTransform = null;


            // Readd main image back as the first element
            context.Container.Children.Insert(0, context.MainImage);
            // Canvas attached properties place the image at the offset found earlier, so the
            // shapes stay where they were over it.
            Canvas.SetLeft(context.MainImage, containerPosition.X);
            Canvas.SetTop(context.MainImage, containerPosition.Y);

            // Saved and set to 1 so the bitmap is made at natural size, then restored after
            // rendering.
            var scale = context.Scale.Current;
            context.Scale.Current = 1;

            // UpdateLayout followed by an explicit measure and arrange applies the cleared
            // transform, the reset scale and the moved image before the bounds are read.
            context.Container.UpdateLayout();
            EnsureMeasuredAndArranged(context.Container);


            // The descendant bounds cover every visual in the container and may start at a nonzero
            // X or Y, and that origin becomes the Viewbox origin.
            Rect size = GetSize(context);

            var bitmap = RenderContent(context, size);

            // Write data back
            context.Container.Children.Remove(context.MainImage);
            // Put back at index 0 so the image is again the bottom child of its Grid.
            parent.Children.Insert(0, context.MainImage);

            context.Container.LayoutTransform = layout;
            context.Scale.Current = scale;

            if (resizeForThumbnail)
            {
                // The longer side becomes 120 and the other side keeps the aspect ratio. Bounds of
                // 800 by 400 give 120 by 60, and 300 by 600 give 60 by 120. Square bounds take the
                // else branch and give 120 by 120.
                double width = 0;
                double height = 0;
                if (size.Width > size.Height)
                {
                    width = 120;
                    height = size.Height / (size.Width / 120);
                }
                else
                {
                    height = 120;
                    width = size.Width / (size.Height / 120);
                }

                return this.CreateResizedImage(bitmap, (int)width, (int)height);
            }
            else
            {
                return bitmap;
            }
        }

        //This creates the thumbnail for the current draft. it resizes the big image, 96px, to a smaller thumbnail square
        public ImageSource CreateResizedImage(ImageSource source, int width, int height)
        {
            // The image is drawn into a DrawingVisual and rendered at a fixed 96 DPI, so the pixel
            // size equals the requested width and height.
            var rect = new Rect(0, 0, width, height);

            var drawingVisual = new SWM.DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawImage(source, rect);
            }

            var resizedImage = new RenderTargetBitmap(
                (int)rect.Width, (int)rect.Height,
                96, 96,
                PixelFormats.Default
            );

            resizedImage.Render(drawingVisual);

            return resizedImage;
        }

        private Rect GetSize(AnnotatingContext context)
        {
            Rect size = VisualTreeHelper.GetDescendantBounds(context.Container);

            return size;
        }

        private Transform ResetTransform(AnnotatingContext context)
        {
            var container = context.Container;
            var backgroundImage = context.MainImage;

            var layoutTransform = container.LayoutTransform;

            container.LayoutTransform = null;
            container.Background = null;
            backgroundImage.LayoutTransform = null;

            context.Board.SelectionService.CurrentSelection = null;

            EnsureMeasuredAndArranged(container);
            EnsureMeasuredAndArranged(backgroundImage);

            return layoutTransform;
        }

        /// <summary>
        /// Measures and arranges the element at its current render size, so it is laid out again
        /// without its size changing.
        /// </summary>
        private void EnsureMeasuredAndArranged(UIElement element)
        {
            element.Measure(element.RenderSize);
            element.Arrange(new Rect(element.RenderSize));
        }

        /// <summary>
        /// The pixel size is the DIP size scaled by DPI over 96. Bounds 960 wide at 144 DPI give
        /// 960 / (96 / 144) = 1440 pixels, and at 96 DPI pixels and DIPs match. Pbgra32 keeps
        /// transparency.
        /// </summary>
        private RenderTargetBitmap CreateBitmap(Rect size, Image img)
        {
            //Get the dpi from the image source.
            var imgSource = (BitmapSource)img.Source;

            var renderTargetBitmap = new RenderTargetBitmap(
                                        (int)(size.Width / (96d / imgSource.DpiX)),
                                        (int)(size.Height / (96d / imgSource.DpiY)),
                                        imgSource.DpiX,
                                        imgSource.DpiY,
                                        PixelFormats.Pbgra32
                                    );

            return renderTargetBitmap;
        }

        private RenderTargetBitmap RenderContent(AnnotatingContext context, Rect size)
        {
            var renderTargetBitmap = CreateBitmap(size, context.MainImage);

            //Setting up rendering parameters.
            RenderContent(renderTargetBitmap, context, size);

            return renderTargetBitmap;
        }

        private void RenderContent(RenderTargetBitmap bitmap, AnnotatingContext context, Rect size)
        {
            // The background is drawn first so the content brush lies over it, and the bitmap
            // renders the visual only after the using block closes the drawing context.
            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                RenderContentBackground(bitmap, drawingContext, size);
                RenderContent(bitmap, drawingContext, context, size);
            }

            bitmap.Render(drawingVisual);
        }

        private void RenderContent(RenderTargetBitmap bitmap, DrawingContext drawingContext, AnnotatingContext context, Rect size)
        {
            // Stretch None with top-left alignment keeps the content unscaled and anchored to the
            // Viewbox corner. Absolute units make the Viewbox use the container's own coordinates,
            // starting at the bounds origin.
            var visualBrush = new VisualBrush(context.Container)
            {
                Stretch = Stretch.None,

                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Top,

                //fix for wrongly setting dpi for large resolution saves.
                                                                                            //bitmap.DpiX seems 100% is 1x, 125% is 1.25x, 150% is 1.5x.
                                                                                            //We change this to 96 since its the default for WPF and the # we calculated will be relative to the normal 1080p DPI
                Viewbox = new Rect(size.X, size.Y,       size.Width / (96d / bitmap.DpiX), size.Height / (96d / bitmap.DpiY)),
                ViewboxUnits = BrushMappingMode.Absolute
            };

            drawingContext.DrawRectangle(visualBrush, null, new Rect(0, 0,
                                                                       size.Width,
                                                                       size.Height));
        }

        /// <summary>
        /// Fills the DPI-scaled area with a transparent brush beneath the content.
        /// </summary>
        private void RenderContentBackground(RenderTargetBitmap bitmap, DrawingContext drawingContext, Rect size)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(
                                                                               0,
                                                                               0,
                                                                               size.Width / (96d / bitmap.DpiX),
                                                                               size.Height / (96d / bitmap.DpiY)));
        }

        public SD.Image BitmapFromSource(BitmapSource bitmapsource)
        {
            //convert image format
            var src = new FormatConvertedBitmap();
            // BeginInit and EndInit apply the source and the target format together, and Bgra32
            // gives four bytes per pixel to match the 32-bit target.
            src.BeginInit();
            src.Source = bitmapsource;
            src.DestinationFormat = PixelFormats.Bgra32;
            src.EndInit();

            //copy to bitmap
            SD.Bitmap bitmap = new SD.Bitmap(src.PixelWidth, src.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            BitmapData data = bitmap.LockBits(new SD.Rectangle(SD.Point.Empty, bitmap.Size), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // Int32Rect.Empty copies the whole image into a buffer of rows times stride, which is
            // the full locked area.
            src.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);

            bitmap.UnlockBits(data);

            return bitmap;
        }
    }
}
