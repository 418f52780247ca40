/*
 * Maps a style entry to one of the templates assigned to this selector's properties by comparing
 * the entry's Property with the shape dependency-property identifiers. Unmatched properties fall
 * through to the base selector, which returns null.
 */
using BrariVo.Annotate.Styles;
using BrariVo.Annotate.Tools;
using System.Windows;
using System.Windows.Controls;

namespace BrariVo.Annotate.Views.Toolbar
{
  public class StyleItemTemplateSelector : DataTemplateSelector
  {
    public DataTemplate LineThickness { get; set; }
    public DataTemplate InnerColorPicker { get; set; }
    public DataTemplate OuterColorPicker { get; set; }
    public DataTemplate OpacityPicker { get; set; }
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {

      // This is a direct cast, so every item shown with this selector must be a
      // ShapeStyleProperty.
      ShapeStyleProperty element = (ShapeStyleProperty)item;

      if (element.Property == Shapes.ShapeBox.LineThicknessProperty)
        return LineThickness;
      if (element.Property == Shapes.ShapeBox.LineBrushProperty)
        return OuterColorPicker;
      if (element.Property == Shapes.RectangleShapeBase.FillBrushProperty)
        return InnerColorPicker;

      return base.SelectTemplate(item, container);
    }

  }
}
