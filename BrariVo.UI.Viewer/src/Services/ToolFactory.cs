/*
 * Builds a fixed list of drawing tools once, resolving each from the Unity container, and hands
 * them out either all at once or by key.
 */
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Tools;
using System.Collections.Generic;
using System.Linq;
using Unity;

namespace BrariVo.UI.Viewer.Services
{
    public class ToolFactory : IToolFactory
    {
        private readonly List<ITool<ShapeBox>> _tools;

        public ToolFactory(IUnityContainer diContainer)
        {
            // List order is the order that GetTools returns, and it decides which tool GetTool
            // finds first for a key.
            _tools = new List<ITool<ShapeBox>>()
            {
                diContainer.Resolve<ArrowTool>(),
                diContainer.Resolve<LineTool>(),
                diContainer.Resolve<FreeDrawTool>(),
                diContainer.Resolve<CircleTool>(),
                diContainer.Resolve<RectangleTool>(),
                diContainer.Resolve<FilterTool>(),
                diContainer.Resolve<TextTool>(),
                diContainer.Resolve<CropTool>(),
            };
        }

        public IEnumerable<ITool<ShapeBox>> GetTools()
        {
            return _tools;
        }

        public ITool<ShapeBox> GetTool(ToolKey key)
        {
            // Returns the first tool whose Key matches, or null when none does.
            return _tools.FirstOrDefault(x => x.Key == key);
        }
    }
}
