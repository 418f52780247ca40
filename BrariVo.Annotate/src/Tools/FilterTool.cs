/*
 * Pixelate drawing tool, reached with the B shortcut. It creates a FilterShape bound to the
 * context for each drawing, and it carries its own style-info tag and tracking event name.
 */
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Utilities;
using System.Windows.Controls;

namespace BrariVo.Annotate.Tools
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
            get { return "Annotations blur"; }
        }
        
        public override FilterShape CreateShape(AnnotatingContext context)
        {
            return new FilterShape(context);
        }
    }
}
