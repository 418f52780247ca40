using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace BrariVo.UI.Viewer.Controls
{
    /// <summary>
    /// Size read-out (width x height) of the shape set as DataContext; ShapeInfoAdorner shows it
    /// beside the shape.
    /// </summary>
    public class ShapeInfo : Border
    {
        public ShapeInfo()
        {
            Background = new SolidColorBrush(Color.FromArgb(0xB0, 0, 0, 0));
            Padding = new Thickness(4, 1, 4, 1);
            var text = new TextBlock { Foreground = Brushes.White, FontSize = 11 };
            var size = new MultiBinding { StringFormat = "{0:0} x {1:0}" };
            size.Bindings.Add(new Binding(nameof(ActualWidth)));
            size.Bindings.Add(new Binding(nameof(ActualHeight)));
            text.SetBinding(TextBlock.TextProperty, size);
            Child = text;
        }
    }
}
