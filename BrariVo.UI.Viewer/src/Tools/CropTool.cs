/*
 * Defines the crop tool on the Crop key with shortcut C. It supplies a new crop selection shape
 * for each drawing.
 */
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Tools;
using System.Windows.Input;
using CropShape = BrariVo.UI.Viewer.Shapes.CropShape;

namespace BrariVo.UI.Viewer.Tools
{
    /// <summary>
    /// Crop tool, shortcut C, drawing the crop selection shape.
    /// </summary>
    public class CropTool : DrawingTool<CropShape>
    {
        public CropTool() : 
            base(ToolKey.Crop)
        {
            Shortcut = System.Windows.Input.Key.C;
            // This name also gives the tooltip "Crop Tool (C)" and the base tracking name
            // "Annotations crop".
            Name = "Crop";
        }

        public override CropShape CreateShape(Utilities.AnnotatingContext context)
        {
            return new CropShape(context);
        }
    }
}
