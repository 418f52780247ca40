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
            return AddFolder(archive, new DirectoryInfo(sourceDirectoryName), entryName.TrimEnd('/'));
        }

        private static ZipArchiveEntry AddFolder(ZipArchive archive, DirectoryInfo folder, string entryName)
        {
            var folderEntry = archive.CreateEntry(entryName + "/");
            foreach (var file in folder.GetFiles())
                archive.CreateEntryFromFile(file.FullName, entryName + "/" + file.Name);
            foreach (var sub in folder.GetDirectories())
                AddFolder(archive, sub, entryName + "/" + sub.Name);
            return folderEntry;
        }
    }
}
