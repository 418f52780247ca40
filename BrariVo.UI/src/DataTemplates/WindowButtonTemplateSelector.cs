/*
 * Chooses a button template from a ButtonType, taken either from a WindowCommandBase's Type or
 * from a bare ButtonType item, with Default as the fallback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrariVo.Common.ViewModel;


namespace BrariVo.UI.DataTemplates {
    /// <summary>
    /// Picks a template based on the ButtonType enum in BrariVo.Common.ViewModel.WindowCommandBase
    /// </summary>
    public class WindowButtonTemplateSelector : DataTemplateSelector {
        public DataTemplate Default { get; set; }
        public DataTemplate Primary { get; set; }
        public DataTemplate Link { get; set; }
        public DataTemplate Special { get; set; }
        public DataTemplate Alternate { get; set; }


        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // Items that are neither a command nor a ButtonType, including null, keep this zero
            // value of the enum and go through the switch with it.
            ButtonType buttonType = default(ButtonType);
			WindowCommandBase command = item as WindowCommandBase;
            if (command == null) {
                if (item is ButtonType) {
                    buttonType = (ButtonType)item;
                }
            }
            else {
                buttonType = command.Type;
            }

            switch (buttonType) {
                case ButtonType.Default:
                    return Default;
                case ButtonType.Primary:
                    return Primary;
                case ButtonType.Link:
                    return Link;
                case ButtonType.Special:
                    return Special;
                case ButtonType.Alternate:
                    return Alternate;
                // Enum values outside the named cases, such as casts of arbitrary integers, use
                // Default.
                default:
                    return Default;
            }
        }
    }
}
