/*
 * Code-behind for the main view that turns button clicks and hover into commands on
 * DropMainViewModel, whose DataContext every handler casts.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrariVo.Common.Configuration;
using BrariVo.UI.ViewModels;
using GalaSoft.MvvmLight.Ioc;

namespace BrariVo.UI.Views
{
	/// <summary>
	/// Interaction logic for DropMainView.xaml
	/// </summary>
	public partial class DropMainView : UserControl
    { 
        public DropMainView() 
        { 
            this.InitializeComponent();
        }

        /// <summary>
        /// The view model's command runs first. Then the menu gets the button's DataContext,
        /// because a ContextMenu does not inherit it, and its gestures are refreshed before IsOpen
        /// is toggled.
        /// </summary>
        private void ShowMoreContextMenu_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as DropMainViewModel).Commands.ShowMoreContextMenuCommand.Execute(null);

            if (((Button)sender).ContextMenu != null)
            {
                ContextMenu cm = ((Button)sender).ContextMenu;
                cm.DataContext = ((Button)sender).DataContext;

                // Refresh the configured keys
                ((DropMainViewModel)cm.DataContext).Commands.RefreshCommandGestures();

                cm.IsOpen = !cm.IsOpen;
            }
        }

        /// <summary>
        /// Public so that code holding this view can make the view model reload its configured
        /// shortcut keys.
        /// </summary>
        public void RefreshMainCommandGestures()
        {
            (this.DataContext as DropMainViewModel).RefreshCommandGestures.Execute(null);
        }

        private void HoverButton_MouseEnter(object sender, MouseEventArgs e)
        {
            DropMainViewModel vm = (DropMainViewModel)this.DataContext;

            // Hovering shows the screenshot coachmark only while it is active. The event is marked
            // handled either way, so it does not bubble further.
            if (vm.IsScreenshotCoachmarkActive)
            {
                vm.ShowScreenshotCoachmarkWindow.Execute(null);
            }

            e.Handled = true;
        }
    }
}
