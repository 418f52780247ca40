/*
 * Keeps an undo stack and a redo stack of shape steps and moves each step between them as it is
 * undone or redone. Registering a new step pushes it, empties the redo stack and raises
 * AnnotationsChanged; Undo and Redo do not raise that event themselves.
 */
using System;
using System.Collections.Generic;

namespace BrariVo.UI.Viewer.History
{
    public class HistoryCore : IHistoryCore
    {
        private Stack<HistoryShapeStep> _undo = new Stack<HistoryShapeStep>();
        private Stack<HistoryShapeStep> _redo = new Stack<HistoryShapeStep>();

        public bool CanUndo => _undo.Count > 0;
        public bool CanRedo => _redo.Count > 0;

        public event EventHandler AnnotationsChanged;

        /// <summary>
        /// Undoes up to the requested number of steps, most recent first, stopping early when the
        /// undo stack is empty; zero or negative levels do nothing.
        /// </summary>
        public void Undo(int levels)
        {
            for (int i = 1; i <= levels; i++)
            {
                if (_undo.Count == 0) return;
                var step = _undo.Pop();
                step.Undo();
                _redo.Push(step);
            }
        }

        public void Redo(int levels)
        {
            for (int i = 1; i <= levels; i++)
            {
                if (_redo.Count == 0) return;
                var step = _redo.Pop();
                step.Redo();
                _undo.Push(step);
            }
        }

        public void RegisterStep(HistoryShapeStep step)
        {
            _undo.Push(step);
            // A new step starts a new branch of history, so anything that could have been redone
            // is dropped.
            _redo.Clear();
            OnAnnotationsChanged();
        }

        public void OnAnnotationsChanged()
        {
            AnnotationsChanged?.Invoke(this, EventArgs.Empty);

        }
    }
}
