/*
 * Oval drawing tool under ToolKey.Circle, with shortcut O and display name "Oval". It creates a
 * new CircleShape per call and overrides the tracking event name, which would otherwise be built
 * from the name as "Annotations oval".
 */
using BrariVo.UI.Viewer.Adorners;
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Styles;
using BrariVo.UI.Viewer.Utilities;
using System.Windows.Input;

namespace BrariVo.UI.Viewer.Tools
{
    public class CircleTool : DrawingTool<CircleShape>
    {
        public CircleTool() : base(ToolKey.Circle)
        {
            Shortcut = System.Windows.Input.Key.O;
            Name = "Oval";
        }

        public override string TrackingEventName
        {
            get
            {
                return "Annotations circle";
            }
        }

        public override CircleShape CreateShape(AnnotatingContext context)
        {
            return new CircleShape(context);
        }
    }
}
