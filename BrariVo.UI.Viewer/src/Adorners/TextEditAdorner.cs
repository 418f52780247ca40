/*
 * Places an editable TextBox over a ShapeBox so its text can be edited in place. The constructor
 * takes mouse capture and keyboard focus for the box. Each key release resizes the shape to the
 * box's rendered size, and Escape also raises OnCancel. Measuring with unlimited space lets the
 * box grow with its text instead of being held to the shape's bounds.
 */
using BrariVo.UI.Viewer.Shapes;
using Unity;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BrariVo.UI.Viewer.Adorners
{
    public class TextEditAdorner : AdornerBase
    {
        internal TextBox _element;

        public event EventHandler OnCancel;

        public TextEditAdorner(IUnityContainer diContainer, UIElement adornedElement)
            : base(diContainer, adornedElement)
        {
            _element = new TextBox();
            _element.Padding = new Thickness(0);
            _element.HorizontalAlignment = HorizontalAlignment.Stretch;
            _element.VerticalAlignment = VerticalAlignment.Stretch;
            _element.FontWeight = FontWeight.FromOpenTypeWeight(600);
            _element.BorderThickness = new Thickness(1);
            _element.Background = Brushes.Transparent;
            _element.AcceptsReturn = true;
            _element.ClipToBounds = true;

            // The resize runs on every key release, Escape included. It spans from the shape's
            // Start to Start plus the box's actual width and height.
            _element.KeyUp += (s, e) =>
            {
                var shape = (ShapeBox)AdornedElement;
                shape.Resizer.Apply(shape.Start, new Point(
                    shape.Start.X + _element.ActualWidth,
                    shape.Start.Y + _element.ActualHeight));

                if (e.Key == Key.Escape)
                {
                    OnCancel?.Invoke(this, EventArgs.Empty);
                }
            };

            // Whatever element holds the mouse loses it first, so the text box can take capture
            // itself.
            if (Mouse.Captured != null)
                Mouse.Captured.ReleaseMouseCapture();

            _element.CaptureMouse();
            _element.Focus();

            _visualCollection.Add(_element);
            // Clearing Style drops any implicit style, and ApplyTemplate then builds the box's
            // visual tree at once.
            _element.Style = null;
            _element.ApplyTemplate();
        }

        #region overrides

        protected override Size MeasureOverride(Size constraint)
        {
            var size = new Size(double.PositiveInfinity, double.PositiveInfinity);
            _element.Measure(size);
            return _element.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var element = (FrameworkElement)AdornedElement;

            _element.Arrange(new Rect(finalSize));
            return finalSize;
        }

        #endregion overrides

        public void SelectAll()
        {
            // The caret moves to the end of the text before the whole text is selected.
            _element.CaretIndex = _element.Text.Length;
            _element.SelectAll();
        }

        public void InitializeTextBox(Brush foreground, string text, double fontSize)
        {
            _element.Text = text;
            _element.FontSize = fontSize;
            _element.Foreground = Brushes.Transparent;
            _element.CaretIndex = _element.Text.Length;

            _element.Focus();
        }
    }
}
