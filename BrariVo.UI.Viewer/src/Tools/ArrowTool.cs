/*
 * Arrow drawing tool under ToolKey.Arrow, with shortcut A and display name "Arrow". Each
 * CreateShape call returns a new ArrowShape bound to the given annotating context.
 */
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Tools;
using Unity;
using ArrowViewShape = BrariVo.UI.Viewer.Shapes.ArrowShape;

namespace BrariVo.UI.Viewer.Tools
{
    public class ArrowTool : DrawingTool<ArrowViewShape>
    {
        public ArrowTool(IUnityContainer container) : 
            base(ToolKey.Arrow)
        {
            Shortcut = System.Windows.Input.Key.A;
            Name = "Arrow";
        }

        public override ArrowViewShape CreateShape(Utilities.AnnotatingContext context)
        {
            return new ArrowViewShape(context);
        }
    }
}
