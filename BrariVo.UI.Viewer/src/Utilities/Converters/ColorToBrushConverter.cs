/*
 * Turns a bound Color into a brush for display. Any colour other than Colors.Transparent becomes a
 * solid brush, while Colors.Transparent becomes a half-opaque grey checkerboard so that a
 * transparent choice stays visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace BrariVo.UI.Viewer.Utilities.Converters
{
    /// <summary>
    /// Responsible for converting from <see cref="Color"/> to <see cref="Brush"/>.
    /// </summary>
    public class ColorToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="Color"/> to a <see cref="SolidColorBrush"/>, or to a checkered brush when transparent.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing requires a Color, so any other value, including null, throws.
            var color = (Color) value;
            if (color == Colors.Transparent)
            {
                // Each tile is drawn at its own 10 by 10 size and repeated across the area,
                // whatever the target's size.
                var result = new DrawingBrush
                {
                    Stretch = Stretch.None,
                    TileMode = TileMode.Tile,
                    Viewport = new Rect(0, 0, 10, 10),
                    ViewportUnits = BrushMappingMode.Absolute,
                    Opacity = 0.5
                };
                var drawingGroup = new DrawingGroup();
                var firstItem = new GeometryDrawing();
                firstItem.Brush = Brushes.Gray;
                var pathGeometry = new GeometryGroup();
                // Two grey 5 by 5 squares in opposite corners of the tile leave the other two
                // corners empty, which gives the checker pattern.
                pathGeometry.Children.Add(new RectangleGeometry(new Rect(0, 0, 5, 5)));
                pathGeometry.Children.Add(new RectangleGeometry(new Rect(5, 5, 5, 5)));
                firstItem.Geometry = pathGeometry;
                drawingGroup.Children.Add(firstItem);
                result.Drawing = drawingGroup;
                return result;
            }
            
            
            return new SolidColorBrush(color);
        }

        /// <summary>
        /// Unused.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one way, and binding back throws.
            throw new NotImplementedException();
        }
    }
}
