using System;
using System.IO;

namespace BrariVo.Common.RecordingV2
{
    public static class ServiceProvider
    {
        /// <summary>
        /// Whether the file is present in the program's folder.
        /// </summary>
        public static bool FileExists(string fileName)
        {
            return File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
        }
    }
}
