/*
 * Line tool with shortcut L; its default tracking name is "Annotations line", and each CreateShape
 * call returns a new LineShape.
 */
using System.Windows.Input;
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Utilities;

namespace BrariVo.Annotate.Tools
{
    public class LineTool : DrawingTool<LineShape>
    {
        public LineTool() : base(ToolKey.Line)
        {
            Shortcut = Key.L;

            const string NAME = "Line";
            Name = NAME;
        }


        public override LineShape CreateShape(AnnotatingContext context)
        {
            return new LineShape(context);
        }
    }
}
