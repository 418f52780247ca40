using System;
using System.Collections.Generic;
using System.IO;

namespace BrariVo.Tests.Common
{
    /// <summary>
    /// A new folder of the test's own under the temp folder, deleted with what it holds on Dispose.
    /// </summary>
    sealed class TempFolder : IDisposable
    {
        public readonly string Path;

        public TempFolder(string prefix)
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public void Dispose()
        {
            if (Directory.Exists(Path))
                Directory.Delete(Path, true);
        }
    }

    /// <summary>
    /// Process environment variables set for a test; Dispose gives each the value it had before its first Set.
    /// </summary>
    sealed class EnvironmentVariables : IDisposable
    {
        readonly Dictionary<string, string> _old = new Dictionary<string, string>();

        public void Set(string name, string value)
        {
            if (!_old.ContainsKey(name))
                _old[name] = System.Environment.GetEnvironmentVariable(name);
            System.Environment.SetEnvironmentVariable(name, value);
        }

        public void Dispose()
        {
            foreach (var variable in _old)
                System.Environment.SetEnvironmentVariable(variable.Key, variable.Value);
        }
    }
}
