using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BrariVo.Common;
using BrariVo.Common.Data;
using Xunit;

namespace BrariVo.Tests.Common
{
    public class NameToolsTests
    {
        [Fact]
        public void DateMarkedNameIsAFileNameWithPrefixAndExtension()
        {
            // DropCreator zips dropped folders under this name and uploads it as the drop's name.
            var name = new FileNameGenerator().GetFileNameWithDateMark("Files", "zip");

            Assert.Matches(new Regex(@"^Files \d{4}-\d{2}-\d{2} at \d{1,2}\.\d{2}\.\d{2} (AM|PM)\.zip$"), name);
            Assert.False(name.Any(c => Path.GetInvalidFileNameChars().Contains(c)));
        }

        [Fact]
        public void StringToolsForTeamNameAndExpiryDate()
        {
            var tools = new StringTools();

            Assert.Equal("jane.doe", tools.ExtractUserName("jane.doe@example.com"));
            Assert.Equal("jane", tools.ExtractUserName("jane"));
            Assert.Equal(
                new[] { "st", "nd", "rd", "th", "th", "th", "th", "st", "nd", "rd", "st" },
                new[] { 1, 2, 3, 4, 11, 12, 13, 21, 22, 23, 31 }.Select(tools.GetDaySuffix));
        }
    }
}
