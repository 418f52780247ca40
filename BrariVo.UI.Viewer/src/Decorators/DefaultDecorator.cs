/*
 * Moves style values between a shape and a ShapeStyle. GetDefaults builds the list of editable
 * entries, Extract fills those entries with the shape's current values, and Apply writes a list of
 * entries back onto the shape. RectangleDecorator adds a fill entry on top of the two stroke
 * entries.
 */
using System.Collections.Generic;
using BrariVo.UI.Viewer.Styles;
using System.Windows;
using BrariVo.UI.Viewer.Shapes;

namespace BrariVo.UI.Viewer.Decorators
{
    /// <summary>
    /// Manipulates a <see cref="ShapeBox"/>'s style
    /// </summary>
    public class DefaultDecorator : DecoratorBase<ShapeBox>
    {
        public DefaultDecorator(ShapeBox element) : base(element)
        {

        }
        public override void Apply(IEnumerable<ShapeStyleProperty> props)
        {
            foreach (var prop in props)
            {
                // Each entry is written straight to its dependency property, so any property of
                // the element can be set, not only those listed by GetDefaults.
                Element.SetValue(prop.Property, prop.Value);
            }
        }
        public override ShapeStyle Extract()
        {
            var style = GetDefaults();
            style[ShapeBox.LineThicknessProperty].Value = Element.GetValue(ShapeBox.LineThicknessProperty);
            style[ShapeBox.LineBrushProperty].Value = Element.GetValue(ShapeBox.LineBrushProperty);
            return style;
        }
        public override ShapeStyle GetDefaults()
        {
            var style = new ShapeStyle();
            style.AddOrReplace("Stroke thickness", ShapeBox.LineThicknessProperty, null);
            style.AddOrReplace("Stroke color", ShapeBox.LineBrushProperty, null);
            return style;
        }
    }

    public class RectangleDecorator : DefaultDecorator
    {
        public RectangleDecorator(RectangleShapeBase element) : base(element)
        {
        }

        public override ShapeStyle Extract()
        {
            // base.Extract calls the overridden GetDefaults, so the returned style already holds
            // the Fill entry that the indexer below looks up.
            var style = base.Extract();
            style[RectangleShapeBase.FillBrushProperty].Value = Element.GetValue(RectangleShapeBase.FillBrushProperty);
            return style;
        }

        public override ShapeStyle GetDefaults()
        {
            var style = base.GetDefaults();
            style.AddOrReplace("Fill", RectangleShapeBase.FillBrushProperty, null);
            return style;
        }
    }
}
