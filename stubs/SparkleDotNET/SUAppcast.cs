// Stand-in for SparkleDotNET's SUAppcast and SUAppcastItem: an RSS appcast feed and its items,
// each item's version taken from sparkle:version (on the enclosure or as an element).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SparkleDotNET
{
    public class SUAppcast
    {
        public List<SUAppcastItem> Items { get; } = new List<SUAppcastItem>();

        internal static SUAppcast Parse(string xml)
        {
            var appcast = new SUAppcast();
            foreach (var item in XDocument.Parse(xml).Descendants().Where(e => e.Name.LocalName == "item"))
            {
                var enclosure = item.Elements().FirstOrDefault(e => e.Name.LocalName == "enclosure");
                var version = enclosure?.Attributes().FirstOrDefault(a => a.Name.LocalName == "version")?.Value
                    ?? item.Elements().FirstOrDefault(e => e.Name.LocalName == "version")?.Value;
                if (string.IsNullOrWhiteSpace(version))
                    continue;
                var url = enclosure?.Attribute("url")?.Value;
                appcast.Items.Add(new SUAppcastItem
                {
                    VersionString = version.Trim(),
                    FileURL = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri : null
                });
            }
            return appcast;
        }
    }

    public class SUAppcastItem
    {
        public string VersionString { get; internal set; }
        public Uri FileURL { get; internal set; }
    }
}
