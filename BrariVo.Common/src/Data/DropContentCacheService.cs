using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using ZalbeVo;

namespace BrariVo.Common.Data
{
	/// <summary>
	/// Keeps the drops' files in the local cache. With the quota checked, the least recently used
	/// cached files are deleted once the cache grows past MaxCacheSize.
	/// </summary>
	public class DropContentCacheService : IDropContentCacheService
	{
		public const long MaxCacheSize = 500L * 1024 * 1024;

		private IDropCacheStorageManager _storage;
		private IFileDownloader _downloader;
		private ILogger _logger;

		public event EventHandler<int> SynchronizationProgressChanged;

		public DropContentCacheService(IDropCacheStorageManager storage, IFileDownloader downloader, ILogger logger)
		{
			_storage = storage;
			_downloader = downloader;
			_logger = logger;
		}

		public void Initialize()
		{
			_storage.EnsureDirectoryExists(_storage.DirPath);
		}

		public void Clear()
		{
			_storage.RemoveCacheStorage();
		}

		public string GetCachePath(BrariVoItem item)
		{
			return _storage.CreateDropCachePath(item);
		}

		public string GetThumbnailPath(BrariVoItem item)
		{
			return _storage.CreateThumbnailCachePath(item);
		}

		/// <summary>
		/// Downloads the drop's file to its CachePath (set from the item when empty). False when
		/// the drop has no file or the download fails.
		/// </summary>
		public async Task<bool> CacheFile(DropItem drop, bool checkQuota = false)
		{
			if (string.IsNullOrEmpty(drop.Data.DownloadUrl) && string.IsNullOrEmpty(drop.Data.RemoteUrl))
				return false;

			try
			{
				if (string.IsNullOrEmpty(drop.CachePath))
					drop.CachePath = GetCachePath(drop.Data);

				await _downloader.DownloadFileAsync(drop.Data, drop.CachePath);

				if (checkQuota)
					KeepQuota(drop.CachePath);

				return true;
			}
			catch (Exception ex)
			{
				_logger.Error("Unable to cache drop " + drop.Data.Id, ex, false);
				return false;
			}
		}

		/// <summary>
		/// Caches the items not cached yet, reporting the percentage done after each one.
		/// </summary>
		public async Task CacheItems(List<BrariVoItem> items, IProgress<int> progress = null)
		{
			for (int i = 0; i < items.Count; i++)
			{
				var drop = new DropItem(items[i]) { CachePath = GetCachePath(items[i]), ThumbnailPath = GetThumbnailPath(items[i]) };
				if (!File.Exists(drop.CachePath))
					await CacheFile(drop, true);

				var percent = (i + 1) * 100 / items.Count;
				progress?.Report(percent);
				SynchronizationProgressChanged?.Invoke(this, percent);
			}
		}

		private void KeepQuota(string keepPath)
		{
			var allFiles = _storage.GetAllFiles(_storage.DirPath);
			var size = _storage.SumFilesSize(allFiles);
			if (size <= MaxCacheSize)
				return;

			var keepFullPath = Path.GetFullPath(keepPath);
			var files = allFiles
				.Where(x => x.FullName != keepFullPath)
				.OrderBy(x => x.LastAccessTimeUtc)
				.ToList();
			_storage.FreeStorage(size - MaxCacheSize, files);
		}
	}
}
