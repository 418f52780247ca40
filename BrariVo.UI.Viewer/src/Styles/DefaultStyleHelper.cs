/*
 * Gives a new rectangle default style for any key; GetDefaults never touches the null element.
 */
using BrariVo.UI.Viewer.Decorators;
using BrariVo.UI.Viewer.Tools;

namespace BrariVo.UI.Viewer.Styles
{
    public class DefaultStyleHelper
    {
        public ShapeStyle Get(ToolKey key)
        {
            return new RectangleDecorator(null).GetDefaults();
        }
    }
}
