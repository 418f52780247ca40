// Plain stand-in for CefSharp.Wpf's ChromiumWebBrowser: a control that loads no page and shows the
// address it is given, so a browser view still lays out and binds.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl, IWebBrowser
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            nameof(Address), typeof(string), typeof(ChromiumWebBrowser),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ChromiumWebBrowser)d)._text.Text = (string)e.NewValue));

        private readonly TextBlock _text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8) };

        public ChromiumWebBrowser()
        {
            Content = _text;
        }

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public BrowserSettings BrowserSettings { get; set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        /// <summary>Raised by a real engine when a frame has loaded; the stand-in loads none.</summary>
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
    }
}
