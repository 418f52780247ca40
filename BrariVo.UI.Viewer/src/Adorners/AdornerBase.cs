/*
 * Common base for the shape adorners: it resolves IScaleService from the given Unity container and
 * reports the visuals in _visualCollection to WPF, so subclasses only add children there and
 * arrange them.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using BrariVo.UI.Viewer.Services;
using BrariVo.UI.Viewer.Shapes;
using Unity;

namespace BrariVo.UI.Viewer.Adorners
{
    public class AdornerBase : Adorner
    {
        protected readonly VisualCollection        _visualCollection;
        protected          IScaleService           _scale;
        protected          IUnityContainer         _diContainer;

        public AdornerBase(IUnityContainer container, UIElement adornedElement) : base(adornedElement)
        {
            _diContainer      = container;
            _scale            = container.Resolve<IScaleService>();
            _visualCollection = new VisualCollection(this);
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visualCollection[index];
        }

        protected override int VisualChildrenCount
        {
            get { return _visualCollection.Count; }
        }

        public ShapeBox Element
        {
            get
            {
                // Throws InvalidCastException when the adorner was built over an element that is
                // not a ShapeBox.
                return (ShapeBox) this.AdornedElement;
            }
        }
    }
}
