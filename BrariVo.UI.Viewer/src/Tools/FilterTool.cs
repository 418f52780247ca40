/*
 * Pixelate tool under ToolKey.Filter, with shortcut B and display name "Pixelate". It swaps the
 * key-derived icons for the "blur" set, reports "Annotations blur" for tracking and creates a new
 * FilterShape per call.
 */
#region

using BrariVo.UI.Viewer.Shapes;
using System.Windows.Input;

#endregion

namespace BrariVo.UI.Viewer.Tools
{
    public class FilterTool : DrawingTool<FilterShape>
    {
        public FilterTool() : base(ToolKey.Filter)
        {
            Shortcut = System.Windows.Input.Key.B;
            Name = "Pixelate";
            StyleInfo = new ToolStyleInfo("blur");
        }

        public override string TrackingEventName
        {
            get
            {
                return "Annotations blur";
            }
        }

        public override FilterShape CreateShape(Utilities.AnnotatingContext context)
        {
            return new FilterShape(context);
        }
    }
}
