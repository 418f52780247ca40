/*
 * Builds the visual for an arrow: a bar that widens toward its right end, placed in a star-sized
 * grid column, followed by a triangular head in an auto-sized column. Both polygons are filled
 * with the line brush and sized from the line thickness, so a style change reshapes the whole
 * arrow. The shape's own width sets the bar's length, and a rotation transform pivots the arrow
 * around its left-middle point. Resizing comes from LineShapeBase.
 */
using BrariVo.Annotate.Tools;
using BrariVo.Annotate.Utilities;
using BrariVo.Annotate.Utilities.Converters;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BrariVo.Annotate.Shapes {
    public class ArrowShape : LineShapeBase {
        public ArrowShape(AnnotatingContext context) : base(context) {
        }

        public override ToolKey Key {
            get { return ToolKey.Arrow; }
        }

        public override void Initialize() {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            var line = new Grid();
            line.RowDefinitions.Add(new RowDefinition());
            var lineElem = new Polygon();
            // In unit coordinates the left edge covers only 0.4 to 0.6 of the height while the
            // right edge covers the full height, so with Stretch.Fill the bar starts narrow and
            // reaches full thickness where it meets the head.
            lineElem.Points = PointCollection.Parse("0,0.4 1,0 1,1 0,0.6");
            lineElem.Stretch = Stretch.Fill;
            lineElem.VerticalAlignment = VerticalAlignment.Center;
            line.Children.Add(lineElem);
            grid.Children.Add(line);


            var tipPoints = new PointCollection();
            tipPoints.Add(new Point(0, 0));
            tipPoints.Add(new Point(0, 1));
            // Points (0,0), (0,1) and (0.5,0.5) form a triangle whose flat side faces the bar and
            // whose apex points right; Stretch.Fill scales it to the head's width and height.
            tipPoints.Add(new Point(.5, .5));
            var tip = new Polygon() {
                Points = tipPoints,
                Width = 30,
                Height = 30,
                Stretch = Stretch.Fill,
                Margin = new Thickness(-1, 0, 0, 0)
            };
            grid.Children.Add(tip);
            Grid.SetColumn(tip, 1);

            var multiConverter = new DoubleMultiplyConverter();

            ApplyStyleBinding(LineBrushProperty, lineElem, Shape.FillProperty);
            // The bar and the head get their heights from the same LineThickness property through
            // the same converter, with factors 1.2 and 4.6, so their proportions stay fixed as the
            // thickness changes.
            ApplyStyleBinding(LineThicknessProperty, lineElem, HeightProperty, multiConverter, 1.2);

            ApplyStyleBinding(LineBrushProperty, tip, Shape.FillProperty);
            ApplyStyleBinding(LineThicknessProperty, tip, HeightProperty, multiConverter, 4.6);
            ApplyStyleBinding(LineThicknessProperty, tip, WidthProperty, multiConverter, 4.6);

            // With the origin at (0, 0.5), a RotateTransform pivots around the arrow's tail,
            // centred on the bar. Only the transform object is created here; its angle is not set.
            RenderTransformOrigin = new Point(0, 0.5);
            RenderTransform = new RotateTransform();
            grid.Effect = GetDefaultEffect();

            Content = grid;
        }
    }
}
