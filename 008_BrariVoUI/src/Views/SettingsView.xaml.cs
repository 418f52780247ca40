namespace BrariVo.UI.Views
{
    using System.Windows.Controls;
    using BrariVo.UI.ViewModels;

    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        private SettingsViewModel ViewModel
        {
            get { return (SettingsViewModel)this.DataContext; }
        }
    }
}
