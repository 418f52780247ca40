/*
 * Code-behind that, once the control loads, opens the camera through the view model's ViewIsReady
 * command and gives the embedded toolbar the view model's toolbar, laid out horizontally.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BrariVo.UI.Views {
	/// <summary>
	/// Interaction logic for SelfieView.xaml
	/// </summary>
	public partial class SelfieView : UserControl {
		public SelfieView() {
			this.Loaded += new System.Windows.RoutedEventHandler(this.SelfieView_Loaded);
			InitializeComponent();
		}

		/// <summary>
		/// The cast throws unless DataContext is a SelfieViewModel by Loaded.
		/// </summary>
		ViewModels.SelfieViewModel ViewModel { get { return (ViewModels.SelfieViewModel) this.DataContext; } }

		private void SelfieView_Loaded(object sender, RoutedEventArgs e) {
			this.ViewModel.ViewIsReady.Execute(null);
			this.RecordingToolbarBar.DataContext = this.ViewModel.Toolbar;
			this.RecordingToolbarBar.ChangeOrientation(System.Windows.Controls.Orientation.Horizontal);
		}
	}
}
