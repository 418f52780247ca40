/*
 * Upgrade dialog whose WindowContent reads and writes its Presenter's Content, so content set
 * through the base property appears there.
 */
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for WindowDialogUpgrade.xaml
    /// </summary>
    public partial class WindowDialogUpgrade : WindowDialogBase
    {
        public WindowDialogUpgrade()
        {
            InitializeComponent();
        }

        public override object WindowContent
        {
            get => Presenter.Content;
            set => Presenter.Content = value;
        }
    }
}
