/*
 * Draws an oval annotation as an ellipse that fills the shape box. Its stroke colour, stroke
 * thickness and fill are bound to the shape's line brush, line thickness and fill brush, and the
 * default effect is applied to it.
 */
using BrariVo.UI.Viewer.Tools;
using BrariVo.UI.Viewer.Utilities;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BrariVo.UI.Viewer.Shapes
{
    public class CircleShape : RectangleShapeBase
    {
        Ellipse _element;

        public CircleShape(AnnotatingContext context) : base(context)
        {
        }
        public override ToolKey Key
        {
            get
            {
                return ToolKey.Circle;
            }
        }
        public override void Initialize()
        {
            _element = new Ellipse();
            _element.VerticalAlignment = VerticalAlignment.Stretch;
            ApplyStyleBinding(LineBrushProperty, _element, Ellipse.StrokeProperty);
            ApplyStyleBinding(LineThicknessProperty, _element, Ellipse.StrokeThicknessProperty);
            ApplyStyleBinding(FillBrushProperty, _element, Shape.FillProperty);
            _element.Effect = GetDefaultEffect();
            Content = _element;
        }
    }
}
