// Stand-in for the Windows API Code Pack's ShellObject, ShellFile and ShellObjectCollection: files
// known to the Windows shell, and the "Shell IDList Array" (CIDA) that dragging them out needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public abstract class ShellObject
    {
        internal ShellObject(string parsingName)
        {
            ParsingName = parsingName;
        }

        public string ParsingName { get; }
    }

    public class ShellFile : ShellObject
    {
        private ShellFile(string path) : base(path) { }

        public string Path => ParsingName;

        public static ShellFile FromFilePath(string path)
        {
            var full = System.IO.Path.GetFullPath(path);
            if (!File.Exists(full))
                throw new FileNotFoundException("File not found.", full);
            return new ShellFile(full);
        }
    }

    public class ShellObjectCollection : List<ShellObject>
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr ILCreateFromPathW(string path);

        [DllImport("shell32.dll")]
        private static extern uint ILGetSize(IntPtr pidl);

        [DllImport("shell32.dll")]
        private static extern void ILFree(IntPtr pidl);

        /// <summary>
        /// Builds a CIDA: the item count, the offsets of the parent folder's ID list and of each
        /// item's, then the ID lists. The parent is the desktop (an empty list), so each item's
        /// list is its full one. Throws when the shell cannot name an item.
        /// </summary>
        public MemoryStream BuildShellIDList()
        {
            var lists = new List<byte[]> { new byte[2] };
            foreach (var item in this)
            {
                var pidl = ILCreateFromPathW(item.ParsingName);
                if (pidl == IntPtr.Zero)
                    throw new ArgumentException("The shell cannot resolve " + item.ParsingName);
                try
                {
                    var bytes = new byte[ILGetSize(pidl)];
                    Marshal.Copy(pidl, bytes, 0, bytes.Length);
                    lists.Add(bytes);
                }
                finally
                {
                    ILFree(pidl);
                }
            }

            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write((uint)Count);
            var offset = 4 + 4 * lists.Count;
            foreach (var list in lists)
            {
                writer.Write((uint)offset);
                offset += list.Length;
            }
            foreach (var list in lists)
                writer.Write(list);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
