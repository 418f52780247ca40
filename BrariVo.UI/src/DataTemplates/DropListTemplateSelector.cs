/*
 * Chooses the InProgress template for DropItemInProgress items, and Default for every other item,
 * including null.
 */
using BrariVo.Common.Model;
using System.Windows;
using System.Windows.Controls;

namespace BrariVo.UI.DataTemplates {
    public class DropListTemplateSelector : DataTemplateSelector {
        public DataTemplate Default { get; set; }
        public DataTemplate InProgress { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item is DropItemInProgress) {
                return this.InProgress;
            }
            else {
                return this.Default;
            }
        }
    }
}
