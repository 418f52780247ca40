using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Styles;
using System.Collections.Generic;
using System.Windows;

namespace BrariVo.UI.Viewer.Decorators
{
    /// <summary>
    /// Decorate a <see cref="ShapeBox"/> object
    /// </summary>
    public abstract class DecoratorBase<TElement> : DecoratorBase
        where TElement : ShapeBox
    {
        public DecoratorBase(TElement element)
        {
            Element = element;
        }
        public TElement Element { get; set; }
    }
    public abstract class DecoratorBase
    {
        /// <summary>
        /// Applys style to the shape
        /// </summary>
        public abstract void Apply(IEnumerable<ShapeStyleProperty> style);
        /// <summary>
        /// Reads the current style values back from the element.
        /// </summary>
        public abstract ShapeStyle Extract();
        /// <summary>
        /// Extracts the default style for an UIElement. A static factory that give you a new instance of ShapeStyle.
        /// </summary>
        public abstract ShapeStyle GetDefaults();
    }
}
