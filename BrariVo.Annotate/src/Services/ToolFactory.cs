using System.Collections.Generic;
using System.Linq;
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Tools;
using Microsoft.Practices.Unity;

namespace BrariVo.Annotate.Services
{
    /// <summary>
    /// Manages all the available tools.
    /// </summary>
    public class ToolFactory : IToolFactory
    {
        private readonly List<ITool<ShapeBox>> _tools;

        /// <summary>
        /// Tools are resolved through the container so their own injected services are filled in;
        /// list order is the order GetTools returns.
        /// </summary>
        public ToolFactory(IUnityContainer diContainer)
        {
            // init the tools list
            // we need to use resolve<> to resolve services injected to tools
            _tools = new List<ITool<ShapeBox>>
                         {
                            diContainer.Resolve<ArrowTool>(),
                            diContainer.Resolve<LineTool>(),
                            diContainer.Resolve<FreeDrawTool>(),
                            diContainer.Resolve<CircleTool>(),
                            diContainer.Resolve<RectangleTool>(),
                            diContainer.Resolve<FilterTool>(),
                            diContainer.Resolve<TextTool>(),
                            diContainer.Resolve<CropTool>()
                         };
        }

        /// <summary>
        /// Gets all available tools.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ITool<ShapeBox>> GetTools()
        {
            // The live list is returned, so callers that cast it back could alter the factory's
            // tools.
            return _tools;
        }

        /// <summary>
        /// Gets a tool with a given state.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ITool<ShapeBox> GetTool(ToolKey key)
        {
            // Returns null when no tool has this key; with duplicate keys the earliest in the list
            // wins.
            return _tools.FirstOrDefault(x => x.Key == key);
        }

    }
}
