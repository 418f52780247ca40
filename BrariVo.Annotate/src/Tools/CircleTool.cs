/*
 * Circle tool shown as "Oval" with shortcut O; each CreateShape call returns a new CircleShape.
 */
using System.Windows.Input;
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Utilities;

namespace BrariVo.Annotate.Tools
{
    public class CircleTool : DrawingTool<CircleShape>
    {
        public CircleTool() : base(ToolKey.Circle)
        {
            Shortcut = Key.O;
            const string NAME = "Oval";
            Name = NAME;
        }

        /// <summary>
        /// Replaces the default, which would be "Annotations oval" from the name.
        /// </summary>
        public override string TrackingEventName
        {
            get
            {
                const string EVENT_NAME = "Annotations circle";
                return EVENT_NAME;
            }
        }

        public override CircleShape CreateShape(AnnotatingContext context)
        {
            return new CircleShape(context);
        }
    }
}
