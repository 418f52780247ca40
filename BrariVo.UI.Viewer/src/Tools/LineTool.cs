/*
 * Line tool under ToolKey.Line, with shortcut L and display name "Line". Each CreateShape call
 * returns a new LineShape for the given context.
 */
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Tools;
using Unity;

namespace BrariVo.UI.Viewer.Tools
{
    public class LineTool : DrawingTool<LineShape>
    {
        public LineTool() :
            base(ToolKey.Line)
        {
            Shortcut = System.Windows.Input.Key.L;
            Name = "Line";
        }

        public override LineShape CreateShape(Utilities.AnnotatingContext context)
        {
            return new LineShape(context);
        }
    }
}
