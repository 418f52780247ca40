/*
 * Shows text in an outlined text block inside a uniform Viewbox, so the text scales with the
 * shape's box. Edit mode puts a TextEditAdorner over the shape. It starts on a double-click, or at
 * the end of the drag that creates the shape. It removes the border or resize adorner and turns
 * board shortcuts off, and each key-up copies the typed text into the block. ExitEditMode, which
 * cancel and unselect both reach, removes the adorner, turns shortcuts back on, and removes the
 * shape if its text is empty or whitespace. ViewBoxExtensions supplies the scale factor used to
 * size the editor's text.
 */
using BrariVo.Annotate.Adorners;
using BrariVo.Annotate.Controls;
using BrariVo.Annotate.Tools;
using BrariVo.Annotate.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace BrariVo.Annotate.Shapes {
    public class TextShape : RectangleShapeBase {
        public OutlinedTextBlock _output;
        private TextEditAdorner _editAdorner;
        private Viewbox _viewBox;
        public TextShape(AnnotatingContext context) : base(context) {
        }

        public override ToolKey Key {
            get { return ToolKey.Text; }
        }

        public bool IsInEditMode { get; private set; }

        public override void Initialize() {
            //fundamentals -- viewbox init
            _viewBox = new Viewbox {
                Stretch = Stretch.Uniform,
                StretchDirection = StretchDirection.Both,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left
            };

            // Every finite height matches one branch, so 36 remains only for a height that fails
            // every comparison, such as NaN. The divisor grows by 2 for each 150-unit band. A
            // height of 300 gives 30, a height of 500 gives about 35.7, and a height of 1000 gives
            // 50.
            double outputratio = 36;
            if (Context.MainImage.ActualHeight <= 300) {
                outputratio = Context.MainImage.ActualHeight / 10;
            } else if (Context.MainImage.ActualHeight > 300 && Context.MainImage.ActualHeight <= 450) {
                outputratio = Context.MainImage.ActualHeight / 12;
            } else if (Context.MainImage.ActualHeight > 450 && Context.MainImage.ActualHeight <= 600) {
                outputratio = Context.MainImage.ActualHeight / 14;
            } else if (Context.MainImage.ActualHeight > 600 && Context.MainImage.ActualHeight <= 750) {
                outputratio = Context.MainImage.ActualHeight / 16;
            } else if (Context.MainImage.ActualHeight > 750 && Context.MainImage.ActualHeight <= 900) {
                outputratio = Context.MainImage.ActualHeight / 18;
            } else if (Context.MainImage.ActualHeight > 900) {
                outputratio = Context.MainImage.ActualHeight / 20;
            }

            _output = new OutlinedTextBlock {
                Margin = new Thickness(0),
                FontSize = outputratio,
                FontWeight = FontWeight.FromOpenTypeWeight(600),
                StrokeThickness = outputratio/6,
                Stroke = Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                TextWrapping = TextWrapping.Wrap,
                ClipToBounds = false
            };
            ApplyStyleBinding(LineBrushProperty, _output, OutlinedTextBlock.FillProperty);

            _viewBox.Child = _output;
            _output.Effect = GetDefaultEffect();
            // With no focus visual, the Focus() calls after editing draw no dotted rectangle
            // around the shape.
            this.FocusVisualStyle = null;
            Content = _viewBox; 
        }

        public override void DoubleClicked() {
            base.DoubleClicked();
            SwitchToEditMode(false);
        }

        /// <summary>
        /// Handlers are detached before the adorner is removed. The method calls base.OnUnselected
        /// rather than the override, because the override calls ExitEditMode and would recurse.
        /// </summary>
        public void ExitEditMode() {

            if (_editAdorner != null) {
                _editAdorner.OnCancel -= _editAdorner_OnCancel;
                _editAdorner.KeyUp -= _editAdorner_OnKeyUp;
            }
            base.OnUnselected();
            Board.ViewModel.IsShortcutEnabled = true;
            if (_editAdorner != null) {
                var layer = AdornerLayer.GetAdornerLayer(Board);
                if (layer != null) {
                    layer.Remove(_editAdorner);
                    // _editAdorner is cleared only when an adorner layer is found. Without a
                    // layer, the reference stays and the text checks below still run.
                    _editAdorner = null;
                }
                _output.Visibility = Visibility.Visible;
                // Text that is empty or only whitespace means nothing is left to show, so the
                // shape removes itself from its container.
                if (string.IsNullOrWhiteSpace(_output.Text)) {
                    Container.Children.Remove(this);
                }
            }
            Focus();
            IsInEditMode = false;
        }

        public void SwitchToEditMode(bool selectAll) {
            IsInEditMode = true;
            var layer = AdornerLayer.GetAdornerLayer(Board);
            // UpdateLayout refreshes ActualWidth values, which GetScaleFactor reads further down.
            UpdateLayout();
            if (layer != null) {
                var adorners = layer.GetAdorners(this);
                if (adorners != null) {
                    Adorner storedBounding = null;
                    foreach (var adorner in adorners) {
                        // The exact type check ignores subclasses. If several adorners match, only
                        // the last one found is removed.
                        if (adorner.GetType() == typeof(BorderAdorner) || adorner.GetType() == typeof(ResizeAdorner)) {
                            storedBounding = adorner;
                        }
                    }
                    if (storedBounding != null) {
                        layer.Remove(storedBounding);
                    }
                }
                layer.Add(_editAdorner = new TextEditAdorner(_diContainer, this));
                // For example, a font size of 30 in a Viewbox 200 units wide, with text 100 units
                // wide, gives a factor of 2 and an editor text height of 60. A missing or
                // zero-width child gives NaN or infinity, which falls back to the plain font size.
                var textHeight = _output.FontSize * _viewBox.GetScaleFactor();
                if (double.IsNaN(textHeight) || double.IsInfinity(textHeight) || textHeight <= 0) {
                    textHeight = _output.FontSize;
                }

                _editAdorner.InitializeTextBox(_output.Fill, _output.Text, textHeight);
                _editAdorner.SelectAll();
                _editAdorner.OnCancel += _editAdorner_OnCancel;
                _editAdorner.KeyUp += _editAdorner_OnKeyUp;
                // Board shortcuts stay off until ExitEditMode or OnUnselected turns them back on.
                Board.ViewModel.IsShortcutEnabled = false;
            }
        }

        /// <summary>
        /// Keys other than Escape mirror the editor's text into the block. An emptied editor only
        /// hides the block, so _output.Text keeps its last non-empty value until OnUnselected
        /// copies the final text.
        /// </summary>
        void _editAdorner_OnKeyUp(object sender, KeyEventArgs e) {
            if (e.Key != Key.Escape) {
                if (!string.IsNullOrEmpty(_editAdorner._element.Text)) {
                    _output.Text = _editAdorner._element.Text;
                    _output.Visibility = Visibility.Visible;
                } else {
                    _output.Visibility = Visibility.Hidden;
                }
            }
        }

        void _editAdorner_OnCancel(object sender, EventArgs e) {
            ExitEditMode();
        }

        /// <summary>
        /// After the drag that creates it, the text shape becomes the current selection and goes
        /// straight into edit mode.
        /// </summary>
        public override void OnDragEnd(Rect? area) {
            base.OnDragEnd(area);
            Board.SelectionService.CurrentSelection = this;
            SwitchToEditMode(true);
        }

        protected override void OnSelected() {
            base.OnSelected();
        }

        /// <summary>
        /// The editor's final text, even an empty one, is copied into the block before ExitEditMode
        /// runs. That lets the empty-text check remove a shape the user cleared.
        /// </summary>
        protected override void OnUnselected() {
            base.OnUnselected();
            Board.ViewModel.IsShortcutEnabled = true;
            if (_editAdorner != null) {
                _output.Text = _editAdorner._element.Text;
                _output.Visibility = Visibility.Visible;
                if (string.IsNullOrWhiteSpace(_output.Text)) {
                    Container.Children.Remove(this);
                }
            }
            ExitEditMode();
            Focus();
        }
    }
    public static class ViewBoxExtensions {
        /// <summary>
        /// Returns NaN when there is no FrameworkElement child. Under uniform stretch the width
        /// ratio equals the scale on both axes, so a 200-unit Viewbox around a 100-unit child gives
        /// 2, and a child with zero width gives infinity or NaN.
        /// </summary>
        public static double GetScaleFactor(this Viewbox viewbox) {
            if (viewbox.Child == null || !(viewbox.Child is FrameworkElement))
                return Double.NaN;

            var child = viewbox.Child as FrameworkElement;
            return viewbox.ActualWidth / child.ActualWidth;
        }
    }
}
