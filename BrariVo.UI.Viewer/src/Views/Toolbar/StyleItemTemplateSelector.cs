/*
 * Picks the editor template for a shape style entry by comparing its dependency property with the
 * ShapeBox and RectangleShapeBase identifiers.
 */
namespace BrariVo.UI.Viewer.Views.Toolbar
{
  using BrariVo.UI.Viewer.Shapes;
  using BrariVo.UI.Viewer.Styles;
  using System.Windows;
  using System.Windows.Controls;

  public class StyleItemTemplateSelector : DataTemplateSelector
  {
    public DataTemplate LineThickness
    {
      get;
      set;
    }
    public DataTemplate InnerColorPicker
    {
      get;
      set;
    }

    public DataTemplate OuterColorPicker
    {
      get;
      set;
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      // A direct cast, so any item that is not a ShapeStyleProperty throws.
      var shapeStyle = (ShapeStyleProperty)item;

      // Dependency property identifiers are singletons, so reference equality picks the match.
      if (shapeStyle.Property == ShapeBox.LineThicknessProperty)
      {
        return LineThickness;
      }
      else if (shapeStyle.Property == ShapeBox.LineBrushProperty)
      {
        return OuterColorPicker;
      }
      else if (shapeStyle.Property == RectangleShapeBase.FillBrushProperty)
      {
        return InnerColorPicker;
      }
      else
      {
        // Other properties fall back to the base selector, which returns null, so they get no
        // template from here.
        return base.SelectTemplate(item, container);
      }
    }
  }
}
