/*
 * Reverses a shape deletion: undo adds the shape back to its container's children and redo removes
 * it again, each after the base step runs.
 */
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Controls;

namespace BrariVo.Annotate.History
{
    public class ElementDeletedStep : HistoryShapeStep
    {
        public ElementDeletedStep(ShapeContainer container, ShapeBox shape) : base(container, shape)
        {
        }

        public override void Undo()
        {
            base.Undo();

            // Re-adding appends the shape to the end of the children.
            _container.Children.Add(_shape);
        }

        public override void Redo()
        {
            base.Redo();

            _container.Children.Remove(_shape);
        }
    }
}
