/*
 * Handles in-place editing of the drop name. A double-click or the edit button starts editing and
 * remembers the current name. The accept button or Return commits the edit, and Escape restores
 * the remembered name.
 */
namespace BrariVo.UI.Viewer.Views
{
  using BrariVo.UI.Viewer.ViewModels;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  public partial class FileNameView : UserControl
  {
    /// <summary>
    /// The name as it was when editing began, restored on Escape.
    /// </summary>
    private string _previousName = string.Empty;
    public FileNameView()
    {
      InitializeComponent();
    }

    public MainViewModel ViewModel => (MainViewModel)DataContext;

    private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
    {
      if (e.ClickCount > 1)
      {
        BeginNameEditing();
      }
    }

    private void txtFileNameEdit_Click(object sender, RoutedEventArgs e)
    {
      BeginNameEditing();
    }

    private void BeginNameEditing()
    {
      this._previousName = this.ViewModel.DropName;
      ViewModel.IsEditingDropName = true;
      txtName.CaretIndex = txtName.Text.Length;
      txtName.SelectAll();
      txtName.Focus();
    }

    private void txtFileNameEditAccept_Click(object sender, RoutedEventArgs e)
    {
      if (!string.IsNullOrEmpty(ViewModel.DropName))
      {
        // The rename command runs only for a drop that already exists; otherwise the new name just
        // stays in the view model.
        if (ViewModel.IsDropCreated)
        {
          ViewModel.RenameCommand.Execute(null);
        }

        ViewModel.IsEditingDropName = false;
      }
      else
      {
        // With an empty name the box stays in edit mode and takes focus again.
        txtName.Focus();
      }
    }

    private void txtName_KeyDown(object sender, KeyEventArgs e)
    {
      if (e == null)
      {
        return;
      }

      if (e.Key == Key.Escape)
      {
        // The remembered name is written back before UpdateTarget refreshes the box from the
        // source.
        ViewModel.DropName = this._previousName;
        ViewModel.IsEditingDropName = false;
        ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateTarget();
      }

      if (e.Key == Key.Return && !string.IsNullOrEmpty(((TextBox)sender).Text))
      {
        // The remembered name is cleared once the edit is committed.
        this._previousName = string.Empty;
        if (ViewModel.IsDropCreated)
        {
          ViewModel.RenameCommand.Execute(null);
        }

        ViewModel.IsEditingDropName = false;
      }
    }
  }
}
