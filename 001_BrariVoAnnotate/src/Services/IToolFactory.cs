using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Tools;
using System.Collections.Generic;

namespace BrariVo.Annotate.Services
{
    public interface IToolFactory
    {
        /// <summary>
        /// Returns the tool registered for the given key.
        /// </summary>
        ITool<ShapeBox> GetTool(ToolKey key);
        IEnumerable<ITool<ShapeBox>> GetTools();
    }
}
