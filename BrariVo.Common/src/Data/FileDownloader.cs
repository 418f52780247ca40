using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using BrariVo.Common.Model;
using BrariVo.Data.Core;
using ZalbeVo;

namespace BrariVo.Common.Data
{
	/// <summary>
	/// Downloads through the configured proxy into a ".part" file beside the target and renames it
	/// into place when complete, so a reader never sees half a file.
	/// </summary>
	public class FileDownloader : IFileDownloader
	{
		private IProxyHelper _proxy;

		public FileDownloader(IProxyHelper proxy)
		{
			_proxy = proxy;
		}

		/// <summary>
		/// DownloadUrl when present, RemoteUrl otherwise (as DownloadItem does).
		/// </summary>
		public Task DownloadFileAsync(BrariVoItem item, string filePath)
		{
			var url = string.IsNullOrEmpty(item.DownloadUrl) ? item.RemoteUrl : item.DownloadUrl;
			return Download(url, filePath);
		}

		public Task DownloadThumbnail(DropItem item)
		{
			return Download(item.Data.ThumbnailUrl, item.ThumbnailPath);
		}

		private async Task Download(string url, string filePath)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(filePath));
			var partPath = filePath + ".part";

			using (var client = new WebClient())
			{
				client.Proxy = _proxy.Reload();
				await client.DownloadFileTaskAsync(new Uri(url), partPath);
			}

			if (File.Exists(filePath))
				File.Delete(filePath);
			File.Move(partPath, filePath);
		}
	}
}
