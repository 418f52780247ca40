/*
 * Main shell window whose displayed content is swapped through WindowContent and which hides
 * instead of closing. The constructor binds Ctrl+V to a window-level command that raises
 * PasteHotkeyDetected. Window_Closing turns a close into Hide. Deactivation asks the
 * IWindowManager from the service locator to hide the tray flyout.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BrariVo.Common.UserInterface;
using BrariVo.Common.Win32;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Constructors

        public MainWindow()
        {
            InitializeComponent();
            HideOnDeactivated = false;
            // Runs after InitializeComponent so CommandBindings belongs to a fully built window.
            AddHotKeys();
        }

        private void AddHotKeys()
        {
            try
            {
                // A private RoutedCommand; the CommandBinding keeps it alive, and only its Ctrl+V
                // gesture triggers it.
                RoutedCommand firstCmd = new RoutedCommand();
                firstCmd.InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Control));
                CommandBindings.Add(new CommandBinding(firstCmd, OnPasteEventHandler));
            }
            catch
            {
                ///ignore if adding gesture doesn't work
            }
        }

        #endregion

        #region Events
        public event EventHandler<RoutedEventArgs> PasteHotkeyDetected;
        private void OnPasteEventHandler(object sender, RoutedEventArgs e)
        {
            // Forwards the routed args unchanged with the window as sender.
            PasteHotkeyDetected(this, e);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Assigning a view or view model here replaces everything the Presenter shows.
        /// </summary>
        public object WindowContent
        {
            get { return Presenter.Content; }
            set { Presenter.Content = value; }
        }
        public void SetArrowPosition(int x, int y)
        {
        }

        /// <summary>
        /// Set to false by the constructor and by Dispose; nothing shown here reads it.
        /// </summary>
        public bool HideOnDeactivated { get; set; }

        /// <summary>
        /// The tray menu is a resource, for which XAML makes no field.
        /// </summary>
        public ContextMenu SystrayContextMenu => (ContextMenu)Resources["SystrayContextMenu"];

        #endregion

        #region Methods

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
        }

        /// <summary>
        /// Left and Top are in device-independent units, not physical pixels.
        /// </summary>
        public void ChangeLocation(double x, double y)
        {
            Left = x;
            Top = y;
        }
        
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// Close raises the Closing event, so a Closing handler still sees this call.
        /// </summary>
        public void Dispose()
        {
            HideOnDeactivated = false;
            Close();
        }

        #endregion

        #region Hanlders

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Hiding and cancelling keeps the window instance alive so it can be shown again.
            Hide();
            e.Cancel = true;
        }

        #endregion

        /// <summary>
        /// Hides the tray flyout when the window loses focus, once the flyout manager has given the
        /// context menu its DataContext.
        /// </summary>
        private void MainWindow_OnDeactivated(object sender, EventArgs e)
        {
            if (SystrayContextMenu.DataContext != null)
                CommonServiceLocator.ServiceLocator.Current.GetInstance<IWindowManager>().HideFlyout();
        }
    }
}
