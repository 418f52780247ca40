/*
 * Pen tool with shortcut P under the Brush key, so its icons use the "brush" file names; each
 * CreateShape call returns a new FreeDrawCanvasShape overlay.
 */
using System.Windows.Input;
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Utilities;

namespace BrariVo.Annotate.Tools
{
    public class FreeDrawTool : DrawingTool<FreeDrawCanvasShape>
    {
        public FreeDrawTool() : base(ToolKey.Brush)
        {
            Shortcut = Key.P;

            const string NAME = "Pen";
            Name = NAME;
        }

        /// <summary>
        /// Fixed name in place of the default "Annotations pen".
        /// </summary>
        public override string TrackingEventName
        {
            get
            {
                const string EVENT_NAME = "Annotations free draw";
                return EVENT_NAME;
            }
        }

        public override FreeDrawCanvasShape CreateShape(AnnotatingContext context)
        {
            return new FreeDrawCanvasShape(context);
        }
    }
}
