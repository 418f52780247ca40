/*
 * A base class for line-like shapes. Its only addition to ShapeBox is a Resizer that returns a new
 * LineResizer on every access.
 */
using BrariVo.Annotate.Decorators;
using BrariVo.Annotate.Resizers;
using BrariVo.Annotate.Utilities;
using System.Windows;

namespace BrariVo.Annotate.Shapes {
    public abstract class LineShapeBase : ShapeBox {
        public LineShapeBase(AnnotatingContext context) : base(context) {
        }

        public override ResizerBase Resizer {
            get { return new LineResizer(this); }
        }
    }
}
