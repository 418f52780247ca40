/*
 * Code-behind for the invite-member view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for InviteMemberView.xaml
    /// </summary>
    public partial class InviteMemberView : UserControl
    {
        #region Constructor

        public InviteMemberView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
