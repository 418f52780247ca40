/*
 * One-way converter from a Color to a brush. Ordinary colors become a SolidColorBrush, while
 * transparent becomes a half-opaque gray checkerboard, so the lack of color is still visible.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace BrariVo.Annotate.Utilities.Converters
{
    public class ColorToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {           
            // Unboxing throws for null or for any value that is not a Color.
            Color value2 = (Color)value;
            if (value2 == Colors.Transparent)
            {
                // The tiles are an absolute 10 by 10 units, and Stretch None keeps the drawing
                // unscaled inside each tile.
                DrawingBrush result = new DrawingBrush()
                {
                    Stretch = Stretch.None,
                    TileMode = TileMode.Tile,
                    Viewport = new System.Windows.Rect(0, 0, 10, 10),
                    ViewportUnits = BrushMappingMode.Absolute,                    
                    Opacity = 0.5,
                };                

                DrawingGroup group = new DrawingGroup();

                GeometryDrawing dr1 = new GeometryDrawing();
                dr1.Brush = Brushes.Gray;

                var geometryGroup = new GeometryGroup();
                // Gray squares at (0,0) and (5,5) fill two opposite quarters of each tile and
                // leave the other two empty, so tiling them forms a checkerboard.
                geometryGroup.Children.Add(new RectangleGeometry(new Rect(0, 0, 5, 5)));
                geometryGroup.Children.Add(new RectangleGeometry(new Rect(5, 5, 5, 5)));

                dr1.Geometry = geometryGroup;
                group.Children.Add(dr1);

                result.Drawing = group;
                return result;
            }

            return new SolidColorBrush((Color)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
