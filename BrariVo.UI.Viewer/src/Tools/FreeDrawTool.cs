/*
 * Pen tool under ToolKey.Brush, with shortcut P and display name "Pen". It creates a new
 * FreeDrawCanvasShape per call and reports "Annotations free draw" for tracking instead of the
 * name-derived "Annotations pen".
 */
using BrariVo.UI.Viewer.Styles;
using System.Windows.Input;

namespace BrariVo.UI.Viewer.Tools
{
    public class FreeDrawTool : DrawingTool<Shapes.FreeDrawCanvasShape>
    {
        public FreeDrawTool() : 
            base(ToolKey.Brush)
        {
            Shortcut = System.Windows.Input.Key.P;
            Name = "Pen";
        }

        public override string TrackingEventName
        {
            get
            {
                return "Annotations free draw";
            }
        }

        public override Shapes.FreeDrawCanvasShape CreateShape(Utilities.AnnotatingContext context)
        {
            return new Shapes.FreeDrawCanvasShape(context);
        }
    }
}
