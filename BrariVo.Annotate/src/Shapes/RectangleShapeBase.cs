/*
 * A base class for box-shaped shapes. It supplies a RectangleResizer and a RectangleDecorator,
 * creating a new instance on each property read. It also declares two dependency properties:
 * FillBrush, which defaults to transparent, and FillOpacity, which defaults to 0.5. RectangleShape
 * and TextShape derive from it.
 */
using BrariVo.Annotate.Decorators;
using BrariVo.Annotate.Resizers;
using BrariVo.Annotate.Utilities;
using System.Windows;
using System.Windows.Media;

namespace BrariVo.Annotate.Shapes {
    public abstract class RectangleShapeBase : ShapeBox {
        public RectangleShapeBase(AnnotatingContext context) : base(context) {
        }

        public override ResizerBase Resizer {
            get { return new RectangleResizer(this); }
        }

        /// <summary>
        /// Every read creates a new decorator, so callers that need the same instance must keep
        /// their own reference.
        /// </summary>
        public override DecoratorBase Decorator {
            get {
                return new RectangleDecorator(this);
            }
        }
        #region Properties

        /// <summary>
        /// With a transparent default, a new rectangle shows only its outline until a fill brush is
        /// set.
        /// </summary>
        public static readonly DependencyProperty FillBrushProperty = DependencyProperty.Register("FillBrush", typeof(Brush), typeof(RectangleShapeBase), new PropertyMetadata(Brushes.Transparent));
        public static readonly DependencyProperty FillOpacityProperty = DependencyProperty.Register("FillOpacity", typeof(double), typeof(RectangleShape), new PropertyMetadata(0.5));

        public Brush FillBrush {
            get { return (Brush)GetValue(FillBrushProperty); }
            set { SetValue(FillBrushProperty, value); }
        }
        
        public double FillOpacity {
            get { return (double)GetValue(FillOpacityProperty); }
            set { SetValue(FillOpacityProperty, value); }
        }
        #endregion

    }
}
