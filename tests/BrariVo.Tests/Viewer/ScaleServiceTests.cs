using System.Collections.Generic;
using BrariVo.UI.Viewer;
using BrariVo.UI.Viewer.Services;
using Xunit;

namespace BrariVo.Tests.Viewer
{
    public class ScaleServiceTests
    {
        [Fact]
        public void Current_IgnoresNonPositive_AndRaisesChangedOnlyOnRealChange()
        {
            IScaleService scale = new ScaleService();
            var events = new List<OldNewEventArgs<double, double>>();
            scale.Changed += (s, e) => events.Add(e);

            scale.Current = 0;
            scale.Current = -2;
            scale.Current = 1;
            Assert.Empty(events);
            Assert.Equal(1, scale.Current);

            scale.Current = 0.5;
            Assert.Single(events);
            Assert.Equal(1, events[0].OldValue);
            Assert.Equal(0.5, events[0].NewValue);
            Assert.Equal(50, scale.CurrentPercentage);

            scale.CurrentPercentage = 150;
            Assert.Equal(1.5, scale.Current);
            Assert.Equal(2, events.Count);
        }

        [Fact]
        public void Bounds_DefaultToTwentyAndHundredPercent_AndMaximumCanBeLowered()
        {
            IScaleService scale = new ScaleService();
            Assert.Equal(0.2, scale.Minimum);
            Assert.Equal(1.0, scale.Maximum);

            scale.Maximum = 0.9;
            Assert.Equal(0.9, scale.Maximum);
            // the bounds are read by the zoom commands; Current itself is not clamped
            scale.Current = 2;
            Assert.Equal(2, scale.Current);
        }
    }
}
