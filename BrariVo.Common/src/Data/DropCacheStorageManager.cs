using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrariVo.Common.Model;
using ZalbeVo;

namespace BrariVo.Common.Data
{
	/// <summary>
	/// Drop cache under AppConstants.TempDirectory: each drop's file at DirPath\&lt;id&gt;\&lt;name&gt;,
	/// thumbnails at DirPath\thumbnails\&lt;id&gt;.png. Files waiting for upload sit directly in
	/// AppConstants.TempDirectory, the folder StorageManager may delete from.
	/// </summary>
	public class DropCacheStorageManager : IDropCacheStorageManager
	{
		private const string THUMBNAILS_DIR = "thumbnails";

		public string DirPath
		{
			get { return Path.Combine(AppConstants.TempDirectory, "DropCache"); }
		}

		/// <summary>
		/// One entry per file in each drop folder; folders not named by a drop id are skipped.
		/// </summary>
		public List<LocalDropCache> AnalyzeLocalCache()
		{
			var result = new List<LocalDropCache>();
			foreach (var dir in GetDirectories(DirPath))
			{
				long id;
				if (!long.TryParse(dir.Name, out id))
					continue;

				foreach (var file in dir.GetFiles())
					result.Add(new LocalDropCache(id) { FileName = file.Name });
			}
			return result;
		}

		/// <summary>
		/// The path follows the drop's name, so a renamed drop gets a new path in the same folder.
		/// A name without an extension takes the one of FileName.
		/// </summary>
		public string CreateDropCachePath(BrariVoItem item)
		{
			var name = string.IsNullOrWhiteSpace(item.Name) ? item.FileName : item.Name;
			if (string.IsNullOrEmpty(Path.GetExtension(name)) && !string.IsNullOrEmpty(item.FileName))
				name += Path.GetExtension(item.FileName);

			foreach (var c in Path.GetInvalidFileNameChars())
				name = name.Replace(c, '_');

			return Path.Combine(DirPath, item.Id.ToString(), name);
		}

		public string CreateThumbnailCachePath(BrariVoItem item)
		{
			return Path.Combine(DirPath, THUMBNAILS_DIR, item.Id + ".png");
		}

		/// <summary>
		/// Deletes files in list order until at least bytesCountToRemove bytes are gone.
		/// </summary>
		public void FreeStorage(long bytesCountToRemove, List<FileInfo> allFiles)
		{
			long removed = 0;
			foreach (var file in allFiles)
			{
				if (removed >= bytesCountToRemove)
					break;

				removed += file.Length;
				DeleteCacheFile(file.FullName);
			}
		}

		public List<FileInfo> GetAllFiles(string path)
		{
			if (!Directory.Exists(path))
				return new List<FileInfo>();

			return new DirectoryInfo(path).GetFiles("*", SearchOption.AllDirectories).ToList();
		}

		public List<DirectoryInfo> GetDirectories(string rootPath)
		{
			if (!Directory.Exists(rootPath))
				return new List<DirectoryInfo>();

			return new DirectoryInfo(rootPath).GetDirectories().ToList();
		}

		public long GetDirectorySize(string path)
		{
			return SumFilesSize(GetAllFiles(path));
		}

		public void RemoveCacheStorage()
		{
			if (Directory.Exists(DirPath))
				Directory.Delete(DirPath, true);
		}

		public void DeleteCacheFile(string filePath)
		{
			if (File.Exists(filePath))
				File.Delete(filePath);
		}

		public long SumFilesSize(IEnumerable<FileInfo> files)
		{
			return files.Sum(x => x.Length);
		}

		public bool EnsureDirectoryExists(string path)
		{
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);

			return Directory.Exists(path);
		}

		public string GetDropTempCachePath(string fileName)
		{
			EnsureDirectoryExists(AppConstants.TempDirectory);
			return Path.Combine(AppConstants.TempDirectory, fileName);
		}
	}
}
