/*
 * Draws a thin dashed gray rectangle just outside an adorned element and ties its size to the
 * current zoom scale from the shared scale service. ArrangeOverride lays the frame out in scaled
 * units. GetDesiredTransform then counter-scales it by the inverse of the same scale.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

using Path = System.Windows.Shapes.Path;
using BrariVo.UI.Viewer.Services;
using Unity;

namespace BrariVo.UI.Viewer.Adorners
{
    public class BorderAdorner : AdornerBase
    {
        private Rectangle _rectangle;

        public BorderAdorner(IUnityContainer container, UIElement adornedElement)
            : base(container, adornedElement)
        {
            _rectangle = new Rectangle();
            _rectangle.StrokeDashArray.Add(5);
            _rectangle.Stroke = new SolidColorBrush(Color.FromRgb(171, 171, 171));
            _rectangle.StrokeThickness = 1;
            _visualCollection.Add(_rectangle);
        }

        /// <summary>
        /// Maps the element's layout slot into the coordinate space of relativeTo.
        /// </summary>
        public static Rect BoundsRelativeTo(FrameworkElement element, Visual relativeTo)
        {
            return element.TransformToVisual(relativeTo).TransformBounds(LayoutInformation.GetLayoutSlot(element));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var element = (FrameworkElement)AdornedElement;
            var scale = _scale.Current;
            // The margin is 2 divided by scale. At scale 2 the margin is 1, so the frame is
            // arranged at (-2,-2) with size ((W+2)*2, (H+2)*2).
            var transition = 2.0 / scale; transition = transition == 0 ? 0.1 : transition;

            _rectangle.Arrange(new Rect(
                -transition * scale,
                -transition * scale,
                (element.ActualWidth + transition * 2) * scale,
                (element.ActualHeight + transition * 2) * scale));

            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var scale = _scale.Current;
            // Shrinks the frame by 1/scale around its top-left corner, which reverses the scale
            // factor applied in ArrangeOverride.
            _rectangle.RenderTransform = new ScaleTransform(1 / scale, 1 / scale);
            _rectangle.RenderTransformOrigin = new Point();

            return base.GetDesiredTransform(transform);
        }
    }
}
