/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content; one
 * private field holds a CustomLifeSpanHandler.
 */
namespace BrariVo.UI.Views
{
    using CefSharp;
    using BrariVo.UI.ViewModels;
    using ZalbeVo;
    using Newtonsoft.Json;
    using System.Windows.Controls;

    public partial class PopupServerMessageView : UserControl
    {
        private CustomLifeSpanHandler webhandler = new CustomLifeSpanHandler();

        public PopupServerMessageView()
        {
            InitializeComponent();
        }
    }
}
