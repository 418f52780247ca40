/*
 * Picks a server message template from the message's type string, with Info as the fallback for
 * unrecognised types.
 */
using BrariVo.Common.Model;
using ZalbeVo;
using System.Windows;
using System.Windows.Controls;

namespace BrariVo.UI.DataTemplates
{
	public class ServerMessageTemplateSelector : DataTemplateSelector
	{
		public DataTemplate WarningTemplate { get; set; }
		public DataTemplate AdTemplate { get; set; }
		public DataTemplate InfoTemplate { get; set; }
		public DataTemplate PaymentTemplate { get; set; }
		public DataTemplate UpgradeToProTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// With no item there is no template; returning null leaves the content untemplated.
			if (item == null)
			{
				return null;
			}

			//set to info so if server adds messages in later versions, we treat it like informational
			DataTemplate template = this.InfoTemplate;

			// Throws for items that are not ServerMessageItem.
			ServerMessageItem msg = (ServerMessageItem)item;
			string type = msg.Data.MessageType;
			if (type == MessageType.Warning)
			{
				template = this.WarningTemplate;
			}
			else if (type == MessageType.Ad)
			{
				template = this.AdTemplate;
			}
			else if (type == MessageType.Info)
			{
				template = this.InfoTemplate;
			}
			else if (type == MessageType.Payment)
			{
				template = this.PaymentTemplate;
			}
			else if (type == MessageType.UpgradeToPro)
			{
				template = this.UpgradeToProTemplate;
			}

			// Any chosen template property left unset falls back to PaymentTemplate. For example,
			// a Warning message with no WarningTemplate, or an unknown type with no InfoTemplate,
			// both render with PaymentTemplate.
			if (template == null)
			{
				template = this.PaymentTemplate;
			}

			return template;
		}
	}
}
