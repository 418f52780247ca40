/*
 * Base for shapes laid out along a drag line. Initialize installs a rotate-then-translate
 * transform group and makes the element from CreateShape the content, so it must run before
 * OnDrag, which writes to the rotation. OnDrag stores the endpoints and turns the box around the
 * drag start, and MeasureOverride sizes the box from those stored endpoints.
 */
using BrariVo.Annotate.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrariVo.Annotate.Shapes
{
    public abstract class BaseShapeBox : ShapeBox
    {
        /// <summary>
        /// Rotation is added before translation, so the group applies the turn first.
        /// </summary>
        TransformGroup _transformation;

        RotateTransform _rotateTransformation;
        TranslateTransform _translateTransform;

        Point _start;
        Point _end;

        FrameworkElement _shape;

        public BaseShapeBox(AnnotatingContext context) : base(context)
        {
        }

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

        public abstract FrameworkElement CreateShape();

        public override void OnDrag(Point startDrag, Point endDrag)
        {
            _start = startDrag;
            _end = endDrag;

            double angle = CalculateAngle(startDrag, endDrag);

            _rotateTransformation.Angle = angle;

            _rotateTransformation.CenterX = startDrag.X;
            _rotateTransformation.CenterY = startDrag.Y;
        }

        /// <summary>
        /// Fixed width of 20 and height equal to the drag distance; e.g. start (0,0) and end
        /// (30,40) give 20 by 50, and before any drag both points are (0,0), giving 20 by 0.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            double length = Point.Subtract(_end, _start).Length;
            return new Size(20, length);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return base.ArrangeOverride(arrangeBounds);
        }
    }
}
