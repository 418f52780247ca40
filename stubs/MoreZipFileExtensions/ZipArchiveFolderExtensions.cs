// Stand-in for MoreZipFileExtensions' CreateEntryFromFolder: adds a folder, its files and its
// subfolders (empty ones too) to a zip archive under one entry name.
using System.IO;
using System.IO.Compression;

namespace MoreZipFileExtensions
{
    public static class ZipArchiveFolderExtensions
    {
        /// <summary>Adds every file under the folder as entryName/relative/path; returns the folder's own entry.</summary>
        public static ZipArchiveEntry CreateEntryFromFolder(this ZipArchive archive, string sourceDirectoryName, string entryName)
        {
            var root = new DirectoryInfo(sourceDirectoryName);
            var rootEntry = archive.CreateEntry(entryName.TrimEnd('/') + "/");
            AddFolder(archive, root, entryName.TrimEnd('/'));
            return rootEntry;
        }

        private static void AddFolder(ZipArchive archive, DirectoryInfo folder, string entryName)
        {
            foreach (var file in folder.GetFiles())
                archive.CreateEntryFromFile(file.FullName, entryName + "/" + file.Name);
            foreach (var sub in folder.GetDirectories())
            {
                archive.CreateEntry(entryName + "/" + sub.Name + "/");
                AddFolder(archive, sub, entryName + "/" + sub.Name);
            }
        }
    }
}
