using System;
using System.IO;
using System.Linq;
using BrariVo.Common;
using BrariVo.Common.Data;
using ZalbeVo;
using Xunit;

namespace BrariVo.Tests.Common
{
    // Run apart from the service tests, which also download into the drop cache folder.
    [Collection("ServiceLocator")]
    public class DropCacheTests : IDisposable
    {
        readonly DropCacheStorageManager _cache = new DropCacheStorageManager();

        public void Dispose()
        {
            _cache.RemoveCacheStorage();
        }

        static BrariVoItem Item(long id, string name, string fileName) =>
            new BrariVoItem { Id = id, Name = name, FileName = fileName };

        [Fact]
        public void CachePathsFollowTheDropIdAndName()
        {
            var path = _cache.CreateDropCachePath(Item(42, "Report", "report.pdf"));
            Assert.Equal(Path.Combine(_cache.DirPath, "42", "Report.pdf"), path);

            // A rename keeps the folder, so the cached file can be moved along.
            var renamed = _cache.CreateDropCachePath(Item(42, "Q3/final.pdf", "report.pdf"));
            Assert.Equal(Path.GetDirectoryName(path), Path.GetDirectoryName(renamed));
            Assert.Equal("Q3_final.pdf", Path.GetFileName(renamed));

            Assert.NotEqual(Path.GetDirectoryName(path), Path.GetDirectoryName(_cache.CreateThumbnailCachePath(Item(42, "Report", "report.pdf"))));
            // Files for upload go to the temp folder StorageManager is allowed to delete from.
            Assert.Equal(AppConstants.TempDirectory, Path.GetDirectoryName(_cache.GetDropTempCachePath("Files.zip")));
        }

        [Fact]
        public void FreeStorageDeletesFilesInOrderUntilEnoughIsFreed()
        {
            foreach (var id in new[] { 1, 2, 3 })
            {
                var file = _cache.CreateDropCachePath(Item(id, "f" + id + ".bin", "f.bin"));
                _cache.EnsureDirectoryExists(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, new byte[1000 * id]);
            }
            Assert.Equal(6000, _cache.GetDirectorySize(_cache.DirPath));
            Assert.Equal(new long[] { 1, 2, 3 }, _cache.AnalyzeLocalCache().Select(x => x.ItemId).OrderBy(x => x));

            var files = _cache.GetAllFiles(_cache.DirPath).OrderBy(x => x.Length).ToList();
            _cache.FreeStorage(2500, files);

            Assert.Equal(3000, _cache.GetDirectorySize(_cache.DirPath));
            Assert.Equal("f3.bin", _cache.AnalyzeLocalCache().Single().FileName);
        }
    }
}
