/*
 * Supplies a default shape style: Get ignores its key and returns whatever GetDefaults gives on a
 * RectangleDecorator built with a null argument.
 */
using BrariVo.Annotate.Decorators;
using BrariVo.Annotate.Tools;

namespace BrariVo.Annotate.Styles
{
    public class DefaultStyleHelper
    {
        public DefaultStyleHelper()
        {
        }

        public ShapeStyle Get(ToolKey key)
        {
            var style = new RectangleDecorator(null).GetDefaults();
            return style;
        }
    }
}
