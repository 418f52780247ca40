/*
 * Wraps a plugin's output as an object, a display name and a type tag that says how to read that
 * object. The private constructor means callers build results only through the static factories,
 * which fill all three properties in one step, except that path results get no name. TempPath
 * supplies a shared scratch folder that PluginTriggerEventArgs reads when it is constructed.
 */
using System;
using System.Globalization;
using System.IO;

namespace Uploadinator {
    public enum PluginResultType {
        Stream,
        Url,
        String,
        Path
    }

    public class PluginResult {
        public object Result { get; private set; }
        public string Name { get; private set; }
        public PluginResultType Type { get; private set; }

        /// <summary>
        /// Each read checks for the folder and creates it if it is missing, so callers can write
        /// into the returned path straight away.
        /// </summary>
        public static string TempPath {
            get {
                string path = Path.Combine(Path.GetTempPath(), "FluffyApp");
                if(!Directory.Exists(path)) {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        #region Helper methods
        public static string AppendTimeToName(string name) {
            // The placeholders are out of order on purpose: base name, then date, then time, with
            // the extension {1} kept last, so "shot.png" becomes "shot <yyyy-MM-dd> at <h.mm.ss
            // AM/PM>.png". The invariant culture keeps the AM/PM text fixed.
            return string.Format("{0} {2} at {3}{1}",
                Path.GetFileNameWithoutExtension(name),
                string.IsNullOrEmpty(Path.GetExtension(name)) ? "" : Path.GetExtension(name),
                DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                DateTime.Now.ToString("h.mm.ss tt", CultureInfo.InvariantCulture));
        }
        #endregion

        /// <summary>
        /// Keeping the constructor private leaves the factories as the only way to set the private
        /// setters.
        /// </summary>
        private PluginResult() {
        }

        public static PluginResult FromStream(Stream result, string name, bool appendTimeToName) {
            return new PluginResult() {
                Result = result,
                Name = appendTimeToName ? AppendTimeToName(name) : name,
                Type = PluginResultType.Stream
            };
        }

        /// <summary>
        /// With no name given, the URL itself is used as the name.
        /// </summary>
        public static PluginResult FromUrl(string url) {
            return new PluginResult() {
                Result = url,
                Name = url,
                Type = PluginResultType.Url
            };
        }

        public static PluginResult FromUrl(string url, string name) {
            return new PluginResult() {
                Result = url,
                Name = name,
                Type = PluginResultType.Url
            };
        }

        /// <summary>
        /// Text results without a name get "Text &lt;date&gt; at &lt;time&gt;.txt".
        /// </summary>
        public static PluginResult FromString(string str) {
            return new PluginResult() {
                Result = str,
                Name = AppendTimeToName("Text.txt"),
                Type = PluginResultType.String
            };
        }

        public static PluginResult FromString(string str, string name, bool appendTimeToName) {
            return new PluginResult() {
                Result = str,
                Name = appendTimeToName ? AppendTimeToName(name) : name,
                Type = PluginResultType.String
            };
        }

        /// <summary>
        /// Name is left null for path results.
        /// </summary>
        public static PluginResult FromPath(string path) {
            return new PluginResult() {
                Result = path,
                Type = PluginResultType.Path
            };
        }
    }
}
