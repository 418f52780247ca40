/*
 * Maps a restriction to its editor template: password restrictions get Password, member
 * restrictions get Members, and any other restriction or null gets Empty.
 */
using BrariVo.Common.Model;
using System.Windows;
using System.Windows.Controls;
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.DataTemplates
{
    public class RestrictionContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Empty { get; set; }
        public DataTemplate Password { get; set; }
        public DataTemplate Members { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate template = this.Empty;
            // The cast throws for an item that is not a DropRestriction, but a null item passes
            // through it and ends up with Empty.
            DropRestriction restriction = (DropRestriction)item;
            if (restriction as DropPasswordRestriction != null)
            {
                template = this.Password;
            }
            else if (restriction as DropMemberRestriction != null)
            {
                template = this.Members;
            }

            return template;
        }
    }
}
