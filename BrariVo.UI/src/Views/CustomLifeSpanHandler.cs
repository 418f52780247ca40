using BrariVo.Common.Environment;
using CefSharp;
using CommonServiceLocator;

namespace BrariVo.UI.Views
{
	/// <summary>
	/// Popup handler of the embedded browser: a page's popup opens in the user's browser instead
	/// of a new embedded window.
	/// </summary>
	public class CustomLifeSpanHandler : ILifeSpanHandler
	{
		public bool OnBeforePopup(IWebBrowser browserControl, string targetUrl, out IWebBrowser newBrowser)
		{
			newBrowser = null;
			ServiceLocator.Current.GetInstance<IClientBrowser>().Open(targetUrl);
			return true;
		}
	}
}
