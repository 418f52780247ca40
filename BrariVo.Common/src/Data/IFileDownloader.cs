/*
 * Downloads an item to a given path, or a drop's thumbnail.
 */
using BrariVo.Common.Model;
using ZalbeVo;
using System.Threading.Tasks;

namespace BrariVo.Common.Data
{
	public interface IFileDownloader
	{
		Task DownloadFileAsync(BrariVoItem item, string filePath);

		Task DownloadThumbnail(DropItem item);
	}
}
