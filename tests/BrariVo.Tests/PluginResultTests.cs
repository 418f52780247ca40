using Uploadinator;
using Xunit;

namespace BrariVo.Tests
{
    public class PluginResultTests
    {
        [Fact]
        public void AppendTimeToName_KeepsExtensionAndHasNoColon()
        {
            var name = PluginResult.AppendTimeToName("shot.png");
            Assert.StartsWith("shot ", name);
            Assert.EndsWith(".png", name);
            Assert.DoesNotContain(":", name);
        }
    }
}
