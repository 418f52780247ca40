/*
 * Caches drop content locally, one drop at a time with an optional quota check, or as a batch that
 * reports progress through IProgress and SynchronizationProgressChanged.
 */
using BrariVo.Common.Model;
using ZalbeVo;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVo.Common.Data
{
	public interface IDropContentCacheService
	{
		Task<bool> CacheFile(DropItem drop, bool checkQuota = false);

		Task CacheItems(List<BrariVoItem> items, IProgress<int> progress = null);

		void Initialize();

		void Clear();

		string GetCachePath(BrariVoItem item);

		string GetThumbnailPath(BrariVoItem item);

		event EventHandler<int> SynchronizationProgressChanged;
	}
}
