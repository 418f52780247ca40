/*
 * Abstract base for annotation shapes placed in a shape container on the drawing board. A shape is
 * defined by two points, Start and End. Changing either point calls OnDrag, which hands both
 * points to the subclass's Resizer, and Move shifts both points by a scale-adjusted delta through
 * the same Resizer. Selection is driven by the IsSelected dependency property, whose callback adds
 * or removes adorners on the board's adorner layer. Edits are recorded as history steps in pairs:
 * a Started method snapshots position or style, and the matching Completed method registers a step
 * holding before and after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using BrariVo.UI.Viewer.Adorners;
using BrariVo.UI.Viewer.Controls;
using BrariVo.UI.Viewer.Decorators;
using BrariVo.UI.Viewer.History;
using BrariVo.UI.Viewer.Resizers;
using BrariVo.UI.Viewer.Services;
using BrariVo.UI.Viewer.Styles;
using BrariVo.UI.Viewer.Tools;
using BrariVo.UI.Viewer.Utilities;
using Unity;

namespace BrariVo.UI.Viewer.Shapes;

public abstract class ShapeBox : System.Windows.Controls.ContentControl, ISelectable
{
    protected IUnityContainer _diContainer;
    protected IScaleService _scale;
    protected IHistoryCore _history;

    /// <summary>
    /// Snapshot written by MoveStarted and read by MoveCompleted. MoveCompleted uses whatever was
    /// stored last, so the two calls must come as a pair.
    /// </summary>
    private Position _beforeMove;

    private Position _beforeResize;
    private ShapeStyle _beforeStyle;

    /// <summary>
    /// Context must carry DiContainer, Container and Board, and IScaleService and IHistoryCore must
    /// already be registered in that container.
    /// </summary>
    public ShapeBox(AnnotatingContext context)
    {
        Context = context;
        _diContainer = context.DiContainer;
        Container = context.Container;
        Board = context.Board;
        Decorator = new DefaultDecorator(this);

        _scale = Context.DiContainer.Resolve<IScaleService>();
        _history = Context.DiContainer.Resolve<IHistoryCore>();

        // Initialize is a virtual call made from the base constructor, so a subclass override runs
        // before the subclass's own constructor body.
        Initialize();
    }

    public AnnotatingContext Context { get; set; }

    /// <summary>
    /// AffectsMeasure makes WPF remeasure the shape whenever Start changes, and the callback
    /// reshapes it through OnDrag.
    /// </summary>
    public static readonly DependencyProperty StartProperty
        = DependencyProperty.Register("Start", typeof(Point), typeof(ShapeBox),
            new FrameworkPropertyMetadata(
                new Point(0, 0),
                FrameworkPropertyMetadataOptions.AffectsMeasure,
                new PropertyChangedCallback(StartChanged)
            )
        );

    public Point Start
    {
        get => (Point)GetValue(StartProperty);
        set => SetValue(StartProperty, value);
    }

    public static readonly DependencyProperty EndProperty =
        DependencyProperty.Register("End", typeof(Point), typeof(ShapeBox),
            new FrameworkPropertyMetadata(
                new Point(0, 0),
                FrameworkPropertyMetadataOptions.AffectsMeasure,
                new PropertyChangedCallback(EndChanged)
            )
        );

    public Point End
    {
        get => (Point)GetValue(EndProperty);
        set => SetValue(EndProperty, value);
    }

    private static void StartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The callback reads both current points rather than e.NewValue. Setting Start and then
        // End applies the resizer twice, and the first time uses the old End.
        var resizer = (ShapeBox)d;
        resizer.OnDrag(resizer.Start, resizer.End);
    }

    public virtual void DoubleClicked()
    {
    }

    private static void EndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var resizer = (ShapeBox)d;
        resizer.OnDrag(resizer.Start, resizer.End);
    }

    public abstract void Initialize();

    public bool IsDraggable { get; set; } = true;
    public bool IsResizable { get; set; } = true;
    public bool IsHoverable { get; set; } = true;

    public static readonly DependencyProperty IsLockedProperty =
        DependencyProperty.Register("IsLocked", typeof(bool), typeof(ShapeBox), new PropertyMetadata(false));

    public bool IsLocked
    {
        get => (bool)GetValue(IsLockedProperty);
        set => SetValue(IsLockedProperty, value);
    }

    public static readonly DependencyProperty LineBrushProperty
        = DependencyProperty.Register("LineBrush", typeof(Brush), typeof(ShapeBox),
            new FrameworkPropertyMetadata(
                Brushes.Red
            )
        );

    public Brush LineBrush
    {
        get => (Brush)GetValue(LineBrushProperty);
        set => SetValue(LineBrushProperty, value);
    }

    public static readonly DependencyProperty LineThicknessProperty
        = DependencyProperty.Register("LineThickness", typeof(double), typeof(ShapeBox),
            new FrameworkPropertyMetadata(
                5.0
            )
        );

    public double LineThickness
    {
        get => (double)GetValue(LineThicknessProperty);
        set => SetValue(LineThicknessProperty, value);
    }

    public virtual void OnDrag(Point startDrag, Point endDrag)
    {
        Resizer.Apply(startDrag, endDrag);
    }

    public virtual void OnDrawingComplete()
    {
        DrawingComplete?.Invoke(this, EventArgs.Empty);
    }

    public virtual void Move(Vector delta)
    {
        // Dividing by the scale converts screen distance into board units: at scale 0.5 a 10-unit
        // delta becomes 20. The shape moves opposite to delta, and a non-draggable shape returns
        // here unchanged.
        delta = delta / (_scale.Current);

        if (!IsDraggable)
        {
            return;
        }

        var newStart = new Point(Start.X - delta.X, Start.Y - delta.Y);
        var newEnd = new Point(End.X - delta.X, End.Y - delta.Y);

        Resizer.Apply(newStart, newEnd);
    }

    /// <summary>
    ///     New created shape binding (should not be used for step restoration)
    /// </summary>
    public virtual void Created()
    {
        DebugConsole.MethodCall();
        _history.RegisterStep(new ElementCreatedStep(Container, this));
    }

    public void MoveStarted()
    {
        DebugConsole.MethodCall();
        // Must be called before the move begins so that MoveCompleted has a starting position.
        _beforeMove = new Position(Start, End);
    }

    public virtual void MoveCompleted()
    {
        DebugConsole.MethodCall();
        // Registers a step from the position saved by MoveStarted to the current one.
        var moveStep = new ElementMovedStep(Container, this, _beforeMove, new Position(Start, End));
        _history.RegisterStep(moveStep);
    }

    public void ResizeStarted()
    {
        DebugConsole.MethodCall();
        _beforeResize = new Position(Start, End);
    }

    public virtual void ResizeCompleted()
    {
        DebugConsole.MethodCall();
        // Registers a step from the position saved by ResizeStarted to the current one.
        var resizeStep = new ElementResizedStep(Container, this, _beforeResize, new Position(Start, End));
        _history.RegisterStep(resizeStep);
    }

    public void StyleChangeStarted()
    {
        DebugConsole.MethodCall();
        // Style snapshot taken from the Decorator for StyleChangeCompleted to compare against.
        _beforeStyle = Decorator.Extract();
    }

    public virtual void Deleted()
    {
        DebugConsole.MethodCall();
        // This only records history. Delete removes the shape from the container first and then
        // calls this method.
        var resizeStep = new ElementDeletedStep(Container, this);
        _history.RegisterStep(resizeStep);
    }

    public virtual void StyleChangeCompleted()
    {
        DebugConsole.MethodCall();
        var after = Decorator.Extract();
        var deleteStep = new ElementStyleChangedStep(Container, this, _beforeStyle, after);
        _history.RegisterStep(deleteStep);
    }

    public virtual DecoratorBase Decorator { get; private set; }

    protected double CalculateAngle(Point start, Point end)
    {
        var position = new Vector(start.X, start.Y);
        var direction = new Vector(end.X, end.Y) - position;

        // Atan2 takes X before Y here, so the angle in degrees is measured from the positive Y
        // axis and then negated. An end directly below start, direction (0,1), gives 0. An end to
        // the right, direction (1,0), gives -90.
        return -(Math.Atan2(direction.X, direction.Y) * (180 / Math.PI));
    }

    public ShapeContainer Container { get; private set; }
    public DrawingBoard Board { get; private set; }

    protected Rect CalculateRect(Point start, Point end)
    {
        return CalculateRect(start.X, end.X, start.Y, end.Y);
    }

    protected Rect CalculateRect(double x1, double x2, double y1, double y2)
    {
        // Builds a rectangle with non-negative size from two corners in any order. Note the
        // argument order x1, x2, y1, y2: x 10 and 4 with y 2 and 8 give a 6 by 6 rectangle at
        // (4,2).
        return new Rect(new Point(Math.Min(x1, x2), Math.Min(y1, y2)),
            new Point(Math.Max(x2, x1), Math.Max(y2, y1)));
    }

    /// <summary>
    ///     If the implementing <see cref="ShapeBox" /> uses <see cref="ResizeThumb" />, return them here.
    /// </summary>
    /// <returns></returns>
    public virtual ResizeThumb[] GetThumbs()
    {
        // The base returns null rather than an empty array, so callers must treat null as having
        // no thumbs.
        return null;
    }

    public static readonly DependencyProperty IsSelectedProperty
        = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ShapeBox),
            new FrameworkPropertyMetadata(
                false,
                new PropertyChangedCallback(IsSelectedChanged)));

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    private static void IsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var newValue = (bool)e.NewValue;
        var resizer = (ShapeBox)d;
        // Adorners are added to the board's layer but keyed to this shape, so GetAdorners(resizer)
        // finds them later.
        AdornerLayer layer = AdornerLayer.GetAdornerLayer(resizer.Board);

        if (newValue)
        {
            // A RectangleShape gets no border adorner.
            if (!(resizer is RectangleShape))
            {
                layer.Add(new BorderAdorner(resizer._diContainer, resizer));
            }

            if (resizer.IsResizable)
            {
                var ts = resizer as TextShape;
                // While a TextShape is in edit mode, neither resize nor info adorners are added.
                if (ts == null || (ts != null && !ts.IsInEditMode))
                {
                    layer.Add(new ResizeAdorner(resizer._diContainer, resizer));
                    // The info adorner goes only to shapes using a RectangleResizer, and never to
                    // text.
                    if (resizer.Resizer is RectangleResizer && !(resizer is TextShape))
                    {
                        layer.Add(new ShapeInfoAdorner(resizer._diContainer, resizer));
                    }
                }
            }

            resizer.OnSelected();
        }
        else
        {
            // Without a layer or without any adorners there is nothing to remove, but OnUnselected
            // still runs on every path.
            if (layer == null)
            {
                resizer.OnUnselected();
                return;
            }

            var adorners = layer.GetAdorners(resizer);
            if (adorners == null)
            {
                resizer.OnUnselected();
                return;
            }

            // Remove all adorners from selected object.
            foreach (var a in adorners)
            {
                layer.Remove(a);
            }

            resizer.OnUnselected();
        }
    }

    /// <summary>
    /// Removes the shape, gives focus to the containing window if one is found, then registers the
    /// deletion step through Deleted.
    /// </summary>
    public void Delete()
    {
        Container.Children.Remove(this);
        var window = Window.GetWindow(this);
        window?.Focus();
        Deleted();
    }

    protected virtual void OnSelected()
    {
        Cursor = Cursors.SizeAll;
    }

    protected virtual void OnUnselected()
    {
    }

    public virtual void ShowShapeInfo()
    {
        // Only shapes with a RectangleResizer get an info adorner. The layer is taken from the
        // shape itself here, not from Board.
        if (!(Resizer is RectangleResizer))
        {
            return;
        }

        var layer = AdornerLayer.GetAdornerLayer(this);
        var adorners = layer.GetAdorners(this);
        if (adorners != null)
        {
            foreach (var a in adorners)
            {
                // This keeps at most one ShapeInfoAdorner on the shape.
                if (a.GetType() == typeof(ShapeInfoAdorner))
                {
                    // Already showing
                    return;
                }
            }
        }

        layer.Add(new ShapeInfoAdorner(_diContainer, this));
    }

    public virtual void HideShapeInfo()
    {
        // Returns quietly when there is no layer or no adorners, and removes every
        // ShapeInfoAdorner found.
        var layer = AdornerLayer.GetAdornerLayer(this);
        if (layer == null)
        {
            return;
        }

        var adorners = layer.GetAdorners(this);
        if (adorners == null)
        {
            return;
        }

        foreach (var a in adorners)
        {
            if (a.GetType() == typeof(ShapeInfoAdorner))
            {
                layer.Remove(a);
            }
        }
    }

    protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
    {
        // Reports a hit for any point tested against this element, including areas its content
        // leaves transparent.
        return new PointHitTestResult(this, hitTestParameters.HitPoint);
    }

    public abstract ResizerBase Resizer { get; }

    public abstract ToolKey Key { get; }

    public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click",
        RoutingStrategy.Bubble,
        typeof(MouseButtonEventHandler), typeof(ShapeBox));

    public void Clicked(MouseButtonEventArgs e)
    {
        // Re-raises the mouse event as the bubbling Click routed event, copying the device,
        // timestamp and button.
        RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton)
        {
            RoutedEvent = ClickEvent
        });
    }

    public event RoutedEventHandler Click
    {
        add { AddHandler(ClickEvent, value); }
        remove { RemoveHandler(ClickEvent, value); }
    }

    public event EventHandler DrawingComplete;

    protected void ApplyStyleBinding(DependencyProperty pathSource, DependencyObject target, DependencyProperty property, System.Windows.Data.IValueConverter converter = null, object converterParameter = null)
    {
        // Binds the target property by name to one of this shape's dependency properties, with
        // this shape as source. This lets style values such as LineBrush flow to child elements.
        var colorBinding = new System.Windows.Data.Binding(pathSource.Name);
        colorBinding.Source = this;
        colorBinding.Converter = converter;
        colorBinding.ConverterParameter = converterParameter;
        System.Windows.Data.BindingOperations.SetBinding(target, property, colorBinding);
    }

    public virtual void OnDragEnd(Rect? area)
    {
    }

    public virtual void Discard()
    {
        // Unlike Delete, this removes the shape without registering a history step or moving
        // focus.
        Container.Children.Remove(this);
    }

    protected Effect GetDefaultEffect()
    {
        // A new effect is created on each call, so no two shapes share an instance.
        return new DropShadowEffect()
        {
            BlurRadius = 5,
            Color = Colors.Gray,
            Direction = -45,
            Opacity = 0.4,
            ShadowDepth = 1
        };
    }

    protected Rect ToDpiDependent(Rect rect)
    {
        return new Rect(ToDpiDependent(rect.TopLeft), ToDpiDependent(rect.BottomRight));
    }

    protected Point ToDpiDependent(Point point)
    {
        return new Point(ToDpiXDependent(point.X), ToDpiYDependent(point.Y));
    }

    protected double ToDpiYDependent(double toChange)
    {
        return ToDpiDependent(toChange, Context.DpiY);
    }

    protected double ToDpiXDependent(double toChange)
    {
        return ToDpiDependent(toChange, Context.DpiX);
    }

    protected double ToDpiDependent(double toChange, double dpi)
    {
        // Scales a device-independent value (96 per inch) up to the given DPI. At 144 DPI the
        // factor is 96/144, so 10 becomes 15.
        var scaleFactor = 96d / dpi;
        return toChange / scaleFactor;
    }
}
