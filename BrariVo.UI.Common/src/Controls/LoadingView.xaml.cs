/*
 * A WPF loading overlay whose two dependency properties drive its inner elements: the constructor
 * binds BackgroundOpacity (default 0.3) to the BackgroundBorder's opacity and Text (default
 * "Loading...") to the TextMessage block, so setting either property on the control updates what
 * is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BrariVo.UI.Common.Controls
{

	/// <summary>
	/// Interaction logic for LoadingView.xaml
	/// </summary>
	public partial class LoadingView : UserControl
	{
		public static readonly DependencyProperty BackgroundOpacityProperty =
			DependencyProperty.Register("BackgroundOpacity", typeof(double), typeof(LoadingView), new PropertyMetadata(0.3));

		/// <summary>
		/// Registered under the name "Text", which the CLR property and the binding path in the
		/// constructor use, even though the field is named TextMessageProperty.
		/// </summary>
		public static readonly DependencyProperty TextMessageProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(LoadingView), new PropertyMetadata("Loading..."));

		public LoadingView()
		{
			// Must run before the bindings, because it is what assigns the named BackgroundBorder
			// and TextMessage elements.
			InitializeComponent();

			var backgroundOpacity = new Binding("BackgroundOpacity");
			backgroundOpacity.Source = this;
			BindingOperations.SetBinding(BackgroundBorder, Border.OpacityProperty, backgroundOpacity);


			var textMessage = new Binding("Text");
			textMessage.Source = this;
			BindingOperations.SetBinding(TextMessage, TextBlock.TextProperty, textMessage);

		}

		public double BackgroundOpacity
		{
			get { return (double)GetValue(BackgroundOpacityProperty); }
			set { SetValue(BackgroundOpacityProperty, value); }
		}

		public string Text
		{
			get { return (string)GetValue(TextMessageProperty); }
			set { SetValue(TextMessageProperty, value); }
		}
	}


}
