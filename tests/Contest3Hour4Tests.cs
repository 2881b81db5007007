using System.Threading;
using Contest3Hour4;
using Xunit;

namespace Tests
{
    public class Contest3Hour4Tests
    {
        [Fact]
        public void AnAnimationTimerStepsThroughItsFramesAndLoops()
        {
            // 3 frames of 200 ms: 300 ms in is frame 1, 700 ms in is frame 0 of the second cycle
            AnimationTimer timer = new AnimationTimer(3, 200);
            timer.Reset();
            Assert.Equal(0, timer.Frame);
            Thread.Sleep(300);
            Assert.Equal(1, timer.Frame);
            Thread.Sleep(400);
            Assert.Equal(0, timer.Frame);
        }
    }
}
