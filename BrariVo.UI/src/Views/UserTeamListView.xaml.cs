/*
 * Forwards preview left-button-up mouse events on the team name, user name, avatar and update
 * elements to the matching commands of the view model held in DataContext. Each command runs with
 * a null parameter and without a CanExecute check.
 */
using System.Windows.Controls;
using System.Windows.Input;
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
  /// <summary>
  /// Interaction logic for UserTeamView.xaml
  /// </summary>
  public partial class UserTeamView : UserControl
  {
    public UserTeamView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Casts rather than tests: a DataContext of another type throws InvalidCastException, and a
    /// null one gives null here.
    /// </summary>
    private MainViewTeamViewModel ViewModel
    {
      get { return (MainViewTeamViewModel) DataContext; }
    }

    private void TeamName_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      ViewModel.TeamNameClickedCommand.Execute(null);
    }

    private void UserName_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      ViewModel.UserNameClickedCommand.Execute(null);
    }

    private void Avatar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      ViewModel.AvatarClickedCommand.Execute(null);
    }

    private void Update_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      ViewModel.UpdateClickedCommand.Execute(null);
    }
  }
}
