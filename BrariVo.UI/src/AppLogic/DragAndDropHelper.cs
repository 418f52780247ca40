/*
 * Builds a WPF DataObject for dragging one file out of the app. The path always goes in as a
 * one-entry FileDrop list, and a Shell IDList Array stream from the Windows API Code Pack is added
 * when the shell can describe the file.
 */
using Microsoft.WindowsAPICodePack.Shell;
using System;
using System.IO;
using System.Windows;

namespace BrariVo.UI.AppLogic
{
    public class DragAndDropHelper
    {
        private const string SHELL_IDLIST_ARRAY = "Shell IDList Array";

        public static DataObject PrepareDataObject(string path)
        {
            string[] files = new string[] { path };
            DataObject data = new DataObject();
            MemoryStream idlist = GetShellIdListArray(path);

            if (idlist != null)
                data.SetData(SHELL_IDLIST_ARRAY, idlist);

            data.SetData(DataFormats.FileDrop, files);
            return data;
        }

        private static MemoryStream GetShellIdListArray(string path)
        {
            // Any exception yields null, and PrepareDataObject then offers the FileDrop format
            // alone.
            try
            {
                ShellFile file = ShellFile.FromFilePath(path);
                ShellObjectCollection objects = new ShellObjectCollection();
                objects.Add(file);
                return objects.BuildShellIDList();
            }
            catch
            {
                return null;
            }
        }
    }
}
