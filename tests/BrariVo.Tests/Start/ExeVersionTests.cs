using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace BrariVo.Tests.Start
{
    /// <summary>
    /// VersionInfo reads the entry assembly (BrariVo.exe) for the public and internal versions; under the test
    /// runner the entry assembly is the runner's, so the built exe is read as a file.
    /// </summary>
    public class ExeVersionTests
    {
        [Fact]
        public void TheExeCarriesTheVersionsVersionInfoReads()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "..", "..", "..", "..", "..", "BrariVo", "bin", "Debug", "net48", "BrariVo.exe");
            var assembly = Assembly.LoadFile(Path.GetFullPath(exe));

            var informational = (assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)
                .First() as AssemblyInformationalVersionAttribute).InformationalVersion;

            Assert.NotEqual(new Version(0, 0, 0, 0), assembly.GetName().Version);
            Assert.Equal(assembly.GetName().Version.ToString(3), informational);
        }
    }
}
