/*
 * Shows Apply and Cancel buttons centered over the adorned element and bound to that element's
 * AcceptCommand and CancelCommand. The panel keeps a constant on-screen size at any zoom:
 * GetDesiredTransform shrinks it by the current scale, and ArrangeOverride centers it using that
 * shrunken size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Unity;

namespace BrariVo.UI.Viewer.Adorners
{
    public class ExtendedOptionAdorner : AdornerBase
    {
        private StackPanel _root;
        private Button okButton;
        private Button cancelButton;
        public ExtendedOptionAdorner(IUnityContainer container, UIElement adornedElement) : base(container, adornedElement)
        {
            this.ClipToBounds = false;

            // The merged AppResources dictionary lets the Resources indexer below find the
            // PrimaryButton and DefaultButton styles.
            ResourceDictionary rd = new ResourceDictionary { Source = new Uri("pack://application:,,,/BrariVo.UI;component/AppResources.xaml", UriKind.RelativeOrAbsolute) };
            ResourceDictionary resources = new ResourceDictionary();
            resources.MergedDictionaries.Add(rd);
            Resources = resources;

            _root = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center,
                Orientation = Orientation.Horizontal
            };

            _root.Height = 42;
            _root.Width = 155;
            
            okButton = new Button
            {
                Content = "Apply"
            };
            
            okButton.Style = (Style)Resources["PrimaryButton"];
            okButton.Margin = new Thickness(4);
            // Binding with Source set to the adorned element resolves AcceptCommand by name on
            // that element.
            okButton.SetBinding(Button.CommandProperty, new Binding("AcceptCommand")
            {
                Source = adornedElement
            });

            cancelButton = new Button
            {
                Content = "Cancel",
            };
            cancelButton.Style = (Style)Resources["DefaultButton"];
            cancelButton.Margin = new Thickness(0, 4, 4, 4);
            cancelButton.SetBinding(Button.CommandProperty, new Binding("CancelCommand")
            {
                Source = adornedElement
            });

            _root.Children.Add(okButton);
            _root.Children.Add(cancelButton);
            _visualCollection.Add(_root);

        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var parent = (FrameworkElement) this.AdornedElement;
            double scale = _scale.Current;
            double scaledMargin = (2 / scale);
            

            // Centers the panel by its drawn size Width/scale: element width 300, scale 2 and
            // panel width 155 give a drawn width of 77.5 and a left offset of (300 - 77.5) / 2 =
            // 111.25. The arranged size stays unscaled because the render transform shrinks it
            // afterwards.
            _root.Arrange(new Rect((parent.ActualWidth - (_root.Width / scale))/2, (parent.ActualHeight - (_root.Height / scale)) / 2, _root.Width, _root.Height));

            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            double scale = _scale.Current;
            
            // Scaling by 1/scale from the top-left corner cancels the zoom, so the buttons keep
            // their size on screen.
            _root.RenderTransform = new ScaleTransform(1 / scale, 1 / scale);
            _root.RenderTransformOrigin = new Point();

            return base.GetDesiredTransform(transform);
        }
    }
}
