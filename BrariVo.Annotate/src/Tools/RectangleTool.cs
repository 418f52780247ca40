/*
 * Rectangle tool with shortcut R; its default tracking name is "Annotations rectangle", and each
 * CreateShape call returns a new RectangleShape.
 */
using System.Windows.Input;
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Utilities;

namespace BrariVo.Annotate.Tools
{
    public class RectangleTool : DrawingTool<RectangleShape>
    {
        public RectangleTool() : base(ToolKey.Rectangle)
        {
            Shortcut = Key.R;

            const string NAME = "Rectangle";
            Name = NAME;
        }


        public override RectangleShape CreateShape(AnnotatingContext context)
        {
            return new RectangleShape(context);
        }
    }
}
