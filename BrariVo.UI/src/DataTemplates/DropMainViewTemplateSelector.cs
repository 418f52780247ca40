/*
 * Shows the Tutorial template for a TutorialViewModel and the DropList template for anything else,
 * null included.
 */
using System.Windows;
using System.Windows.Controls;
using BrariVo.Common.Model;
using BrariVo.Common.ViewModel;
using BrariVo.UI.ViewModels;


namespace BrariVo.UI.DataTemplates {
    public class DropMainViewTemplateSelector: DataTemplateSelector {
        public DataTemplate Tutorial { get; set; }
        public DataTemplate DropList { get; set; }


        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item is TutorialViewModel) {
                return this.Tutorial;
            }
            else {
                return this.DropList;
            }
        }
    }
}
