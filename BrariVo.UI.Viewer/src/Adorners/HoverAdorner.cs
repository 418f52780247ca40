using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Unity;

namespace BrariVo.UI.Viewer.Adorners
{
    /// <summary>
    /// Dashed outline drawn around a shape while the pointer is over it.
    /// </summary>
    public class HoverAdorner : AdornerBase
    {
        private Rectangle _rectangle;

        public HoverAdorner(IUnityContainer container, UIElement adornedElement) : base(container, adornedElement)
        {
            _rectangle = new Rectangle();
            _rectangle.StrokeDashArray.Add(5);
            _rectangle.Stroke = new SolidColorBrush((Color) ColorConverter.ConvertFromString("#4395F8"));
            _rectangle.StrokeThickness = 1;
            _visualCollection.Add(_rectangle);
            // The adorned shape's cursor is set to Hand when the adorner is created; removing the
            // adorner does not undo this.
            this.Element.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private Border CreateBorder(double left, double top, double right, double bottom)
        {
            return new Border()
            {
                BorderBrush = Brushes.LightGray,
                BorderThickness = new Thickness(left, top, right, bottom),
            };
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var parent = (FrameworkElement)this.AdornedElement;
            double scale = _scale.Current;
            double scaledMargin = (2 / scale);
            // 2/scale is never 0 for a finite scale, so scaledMargin always keeps the value
            // 2/scale.
            scaledMargin = (scaledMargin == 0) ? .1 : scaledMargin;

            // Offsets are multiplied by scale because the rectangle is later shrunk by 1/scale. At
            // scale 2 and width 100, the width is (100+2)·2=204, drawn as 102, which is 1 unit
            // past each side.
            _rectangle.Arrange(new Rect((scaledMargin * -1) * scale, (scaledMargin * -1) * scale, (parent.ActualWidth + scaledMargin * 2) * scale, (parent.ActualHeight + scaledMargin * 2) * scale));

            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            double scale = _scale.Current;

            _rectangle.RenderTransform = new ScaleTransform(1 / scale, 1 / scale);
            _rectangle.RenderTransformOrigin = new Point();

            return base.GetDesiredTransform(transform);
        }
    }
}
