/*
 * A text annotation that draws its text in an outlined text block inside a Viewbox, so the text
 * scales with the shape's area. The initial font size is set from the main image height. Editing
 * goes through a TextEditAdorner on the board's adorner layer. SwitchToEditMode swaps it in for
 * the selection adorners and turns board shortcuts off. Key releases copy the editor's text into
 * the output. ExitEditMode removes the editor, restores shortcuts and drops the shape if its text
 * is blank. A newly drawn text shape enters edit mode as soon as its drag ends.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using BrariVo.UI.Viewer.Adorners;
using BrariVo.UI.Viewer.Controls;
using BrariVo.UI.Viewer.Tools;
using BrariVo.UI.Viewer.Utilities;

namespace BrariVo.UI.Viewer.Shapes;

public class TextShape : RectangleShapeBase
{
    public BrariVo.UI.Viewer.Controls.OutlinedTextBlock _output;
    private TextEditAdorner _editAdorner;
    private Viewbox _viewBox;

    public TextShape(AnnotatingContext context)
        : base(context)
    {
    }

    public bool IsInEditMode { get; private set; }

    public override void Initialize()
    {
        _viewBox = new Viewbox()
        {
            Stretch = Stretch.UniformToFill,
            StretchDirection = StretchDirection.Both,
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Left
        };

        // The divisor grows as the image gets taller: 10 up to a height of 300, rising by 2 for
        // each further 150 units, and 20 above 900. A height of 500 gives 500/14, about 35.7.
        double fontSize = 36;
        if (this.Context.MainImage.ActualHeight <= 300)
            fontSize = this.Context.MainImage.ActualHeight / 10;
        else if (this.Context.MainImage.ActualHeight > 300 && this.Context.MainImage.ActualHeight <= 450)
            fontSize = this.Context.MainImage.ActualHeight / 12;
        else if (this.Context.MainImage.ActualHeight > 450 && this.Context.MainImage.ActualHeight <= 600)
            fontSize = this.Context.MainImage.ActualHeight / 14;
        else if (this.Context.MainImage.ActualHeight > 600 && this.Context.MainImage.ActualHeight <= 750)
            fontSize = this.Context.MainImage.ActualHeight / 16;
        else if (this.Context.MainImage.ActualHeight > 750 && this.Context.MainImage.ActualHeight <= 900)
            fontSize = this.Context.MainImage.ActualHeight / 18;
        else if (this.Context.MainImage.ActualHeight > 900)
            fontSize = this.Context.MainImage.ActualHeight / 20;

        // The white outline is one sixth of the font size.
        _output = new OutlinedTextBlock()
        {
            Margin = new Thickness(0),
            FontSize = fontSize,
            FontWeight = FontWeight.FromOpenTypeWeight(600),
            StrokeThickness = fontSize / 6,
            Stroke = Brushes.White,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
            TextWrapping = TextWrapping.Wrap,
            ClipToBounds = false
        };
        // The text fill follows LineBrush, so the shape's line colour is the text colour.
        ApplyStyleBinding(LineBrushProperty, _output, OutlinedTextBlock.FillProperty);

        _viewBox.Child = _output;
        _output.Effect = GetDefaultEffect();

        FocusVisualStyle = null;

        Content = _viewBox;
    }

    public override void DoubleClicked()
    {
        base.DoubleClicked();
        SwitchToEditMode(false);
    }

    public void ExitEditMode()
    {
        if (_editAdorner != null)
        {
            // Handlers are detached first so the editor no longer drives this shape.
            _editAdorner.OnCancel -= _editAdorner_OnCancel;
            _editAdorner.KeyUp -= _editAdorner_OnKeyUp;
        }

        // This calls the base OnUnselected rather than this class's override, because the override
        // itself calls ExitEditMode.
        base.OnUnselected();
        Board.ViewModel.IsShortcutEnabled = true;
        if (_editAdorner != null)
        {
            var layer = AdornerLayer.GetAdornerLayer(Board);
            if (layer != null)
            {
                layer.Remove(_editAdorner);
                _editAdorner = null;
            }

            _output.Visibility = Visibility.Visible;
            // Blank text leaves nothing to show, so the shape is removed from the container
            // without a history step.
            if (string.IsNullOrWhiteSpace(_output.Text))
            {
                Container.Children.Remove(this);
            }
        }

        Focus();
        IsInEditMode = false;
    }

    public void SwitchToEditMode(bool selectAll)
    {
        IsInEditMode = true;

        var layer = AdornerLayer.GetAdornerLayer(Board);
        // Layout is updated first so that the Viewbox's ActualWidth is current for the scale
        // factor computed below.
        UpdateLayout();
        if (layer != null)
        {
            var adorners = layer.GetAdorners(this);
            if (adorners != null)
            {
                Adorner selected = null;
                foreach (var adorner in adorners)
                {
                    if (adorner.GetType() == typeof(BorderAdorner) ||
                        adorner.GetType() == typeof(ResizeAdorner))
                    {
                        selected = adorner;
                    }
                }

                if (selected != null)
                {
                    layer.Remove(selected);
                }
            }

            layer.Add(_editAdorner = new TextEditAdorner(_diContainer, this));

            // The editor's font size is the output size times the Viewbox's current scale, so 36
            // at scale 0.5 gives 18. A NaN, infinite or non-positive result falls back to the
            // unscaled size.
            var ratio = _output.FontSize * ViewBoxExtensions.GetScaleFactor(_viewBox);

            if (double.IsNaN(ratio) || double.IsInfinity(ratio) || ratio <= 0)
            {
                ratio = _output.FontSize;
            }

            _editAdorner.InitializeTextBox(_output.Fill, _output.Text, ratio);
            _editAdorner.SelectAll();
            _editAdorner.OnCancel += _editAdorner_OnCancel;
            _editAdorner.KeyUp += _editAdorner_OnKeyUp;
            // Shortcuts stay off while typing and are restored by ExitEditMode or OnUnselected.
            Board.ViewModel.IsShortcutEnabled = false;
        }
    }

    private void _editAdorner_OnKeyUp(object sender, KeyEventArgs e)
    {
        // Each key release except Escape mirrors the editor's text. An empty editor hides the
        // output instead of clearing it, so _output.Text keeps the last non-empty text.
        if (e.Key != System.Windows.Input.Key.Escape)
        {
            if (!String.IsNullOrEmpty(_editAdorner._element.Text))
            {
                _output.Text = _editAdorner._element.Text;
                _output.Visibility = Visibility.Visible;
            }
            else
            {
                _output.Visibility = Visibility.Hidden;
            }
        }
    }

    private void _editAdorner_OnCancel(object sender, EventArgs e)
    {
        ExitEditMode();
    }

    public override void OnDragEnd(Rect? area)
    {
        base.OnDragEnd(area);
        // Selecting first runs IsSelectedChanged, which adds the selection adorners.
        // SwitchToEditMode then removes a border or resize adorner and adds the editor.
        Board.SelectionService.CurrentSelection = this;
        SwitchToEditMode(true);
    }

    protected override void OnSelected()
    {
        base.OnSelected();
    }

    protected override void OnUnselected()
    {
        base.OnUnselected();
        Board.ViewModel.IsShortcutEnabled = true;
        if (_editAdorner != null)
        {
            // Commits the editor's text even when it is empty. ExitEditMode then removes the
            // editor, and history is told that the annotations changed.
            _output.Text = _editAdorner._element.Text;
            _output.Visibility = Visibility.Visible;
            if (string.IsNullOrWhiteSpace(_output.Text))
            {
                Container.Children.Remove(this);
            }
        }

        ExitEditMode();
        Focus();
        _history.OnAnnotationsChanged();
    }

    public override ToolKey Key => ToolKey.Text;
}

/// <summary>
///     Various ViewBox extensions.
/// </summary>
public static class ViewBoxExtensions
{
    /// <summary>
    /// Returns the ratio of the Viewbox's rendered width to its child's width. The result is NaN
    /// when the child is not a FrameworkElement. A zero-width child gives infinity or NaN, which
    /// SwitchToEditMode replaces with the unscaled size.
    /// </summary>
    public static double GetScaleFactor(this Viewbox viewbox)
    {
        if (viewbox.Child == null || !(viewbox.Child is FrameworkElement))
        {
            return double.NaN;
        }

        FrameworkElement child = viewbox.Child as FrameworkElement;

        return viewbox.ActualWidth / child.ActualWidth;
    }
}
