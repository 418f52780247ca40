using System.Linq;
using System.Windows;
using BrariVo.UI.Viewer.Styles;
using Xunit;

namespace BrariVo.Tests.Viewer
{
    public class ShapeStyleTests
    {
        private class Probe : DependencyObject
        {
            public static readonly DependencyProperty Width = DependencyProperty.Register("ProbeWidth", typeof(double), typeof(Probe), new PropertyMetadata(7.0));
            public static readonly DependencyProperty Color = DependencyProperty.Register("ProbeColor", typeof(string), typeof(Probe), new PropertyMetadata("red"));
        }

        [Fact]
        public void Comparer_MatchesOnTheDependencyPropertyWhateverTheValue()
        {
            var comparer = new ShapeStylePropertyComparer();
            var a = new ShapeStyleProperty(Probe.Width, 1.0);
            var b = new ShapeStyleProperty(Probe.Width, 9.0);
            var c = new ShapeStyleProperty(Probe.Color, "blue");

            Assert.True(comparer.Equals(a, b));
            Assert.False(comparer.Equals(a, c));
            Assert.Equal(comparer.GetHashCode(a), comparer.GetHashCode(b));
            Assert.Equal(0, comparer.GetHashCode(new ShapeStyleProperty()));
            Assert.Equal(2, new[] { a, b, c }.Distinct(comparer).Count());
        }

        [Fact]
        public void AddOrReplace_TakesThePropertyDefault_AndReplacesAnEarlierEntry()
        {
            var style = new ShapeStyle();
            Assert.Equal(7.0, style.AddOrReplace("Width", Probe.Width).Value);
            style.AddOrReplace("Width again", Probe.Width, 3.0);

            Assert.Single(style.Properties);
            Assert.Equal(3.0, style[Probe.Width].Value);
            Assert.Equal("Width again", style[Probe.Width].Label);
            Assert.Null(style[Probe.Color]);
        }

        [Fact]
        public void StyleChanged_FollowsValueChangesWhileListening()
        {
            var style = new ShapeStyle();
            var width = style.AddOrReplace("Width", Probe.Width, 2.0);
            int changes = 0;
            style.StyleChanged += (s, e) => changes++;

            width.Value = 4.0;
            Assert.Equal(0, changes);

            style.StartListen();
            width.Value = 5.0;
            width.Value = 5.0;
            width.SilentlyChangeValue(6.0);
            Assert.Equal(1, changes);

            style.StopListen();
            width.Value = 8.0;
            Assert.Equal(1, changes);
        }
    }
}
