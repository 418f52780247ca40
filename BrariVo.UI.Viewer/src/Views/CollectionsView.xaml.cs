/*
 * Code-behind for the collections list that turns UI gestures into commands on the MainViewModel
 * held in DataContext. Adding a collection selects the new last item and puts its name text box
 * into edit state. A double-click on a name starts editing. Escape, Return and the accept and
 * cancel buttons end the edit by passing that row's EditBrariVoCollection to the view model. Focus
 * is set through the Dispatcher at ContextIdle, so it runs after the layout work queued at higher
 * priority.
 */
namespace BrariVo.UI.Viewer.Views
{
  using BrariVo.UI.ViewModels;
  using BrariVo.UI.Viewer.Shapes;
  using BrariVo.UI.Viewer.ViewModels;
  using Shape = System.Windows.Shapes.Shape;
  using System;
  using System.Drawing;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Shapes;
  using Point = System.Windows.Point;

  /// <summary>
  /// Interaction logic for CollectionsView.xaml
  /// </summary>
  public partial class CollectionsView : UserControl
  {
    public CollectionsView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Casts DataContext on every access, so each handler needs a MainViewModel there; any other
    /// type throws InvalidCastException.
    /// </summary>
    public MainViewModel ViewModel => (MainViewModel)DataContext;

    private void AddCollection_Click(object sender, RoutedEventArgs e)
    {
      ViewModel.AddCollection.Execute(null);
      // Assumes AddCollection appended the new item at the end of Items; with an empty list
      // GetItemAt(-1) throws.
      var selectItem = CollectionsList.Items.GetItemAt(CollectionsList.Items.Count - 1);
      CollectionsList.SelectedItem = selectItem;

      // find the visual parent for the selected item
      ListBoxItem container = (ListBoxItem)CollectionsList.ItemContainerGenerator
                                                            .ContainerFromIndex(CollectionsList.SelectedIndex);

      // ContainerFromIndex gives null when the row's container has not been generated yet.
      // UpdateLayout forces generation, and the edit text box is looked up only in this branch.
      if (container == null)
      {
        CollectionsList.UpdateLayout();
        container = (ListBoxItem)CollectionsList.ItemContainerGenerator
                                                 .ContainerFromItem(selectItem);

        if (container != null)
        {
          // The first ContentPresenter found depth-first carries the DataTemplate that holds the
          // named text box.
          ContentPresenter presenter = FindVisualChild<ContentPresenter>(container);
          DataTemplate inputTemplate = presenter.ContentTemplate;

          // FindName resolves the name inside the template instance applied to this presenter, not
          // in the control's own namescope.
          TextBox txtbox = (TextBox)inputTemplate.FindName("CollectionNameEditTextbox", presenter);
          txtbox.SelectAll();

          // Deferring Focus to ContextIdle lets pending layout and render work finish first, so
          // the focus call reaches the text box after that work.
          Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                                            new Action(() =>
                                            {
                                              txtbox.Focus();
                                            }));
        }
      }
    }

    /// <summary>
    /// Depth-first, pre-order search: each child is tested before its own subtree, and the first
    /// match is returned. Gives null when no descendant has the type.
    /// </summary>
    private childItem FindVisualChild<childItem>(DependencyObject obj)
  where childItem : DependencyObject
    {
      for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
      {
        DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
        if (child != null && child is childItem)
          return (childItem)child;
        else
        {
          childItem childOfChild = FindVisualChild<childItem>(child);
          if (childOfChild != null)
            return childOfChild;
        }
      }
      return null;
    }

    private void cmdAccept_Click(object sender, RoutedEventArgs e)
    {
      // The button's DataContext is the list row's item, so the cast needs the row to be an
      // EditBrariVoCollection.
      var source = (ViewModels.EditBrariVoCollection)((Button)sender).DataContext;
      ViewModel.AcceptCollectionChange.Execute(source);
    }

    private void cmdCancel_Click(object sender, RoutedEventArgs e)
    {
      var source = (ViewModels.EditBrariVoCollection)((Button)sender).DataContext;
      ViewModel.CancelCollectionChange.Execute(source);
    }

    private void textBlockName_MouseDown(object sender, MouseButtonEventArgs e)
    {
      // ClickCount is 1 for a single click and 2 or more for rapid repeats, so only a double-click
      // starts editing.
      if (e.ClickCount < 2)
      {
        return;
      }
      var source = (ViewModels.EditBrariVoCollection)((TextBlock)sender).DataContext;
      ViewModel.EditCollection.Execute(source);

      // Relies on the TextBlock sitting in a Grid whose fourth child (index 3) is the edit
      // TextBox. Reordering the template breaks this cast.
      var parent = (Grid)((TextBlock)sender).Parent;
      var textbox = (TextBox)parent.Children[3];

      textbox.CaretIndex = textbox.Text.Length;
      textbox.SelectAll();

       Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, 
                                          new Action(() =>
                                                      {
                                                        textbox.Focus();
                                                      }));
    }

    private void CollectionNameEditTextbox_KeyDown(object sender, KeyEventArgs e)
    {
      if (e == null)
      {
        return;
      }

      // After the cancel, UpdateTarget re-reads the bound source, so the box shows the stored name
      // and not the typed text.
      if (e.Key == Key.Escape)
      {
        var source = (ViewModels.EditBrariVoCollection)((TextBox)sender).DataContext;
        ViewModel.CancelCollectionChange.Execute(source);
        ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateTarget();
      }

      // Return with an empty box is ignored, so an empty name is never accepted from the keyboard.
      if (e.Key == Key.Return && !string.IsNullOrEmpty(((TextBox)sender).Text))
      {
        var source = (ViewModels.EditBrariVoCollection)((TextBox)sender).DataContext;
        ViewModel.AcceptCollectionChange.Execute(source);
      }
    }

    private void IncludeInCollectCheck_Checked(object sender, RoutedEventArgs e)
    {
      // The checkbox state is passed as the command parameter: true when checked, false when
      // unchecked.
      ViewModel.CollectionSelectedTrackingCommand.Execute(true);
    }

    private void IncludeInCollectCheck_Unchecked(object sender, RoutedEventArgs e)
    {
      ViewModel.CollectionSelectedTrackingCommand.Execute(false);
    }
  }
}
