/*
 * File-system side of the local drop cache: builds cache and thumbnail paths for items, measures
 * directory and file sizes, lists files and folders, and deletes files or the whole cache.
 * FreeStorage takes a byte count to remove and the candidate files.
 */
using BrariVo.Common.Model;
using ZalbeVo;
using System.Collections.Generic;
using System.IO;

namespace BrariVo.Common.Data
{
	public interface IDropCacheStorageManager
	{
		string DirPath { get; }

		List<LocalDropCache> AnalyzeLocalCache();

		string CreateDropCachePath(BrariVoItem item);

		string CreateThumbnailCachePath(BrariVoItem item);

		void FreeStorage(long bytesCountToRemove, List<FileInfo> allFiles);

		List<FileInfo> GetAllFiles(string path);

		List<DirectoryInfo> GetDirectories(string rootPath);

		long GetDirectorySize(string path);

		void RemoveCacheStorage();

		void DeleteCacheFile(string filePath);

		long SumFilesSize(IEnumerable<FileInfo> files);

		bool EnsureDirectoryExists(string path);

		string GetDropTempCachePath(string fileName);
	}
}
