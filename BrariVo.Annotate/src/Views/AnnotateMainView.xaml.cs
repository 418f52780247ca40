/*
 * Code-behind for an annotation view whose DataContext is a MainViewModel; most handlers pass the
 * click or selection on to one of its commands. It previews audio, GIF and video items by filling
 * an HTML template and loading it into MediaPlayerBrowser. It drives the collections popup: inline
 * renaming, adding and saving. It drives the share popup, with Slack and Trello targets and embed
 * options. Actions that need a saved drop go through SaveDropFirst, whose MessageBoxResult decides
 * whether to stop, save first, or go on. ViewModel.IgnoreKeyboardEvents is shared state, set while
 * a text box has focus or the share popup is open.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.ViewModels;
using BrariVo.Data.Integrations;
using ZalbeVo;

namespace BrariVo.Annotate.Views
{
    /// <summary>
    /// Interaction logic for AnnotateMainView.xaml
    /// </summary>
    public partial class AnnotateMainView : UserControl
    {
        /// <summary>
        /// Audio preview page: a black body and an autoplaying audio element with controls,
        /// stretched to fill the page. InitializeMedia fills {0} with Replace rather than
        /// string.Format, because the CSS rule braces would make Format throw a FormatException.
        /// </summary>
        private const string mediaTemplate = "<!DOCTYPE html>\r\n                    <html>\r\n                    " +
                                "<head>\r\n                        " +
                                "<meta http-equiv='X-UA-Compatible' content='IE=10' /> \r\n                        " +
                                "<title></title>\r\n                        " +
                                "<style>\r\n\t\t                    body{background-color: black}  \r\n                            " +
                                "audio{ position: absolute; top: 0; right: 0; bottom: 0; left: 0; margin: auto; width: 100%; height: 100%; " +
                                "-moz-user-select: none; }\r\n            \t\t</style>\r\n                    " +
                                "</head>\r\n                    <body>\r\n                        " +
                                "<div>" +
                                "<audio autoplay='autoplay' preload='metadata' height='530' width='765' controls " +
                                "src=\"{0}\" >It was not possible to preview the audio</audio>" +
                                "</div>\r\n                        </body>\r\n                    </html>";

        /// <summary>
        /// GIF preview page: the URL goes into the src of an img element that is stretched to fill
        /// a black page.
        /// </summary>
        private const string gifTemplate = "<!DOCTYPE html>\r\n                <html>\r\n                <head>\r\n                     " +
                                "<meta http-equiv='X-UA-Compatible' content='IE=10' /> \r\n                    <title></title> \r\n                    " +
                                "<style>\r\n\t\t                body{background-color: black}  \r\n                        " +
                                "img{ position: absolute; top: 0; right: 0; bottom: 0; left: 0; margin: auto; width: 100%; height: 100%; " +
                                "-moz-user-select: none; }\r\n            \t\t</style>\r\n                </head>\r\n                " +
                                "<body>" +
                                "<img src=\"{0}\" height='530' width='765' >It was not possible to preview the gif</img></body>\r\n                </html>";

        /// <summary>
        /// Video preview page: the URL goes into a single-quoted src on a source child of an
        /// autoplaying video element with controls.
        /// </summary>
        private const string videoTemplate = "<!DOCTYPE html>\r\n                <html>\r\n                <head>                    " +
                                "\r\n                    <meta http-equiv='X-UA-Compatible' content='IE=10' /> \r\n                    <title></title>" +
                                "\r\n                    <style>\r\n\t\t                body{background-color: black}  \r\n                        " +
                                "video{ position: absolute; top: 0; right: 0; bottom: 0; left: 0; margin: auto; width: 100%; height: 100%; " +
                                "-moz-user-select: none; }" +
                                "\r\n            \t\t</style>\r\n                </head>\r\n                " +
                                "<body>" +
                                "\r\n                    <div>" +
                                "\r\n                         <video autoplay='autoplay' preload='metadata' height='530' width='765' controls >" +
                                "It was not possible to preview the video" +
                                "\r\n                            <source src='{0}' />                            " +
                                "\r\n                        </video>" +
                                "\r\n                    </div>" +
                                "\r\n                </body>\r\n                </html>";

        /// <summary>
        /// Window closed by the handler that the Owner setter attaches to the view model's
        /// CloseRequested event.
        /// </summary>
        private AnnotateWindow _owner;

        /// <summary>
        /// Write-only. The DataContext must already be a MainViewModel before this is set, because
        /// the setter subscribes to its CloseRequested event. Each assignment adds another
        /// subscription.
        /// </summary>
        public AnnotateWindow Owner
        {
            set
            {
                _owner = value;
                ViewModel.CloseRequested += (d, e) =>
                {
                    // The flag is set before Close() so it is already true when the window's close
                    // handling runs.
                    _owner._isClosing = true;
                    _owner.Close();
                };
            }
        }

        public AnnotateMainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cast of the DataContext: null while no DataContext is set, and an InvalidCastException
        /// if it is some other type.
        /// </summary>
        public MainViewModel ViewModel
        {
            get { return (MainViewModel)DataContext; }
        }

        /// <summary>
        /// Runs the view model's save with the BoardView element as the command parameter.
        /// </summary>
        public void SaveImageAnnotations()
        {
            ViewModel.SaveCommand.Execute(BoardView);
        }

        /// <summary>
        /// Blocks any text input that contains a non-digit, so "42" gets through but "4a", "-" or
        /// "." are rejected.
        /// </summary>
        private void ScaleInput_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Each wheel notch moves the slider by one nineteenth of the span from 0.1 to Maximum,
        /// clamped to that span. For example, with Maximum 2 the step is (2 - 0.1) / 19 = 0.1, so
        /// 1.0 goes up to 1.1. The lower clamp is always 0.1, whatever slider.Minimum is.
        /// </summary>
        private void Slider_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Slider slider = (Slider)sender;
            double maxValue = slider.Maximum;
            double minValue = 0.1;
            double value = slider.Value;
            double diff = (maxValue - minValue)/19;
            if (e.Delta > 0)
            {
                value += diff;
                if (value > maxValue)
                {
                    value = maxValue;
                }
            }
            else if (e.Delta < 0)
            {
                value -= diff;
                if (value < minValue)
                {
                    value = minValue;
                }
            }
            slider.Value = value;
        }

        /// <summary>
        /// Sets the flag for as long as a text box holds keyboard focus. The matching lost-focus
        /// handler clears it.
        /// </summary>
        private void TextBox_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ViewModel.IgnoreKeyboardEvents = true;
        }

        private void TextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ViewModel.IgnoreKeyboardEvents = false;
        }

        #region Media preview handling

        /// <summary>
        /// Picks a template in a fixed order: Audio first, then any file name ending in "gif", then
        /// Video. An Audio item named "x.gif" gets the audio page. The gif test is case-sensitive
        /// and does not look for a dot. An item matching none of these leaves content empty and
        /// loads a blank page. The tracking command runs for every item.
        /// </summary>
        public void InitializeMedia(BrariVoItem item)
        {
            var content = string.Empty;
            if (item.ItemType == BrariVoItemType.Audio)
            {
                content = mediaTemplate.Replace("{0}", item.ContentUrl);
            }
            else if (item.FileName.EndsWith("gif"))
            {
                content = gifTemplate.Replace("{0}", item.ContentUrl);
            }
            else if (item.ItemType == BrariVoItemType.Video)
            {
                content = videoTemplate.Replace("{0}", item.ContentUrl);
            }
            ViewModel.VideoPlayTrackingCommand.Execute(null);
            MediaPlayerBrowser.NavigateToString(content);
        }

        /// <summary>
        /// Navigating to a null Uri unloads the preview page, which stops playback.
        /// </summary>
        public void StopMediaPlaying()
        {
            MediaPlayerBrowser.Navigate((Uri)null);
        }
        #endregion

        #region Collections

        /// <summary>
        /// If the drop has not been created yet, the user is asked to save, and on Yes the
        /// save-before-continue command runs; the popup stays closed on that click. Otherwise the
        /// click toggles the popup, and tracking runs only when the popup opens.
        /// </summary>
        private void CollectionsButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.IsDropCreated == false)
            {
                if (SaveDropFirst() == MessageBoxResult.Yes)
                {
                    ViewModel.SaveBeforeContinueCommand.Execute(null);
                }
            }
            else
            {
                CollectionsPanel.IsOpen = !CollectionsPanel.IsOpen;
                if (CollectionsPanel.IsOpen)
                {
                    ViewModel.CollectionsOpenedTrackingCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// The button's DataContext is the collection item it belongs to in the list template.
        /// </summary>
        private void cmdAccept_Click(object sender, RoutedEventArgs e)
        {
            EditBrariVoCollection collection = (EditBrariVoCollection)((Button)sender).DataContext;
            ViewModel.AcceptCollectionChange.Execute(collection);
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            EditBrariVoCollection collection = (EditBrariVoCollection)((Button)sender).DataContext;
            ViewModel.CancelCollectionChange.Execute(collection);
        }

        /// <summary>
        /// Only a double-click (ClickCount of 2 or more) starts editing. The TextBox is taken as
        /// the second child of the TextBlock's parent Grid. Focus is deferred to ContextIdle so
        /// that it runs after the layout work queued by the edit-mode switch.
        /// </summary>
        private void textBlockName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount < 2)
            {
                return;
            }
            EditBrariVoCollection collection = (EditBrariVoCollection)((TextBlock)sender).DataContext;
            ViewModel.EditCollection.Execute(collection);

            Grid parent = (Grid)((TextBlock)sender).Parent;
            TextBox textbox = (TextBox)parent.Children[1];
            textbox.CaretIndex = textbox.Text.Length;
            textbox.SelectAll();
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(delegate
            {
                textbox.Focus();
            }));
        }

        /// <summary>
        /// Escape cancels the edit, and UpdateTarget reloads the box from its bound source, so the
        /// typed text is dropped. Return accepts only when the box is not empty; Return on an empty
        /// box does nothing.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.Key == Key.Escape)
            {
                EditBrariVoCollection collection = (EditBrariVoCollection)((TextBox)sender).DataContext;
                ViewModel.CancelCollectionChange.Execute(collection);
                ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            }
            else if (e.Key == Key.Return && string.IsNullOrEmpty(((TextBox)sender).Text) == false)
            {
                EditBrariVoCollection collection = (EditBrariVoCollection)((TextBox)sender).DataContext;
                ViewModel.AcceptCollectionChange.Execute(collection);
            }
        }

        /// <summary>
        /// Assumes the new collection is appended as the last item and selects it.
        /// ContainerFromIndex returns null until the container has been generated. UpdateLayout
        /// then forces generation, and the CollectionNameEditTextbox is found inside that
        /// container's template.
        /// </summary>
        private void AddCollection_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddCollection.Execute(null);
            object item = CollectionsList.Items.GetItemAt(CollectionsList.Items.Count - 1);
            CollectionsList.SelectedItem = item;
            DependencyObject itemContainer = CollectionsList.ItemContainerGenerator.ContainerFromIndex(CollectionsList.SelectedIndex);

            if (itemContainer == null)
            {
                CollectionsList.UpdateLayout();
                itemContainer = CollectionsList.ItemContainerGenerator.ContainerFromItem(item);
                if (itemContainer != null)
                {
                    ContentPresenter container = FindVisualChild<ContentPresenter>(itemContainer);
                    DataTemplate myDataTemplate = container.ContentTemplate;
                    var textBox = (TextBox)myDataTemplate.FindName("CollectionNameEditTextbox", container);
                    textBox.SelectAll();
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(delegate
                    {
                        textBox.Focus();
                    }));
                }
            }
        }

        /// <summary>
        /// Depth-first search in child order. A child that matches is returned before its own
        /// children are searched. The first match found is returned, or null when the subtree has
        /// none.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                {
                    return (childItem)child;
                }
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Tracks the check box state by passing true here and false in the Unchecked handler.
        /// </summary>
        private void IncludeInCollectCheck_Checked(object sender, RoutedEventArgs e)
        {
            ViewModel.CollectionSelectedTrackingCommand.Execute(true);
        }

        private void IncludeInCollectCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            ViewModel.CollectionSelectedTrackingCommand.Execute(false);
        }
        /// <summary>
        /// Saves the collection changes, then closes the collections popup.
        /// </summary>
        private void SaveCollections_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveCollections.Execute(null);
            CollectionsPanel.IsOpen = false;
        }
        #endregion

        #region Share handling
        /// <summary>
        /// Items in the integrations list are StackPanels identified by their Name, either "Slack"
        /// or "Trello". The chosen target's list is loaded only while it is null or empty, so it is
        /// fetched once. The two enable flags are set so that at most one is true. A null selection
        /// clears both, and any other name changes neither.
        /// </summary>
        private void IntegrationsPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IntegrationsPanel.SelectedItem == null)
            {
                ViewModel.EnableIntegrationToSlack = false;
                ViewModel.EnableIntegrationToTrello = false;
            }
            else
            {
                StackPanel selected = (StackPanel)IntegrationsPanel.SelectedItem;
                if (selected.Name.Equals("Slack"))
                {
                    var channels = (ObservableCollection<SlackChannel>)SlackChannelsListbox.ItemsSource;
                    if (channels == null || channels.Count == 0)
                    {
                        ViewModel.PopulateSlackChannels.Execute(null);
                    }
                    ViewModel.EnableIntegrationToSlack = true;
                    ViewModel.EnableIntegrationToTrello = false;
                }
                else if (selected.Name.Equals("Trello"))
                {
                    var boards = (ObservableCollection<TrelloBoard>)TrelloBoardListbox.ItemsSource;
                    if (boards == null || boards.Count == 0)
                    {
                        ViewModel.PopulateTrelloBoards.Execute(null);
                    }
                    ViewModel.EnableIntegrationToSlack = false;
                    ViewModel.EnableIntegrationToTrello = true;
                }
            }
        }

        /// <summary>
        /// Shares to the selected channel, then resets every share control and closes the popup.
        /// </summary>
        private void SlackShareButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ShareToSlack.Execute(SlackChannelsListbox.SelectedValue);
            CleanIntegrationControls();
            SharePanel.IsOpen = false;
        }

        /// <summary>
        /// A board change clears the selected list and loads the lists of the new board. The null
        /// that CleanIntegrationControls causes by clearing the board selection is ignored here.
        /// </summary>
        private void TrelloBoardListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TrelloBoardListbox.SelectedValue != null)
            {
                TrelloListListbox.SelectedItem = null;
                ViewModel.PopulateTrelloLists.Execute(TrelloBoardListbox.SelectedValue);
            }
        }

        /// <summary>
        /// Shares to the selected Trello list, then resets the controls and closes the popup, as
        /// the Slack button does.
        /// </summary>
        private void TrelloShareButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ShareToTrello.Execute(TrelloListListbox.SelectedValue);
            CleanIntegrationControls();
            SharePanel.IsOpen = false;
        }

        /// <summary>
        /// The list selection is cleared before the board selection. Clearing the board raises
        /// TrelloBoardListbox_SelectionChanged with a null value, and that handler does nothing
        /// with it.
        /// </summary>
        private void CleanIntegrationControls()
        {
            SlackChannelsListbox.SelectedItem = null;
            ViewModel.SlackShareMessage = string.Empty;
            TrelloDescriptionTextbox.Text = string.Empty;
            TrelloTitleTextbox.Text = string.Empty;
            TrelloListListbox.SelectedItem = null;
            TrelloBoardListbox.SelectedItem = null;
        }

        /// <summary>
        /// The same save gate as the collections button, but it toggles the share popup.
        /// </summary>
        private void ShareButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.IsDropCreated == false)
            {
                if (SaveDropFirst() == MessageBoxResult.Yes)
                {
                    ViewModel.SaveBeforeContinueCommand.Execute(null);
                }
            }
            else
            {
                SharePanel.IsOpen = !SharePanel.IsOpen;
            }
        }

        /// <summary>
        /// Shows the applications tab and swaps the two tab buttons' brushes to mark it active.
        /// FindResource throws if a key is missing, and `as` yields null if the resource is not a
        /// SolidColorBrush.
        /// </summary>
        private void ShareToApplicationsButton_Click(object sender, RoutedEventArgs e)
        {
            ShareToApplicationsPanel.Visibility = Visibility.Visible;
            ShareEmbedPanel.Visibility = Visibility.Collapsed;
            ShareToApplicationsButton.Background = FindResource("UnifiedStyleAnnotationsShareToBackgroundColor") as SolidColorBrush;
            ShareToApplicationsButton.Foreground = FindResource("TextReverseColorBrush") as SolidColorBrush;
            ShareEmbedButton.Background = FindResource("UnifiedStyleAnnotationsBackgroundColor") as SolidColorBrush;
            ShareEmbedButton.Foreground = FindResource("TextColorBrush") as SolidColorBrush;
        }

        /// <summary>
        /// Shows the embed tab with the brushes swapped the other way. If no embed format is
        /// chosen, the web page format becomes the default.
        /// </summary>
        private void ShareEmbedButton_Click(object sender, RoutedEventArgs e)
        {
            ShareToApplicationsPanel.Visibility = Visibility.Collapsed;
            ShareEmbedPanel.Visibility = Visibility.Visible;
            ShareToApplicationsButton.Background = FindResource("UnifiedStyleAnnotationsBackgroundColor") as SolidColorBrush;
            ShareToApplicationsButton.Foreground = FindResource("TextColorBrush") as SolidColorBrush;
            ShareEmbedButton.Background = FindResource("UnifiedStyleAnnotationsShareToBackgroundColor") as SolidColorBrush;
            ShareEmbedButton.Foreground = FindResource("TextReverseColorBrush") as SolidColorBrush;
            if (!ViewModel.EmbedWebPage && !ViewModel.EmbedIframe && !ViewModel.EmbedHTML)
            {
                ViewModel.EmbedWebPage = true;
            }
            ViewModel.SharetoModalTrackingCommand.Execute(null);
        }
        #endregion

        /// <summary>
        /// Only closes the share popup.
        /// </summary>
        private void EmbedCopyButton_Click(object sender, RoutedEventArgs e)
        {
            SharePanel.IsOpen = false;
        }

        /// <summary>
        /// The flag stays set while the share popup is open and is cleared by the Closed handler.
        /// </summary>
        private void SharePanel_Opened(object sender, EventArgs e)
        {
            ViewModel.IgnoreKeyboardEvents = true;
        }

        private void SharePanel_Closed(object sender, EventArgs e)
        {
            ViewModel.IgnoreKeyboardEvents = false;
        }

        #region Drop context menu
        /// <summary>
        /// Context-menu pattern: Cancel stops the action. Otherwise the command gets true when the
        /// user chose to save first and false when saving was declined or not offered.
        /// </summary>
        void CopyLink_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = SaveDropFirst();
            if (messageBoxResult == MessageBoxResult.Cancel)
            {
                return;
            }

            ViewModel.CopyLinkCommand.Execute(messageBoxResult == MessageBoxResult.Yes);
        }

        void CopyDirectLink_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = SaveDropFirst();
            if (messageBoxResult == MessageBoxResult.Cancel)
            {
                return;
            }

            ViewModel.CopyDirectLinkCommand.Execute(messageBoxResult == MessageBoxResult.Yes);
        }

        void CopyDownloadLink_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = SaveDropFirst();
            if (messageBoxResult == MessageBoxResult.Cancel)
            {
                return;
            }

            ViewModel.CopyDownloadLinkCommand.Execute(messageBoxResult == MessageBoxResult.Yes);
        }

        /// <summary>
        /// Runs without the save prompt.
        /// </summary>
        void CopyContent_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.CopyContentCommand.Execute(null);
        }

        /// <summary>
        /// Runs without the save prompt.
        /// </summary>
        void SaveToDisk_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveToDiskCommand.Execute(null);
        }

        void ViewComments_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = SaveDropFirst();
            if (messageBoxResult == MessageBoxResult.Cancel)
            {
                return;
            }

            ViewModel.ViewCommentsCommand.Execute(messageBoxResult == MessageBoxResult.Yes);
        }

        /// <summary>
        /// This handler runs MakePrivateCommand after the save prompt.
        /// </summary>
        void LenghtenLink_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = SaveDropFirst();
            if (messageBoxResult == MessageBoxResult.Cancel)
            {
                return;
            }

            ViewModel.MakePrivateCommand.Execute(messageBoxResult == MessageBoxResult.Yes);
        }

        /// <summary>
        /// This handler runs MakePublicCommand after the save prompt.
        /// </summary>
        void ShortenLink_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = SaveDropFirst();
            if (messageBoxResult == MessageBoxResult.Cancel)
            {
                return;
            }

            ViewModel.MakePublicCommand.Execute(messageBoxResult == MessageBoxResult.Yes);
        }

        void OpenInBrowser_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = SaveDropFirst();
            if (messageBoxResult == MessageBoxResult.Cancel)
            {
                return;
            }

            ViewModel.OpenInBrowserCommand.Execute(messageBoxResult == MessageBoxResult.Yes);
        }

        /// <summary>
        /// Returns one of three results. Created drop with one or more ShapeBox children in the
        /// board's shape container: a Yes/No/Cancel prompt, defaulting to Yes. Created drop with no
        /// shapes: No, with no prompt. Drop not created: a Yes/No prompt, where No becomes Cancel
        /// and Yes stays Yes.
        /// </summary>
        private MessageBoxResult SaveDropFirst()
        {
            if (ViewModel.IsDropCreated)
            {
                var lineCount = ViewModel.Board.ShapeContainer.Children.OfType<ShapeBox>().Count();
                if (lineCount > 0)
                {
                    return MessageBox.Show("Do you want to first save the file?", "confirmation", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);
                }
                return MessageBoxResult.No;
            }
            MessageBoxResult tryToSaveMessageBoxResult = MessageBox.Show("You must save the file to continue. Do you want to save the image?", "confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
            if (tryToSaveMessageBoxResult == MessageBoxResult.No)
            {
                return MessageBoxResult.Cancel;
            }
            return MessageBoxResult.Yes;
        }

        /// <summary>
        /// Opens the button's own ContextMenu below the button on a normal click. The menu is
        /// enabled and placed before IsOpen is set, then the tracking command runs.
        /// </summary>
        private void DropContextMenuButtonClicked(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsEnabled = true;
            (sender as Button).ContextMenu.PlacementTarget = sender as Button;
            (sender as Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            (sender as Button).ContextMenu.IsOpen = true;
            ViewModel.ViewerMoreMenuTrackingCommand.Execute(null);
        }
        #endregion

    }
}
