/*
 * Renders the annotated board, the image plus its shapes, into a GDI+ bitmap at the image's own
 * resolution. GetBitmap moves the main image from its parent grid into the shape container for a
 * while, clears the zoom transform and scale, and forces layout. It then renders the container's
 * visual bounds and puts the image and zoom back. Drawing goes through a DrawingVisual painted
 * with a VisualBrush of the container, sized by the ratio of 96 to the source DPI. The result is
 * converted to Bgra32 and copied into a System.Drawing bitmap.
 */
using BrariVo.Annotate.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BrariVo.Annotate.Utilities
{
    public class BoardSaver
    {                
        /// <summary>
        /// WPF units are 1/96 inch, so dividing a size by 96/dpi gives pixels at the source DPI;
        /// for example, 960 units at 192 DPI is 960 / 0.5 = 1920 pixels.
        /// </summary>
        private const double DPI_WIN = 96d;

        public System.Drawing.Image GetBitmap(AnnotatingContext context)
        {
            // The offset must be read before the image leaves its parent. It is then applied as
            // Canvas Left and Top, so the image keeps the same place among the shapes.
            Point imageOffset = context.MainImage.TranslatePoint(new Point(), context.Container);
            // Assumes the image sits directly in a Grid; any other parent makes this cast throw.
            Grid imageParent = (Grid)context.MainImage.Parent;
            imageParent.Children.Remove(context.MainImage);

            var oldTransform = context.Container.LayoutTransform;
            var oldScale = context.Scale.Current;
            context.Container.LayoutTransform = null;
            // Index 0 puts the image first among the container's children, so it is drawn beneath
            // the shapes.
            context.Container.Children.Insert(0, context.MainImage);

            Canvas.SetLeft(context.MainImage, imageOffset.X);
            Canvas.SetTop(context.MainImage, imageOffset.Y);

            // Scale 1 gives actual size, and layout is forced afterwards so the bounds reflect the
            // unzoomed state before they are measured.
            context.Scale.Current = 1.0d;
            context.Container.UpdateLayout();
            EnsureMeasuredAndArranged(context.Container);

            // Descendant bounds cover every visible child, so a shape reaching past the image
            // enlarges the output, and a negative X or Y carries into the viewbox.
            Rect viewbox = GetSize(context);
            RenderTargetBitmap bitmap = RenderContent(context, viewbox);

            // Restore state
            context.Container.Children.Remove(context.MainImage);
            // Index 0 returns the image to the bottom of its grid, under the grid's other
            // children.
            imageParent.Children.Insert(0, context.MainImage);

            context.Scale.Current = oldScale;
            context.Container.LayoutTransform = oldTransform;
            return BitmapFromSource(bitmap);
        }

        private Rect GetSize(AnnotatingContext context)
        {
            Rect max = VisualTreeHelper.GetDescendantBounds(context.Container);            
            return max;
        }

        private Transform ResetTransform(AnnotatingContext context)
        {
            ShapeContainer boardContainer = context.Container;
            Image mainImage = context.MainImage;
            Transform currentTransform = boardContainer.LayoutTransform;

            boardContainer.LayoutTransform = null;
            boardContainer.Background = null;
            mainImage.LayoutTransform = null;
            context.Board.SelectionService.CurrentSelection = null;

            EnsureMeasuredAndArranged(boardContainer);
            EnsureMeasuredAndArranged(mainImage);

            return currentTransform;
        }

        /// <summary>
        /// Re-measures and re-arranges at the current rendered size, refreshing layout without
        /// changing dimensions.
        /// </summary>
        private void EnsureMeasuredAndArranged(UIElement element)
        {
            element.Measure(element.RenderSize);
            element.Arrange(new Rect(element.RenderSize));
        }

        /// <summary>
        /// * One problem with using RenderTargetBitmap with 96 DPI is loss of image quality.            
        /// using the device independent resolution with 96 DPI
        /// that is, you are rendering it at an arbitrarily low resolution.
        /// </summary>
        /// <param name="size"></param>        
        private RenderTargetBitmap CreateBitmap(Rect size, Image img)
        {            
            // Example: a 300 DPI image with a 960 by 540 unit viewbox gives 960/(96/300) = 3000 by
            // 540/(96/300) = 1687 pixels after truncation, tagged 300 DPI so the physical size
            // matches.
            var source = (BitmapSource)img.Source;
            return new RenderTargetBitmap(
                (int)(size.Width / (DPI_WIN / source.DpiX)),
                (int)(size.Height / (DPI_WIN / source.DpiY)),
                source.DpiX,
                source.DpiY,
                PixelFormats.Pbgra32);
        }

        /// <summary>
        /// Creates the target bitmap and draws into it; the three RenderContent overloads chain
        /// from bitmap to visual to drawing context.
        /// </summary>
        private RenderTargetBitmap RenderContent(AnnotatingContext context, Rect size)
        {
            RenderTargetBitmap bitmap = CreateBitmap(size, context.MainImage);
            RenderContent(bitmap, context, size);
            return bitmap;
        }
        
        private void RenderContent(RenderTargetBitmap bitmap, AnnotatingContext context, Rect size)
        {
            // The visual's content is committed only when disposal closes the drawing context, so
            // Render must come after the using block.
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                RenderContentBackground(bitmap, dc, size);
                RenderContent(bitmap, dc, context, size);
            }

            bitmap.Render(dv);
        }

        private void RenderContent(RenderTargetBitmap bitmap, DrawingContext drawingContext, AnnotatingContext context, Rect size)
        {
            // With Stretch None, top-left alignment and an absolute viewbox, the brush shows the
            // container region that starts at the bounds' X and Y. That region is not scaled, and
            // its width and height use the same unit-to-pixel factor as the bitmap.
            VisualBrush vb = new VisualBrush(context.Container)
            {
                Stretch = Stretch.None,
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Top,
                Viewbox = new Rect(size.X, size.Y, size.Width / (DPI_WIN / bitmap.DpiX), size.Height / (DPI_WIN / bitmap.DpiY)),
                ViewboxUnits = BrushMappingMode.Absolute
            };

            drawingContext.DrawRectangle(vb, null, new Rect(0, 0, size.Width, size.Height));                        
        }

        private void RenderContentBackground(RenderTargetBitmap bitmap, DrawingContext drawingContext, Rect size)
        {
            // A transparent fill changes no pixels; it only gives the drawing extent from the
            // origin.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, size.Width / (DPI_WIN / bitmap.DpiX), size.Height / (DPI_WIN / bitmap.DpiX)));
        }

        public System.Drawing.Image BitmapFromSource(BitmapSource bitmapsource)
        {
            FormatConvertedBitmap convertedBitmap = new FormatConvertedBitmap();
            convertedBitmap.BeginInit();
            convertedBitmap.Source = bitmapsource;
            // Bgra32 on the WPF side gives four bytes per pixel, in the same byte order GDI+ uses
            // for 32-bit ARGB.
            convertedBitmap.DestinationFormat = PixelFormats.Bgra32;
            convertedBitmap.EndInit();

            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap
                    (convertedBitmap.PixelWidth, convertedBitmap.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmap.Size),
                System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // Int32Rect.Empty copies the whole image, and the buffer size is the locked height
            // times its stride.
            convertedBitmap.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
            bitmap.UnlockBits(data);
            return bitmap;
        }        
    }
}
