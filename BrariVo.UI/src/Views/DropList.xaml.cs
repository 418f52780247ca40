/*
 * Code-behind for the list of drop items. It handles inline renaming, loading more items when the
 * list is scrolled to the bottom, hover highlighting of each row's image buttons, opening context
 * menus, double-click to annotate, and dragging items out. Loaded finds the ListBox's inner
 * ScrollViewer and hooks its ScrollChanged event. The mouseMoved field connects the name's
 * MouseLeftButtonUp and MouseMove handlers, and a delayed check decides whether a click starts a
 * rename. Most handlers act on the row's DataContext (a DropItem) and forward the work to commands
 * on DropListViewModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using BrariVo.Common.Model;
using BrariVo.UI.AppLogic;
using BrariVo.UI.Controls;
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for DropList.xaml
    /// </summary>
    public partial class DropList : UserControl
    {
        /// <summary>
        /// The DataContext cast throws if the context is a different type and returns null if no
        /// context is set.
        /// </summary>
        private DropListViewModel ViewModel
        {
            get { return (DropListViewModel)this.DataContext; }
        }

        public DropList()
        {
            InitializeComponent();
            // In the designer the Loaded hook is skipped, so the scroll lookup and focus only
            // happen at run time.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.Loaded += new RoutedEventHandler(DropList_Loaded);              
            }         
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(DropList_DataContextChanged);
        }

        void DropList_Loaded(object sender, RoutedEventArgs e)
        {
            // The ListBox does not expose its ScrollViewer, so this searches its template for the
            // first element whose type is exactly ScrollViewer.
            ScrollViewer viewer = (ScrollViewer)DropList.GetDescendantByType(DropListBox, typeof(ScrollViewer));
            viewer.ScrollChanged += new ScrollChangedEventHandler(scroll_ScrollChanged);
            DropListBox.Focus();
        }

        void DropList_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void ShowContextMenu_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button.ContextMenu != null)
            {
                ContextMenu cm = button.ContextMenu;
                // A ContextMenu sits outside the visual tree and does not inherit DataContext, so
                // the button's context is copied onto it before the commands run.
                cm.DataContext = button.DataContext;

                (cm.DataContext as DropMainViewModel).Commands.ShowContextMenuCommand.Execute(null);
                (cm.DataContext as DropMainViewModel).Commands.RefreshCommandGestures();
                // Gestures are refreshed before the menu opens so the shortcut text is current.
                // Toggling IsOpen means a second click closes the menu.
                cm.IsOpen = !cm.IsOpen;             
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            DropItem dropItem = (DropItem)GetDataContext(sender);
            // Because of the IsEditing guard, losing focus commits only a rename that is still in
            // progress.
            if (dropItem.IsEditing)
            {
                ViewModel.ButtonCommand.RenameAcceptCommand.Execute(dropItem);
                ResetCell(sender);
            }
        }

        private void textBoxEditName_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape cancels the rename and Return accepts it. All other keys are ignored.
            if (e.Key == Key.Escape)
            {
                object droitem = GetDataContext(sender);
                ViewModel.ButtonCommand.RenameCancelCommand.Execute(droitem);
                ResetCell(sender);
            }
            else if (e.Key == Key.Return)
            {
                object item = GetDataContext(sender);
                ViewModel.ButtonCommand.RenameAcceptCommand.Execute(item);
                ResetCell(sender);
            }
        }

        /// <summary>
        /// Cleared on button-up and set by any MouseMove over the name. It is read 500 ms later to
        /// decide whether the click was a rename click.
        /// </summary>
        bool mouseMoved;
        /// <summary>
        /// A click on the name enters rename mode only if the mouse does not move over it during
        /// the next 500 ms. The wait runs on a task, and the UI work is marshalled back through the
        /// Dispatcher.
        /// </summary>
        private void tbName_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            mouseMoved = false;
            Task.Factory.StartNew(
                () =>
                {
                    Thread.Sleep(500);
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        if (!mouseMoved)
                        {
                            FrameworkElement element = sender as FrameworkElement;
                            ViewModel.ButtonCommand.RenameCommand.Execute(element.DataContext);
                            // The edit TextBox is found by name starting from the name element's
                            // parent.
                            TextBox tb = (TextBox)((FrameworkElement)element.Parent).FindName("textBoxEditName");
                            tb.Focus();
                            // Only the part before the last dot is selected, so the extension
                            // stays. For "report.png", LastIndexOf gives 6 and "report" is
                            // selected. For "notes" it gives -1, so the length 5 is used and the
                            // whole name is selected.
                            int numExc = tb.Text.LastIndexOf('.');
                            if (numExc < 0) numExc = tb.Text.Length;
                            tb.CaretIndex = numExc;
                            tb.Select(0, numExc);
                        }
                    }));
                });
        }

        private void tbName_MouseMove(object sender, MouseEventArgs e)
        {
            mouseMoved = true;
        }

        /// <summary>
        /// Loads more items when the list reaches the bottom. ScrollableHeight != 0 stops this from
        /// firing when everything fits and both values are 0. Errors are swallowed, so a failed
        /// load leaves the list unchanged.
        /// </summary>
        private async void scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                var scrollViewer = (ScrollViewer)sender;
                if (scrollViewer.ScrollableHeight != 0 && scrollViewer.VerticalOffset ==
                    scrollViewer.ScrollableHeight)
                {
                    await this.ViewModel.GetMoreItems(false, false);
                }
            }
            catch { }
        }

        private void GridContainer_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid grid = (Grid)sender;
            DropItem dropITem = grid.DataContext as DropItem;
            // A row being renamed is not highlighted.
            if (dropITem != null && dropITem.IsEditing)
            {
                return;
            }
            if (!grid.IsMouseOver)
            {
                return;
            }
            List<ImageButton> buttons = GetImageButtons(grid);
            // Hover raises the row's buttons to full opacity. GridContainer_MouseLeave sets them
            // back to 0.4.
            ResetButtons(buttons, 1);
            grid.Background = Brushes.LightGray;
        }

        private void GridContainer_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid grid = (Grid)sender;
            // If the grid still reports the mouse over it, the highlight is kept.
            if (grid.IsMouseOver)
            {
                return;
            }

            List<ImageButton> buttons = GetImageButtons(grid);
            ResetButtons(buttons, 0.4);
            grid.Background = Brushes.Transparent;
        }

        private void OpenMenu_Click(object sender, RoutedEventArgs e)
        {
            Button open = sender as Button;
            object dataContext = open.DataContext;
            Grid grid;
            // The menu is found on the nearest logical ancestor that has one, and it is positioned
            // over that grid.
            ContextMenu cm = GetParentWithContextMenu(open, out grid);
            cm.PlacementTarget = grid;
            cm.IsOpen = true;
        }

        private void cm_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.ViewModel != null && ViewModel.MenuCommand != null)
            {
                // Mouse events in the view model are switched off while the menu is open and
                // switched back on when it closes.
                ViewModel.SwitchMouseEvents(!((ContextMenu)sender).IsOpen);
                var cm = (ContextMenu)sender;
                object dataContext = GetDataContext(sender);
                // The opening command runs only when the menu becomes visible over a drop item,
                // not when it hides.
                if (dataContext is DropItem && cm.IsVisible)
                {
                    ViewModel.MenuCommand.DropDownOpeningCommand.Execute(dataContext);
                }
            }
        }

        private object GetDataContext(object sender)
        {
            return ((FrameworkElement)sender).DataContext;
        }

        private void ResetCell(object sender)
        {
        }

        /// <summary>
        /// Walks up the visual tree to the nearest ancestor with the given Name and returns null at
        /// the root. Every ancestor on the way must be a FrameworkElement.
        /// </summary>
        private DependencyObject GetParent(FrameworkElement obj, string name)
        {
            var parent = (FrameworkElement)VisualTreeHelper.GetParent(obj);
            if (parent != null)
            {
                if (parent.Name == name)
                {
                    return parent;
                }
                else
                {
                    return GetParent(parent, name);
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Depth-first search that returns the element itself or the first descendant whose type
        /// exactly matches (subclasses do not match). It returns null if none is found.
        /// </summary>
        public static Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }

            if (element.GetType() == type)
            {
                return element;
            }

            Visual foundElement = null;

            // Applying the template first creates the templated children, so the search also works
            // before the element has rendered.
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                foundElement =
                    GetDescendantByType(VisualTreeHelper.GetChild(element, i) as Visual, type);

                if (foundElement != null)
                {
                    break;
                }
            }

            return foundElement;
        }

        private List<ImageButton> GetImageButtons(Grid parent)
        {
            List<ImageButton> imageButtons = new List<ImageButton>();
            // Only direct children of the grid are collected. Nested buttons are not.
            foreach (object child in parent.Children)
            {
                if (child is ImageButton)
                {
                    imageButtons.Add((ImageButton)child);
                }
            }
            return imageButtons;
        }

        private void ResetButtons(List<ImageButton> buttons, double opacity)
        {
            foreach (ImageButton button in buttons)
            {
                button.Opacity = opacity;
            }
        }

        private ContextMenu GetParentWithContextMenu(FrameworkElement element, out Grid grid)
        {
            // Recurses up the logical Parent chain. The element that owns the menu must be a Grid,
            // or the cast throws.
            if (element.ContextMenu != null)
            {
                grid = (Grid)element;
                return element.ContextMenu;
            }
            else
            {
                return GetParentWithContextMenu((FrameworkElement)element.Parent, out grid);
            }
        }

        void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = (ListBoxItem)sender;
            // Double-clicking a drop item opens it in the annotation view.
            if (item.DataContext is DropItem)
            {
                ViewModel.ButtonCommand.OpenAnnotationCommand.Execute(item.DataContext);
            }
        }

        private void GridContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DropItem _draggedDropItem = ((FrameworkElement)sender).DataContext as DropItem;

            // start the drag
            if (_draggedDropItem != null)
            {
                var cachePath = _draggedDropItem.CachePath;

                // If a cached local file exists, the file itself is dragged. Otherwise the item's
                // URL is dragged as plain text. DoDragDrop does not return until the drop
                // finishes.
                if (File.Exists(cachePath))
                {
                    var data = DragAndDropHelper.PrepareDataObject(cachePath);
                    // Initiate the drag-and-drop operation.
                    DragDrop.DoDragDrop(sender as DependencyObject, data, DragDropEffects.Copy);
                }
                else
                {
                    var data = new DataObject(DataFormats.Text, _draggedDropItem.Data.Url);
                    // Initiate the drag-and-drop operation.
                    DragDrop.DoDragDrop(sender as DependencyObject, data, DragDropEffects.Copy);
                }
            }
        }
    }
}
