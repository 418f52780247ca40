/*
 * An ellipse tool shape: Initialize creates an Ellipse, binds its stroke, thickness and fill to
 * this box's style properties, applies the default effect and makes it the content.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using BrariVo.Annotate.Tools;
using BrariVo.Annotate.Utilities;

namespace BrariVo.Annotate.Shapes
{
    public class CircleShape : RectangleShapeBase
    {
        Ellipse _element;

        public CircleShape(AnnotatingContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Matches the key CircleTool passes to its base.
        /// </summary>
        public override ToolKey Key => ToolKey.Circle;

        public override void Initialize()
        {
            _element = new Ellipse();

            _element.VerticalAlignment = VerticalAlignment.Stretch;

            ApplyStyleBinding(LineBrushProperty, _element, Shape.StrokeProperty);
            ApplyStyleBinding(LineThicknessProperty, _element, Shape.StrokeThicknessProperty);
            ApplyStyleBinding(FillBrushProperty, _element, Shape.FillProperty);
            
            _element.Effect = GetDefaultEffect();

            Content = _element;           
        }
    }
}
