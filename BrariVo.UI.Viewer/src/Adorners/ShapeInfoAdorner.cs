/*
 * Shows a ShapeInfo panel whose DataContext is the adorned shape, placed just past the shape's
 * bottom-right corner. The panel follows the shape's position while its scale factors are reset to
 * 1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using BrariVo.UI.Viewer.Controls;
using BrariVo.UI.Viewer.Shapes;
using Unity;

namespace BrariVo.UI.Viewer.Adorners
{
    public class ShapeInfoAdorner : AdornerBase
    {
        private Canvas _root;
        private ShapeInfo _shapeInfo;
        public ShapeInfoAdorner(IUnityContainer container, UIElement adornedElement) : base(container, adornedElement)
        {
            _root = new Canvas();
            _visualCollection.Add(_root);
            _shapeInfo = new ShapeInfo();
            _shapeInfo.DataContext = adornedElement;
            _root.Children.Add(_shapeInfo);
        }

        /// <summary>
        /// Transforms the element's layout slot into the coordinate space of relativeTo.
        /// </summary>
        public static Rect BoundsRelativeTo(FrameworkElement element, Visual relativeTo)
        {
            return element.TransformToVisual(relativeTo)
                .TransformBounds(LayoutInformation.GetLayoutSlot(element));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var parent = (FrameworkElement)this.AdornedElement;
            // Bounds are measured relative to the shape's grandparent, so the parent must be a
            // FrameworkElement and its parent a Visual, or the casts throw.
            Rect elementBounds = BoundsRelativeTo(parent, (Visual) ((FrameworkElement)parent.Parent).Parent);

            double offsetX = elementBounds.Width;
            double offsetY = elementBounds.Height;
            
            _root.Arrange(new Rect(0, 0, offsetX, offsetY));

            // Places the panel 5 units past the corner: a shape 120 wide and 40 high puts it at
            // (125, 45).
            Canvas.SetLeft(_shapeInfo, elementBounds.Width + 5);
            Canvas.SetTop(_shapeInfo, elementBounds.Height + 5);

            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var trans = transform as MatrixTransform;

            if (trans != null)
            {
                Matrix matrix = trans.Matrix;
                // Resets the two diagonal scale entries to 1 and keeps the offsets and other
                // entries, so the panel moves with the shape without being zoomed.
                matrix.M11 = 1;
                matrix.M22 = 1;
                return new MatrixTransform(matrix);
            }

            return base.GetDesiredTransform(transform);
        }
    }
}
