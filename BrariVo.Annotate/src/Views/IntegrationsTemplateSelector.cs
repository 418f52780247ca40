/*
 * Chooses NoTokenTemplate when the item is null or not a non-empty string, and ValidTokenTemplate
 * otherwise; both are looked up with FindResource from the container outward.
 */
using System.Windows.Controls;

namespace BrariVo.Annotate.Views
{
  public class IntegrationsTemplateSelector : DataTemplateSelector
  {
    public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
    {
      var itemElement = container as System.Windows.FrameworkElement;

      if (item == null)
       return itemElement.FindResource("NoTokenTemplate") as System.Windows.DataTemplate;
      // A non-string item also lands here, because the as-cast yields null.
      if (string.IsNullOrEmpty(item as string))
        return itemElement.FindResource("NoTokenTemplate") as System.Windows.DataTemplate;
      return itemElement.FindResource("ValidTokenTemplate") as System.Windows.DataTemplate;

    }

  }
}
