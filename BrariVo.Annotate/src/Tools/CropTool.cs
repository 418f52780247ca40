/*
 * Crop drawing tool: it registers under the crop key with the C shortcut and creates a CropShape
 * bound to the given annotating context for each new shape.
 */
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Utilities;
using System.Windows.Controls;

namespace BrariVo.Annotate.Tools
{
    public class CropTool : DrawingTool<CropShape>
    {
        public CropTool() : base(ToolKey.Crop)
        {
            Shortcut = System.Windows.Input.Key.C;
            Name = "Crop";
        }
        
        public override CropShape CreateShape(AnnotatingContext context)
        {
            return new CropShape(context);            
        }
    }
}
