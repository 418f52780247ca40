namespace BrariVo.Annotate.History
{
    public interface IHistoryCore
    {
        /// <summary>
        /// Levels give the number of steps undone or redone in one call.
        /// </summary>
        void Redo(int levels);
        void RegisterStep(HistoryShapeStep step);
        void Undo(int levels);
        bool CanUndo { get; }
        bool CanRedo { get; }
    }
}
