/*
 * Undo and redo contract: RegisterStep records a shape step, Undo and Redo move by levels, and
 * AnnotationsChanged reports edits.
 */
namespace BrariVo.UI.Viewer.History
{
    public interface IHistoryCore
    {
        void Redo(int levels = 1);
        void RegisterStep(HistoryShapeStep step);
        void Undo(int levels = 1);
        bool CanUndo { get; }
        bool CanRedo { get; }
        event System.EventHandler AnnotationsChanged;
        void OnAnnotationsChanged();
    }
}
