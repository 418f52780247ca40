/*
 * Builds an arrow annotation from a tapered shaft polygon and a triangular head placed side by
 * side in a two-column grid. The colour and size of both follow the shape's line brush and line
 * thickness through style bindings.
 */
using BrariVo.UI.Viewer.Tools;
using BrariVo.UI.Viewer.Utilities;
using BrariVo.UI.Viewer.Utilities.Converters;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BrariVo.UI.Viewer.Shapes
{
    public class ArrowShape : LineShapeBase
    {
        public ArrowShape(AnnotatingContext context) : base(context)
        {
        }

        public override ToolKey Key
        {
            get
            {
                return ToolKey.Arrow;
            }
        }

        public override void Initialize()
        {
            var content = new Grid();
            content.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
            content.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            var rect = new Grid();
            rect.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.0, GridUnitType.Star) });
            // Stretched to fill its row, the shaft's left end spans only the middle fifth of the
            // height (0.4 to 0.6) and its right end spans the full height, so it widens toward the
            // head.
            var polygon = new Polygon()
            {
                Points = PointCollection.Parse("0,0.4 1,0 1,1 0,0.6"),
                Stretch = Stretch.Fill,
                VerticalAlignment = VerticalAlignment.Center,

            };
            rect.Children.Add(polygon);
            content.Children.Add(rect);

            PointCollection points = new PointCollection();
            points.Add(new Point(0, 0));
            points.Add(new Point(0, 1));
            points.Add(new Point(0.5, 0.5));
            // Stretch.Fill scales the points' 0 to 0.5 horizontal span to the full width, giving a
            // right-pointing triangle; the -1 left margin makes it overlap the shaft by one unit.
            var triangle = new Polygon()
            {
                Points = points,
                Width = 30,
                Height = 30,
                Stretch = Stretch.Fill,
                Margin = new Thickness(-1, 0, 0, 0)
            };
            content.Children.Add(triangle);
            Grid.SetColumn(triangle, 1);

            var converter = new DoubleMultiplyConverter();
            ApplyStyleBinding(LineBrushProperty, polygon, Polygon.FillProperty);
            // Sizes scale with line thickness: at thickness 5 the shaft is 6 high and the head is
            // 23 by 23, replacing the fixed 30.
            ApplyStyleBinding(LineThicknessProperty, polygon, FrameworkElement.HeightProperty, converter, 1.2);

            ApplyStyleBinding(LineBrushProperty, triangle, Shape.FillProperty);
            ApplyStyleBinding(LineThicknessProperty, triangle, FrameworkElement.HeightProperty, converter, 4.6);
            ApplyStyleBinding(LineThicknessProperty, triangle, FrameworkElement.WidthProperty, converter, 4.6);

            // Rotation pivots on the left middle point, which is the arrow's tail.
            this.RenderTransformOrigin = new Point(0.0, 0.5);
            this.RenderTransform = new RotateTransform();
            content.Effect = GetDefaultEffect();
            Content = content;
        }
    }
}
