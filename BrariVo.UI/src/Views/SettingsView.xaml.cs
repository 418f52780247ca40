namespace BrariVo.UI.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using BrariVo.Common.Model;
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

        // A shortcut box tells the view model which slot (its Tag) takes the next key press.
        private void Hotkey_GotFocus(object sender, RoutedEventArgs e)
        {
            ViewModel.GotFocusCommand.Execute(int.Parse((string)((FrameworkElement)sender).Tag));
        }

        // Print Screen comes through the hotkey service; any other combination is read here.
        private void Hotkey_KeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            e.Handled = true;
            if (key < Key.LeftShift || key > Key.RightAlt)
                ViewModel.PrintScreenHotKeyPressed(this, new Hotkey(true, key, Keyboard.Modifiers));
        }
    }
}
