/*
 * Contract for a drawing tool that gives default style properties and a style, optionally based on
 * another, and creates shapes in an AnnotatingContext. Covariant T lets it serve as
 * ITool<ShapeBox>.
 */
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Styles;
using BrariVo.UI.Viewer.Utilities;
using System.Collections.Generic;
using System.Windows.Input;

namespace BrariVo.UI.Viewer.Tools
{
    public interface ITool<out T> where T : ShapeBox
    {
        IEnumerable<ShapeStyleProperty> GetDefaultProperties();
        ShapeStyle GetDefaultStyle(ShapeStyle baseOn = null);
        T CreateShape(AnnotatingContext context);

        Key Shortcut { get; }
        ToolKey Key { get; }
        string TrackingEventName { get; }
    }
}
