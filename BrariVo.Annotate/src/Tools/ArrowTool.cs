/*
 * Arrow tool with shortcut A; its tooltip reads "Arrow Tool (A)", and each CreateShape call
 * returns a new ArrowShape.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Practices.Unity;
using System.Windows.Input;
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Utilities;

namespace BrariVo.Annotate.Tools
{
    public class ArrowTool : DrawingTool<ArrowShape>
    {
        public ArrowTool(IUnityContainer container) : base(ToolKey.Arrow)
        {
            Shortcut = Key.A;

            const string NAME = "Arrow";
            Name = NAME;
        }

        public override ArrowShape CreateShape(AnnotatingContext context)
        {
            return new ArrowShape(context);
        }
    }
}
