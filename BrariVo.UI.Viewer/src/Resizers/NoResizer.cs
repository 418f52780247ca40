/*
 * Resizer for shapes that cannot be resized: Apply ignores both points, and no thumbs are offered.
 */
using System.Windows;

namespace BrariVo.UI.Viewer.Resizers
{
    public class NoResizer : ResizerBase<Shapes.ShapeBox>
    {
        public NoResizer(Shapes.ShapeBox element) : base(element)
        {
        }

        public override void Apply(Point startDrag, Point endDrag)
        {
        }
    }
}
