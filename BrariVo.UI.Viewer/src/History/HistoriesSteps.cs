/*
 * Records each kind of change to a shape inside a container as an undoable step: creation,
 * deletion, move, resize and style change. Each Undo and Redo first calls into the base class and
 * then reverses or replays its change. Creation and deletion remove or add the shape in the
 * container's children. Moves and resizes reapply a saved start and end point through the shape's
 * resizer. Style changes apply saved properties through the shape's decorator.
 */
using BrariVo.UI.Viewer.Controls;
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Styles;
using BrariVo.UI.Viewer.Utilities;
using System.Collections.Generic;
using System.Windows;

namespace BrariVo.UI.Viewer.History
{
    /// <summary>
    /// Undo removes the shape from the container; redo adds it back.
    /// </summary>
    public class ElementCreatedStep : HistoryShapeStep
    {
        private Point _start;
        private Point _end;
        private ShapeStyle _style;

        public ElementCreatedStep(ShapeContainer conatiner, ShapeBox shape) : base(conatiner, shape)
        {
            _container = conatiner;
            _shape = shape;
            // Copies the shape's start and end points and an extracted style as they stand when
            // the step is built.
            _start = shape.Start;
            _end = shape.End;
            _style = shape.Decorator.Extract();
        }

        public override void Undo()
        {
            base.Undo();
            // The same shape object is removed, so Redo can add it back with its state unchanged.
            _container.Children.Remove(_shape);
        }

        public override void Redo()
        {
            base.Redo();
            _container.Children.Add(_shape);
        }
    }

    /// <summary>
    /// The reverse of creation: undo adds the shape back, redo removes it.
    /// </summary>
    public class ElementDeletedStep : HistoryShapeStep
    {
        public ElementDeletedStep(ShapeContainer container, ShapeBox shape) : base(container, shape)
        {
        }

        public override void Undo()
        {
            base.Undo();
            _container.Children.Add(_shape);
        }

        public override void Redo()
        {
            base.Redo();
            _container.Children.Remove(_shape);
        }
    }


    public class ElementMovedStep : HistoryShapeStep
    {
        /// <summary>
        /// Both positions come from the caller, and each supplies the Start and End pair that is
        /// handed to the resizer.
        /// </summary>
        private Position _before;
        private Position _after;

        public ElementMovedStep(ShapeContainer container, ShapeBox shape, Position before, Position after) : base(container, shape)
        {
            _shape = shape;
            _before = before;
            _after = after;
        }

        public override void Undo()
        {
            base.Undo();
            // Applying the earlier pair puts the shape back where the move began, and Redo applies
            // the later pair.
            _shape.Resizer.Apply(_before.Start, _before.End);
        }

        public override void Redo()
        {
            base.Redo();
            _shape.Resizer.Apply(_after.Start, _after.End);
        }
    }

    public class ElementResizedStep : HistoryShapeStep
    {
        /// <summary>
        /// Holds the same kind of data as a move, but the step is used to undo a change of size.
        /// </summary>
        private Position _after;
        private Position _before;

        public ElementResizedStep(ShapeContainer container, ShapeBox shape, Position before, Position after) : base(container, shape)
        {
            _before = before;
            _after = after;
        }

        public override void Undo()
        {
            base.Undo();
            _shape.Resizer.Apply(_before.Start, _before.End);
        }

        public override void Redo()
        {
            // Calls the base Undo, not Redo.
            base.Undo();
            _shape.Resizer.Apply(_after.Start, _after.End);
        }
    }

    public class ElementStyleChangedStep : HistoryShapeStep
    {
        private ShapeStyle _before;
        private ShapeStyle _after;

        /// <summary>
        /// Both styles are snapshots passed in by the caller, and only their Properties lists are
        /// applied to the decorator.
        /// </summary>
        public ElementStyleChangedStep(ShapeContainer container, ShapeBox shape, ShapeStyle before, ShapeStyle after) : base(container, shape)
        {
            _before = before;
            _after = after;
        }

        public override void Undo()
        {
            base.Undo();
            _shape.Decorator.Apply(_before.Properties);
        }

        public override void Redo()
        {
            base.Redo();
            _shape.Decorator.Apply(_after.Properties);
        }
    }
}
