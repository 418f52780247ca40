/*
 * Base for shapes laid out along a drag. Initialize installs a rotate-then-translate transform
 * group and puts the subclass's element from CreateShape in as content. OnDrag records the drag
 * endpoints and turns the box about the start point, and layout sizes the box to the drag length.
 * Initialize must run before OnDrag, which uses the rotate transform that Initialize creates.
 */
using BrariVo.UI.Viewer.Tools;
using BrariVo.UI.Viewer.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrariVo.UI.Viewer.Shapes
{
    public abstract class BaseShapeBox : ShapeBox
    {
        public BaseShapeBox(AnnotatingContext context) : base(context)
        {
        }

        private TransformGroup _transformation;
        private RotateTransform _rotateTransformation;
        private TranslateTransform _translateTransform;
        private Point _start;
        private Point _end;

        private FrameworkElement _shape;
        public abstract FrameworkElement CreateShape();

        public override void Initialize()
        {
            RenderTransform = _transformation = new TransformGroup();
            _rotateTransformation = new RotateTransform();
            _translateTransform = new TranslateTransform();
            _transformation.Children.Add(_rotateTransformation);
            _transformation.Children.Add(_translateTransform);
            _shape = CreateShape();
            Content = _shape;
            VerticalAlignment = VerticalAlignment.Center;
            HorizontalAlignment = HorizontalAlignment.Center;
            
        }

        public override void OnDrag(Point startDrag, Point endDrag)
        {
            _start = startDrag;
            _end = endDrag;
            var angle = CalculateAngle(startDrag, endDrag);
            _rotateTransformation.Angle = angle;
            _rotateTransformation.CenterX = startDrag.X;
            _rotateTransformation.CenterY = startDrag.Y;

        }
        /// <summary>
        /// Width is fixed at 20 and height is the drag length: a drag from (0,0) to (3,4) gives 20
        /// by 5, and before any drag both points are (0,0), so the height is 0.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(20, Point.Subtract(_end, _start).Length);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return base.ArrangeOverride(arrangeBounds);
        }
    }
}
