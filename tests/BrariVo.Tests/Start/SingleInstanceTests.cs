using BrariVo.Common.App;
using Xunit;

namespace BrariVo.Tests.Start
{
    /// <summary>
    /// App.OnStartup asks AppStarter.Ranger whether this launch is the first: the first goes on to
    /// Initialize, a later one sends "ShowFlyout" to it (SecondLaunchTests) and exits.
    /// </summary>
    public class SingleInstanceTests
    {
        [Fact]
        public void LaterLaunchFindsTheMutexHeldByTheFirstCopy()
        {
            Assert.True(AppStarter.Ranger.Hold());
            try
            {
                Assert.False(new SingleAppInstanceRanger().Hold());
            }
            finally
            {
                // ExitApplication releases it first thing.
                AppStarter.Ranger.Release();
            }
        }
    }
}
