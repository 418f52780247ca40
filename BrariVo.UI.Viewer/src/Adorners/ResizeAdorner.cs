/*
 * Puts the thumbs of the shape's resizer on a canvas, each positioned by binding Canvas.Left and
 * Canvas.Top to the thumb's own X and Y, and keeps them at constant screen size. The thumbs are
 * refreshed after they are added, so the bindings pick up current positions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using BrariVo.UI.Viewer.Resizers;
using BrariVo.UI.Viewer.Shapes;
using Unity;

namespace BrariVo.UI.Viewer.Adorners
{
    public class ResizeAdorner : AdornerBase
    {
        private Canvas _canvas;
        public ResizeAdorner(IUnityContainer container, UIElement adornedElement) : base(container, adornedElement)
        {
            ShapeBox shapeBox = (ShapeBox) adornedElement;
            _canvas = new Canvas();

            ResizerBase resizer = shapeBox.Resizer;
            
            foreach (ResizeThumb rt in resizer.GetThumbs())
            {
                _canvas.Children.Remove(rt);
                // Binding to the thumb's X and Y makes it follow the resizer's position updates
                // without further arranging.
                rt.SetBinding(Canvas.LeftProperty, new Binding() {Source = rt, Path = new PropertyPath("X")});
                rt.SetBinding(Canvas.TopProperty, new Binding() {Source = rt, Path = new PropertyPath("Y")});
                _canvas.Children.Add(rt);
            }

            _visualCollection.Add(_canvas);
            resizer.RefreshThumbPositions();
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            double scale = _scale.Current;

            foreach (var child in _canvas.Children)
            {
                var thumb = child as ResizeThumb;
                if (thumb != null)
                {
                    // Scaling by 1/scale around the thumb's center keeps it centered on its X and
                    // Y point while its size on screen stays the same at any zoom.
                    thumb.RenderTransform = new ScaleTransform(1 / scale, 1 / scale);
                    thumb.RenderTransformOrigin = new Point(0.5, 0.5);
                }
            }

            return base.GetDesiredTransform(transform);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _canvas.Arrange(new Rect(new Point(0, 0), this.DesiredSize));

            return finalSize;
        }
    }
}
