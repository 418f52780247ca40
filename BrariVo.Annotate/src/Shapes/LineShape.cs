/*
 * Draws a straight line as a Border with slightly rounded corners. The border fills a single grid
 * column, its background follows the line brush and its height follows the line thickness. The
 * shape's width gives the line's length, and a RotateTransform around the left-middle point gives
 * its direction. Resizing comes from LineResizer through LineShapeBase.
 */
using BrariVo.Annotate.Decorators;
using BrariVo.Annotate.Resizers;
using BrariVo.Annotate.Tools;
using BrariVo.Annotate.Utilities;
using BrariVo.Annotate.Utilities.Converters;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BrariVo.Annotate.Shapes {
    public class LineShape : LineShapeBase {
        public LineShape(AnnotatingContext context) : base(context) {
        }

        public override ToolKey Key {
            get { return ToolKey.Line; }
        }

        public override void Initialize() {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            var border = new Border() {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                CornerRadius = new CornerRadius(2)
            };
            
            grid.Children.Add(border);
            grid.Effect = GetDefaultEffect();
            ApplyStyleBinding(LineBrushProperty, border, Border.BackgroundProperty);
            // Height is bound directly to the thickness, with no converter, so a thickness of 4
            // draws a band 4 units tall.
            ApplyStyleBinding(LineThicknessProperty, border, HeightProperty);

            // The pivot at (0, 0.5) keeps the line's start point fixed when it rotates. The angle
            // is not set here.
            RenderTransformOrigin = new Point(0, 0.5);
            RenderTransform = new RotateTransform();
            Content = grid;
        }
    }
}
