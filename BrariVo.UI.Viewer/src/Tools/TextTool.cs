/*
 * Text tool under ToolKey.Text, with shortcut T and display name "Text". Each CreateShape call
 * returns a new TextShape for the given context.
 */
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Styles;
using System.Windows.Input;

namespace BrariVo.UI.Viewer.Tools
{
    public class TextTool : DrawingTool<TextShape>
    {
        public TextTool() : 
            base(ToolKey.Text)
        {
            Shortcut = System.Windows.Input.Key.T;
            Name = "Text";
        }

        public override TextShape CreateShape(Utilities.AnnotatingContext context)
        {
            return new TextShape(context);
        }
    }
}
