/*
 * Base classes for shape resizers. The non-generic base requires Apply and offers optional thumbs
 * and a thumb refresh. The generic base holds the shape and wires thumb drag events to it. Drag
 * completion is reported to the shape, matching the ResizeStarted calls that derived resizers make
 * when a drag starts.
 */
using BrariVo.UI.Viewer.Controls;
using BrariVo.UI.Viewer.Shapes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BrariVo.UI.Viewer.Resizers
{
    public abstract class ResizerBase<TElement> : ResizerBase
        where TElement : ShapeBox
    {
        public ResizerBase(TElement element)
        {
            Element = element;
        }

        public TElement Element { get; set; }

        protected ResizeThumb InitalizeThumb(ResizeThumb thumb, Cursor cursor, DragDeltaEventHandler handler, DragStartedEventHandler dragStarted, DragCompletedEventHandler dragCompleted)
        {
            // The handlers are removed from the previous thumb before it is replaced, so the old
            // thumb can no longer drive this resizer.
            if (thumb is object)
            {
                thumb.DragDelta -= handler;
                if (dragStarted is object) thumb.DragStarted -= dragStarted;
                if (dragCompleted is object) thumb.DragCompleted -= dragCompleted;
            }

            // A new instance is always returned; the argument is used only to unhook the old
            // thumb.
            thumb = new ResizeThumb();

            thumb.Cursor = cursor;
            thumb.DragDelta += handler;
            if (dragStarted is object) thumb.DragStarted += dragStarted;
            if (dragCompleted is object) thumb.DragCompleted += dragCompleted;

            return thumb;
        }

        /// <summary>
        /// Shared completion handler that tells the shape its resize has finished.
        /// </summary>
        protected void DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Element.ResizeCompleted();
        }
    }

    public abstract class ResizerBase
    {
        public abstract void Apply(Point startDrag, Point endDrag);

        public virtual ResizeThumb[] GetThumbs()
        {
            // The default is no thumbs, which NoResizer relies on.
            return new ResizeThumb[0];
        }

        public virtual void RefreshThumbPositions()
        {
        }
    }
}
