/*
 * Code-behind for the annotation viewer. At construction it builds the save button tooltip from
 * the clipboard-link setting. Setting Owner gives the hosting window a close callback from the
 * view model. The share buttons (Trello, Slack, embed code, security, collections) all first await
 * a silent save when the drop does not exist yet, then open their panels. The code also loads
 * audio, gif and video previews as HTML into a browser control, drags the rendered image out as a
 * temporary PNG, and supplies popup placement callbacks and a template selector that branches on
 * whether an item is a non-empty string.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

using ZalbeVo;
using BrariVo.UI.Localization;
using BrariVo.Common.Model;
using BrariVo.UI.AppLogic;
using BrariVo.UI.Viewer.ViewModels;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using CommonServiceLocator;

namespace BrariVo.UI.Viewer.Views
{
    #region [ AnnotateMainView ]

    public partial class AnnotateMainView : UserControl
    {
        /// <summary>
        /// Assigned only through the Owner setter and used only by the close handler attached
        /// there.
        /// </summary>
        NativeViewerWindow _owner = null;

        public AnnotateMainView()
        {
            this.InitializeComponent();            
            // The grab cursor is read from a resource embedded in the viewer assembly, so the
            // resource path must match the assembly and folder names.
            this.DragNDropThumbnail.Cursor = new Cursor(Application.GetResourceStream(new Uri("/BrariVo.UI.Viewer;component/Resources/cur_grab.cur", UriKind.Relative)).Stream); ;          

            // Stays empty when the setting is unchecked or its Data matches no case, so the
            // tooltip is then just the Save caption.
            string transferAction = string.Empty;
            // Resolved through the service locator, so the locator must be configured before this
            // view is built.
            var SettingsProvider = ServiceLocator.Current.GetInstance<ISettingsProvider>();

            if (SettingsProvider.CopyLinkToClipboardType.IsChecked)
            {
                switch (SettingsProvider.CopyLinkToClipboardType.Data)
                {
                    case DropReadyAction.CopyLink:
                        transferAction = Captions.Tooltip_Viewer_SaveAndCopyLink;
                        break;

                    case DropReadyAction.CopyDirectLink:
                        transferAction = Captions.Tooltip_Viewer_SaveAndCopyDirectLink;
                        break;

                    case DropReadyAction.CopyDownloadLink:
                        transferAction = Captions.Tooltip_Viewer_SaveAndCopyDownloadLink;
                        break;

                    case DropReadyAction.CopyToClipboard:
                        transferAction = Captions.Tooltip_Viewer_SaveAndCopyContent;
                        break;
                }
            }
           
            // Joined with no separator, so any spacing must already be part of the caption
            // strings.
            this.SaveCommandMainButton.ToolTip = Captions.Tooltip_Viewer_Save + transferAction;
        }

        /// <summary>
        /// ViewModel must be set first, because the setter subscribes to ViewModel.CloseRequested.
        /// Each assignment subscribes one more handler.
        /// </summary>
        public NativeViewerWindow Owner
        {
            set
            {
                this._owner = value;

                ViewModel.CloseRequested += (s, e) =>
                {
                    // The flag is set before Close so it is already true while the window runs its
                    // closing logic.
                    this._owner._isClosing = true;
                    this._owner.Close();
                };
            }
        }

        /// <summary>
        /// Casts DataContext. It returns null while DataContext is unset and throws if DataContext
        /// holds another type.
        /// </summary>
        public MainViewModel ViewModel
        {
            get { return (MainViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }


        private void btnRightMenuHide_Click(object sender, RoutedEventArgs e)
        {
            var storyboardName = String.Empty;
            // A visible hide button means the panel is shown, so "HideRightPanel" runs; otherwise
            // "ShowRightPanel" runs. Both keys must exist in this control's Resources.
            if (btnRightMenuHide.IsVisible)
                storyboardName = "Hide";
            else
                storyboardName = "Show";

            this.ShowHideMenu(storyboardName + "RightPanel", this.pnlRightMenu);
        }


        private void ShowHideMenu(string storyboard, Grid panel)
        {
            Storyboard sb = Resources[storyboard] as Storyboard;
            // Each call attaches another Completed handler to the shared storyboard. All handlers
            // on one storyboard captured the same key, so they all set the same visibilities.
            sb.Completed += (sender, e) =>
            {
                // The toggle buttons are swapped only after the animation finishes, so during the
                // slide the previous button stays visible.
                if (storyboard.Contains("Show"))
                {
                    this.btnRightMenuHide.Visibility = Visibility.Visible;
                    this.btnRightMenuShow.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.btnRightMenuHide.Visibility = Visibility.Hidden;
                    this.btnRightMenuShow.Visibility = Visibility.Visible;
                }
            };
            // Begin with the panel as the containing object, so the storyboard's targets are
            // resolved against pnlRightMenu.
            sb.Begin(panel);
        }


        public void SaveImageAnnotations()
        {
            var annotationsBoard = this.BoardView;
            // The board view is passed as the command parameter, so SaveCommand gets the annotated
            // board itself.
            this.ViewModel.SaveCommand.Execute(annotationsBoard);
        }

        /// <summary>
        /// Audio is checked first. Any file name ending in "gif" comes next, whatever its type,
        /// with a case-sensitive match and no dot required. Video is checked last. Any other item
        /// leaves html empty, and an empty string is still navigated to. In each branch the
        /// download URL gets a token from the navigator before it goes into src.
        /// </summary>
        public void InitializeMedia(DropItem item)
        {
            var navigator = ServiceLocator.Current.GetInstance<IBrariVoNavigator>();

            string html = string.Empty;

            if (item.Data.ItemType == BrariVoItemType.Audio)
            {
                // Braces in the CSS are doubled because the template passes through String.Format,
                // where only {0}, the tokenized URL, is substituted.
                html = String.Format(@"<!DOCTYPE html>
                    <html>
                    <head>
                        <meta http-equiv='X-UA-Compatible' content='IE=10' /> 
                        <title></title>
                        <style>
		                    body{{background-color: black}}  
                            audio{{ position: absolute; top: 0; right: 0; bottom: 0; left: 0; margin: auto; width: 100%; height: 100%; -moz-user-select: none; }}
            		    </style>
                    </head>
                    <body>
                        <div><audio autoplay='autoplay' preload='metadata' height='530' width='765' controls src=""{0}"" >It was not possible to preview the audio</audio></div>
                        </body>
                    </html>",
                    navigator.AddTokenToUrl(item.Data.DownloadUrl));
            }
            else if(item.Data.FileName.EndsWith("gif"))
            {
                 html = String.Format(@"<!DOCTYPE html>
                  <html>
                  <head>
                       <meta http-equiv='X-UA-Compatible' content='IE=10' /> 
                      <title></title> 
                      <style>
                    body{{background-color: black}}  
                          img{{ position: absolute; top: 0; right: 0; bottom: 0; left: 0; margin: auto; width: 100%; height: 100%; -moz-user-select: none; }}
                </style>
                  </head>
                  <body><img src=""{0}"" height='530' width='765' >It was not possible to preview the gif</img></body>
                  </html>",
                    navigator.AddTokenToUrl(item.Data.DownloadUrl));
            }
            else if (item.Data.ItemType == BrariVoItemType.Video)
            {
                 html = String.Format(@"<!DOCTYPE html>
                <html>
                <head>                    
                    <meta http-equiv='X-UA-Compatible' content='IE=10' /> 
                    <title></title>
                    <style>
		                body{{background-color: black}}  
                        video{{ position: absolute; top: 0; right: 0; bottom: 0; left: 0; margin: auto; width: 100%; height: 100%; -moz-user-select: none; }}
            		</style>
                </head>
                <body>
                    <div>
                         <video autoplay='autoplay' preload='metadata' height='530' width='765' controls >It was not possible to preview the video
                            <source src='{0}' />                            
                        </video>
                    </div>
                </body>
                </html>",
                    navigator.AddTokenToUrl(item.Data.DownloadUrl));
            }

            // Runs for every item, including audio, gif and items with no preview.
            ViewModel.VideoPlayTrackingCommand.Execute(null);
            this.MediaPlayerBrowser.NavigateToString(html);
        }

        public void StopMediaPlaying()
        {
            // Navigating to a null Uri unloads the current page, which ends any audio or video
            // playing in it.
            this.MediaPlayerBrowser.Navigate((Uri)null);
        }

        #region [ Event Handlers ]

        /// <summary>
        /// Awaiting the silent save first means the drop exists before the panel's command works on
        /// it.
        /// </summary>
        async private void TrelloButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.IsDropCreated == false)
            {
                await ViewModel.DoSilentSaveCommand();
            }

            if (this.TrelloPanel.IsOpen == false)
            {
                ViewModel.IsTrelloPanelOpen = true;

                // check if boards need to be fetched from Trello
                var cards = (System.Collections.ObjectModel.ObservableCollection<BrariVo.Data.Integrations.TrelloBoard>)this.TrelloPopup.TrelloBoardListbox.ItemsSource;
                // Boards are fetched only while nothing is loaded, so later openings reuse the
                // boards already listed.
                if (cards == null || cards.Count == 0)
                {
                    ViewModel.PopulateTrelloBoards.Execute(null);
                }
            }
        }

        /// <summary>
        /// Same flow as the Trello button, with Slack channels fetched only when none are listed.
        /// </summary>
        async private void SlackButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.IsDropCreated == false)
            {
                await ViewModel.DoSilentSaveCommand();
            }

            if (this.SlackPanel.IsOpen == false)
            {
                ViewModel.IsSlackPanelOpen = true;

                var channels = (System.Collections.ObjectModel.ObservableCollection<SlackChannel>)this.SlackPopup.SlackChannelsListbox.ItemsSource;
                if (channels == null || channels.Count == 0)
                {
                    ViewModel.PopulateSlackChannels.Execute(null);
                }
            }
        }

        async private void EmbedCodeButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.IsDropCreated == false)
            {
                await ViewModel.DoSilentSaveCommand();
            }

            if (this.EmbedCodePanel.IsOpen == false)
            {
                // Opens the popup directly rather than through a view model flag as the other
                // panels do.
                this.EmbedCodePanel.IsOpen = true;
                // If no embed format is chosen, web page becomes the default, so opening the panel
                // always shows one selected format.
                if (!ViewModel.EmbedWebPage &&
                    !ViewModel.EmbedIframe &&
                    !ViewModel.EmbedHTML)
                {
                    ViewModel.EmbedWebPage = true;
                }
            }
        }

        async private void SecurityButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.IsDropCreated == false)
            {
                await ViewModel.DoSilentSaveCommand();
            }
            // Runs on every click with no panel check, unlike the other share buttons.
            ViewModel.SecureDropCommand.Execute(null);
        }

        async private void CollectionsButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.IsDropCreated == false)
            {
                await ViewModel.DoSilentSaveCommand();
            }

            if (this.CollectionsPanel.IsOpen == false)
            {
                ViewModel.IsCollectionsPanelOpen = true;
                // Tracked only when the panel goes from closed to open, not on clicks while it is
                // already open.
                ViewModel.CollectionsOpenedTrackingCommand.Execute(null);
            }
        }


        private void CollectionsPanel_Closed(object sender, EventArgs e)
        {
            // Collection changes are saved when the popup closes, and the open flag is cleared
            // after the save command runs.
            this.ViewModel.SaveCollections.Execute(null);
            ViewModel.IsCollectionsPanelOpen = false;
        }

        private void RemoveDropFromCollection_Click(object sender, RoutedEventArgs e)
        {
            // Each row's button has its EditBrariVoCollection as DataContext. Removal is skipped
            // for rows that cannot be edited, and otherwise saved at once.
            var ec = (EditBrariVoCollection)(sender as Button).DataContext;
            if (ec.CanEdit == true)
            {
                ec.ItemIncluded = false;
                ViewModel.SaveCollections.Execute(null);
            }
        }

        #endregion

        /// <summary>
        /// A preview event, so any press in the working area dismisses the coachmark before child
        /// controls handle the press.
        /// </summary>
        private void WorkingArea_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.ViewModel.IsAnnotationsCoachmarkDisplayed)
            {
                this.ViewModel.IsAnnotationsCoachmarkDisplayed = false;
            }
        }

        /// <summary>
        /// Renders the image to the temp folder as DropName (characters not allowed in file names
        /// become '_') plus ".png", replacing any file of that
        /// name. For example, DropName "Shot 1" gives "%TEMP%\Shot 1.png". The drag starts only if
        /// the file exists.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.ViewModel.DrawingBoardVM.MainImage != null)
            {
                string tempPath = Path.GetTempPath();
                // A null DropName gives the file name ".png".
                string imgFileName = string.Concat((this.ViewModel.DropName ?? string.Empty).Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c)) + ".png";

                string fullPath = Path.Combine(tempPath, imgFileName);

                // Saved synchronously before the drag, so the file is complete when a drop target
                // reads it.
                this.ViewModel.RenderImage().Save(fullPath);

                if (File.Exists(fullPath))
                {
                    DataObject dataObj = DragAndDropHelper.PrepareDataObject(fullPath);
                    // DoDragDrop blocks until the drop ends and offers only a copy.
                    DragDrop.DoDragDrop((DependencyObject)sender, dataObj, DragDropEffects.Copy);
                }
            }
        }

        /// <summary>
        /// Used for presenting some menus (small popup menus, each button should have its own popup)
        /// </summary>
        CustomPopupPlacement[] PopupCustomPlacement(System.Windows.Size popupSize, System.Windows.Size targetSize, System.Windows.Point p)
        {
            // Puts the popup left of the target and centres it vertically on the target. For
            // example, a 200×100 popup and a 40×40 target at offset (0,0) give (-200,-30), so the
            // popup spans y -30..70 and its centre at 20 matches the target's centre.
            p.X = p.X - popupSize.Width;
            p.Y = p.Y - popupSize.Height / 2 + targetSize.Height / 2;

            return new[]
            {
                new CustomPopupPlacement(p, PopupPrimaryAxis.Horizontal)
            };
        }

        CustomPopupPlacement[] ContextMenuCustomPlacement(System.Windows.Size popupSize, System.Windows.Size targetSize, System.Windows.Point p)
        {
             // Keeps the horizontal offset and moves the popup just below the target.
             p.Y = p.Y + targetSize.Height;

            return new[]
            {
                new CustomPopupPlacement(p, PopupPrimaryAxis.Horizontal)
            };
        }

        public CustomPopupPlacement[] GetSaveButtonPopupPlacement(System.Windows.Size popupSize, System.Windows.Size targetSize, System.Windows.Point offset)
        {
            // Ignores the offset. For a 30×20 target the popup goes to (-90,20), three target
            // widths left and just below.
            var point = new System.Windows.Point(0 - targetSize.Width * 3, targetSize.Height);

            var placement = new CustomPopupPlacement(point, PopupPrimaryAxis.Horizontal);
            return new CustomPopupPlacement[] { placement };
        }

        private void SaveCommandDropDownMenuButton_Click(object sender, RoutedEventArgs e)
        {
            // Only opens the actions panel. A click while it is open does nothing.
            if (!ViewModel.IsActionsPanelOpen)
            {
                ViewModel.IsActionsPanelOpen = true;
            }           
        }
    }

    #endregion

    #region [ IntegrationsTemplateSelector ]

    public class IntegrationsTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // FindResource searches upward from the container. It throws if the key is not found
            // and would fail if the container is not a FrameworkElement.
            var frameworkElement = container as FrameworkElement;
            if (item == null)
                return frameworkElement.FindResource("NoTokenTemplate") as DataTemplate;
            else
            {
                // A null item, a non-string item (where the as-cast gives null) or an empty string
                // all get NoTokenTemplate. Only a non-empty string gets ValidTokenTemplate.
                if (String.IsNullOrEmpty(item as string))
                    return frameworkElement.FindResource("NoTokenTemplate") as DataTemplate;
                else
                    return frameworkElement.FindResource("ValidTokenTemplate") as DataTemplate;
            }
        }
    }

    #endregion
}
