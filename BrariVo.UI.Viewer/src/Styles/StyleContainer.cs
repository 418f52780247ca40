/*
 * Keeps the last used style values in one static list shared by every instance. Each constructor
 * seeds only the entries that are missing, and Save copies values into entries that already exist.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SD = System.Drawing;
using BrariVo.UI.Viewer.Shapes;

namespace BrariVo.UI.Viewer.Styles
{
    public class StyleContainer : ObservableObject
    {
        // This will live for as long as the app it self lives
        private static List<ShapeStyleProperty> _SavedState = new List<ShapeStyleProperty>();
        public List<ShapeStyleProperty> SavedState => _SavedState;
        public StyleContainer()
        {
            CreateDefault();
        }

        private void CreateDefault()
        {
            Create(ShapeBox.LineBrushProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF3A26")));
            Create(ShapeBox.LineThicknessProperty, 3d);
            Create(RectangleShapeBase.FillBrushProperty, Brushes.Transparent);
        }
        private void Create(DependencyProperty property, object value)
        {
            // Existing entries are kept, so a second StyleContainer does not reset values saved
            // through the first.
            if (SavedState.FirstOrDefault(x => x.Property == property) == null)
                SavedState.Add(new ShapeStyleProperty(property, value));
        }
        public void Save(ShapeStyleProperty item)
        {
            var saved = SavedState.FirstOrDefault(x => x.Property == item.Property);
            // Properties with no saved entry are ignored rather than added.
            if (saved == null) return;
            // Assigning through the setter raises ValueChanged on the saved entry when the value
            // differs.
            saved.Value = item.Value;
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
