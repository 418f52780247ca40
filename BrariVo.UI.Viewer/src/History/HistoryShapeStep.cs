/*
 * History step that also keeps the shape it concerns, for subclasses to use in Undo and Redo.
 */
using BrariVo.UI.Viewer.Shapes;

namespace BrariVo.UI.Viewer.History
{
    public class HistoryShapeStep : HistoryStep
    {
        protected ShapeBox _shape;
        public HistoryShapeStep(Controls.ShapeContainer conatiner,
            ShapeBox shape) : base(conatiner)
        {
            _shape = shape;
        }
    }
}
