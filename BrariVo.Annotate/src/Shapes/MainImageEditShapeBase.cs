/*
 * Base for tools that edit the main image through a rectangular selection. It turns off dragging
 * and resizing, and Initialize makes a Grid holding a dashed grey border the content. Its helpers
 * floor rectangles to pixel rects, clip a selection against image bounds, and translate points
 * between board and main-image coordinates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using BrariVo.Annotate.Resizers;
using BrariVo.Annotate.Utilities;

namespace BrariVo.Annotate.Shapes
{
    public abstract class MainImageEditShapeBase : RectangleShapeBase
    {
        protected Grid _root;
        protected Rectangle _border;

        public MainImageEditShapeBase(AnnotatingContext context):base(context)
        {
            IsResizable = false;
            IsDraggable = false;
        }

        public override void Initialize()
        {
            _root = new Grid();
            _border = new Rectangle();
            _border.HorizontalAlignment = HorizontalAlignment.Stretch;
            _border.VerticalAlignment = VerticalAlignment.Stretch;
            _border.StrokeDashArray.Add(5);
            _border.Stroke = new SolidColorBrush(Color.FromRgb(171, 171, 171));
            _border.StrokeThickness = 1;

            _root.Children.Add(_border);

            Content = _root;
        }

        protected Int32Rect ToInt32Rect(Rect rect)
        {
            // Each component is floored separately; e.g. (10.7, 3.2, 50.9, 20.5) becomes (10, 3,
            // 50, 20).
            return new Int32Rect((int)Math.Floor(rect.X), (int)Math.Floor(rect.Y), (int)Math.Floor(rect.Width), (int)Math.Floor(rect.Height));
        }

        protected Rect GetCropArea(Point position, Rect size, double imageWidth, double imageHeight)
        {
            // Only Width and Height of size are used; the position supplies X and Y.
            var rect1 = new Rect(position.X, position.Y, size.Width, size.Height);
            var rect2 = new Rect(0, 0, imageWidth, imageHeight);
            // Returns Rect.Empty when the two rectangles do not overlap.
            return Rect.Intersect(rect1, rect2);
        }

        protected Rect GetCropResult(Point position, Rect size, double imageWidth, double imageHeight)
        {
            var rect1 = new Rect(position.X, position.Y, size.Width, size.Height);
            var rect2 = new Rect(0, 0, imageWidth, imageHeight);
            // Union gives the smallest rectangle covering both the selection and the image.
            return Rect.Union(rect1, rect2);
        }

        protected Rect GetCropArea(Point position, Rect size, Image bitmap)
        {
            var image = bitmap.Source;
            // The image bounds are offset by the Image's Canvas.Left and Canvas.Top.
            Point bitmapOffset = new Point(Canvas.GetLeft(bitmap), Canvas.GetTop(bitmap));
            var rect1 = new Rect(position.X, position.Y, size.Width, size.Height);
            var rect2 = new Rect(bitmapOffset.X, bitmapOffset.Y, image.Width, image.Height);

            return Rect.Intersect(rect1, rect2);
        }
        protected Point ToBoardCords(Point point)
        {
            return Context.MainImage.TranslatePoint(point, this.Board);
        }

        protected Point ToMainImageCoords(Point point)
        {
            // Inverse of ToBoardCords.
            return Board.TranslatePoint(point, Context.MainImage);
        }
    }
}
