/*
 * Hosts one viewer window for a drop or for any other source, which is treated as a new image. The
 * constructor builds a child Unity container with window-scoped singleton services, resolves a
 * MainViewModel from it and binds that view model to the embedded annotate view. Initialize must
 * be called next: it sets the view model's identity and names, picks Image, Video or File content
 * from the drop's flags, and runs the matching setup. Image windows keep the picture fitted by
 * forwarding size changes to AutoFit. Closing an image window with shapes on the board asks
 * whether to save them, and the child container is disposed once the window has closed.
 */
using Unity;
using BrariVo.UI.Viewer.ViewModels;
using BrariVo.UI.Viewer.History;
using BrariVo.UI.Viewer.Models;
using BrariVo.UI.Viewer.Services;
using BrariVo.UI.Viewer.Views;

using CommonServiceLocator;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BrariVo.Common.Model;
using System.Windows.Input;
using BrariVo.UI.Views;
using Unity.Lifetime;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.UI.Common;
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Utilities;
using Microsoft.Win32;
using Uploadinator;
using Color = System.Drawing.Color;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using Point = System.Windows.Point;

using Unity.Resolution;
using System.Drawing.Imaging;
using BrariVo.UI.Viewer.Controls;

namespace BrariVo.UI.Viewer
{
    /// <summary>
    /// Interaction logic for AnnotateWindow.xaml
    /// </summary>
    public partial class NativeViewerWindow : Window, IAnnotateWindow
    {
        /// <summary>
        /// Child of the global container, so anything resolved from it can still reach the global
        /// registrations; disposed in OnClosed.
        /// </summary>
        private IUnityContainer _childContainer;
        private MainViewModel viewModel;

        #region member vars
        
        /// <summary>
        /// Win32 values for the system-command message and its maximize command.
        /// </summary>
        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_MAXIMIZE = 0xF030;
        /// <summary>
        /// Set once the close logic for an image has started, so a second OnClosing during the same
        /// close goes straight to the base handler without prompting again; cleared when the user
        /// cancels.
        /// </summary>
        public bool _isClosing;

        #endregion

        /// <summary>
        /// Reads through to the view model, so it only holds a real id after Initialize has set
        /// DropIdentifier.
        /// </summary>
        public string Id { get { return viewModel.DropIdentifier; } }

        public string Name { get { return viewModel.DropName; } }

        #region constructor

        public NativeViewerWindow()
        {
            InitializeComponent();
             
            //create new DI container for window instance
            var globalContainer = (IUnityContainer)ServiceLocator.Current.GetService(typeof(IUnityContainer));
            _childContainer = globalContainer.CreateChildContainer();

            //register services that are specific to this window instance
            _childContainer.RegisterType<ISelectionService, SelectionService>(new ContainerControlledLifetimeManager());
            _childContainer.RegisterType<IScaleService, ScaleService>(new ContainerControlledLifetimeManager());
            _childContainer.RegisterType<IToolFactory, ToolFactory>(new ContainerControlledLifetimeManager());
            _childContainer.RegisterType<IHistoryCore, HistoryCore>(new ContainerControlledLifetimeManager());

            //resolve main viewmodel with the new child container
            viewModel = _childContainer.Resolve<MainViewModel>();
            
            annotate.DataContext = viewModel;
            annotate.Owner = this;
            viewModel.Board = annotate.BoardView;
            // The video and file branches of Initialize clear this flag; the image branches do not
            // clear it here.
            viewModel.IsBusy = true;

            //this has to be attached to the window, not the annotateview
            //otherwise the toolbar shortcut keys (tool selection)
            //will not work after an image has been cancelled/ cleared
            //and a new image is pasted in to the window
            Keyboard.AddKeyUpHandler(this, annotate.ViewModel.WindowKeyUp);
        }

        #endregion

        #region IAnnotateWindow impl

        /// <summary>
        /// A DropItem source is an existing drop whose id and name are reused; any other source
        /// becomes a new image with a fresh Guid id and a name built by
        /// PluginResult.AppendTimeToName from "Image".
        /// </summary>
        public async Task Initialize(object source, IWindowManager manager)
        {
            viewModel.Manager = manager;
            if (source is DropItem)
            {
                viewModel.DropItem = (DropItem)source;

                viewModel.IsDropCreated = true;
                viewModel.DropIdentifier = viewModel.DropItem.Data.Id.ToString();
                //get the file name without the type extension
                viewModel.OriginalName =Path.GetFileNameWithoutExtension(viewModel.DropItem.Data.Name);
                //set the shared prop at the same time
                viewModel.DropName = viewModel.OriginalName;

                //determine type of content
                if (viewModel.DropItem.Data.IsAnnotable)
                {
                    // Annotable is checked before playable, so a drop flagged as both opens as an
                    // image.
                    viewModel.Content = Models.ContentType.Image;

	                await viewModel.InitializeImage(source);

	                // Subscribed only after InitializeImage completes; video and file content
	                // never get auto-fit.
	                SizeChanged += AnnotateWindow_SizeChanged;
                }
                else if (viewModel.DropItem.Data.IsPlayable)
                {
                    viewModel.Content = Models.ContentType.Video;
                    annotate.InitializeMedia(viewModel.DropItem);
                    viewModel.DoInitializeVideoWindow();

                    viewModel.IsBusy = false;
                }
                else
                {
                    viewModel.Content = Models.ContentType.File;
                        // Shows the extension as upper-case text without its dot, e.g.
                        // "report.pdf" gives "PDF"; a name with no extension gives an empty label.
                        annotate.FileExtension.Text = Path.GetExtension(viewModel.DropItem.Data.Name)
                        .TrimStart('.').ToUpper();
                    viewModel.DoInitializeOtherContentWindow();

                    viewModel.IsBusy = false;
                }
                // Runs for every drop type after its content setup; new images from other sources
                // skip it.
                await viewModel.RetrieveCollections();
            }
            else
            {
                viewModel.DropItem = null;
                viewModel.DropIdentifier = Guid.NewGuid().ToString();
                viewModel.Content = Models.ContentType.Image;
                viewModel.OriginalName = PluginResult.AppendTimeToName("Image");
                viewModel.DropName = viewModel.OriginalName;

                await viewModel.InitializeImage(source);
                SizeChanged += AnnotateWindow_SizeChanged;
            }

		}

        public void ReadyWindow()
        {

        }

        /// <summary>
        /// when the host window is resized, the image is fitted to the new size
        /// </summary>
        private void AnnotateWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
                ((MainViewModel) annotate.DataContext).AutoFit(e.NewSize);
        }

        #endregion

        /// <summary>
        /// Only image content can prompt or cancel the close; video stops playback and file content
        /// closes directly.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
	        if (viewModel.Content == Models.ContentType.Image)
	        {
                // The key handler is removed before any prompt, and attached again if the user
                // cancels the close.
                Keyboard.RemoveKeyUpHandler(this,annotate.ViewModel.WindowKeyUp);
                if(_isClosing)
                {
                    base.OnClosing(e);
                    return;
                }

                _isClosing = true;
                var container = viewModel.Board.ShapeContainer;
                // Counts only ShapeBox children; a null container gives a null count, which
                // compares false and takes the no-prompt cancel path.
                if (container?.Children.OfType<ShapeBox>().Count() > 0)
		        {
			        var result = MessageBox.Show(
				        "Would you like to save these annotations to BrariVo?",
				        "Your changes were not saved", MessageBoxButton.YesNoCancel);

			        // Cancel keeps the window open: _isClosing is cleared so the next close
			        // attempt prompts again, and the key handler removed above is restored.
			        if (result == MessageBoxResult.Cancel)
			        {
				        e.Cancel = true;
                        _isClosing = false;
                        Keyboard.AddKeyUpHandler(this, annotate.ViewModel.WindowKeyUp);
			        }
			        else
			        {
				        // Yes saves through the annotate view and No discards through the cancel
				        // command; in both cases the close goes ahead.
				        if (result == MessageBoxResult.Yes)
					        annotate.SaveImageAnnotations();
				        else
                            annotate.ViewModel.CancelCommand.Execute(null);
			        }
		        }
		        else
		        {
                    // With no shapes there is nothing to lose, so the board is cancelled without
                    // asking.
                    annotate.ViewModel.CancelCommand.Execute(null);
		        }
            }
	        else if (viewModel.Content == Models.ContentType.Video)
	        {
	            annotate.StopMediaPlaying();
	        }

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Disposing the child container releases the window-scoped singletons registered in
            // the constructor.
            _childContainer?.Dispose();

            // Only image content subscribed to SizeChanged, so only it unsubscribes.
            if (viewModel.Content == Models.ContentType.Image)
                SizeChanged -= AnnotateWindow_SizeChanged;
        }
   
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, hence the check.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void RestoreButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // Toggles between Normal and Maximized and swaps the button style to show the other
            // action; a Minimized window falls to the else branch and is restored to Normal.
            if (this.WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;
                button.Style = this.Resources["RestoreButton"] as Style;
            }
            else
            {
                this.WindowState = WindowState.Normal;
                button.Style = this.Resources["MaximizeButton"] as Style;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
