/*
 * Looks up a shape-creating tool by its ToolKey, or lists every available tool.
 */
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Tools;
using System.Collections.Generic;

namespace BrariVo.UI.Viewer.Services
{
    public interface IToolFactory
    {
        ITool<ShapeBox> GetTool(ToolKey key);
        IEnumerable<ITool<ShapeBox>> GetTools();
    }
}
