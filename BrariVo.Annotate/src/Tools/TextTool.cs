/*
 * Text tool with shortcut T; its default tracking name is "Annotations text", and each CreateShape
 * call returns a new TextShape.
 */
using System.Windows.Input;
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Utilities;

namespace BrariVo.Annotate.Tools
{
    public class TextTool : DrawingTool<TextShape>
    {
        public TextTool() : base(ToolKey.Text)
        {
            Shortcut = Key.T;

            const string NAME = "Text";
            Name = NAME;
        }

        public override TextShape CreateShape(AnnotatingContext context)
        {
            return new TextShape(context);
        }
    }
}
