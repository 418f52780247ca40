/*
 * Base undo/redo step that keeps the shape container; Undo and Redo do nothing unless a subclass
 * overrides them.
 */
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Controls;

namespace BrariVo.UI.Viewer.History
{
    public class HistoryStep
    {
        protected ShapeContainer _container;
        public HistoryStep(ShapeContainer conatiner)
        {
            _container = conatiner;
        }
        public virtual void Undo() { }
        public virtual void Redo() { }
    }
}
