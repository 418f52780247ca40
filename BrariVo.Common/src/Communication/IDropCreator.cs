/*
 * Contract for turning local content into drops: files, several files, text, images, streams,
 * clipboard content and bookmarks each have a method, and the uploads return the resulting
 * DropItem. Most upload methods take an optional source item. ProcessFile and CancelProcessFile
 * handle an item still in progress.
 */
using BrariVo.Common.Model;
using BrariVo.Data.Model;
using ZalbeVo;
using System.IO;
using System.Threading.Tasks;

namespace BrariVo.Common.Communication
{
	public interface IDropCreator
	{
		/// <summary>
		/// Overload that also takes progresFileId.
		/// </summary>
		Task<DropItem> UploadFile(string progresFileId, string filePath, string customFileName, UploadSource uploadSource, BrariVoItem source = null);

		Task<DropItem> UploadFile(string filePath, string customFileName, UploadSource uploadSource, BrariVoItem source = null, bool copytoTempCache = true);

		Task<DropItem> UploadFiles(string[] filePaths, UploadSource uploadSource, BrariVoItem source = null);

		Task<DropItem> UploadText(string text, string fileName, BrariVoItem source = null);

		Task<DropItem> UploadText(string text, BrariVoItem source = null);

		Task<DropItem> UploadImage(System.Drawing.Image image, UploadSource uploadSource, DropItem source = null, string name = null);

		Task<DropItem> UploadStream(Stream stream, string filename, UploadSource uploadSource, BrariVoItem source = null);

		Task<DropItem> UploadClipboardContent();

		Task AddBookmark(string _droppingUrl);

		Task<DropItemInProgress> ProcessFile(string caption);

		void CancelProcessFile(DropItemInProgress item);
	}
}
