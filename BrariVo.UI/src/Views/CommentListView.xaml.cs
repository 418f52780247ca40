/*
 * Drives infinite scrolling for the comment list. On load it starts watching the scroll viewer,
 * focuses the new-comment box and signals the view model; on unload it stops watching, so repeated
 * loads do not stack handlers.
 */
using System.Windows;
using System.Windows.Controls;
using BrariVo.Common;
using BrariVo.UI.ViewModels;

namespace BrariVo.UI.Views
{
    /// <summary>
    /// Interaction logic for CommentListView.xaml
    /// </summary>
    public partial class CommentListView : UserControl
    {
        public CommentListView()
        {
            this.InitializeComponent();
            this.Loaded += CommentListView_Loaded;
            this.Unloaded += CommentListView_Unloaded;
        }

        private void CommentListView_Unloaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
        }

        private void CommentListView_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            NewCommentBody.Focus();
            ViewModel.ViewIsReady.Execute(null);
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // ScrollableHeight is extent minus viewport, for example 1200 - 400 = 800, so an
            // offset of 800 means the bottom is reached; content shorter than the viewport gives 0
            // == 0 and also requests more.
            if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight)
            {
                ViewModel.LoadMoreComments.Execute(null);
            }
        }

        public CommentListViewModel ViewModel => (CommentListViewModel)DataContext;
    }
}
