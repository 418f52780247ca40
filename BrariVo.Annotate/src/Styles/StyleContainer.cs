/*
 * Keeps one process-wide list of remembered style values, seeded on construction with a line
 * brush, a line thickness and a transparent fill. The list is static, so every instance reads and
 * writes the same entries, and seeding adds only properties not already present. Save copies
 * values onto existing entries matched by property and ignores properties that were never seeded.
 */
using BrariVo.Annotate.Shapes;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace BrariVo.Annotate.Styles
{
    public class StyleContainer : ObservableObject
    {
        /// <summary>
        /// Static, so values saved through one container are seen by every other container.
        /// </summary>
        private static List<ShapeStyleProperty> _SavedState = new List<ShapeStyleProperty>();

        public StyleContainer()
        {            
            CreateDefault();
        }

        public List<ShapeStyleProperty> SavedState => _SavedState;        

        private void CreateDefault()
        {
            Create(ShapeBox.LineBrushProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF3A26")));
            Create(ShapeBox.LineThicknessProperty, 3.0d);
            Create(RectangleShapeBase.FillBrushProperty, Brushes.Transparent);
        }

        private void Create(DependencyProperty property, object value)
        {
            // Skipping present properties means building a second container does not reset values
            // saved earlier.
            var result = SavedState.FirstOrDefault(x => x.Property == property);
            if (result == null)
            {
                SavedState.Add(new ShapeStyleProperty(property, value));
            }
        }

        public void Save(ShapeStyleProperty item)
        {
            var result = SavedState.FirstOrDefault(x => x.Property == item.Property);
            if(result == null)
            {
                return;
            }

            // Assigning through the setter raises ValueChanged on the saved entry when the value
            // differs.
            result.Value = item.Value;
        }

        public void Save(IEnumerable<ShapeStyleProperty> source)
        {
            foreach (var item in source)
            {
                Save(item);
            }
        }
    }
}
