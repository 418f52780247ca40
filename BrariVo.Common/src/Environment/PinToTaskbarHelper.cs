using System;
using System.IO;

namespace BrariVo.Common.Environment
{
    /// <summary>
    /// Pins or unpins an executable through the shell's taskbar verbs.
    /// </summary>
    public static class PinToTaskbarHelper
    {
        /// <summary>
        /// Throws when the shell or the file cannot be reached.
        /// </summary>
        public static void PinToTaskbar(string exePath, bool pin)
        {
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application", true));
            dynamic folder = shell.NameSpace(Path.GetDirectoryName(exePath));
            dynamic item = folder.ParseName(Path.GetFileName(exePath));
            item.InvokeVerb(pin ? "taskbarpin" : "taskbarunpin");
        }
    }
}
