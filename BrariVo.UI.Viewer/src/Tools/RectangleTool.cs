/*
 * Rectangle tool under ToolKey.Rectangle, with shortcut R and display name "Rectangle". Each
 * CreateShape call returns a new RectangleShape for the given annotating context.
 */
#region

using BrariVo.UI.Viewer.Shapes;
using System.Windows.Input;

#endregion

namespace BrariVo.UI.Viewer.Tools
{
    public class RectangleTool : DrawingTool<RectangleShape>
    {
        public RectangleTool() : 
            base(ToolKey.Rectangle)
        {
            Shortcut = System.Windows.Input.Key.R;
            Name = "Rectangle";
        }

        public override RectangleShape CreateShape(Utilities.AnnotatingContext context)
        {
            return new RectangleShape(context);
        }
    }
}
