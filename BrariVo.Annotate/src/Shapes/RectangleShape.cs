/*
 * Draws a rectangle with rounded corners as a Border. The border's background, border brush and
 * border thickness follow the shape's fill brush, line brush and line thickness, so the fill and
 * the outline can be styled separately. Resizing and decoration come from RectangleShapeBase.
 */
using BrariVo.Annotate.Tools;
using BrariVo.Annotate.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BrariVo.Annotate.Shapes {
    public class RectangleShape : RectangleShapeBase {
        public RectangleShape(AnnotatingContext context) : base(context) {
        }

        public override ToolKey Key {
            get { return ToolKey.Rectangle; }
        }

        public override void Initialize() {
            var grid = new Grid();
            var border = new Border() {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                CornerRadius = new CornerRadius(2, 2, 2, 2)
            };
            ApplyStyleBinding(FillBrushProperty, border, Border.BackgroundProperty);
            ApplyStyleBinding(LineBrushProperty, border, Border.BorderBrushProperty);
            ApplyStyleBinding(LineThicknessProperty, border, Border.BorderThicknessProperty);

            grid.Children.Add(border);
            // The effect is set on the grid, so it applies to the fill and the outline together.
            grid.Effect = GetDefaultEffect();
            Content = grid;
        }
    }
}
