using BrariVo.UI.Viewer.Shapes;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BrariVo.UI.Viewer.Resizers
{
    public class TextResizer : RectangleResizer
    {
        public TextResizer(ShapeBox element) : base(element)
        {
        }

        /// <summary>
        /// Grows (or, when dragged inward, shrinks) the font by a tenth of the drag distance per delta,
        /// then resizes the box as a rectangle; a 30 by 40 move adds 5.
        /// </summary>
        protected override void BottomRight_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var v = new Vector(e.VerticalChange, e.HorizontalChange);
            Element.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            var p = TranslatePointToParent(Element.DesiredSize.Width, Element.DesiredSize.Height, e.HorizontalChange, e.VerticalChange);
            var fontSize = ((TextShape)Element)._output.FontSize + Math.Sign(e.HorizontalChange + e.VerticalChange) * v.Length/10;
            if (fontSize > 0)
                ((TextShape)Element)._output.FontSize = fontSize;

            base.BottomRight_DragDelta(sender, e);
        }

    }
}
