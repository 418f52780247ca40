using System;

namespace Uploadinator {
    public class PluginTriggerEventArgs : EventArgs {

        /// <summary>
        /// The folder where temporary files should be put.
        /// </summary>
        public string TempPath { get; private set; }

        public IntPtr Handle { get; private set; }

        public PluginTriggerEventArgs(IntPtr handle) {
            Handle = handle;
            // Reading PluginResult.TempPath creates the shared temp folder if it is absent, so it
            // exists before the plugin runs.
            TempPath = PluginResult.TempPath;
        }
    }
}
