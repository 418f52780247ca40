/*
 * Hosts the annotation view for a single item. Initialize builds a child Unity container with
 * per-window services, resolves the view model and wires it to the embedded annotate control. It
 * then picks image, video or file mode from the source: a DropItem is classified by its
 * annotatable and playable flags, and any other source becomes a new image with a fresh GUID and a
 * timestamped name. ReadyWindow reads the mode set by Initialize, so it must run afterwards; it
 * hooks auto-fit resizing for images. On closing, image mode offers to save any shapes on the
 * board and video mode stops playback, and OnClosed disposes the container.
 */
using System;
using System.Windows;
using System.Windows.Input;
using BrariVo.Annotate.History;
using BrariVo.Annotate.Services;
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Views;
using BrariVo.Annotate.ViewModels;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface;
using BrariVo.UI.Views;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System.IO;
using ZalbeVo;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Uploadinator;

namespace BrariVo.Annotate
{
    public partial class AnnotateWindow : Window, IAnnotateWindow
    {
        /// <summary>
        /// Owns the services registered in Initialize and is disposed in OnClosed, so their
        /// lifetime matches the window.
        /// </summary>
        private IUnityContainer _childContainer;
        private MainViewModel viewModel;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_MAXIMIZE = 0xF030;
        public bool _isClosing = false;

        public string Id
        {
            get { return viewModel.DropIdentifier; }
        }

        public string Name
        {
            get { return viewModel.DropName; }
        }

        public AnnotateWindow()
        {
            InitializeComponent();
        }
        
        public async Task Initialize(object source, IWindowManager manager)
        {
            var container = (IUnityContainer)ServiceLocator.Current.GetService(typeof(IUnityContainer));

            _childContainer = container.CreateChildContainer();
            // ContainerControlledLifetimeManager makes each service a singleton within this child
            // container, so each window gets its own selection, scale, tool and history instances.
            _childContainer.RegisterType<ISelectionService, SelectionService>(new ContainerControlledLifetimeManager());
            _childContainer.RegisterType<IScaleService, ScaleService>(new ContainerControlledLifetimeManager());
            _childContainer.RegisterType<IToolFactory, ToolFactory>(new ContainerControlledLifetimeManager());
            _childContainer.RegisterType<IHistoryCore, HistoryCore>(new ContainerControlledLifetimeManager());
            // Resolving after the registrations lets MainViewModel receive the child-scoped
            // services.
            viewModel = _childContainer.Resolve<MainViewModel>();

            annotate.DataContext = viewModel;
            annotate.Owner = this;

            // The video and file branches clear IsBusy below, but the image branches leave it set
            // here.
            viewModel.IsBusy = true;
            viewModel.Manager = manager;
            viewModel.Board = annotate.BoardView;

            if (source is DropItem)
            {
                viewModel.DropItem = (DropItem)source;
                viewModel.IsDropCreated = true;
                viewModel.DropIdentifier = viewModel.DropItem.Data.Id.ToString();
                // For example, a drop named "report.png" gets OriginalName "report".
                viewModel.OriginalName = Path.GetFileNameWithoutExtension(viewModel.DropItem.Data.Name);
                viewModel.DropName = viewModel.OriginalName;

                viewModel.RetrieveCollections();

                if (viewModel.DropItem.Data.IsAnnotable)
                {
                    viewModel.Content = ContentType.Image;
                    viewModel.InitializeImage.Execute(source);
                    // Only image content gets the key handler, and OnClosing removes it again.
                    Keyboard.AddKeyUpHandler(this, annotate.ViewModel.WindowKeyUp);
                }
                else if (viewModel.DropItem.Data.IsPlayable)
                {
                    viewModel.Content = ContentType.Video;
                    annotate.InitializeMedia(viewModel.DropItem.Data);
                    viewModel.DoInitializeVideoWindow();
                    viewModel.IsBusy = false;
                }
                else
                {
                    viewModel.Content = ContentType.File;
                    // For example, "notes.pdf" gives the badge text "PDF".
                    annotate.FileExtension.Text = Path.GetExtension(viewModel.DropItem.Data.Name).TrimStart('.').ToUpper();
                    viewModel.DoInitializeOtherContentWindow();
                    viewModel.IsBusy = false;
                }

                
            }
            else
            {
                viewModel.DropItem = null;
                viewModel.DropIdentifier = Guid.NewGuid().ToString();
                viewModel.Content = ContentType.Image;
                viewModel.OriginalName = PluginResult.AppendTimeToName("Image");
                viewModel.DropName = viewModel.OriginalName;
                viewModel.InitializeImage.Execute(source);
                Keyboard.AddKeyUpHandler(this, annotate.ViewModel.WindowKeyUp);
            }
        }

        public void ReadyWindow()
        {
            if (viewModel.Content == ContentType.Image)
            {
                this.SizeChanged += AnnotateWindow_SizeChanged;
            }
        }

        private void AnnotateWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This reads the same view model through DataContext, which was set in Initialize.
            var viewModel = (MainViewModel)annotate.DataContext;
            viewModel.AutoFit(e.NewSize);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (viewModel.Content == ContentType.Image)
            {
                // The handler is removed on every image close attempt, including the re-entrant
                // pass.
                Keyboard.RemoveKeyUpHandler(this, annotate.ViewModel.WindowKeyUp);

                // A second OnClosing call during a close that is already in progress skips the
                // prompt.
                if (_isClosing)
                {
                    base.OnClosing(e);
                    return;
                }

                _isClosing = true;

                var container = viewModel.Board.ShapeContainer;
                // If ShapeContainer is null, the null-conditional yields null, and null > 0 is
                // false, so the else branch cancels without a prompt.
                if (container?.Children.OfType<ShapeBox>().Count() > 0)
                {
                    var result = MessageBox.Show("Would you like to save these annotations to BrariVo?",
                        "Your changes were not saved",
                        MessageBoxButton.YesNoCancel);

                    if (result == MessageBoxResult.Cancel)
                    {
                        // Keeps the window open, resets the guard and re-adds the key handler that
                        // was removed above, so the user can continue editing.
                        e.Cancel = true;
                        _isClosing = false;
                        Keyboard.AddKeyUpHandler(this, annotate.ViewModel.WindowKeyUp);
                    }
                    else if (result == MessageBoxResult.Yes)
                    {
                        annotate.SaveImageAnnotations();
                    }
                    else
                    {
                        // Choosing No discards the annotations through the same CancelCommand used
                        // when there are no shapes.
                        annotate.ViewModel.CancelCommand.Execute(null);
                    }
                }
                else
                {
                    annotate.ViewModel.CancelCommand.Execute(null);
                }
            }
            else if (viewModel.Content == ContentType.Video)
            {
                annotate.StopMediaPlaying();
            }

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (_childContainer != null)
            {
                _childContainer.Dispose();
            }

            // This mirrors ReadyWindow, which subscribes only for image content.
            if (viewModel.Content == ContentType.Image)
            {
                this.SizeChanged -= AnnotateWindow_SizeChanged;
            }
        }
    }
}
