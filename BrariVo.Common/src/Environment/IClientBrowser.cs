/*
 * Opens a URL or starts an email to an address; disposable.
 */
using System;

namespace BrariVo.Common.Environment
{
	public interface IClientBrowser : IDisposable
	{
		void Open(string url);

		void Email(string email);
	}
}
