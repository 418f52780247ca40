/*
 * Empty-state panel with two dependency properties. ImageSource is pushed straight into the
 * ImageContainer element whenever it changes. SkipTutorialVisibility defaults to Visible and is
 * only stored, because its change callback does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrariVo.Common.Configuration;
using GalaSoft.MvvmLight.Ioc;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for EmptyStateView.xaml
    /// </summary>
    public partial class EmptyStateView : UserControl
    {
        #region ImageSource Property

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(EmptyStateView),
                new PropertyMetadata(null, new PropertyChangedCallback(ImageSourceChanged)));

        /// <summary>
        /// Runs on every change of ImageSource, including a change back to null, which clears the
        /// shown image.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var emptyState = (EmptyStateView)d;
            // The new value is copied into the image element rather than bound, so the container
            // always shows the last value set.
            emptyState.ImageContainer.Source = (ImageSource)e.NewValue;
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        #endregion

        #region SkipTutorialVisibility Property

        /// <summary>
        /// Visible is the default, so the skip option shows unless a binding or setter hides it.
        /// </summary>
        public static readonly DependencyProperty SkipTutorialVisibilityProperty =
            DependencyProperty.Register("SkipTutorialVisibility", typeof(Visibility), typeof(EmptyStateView),
                new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(SkipTutorialVisibilityChanged)));

        private static void SkipTutorialVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// CLR wrapper over the dependency property. Bindings and XAML bypass it and call SetValue
        /// directly.
        /// </summary>
        public Visibility SkipTutorialVisibility
        {
            get { return (Visibility)GetValue(SkipTutorialVisibilityProperty); }
            set { SetValue(SkipTutorialVisibilityProperty, value); }
        }

        #endregion

        public EmptyStateView()
        {
            this.InitializeComponent();
        }
    }
}
