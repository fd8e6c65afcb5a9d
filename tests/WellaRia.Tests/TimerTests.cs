/*
 * Checks the named game timers and the rolling average. Timers live in one store keyed by name and
 * shared by all tests, so the constructor empties it before each test. Run moves game time forward
 * and then updates the one named timer, like a frame loop would.
 */
using System;
using Xunit;

namespace WellaRia.Tests
{
    public class TimerTests : EngineTest
    {
        public TimerTests()
        {
            Timer.DisposeAllTimers();
        }

        void Run(string name, int frames, double milliseconds)
        {
            for (int i = 0; i < frames; i++)
            {
                Step(milliseconds);
                Timer.Update(name);
            }
        }

        [Fact]
        public void ARunningTimerCountsGameTimeWithCarriesAndStopsWhenPaused()
        {
            Timer.CreateNewTimer("level");
            // A new timer does not run until StartTimer, so these 500 ms are not counted. Time
            // takes milliseconds, seconds, minutes and hours, in that order.
            Run("level", 1, 500);
            Assert.Equal(new Time(0, 0, 0, 0), Timer.GetTime("level"));

            Timer.StartTimer("level");
            Run("level", 1, 1500);
            Assert.Equal(new Time(500, 1, 0, 0), Timer.GetTime("level"));

            // 59 more seconds make 60, which carries into one minute and resets seconds to zero.
            Run("level", 59, 1000);
            Assert.Equal(new Time(500, 0, 1, 0), Timer.GetTime("level"));

            // 3540 s is 59 minutes. Together with the minute already counted that makes 60, which
            // carries into one hour.
            Run("level", 59 * 60, 1000);
            Assert.Equal(new Time(500, 0, 0, 1), Timer.GetTime("level"));

            Timer.PauseTimer("level");
            Run("level", 3, 1000);
            Assert.False(Timer.IsRunning("level"));
            Assert.Equal(new Time(500, 0, 0, 1), Timer.GetTime("level"));

            // RestartTimer zeroes the time and keeps the timer running. ResetTimer below zeroes it
            // and leaves it stopped.
            Timer.RestartTimer("level");
            Run("level", 1, 250);
            Assert.True(Timer.IsRunning("level"));
            Assert.Equal(new Time(250, 0, 0, 0), Timer.GetTime("level"));

            Timer.ResetTimer("level");
            Assert.False(Timer.IsRunning("level"));
            Assert.Equal(new Time(0, 0, 0, 0), Timer.GetTime("level"));
        }

        [Fact]
        public void ConversionsAndTheDifferenceWorkInMilliseconds()
        {
            // 1 h, 2 min, 3 s and 4 ms is 3600000 + 120000 + 3000 + 4 = 3723004 ms.
            // ConvertToSeconds drops the leftover 4 ms.
            Assert.Equal(3723004, Timer.ConvertToMilliseconds(new Time(4, 3, 2, 1)));
            Assert.Equal(new Time(4, 3, 2, 1), Timer.ConvertToRealTime(3723004));
            Assert.Equal(3723, Timer.ConvertToSeconds(3723004));

            Timer.CreateNewTimer("lap");
            Timer.StartTimer("lap");
            Run("lap", 1, 1200);
            // The result is the given time minus the elapsed time: 2000 - 1200 = 800.
            Assert.Equal(800, Timer.CalculateDifference("lap", new Time(0, 2, 0, 0)));
        }

        [Fact]
        public void TimersAreKeptByNameUntilRemovedOrDisposed()
        {
            Timer.CreateNewTimer("a");
            Assert.Throws<ArgumentException>(() => Timer.CreateNewTimer("a"));
            // Removing a null name does not throw.
            Timer.RemoveTimer(null);
            Timer.RemoveTimer("a");
            Assert.False(Timer.ContainsTimer("a"));

            Timer.CreateNewTimer("b");
            Timer.DisposeAllTimers();
            Assert.False(Timer.ContainsTimer("b"));
        }
    }

    public class RollingAverageTests
    {
        [Fact]
        public void AveragesTheSamplesSeenThenWrapsOverTheOldest()
        {
            RollingAverage average = new RollingAverage(3);
            Assert.Equal(0, average.AverageValue);

            average.AddValue(1);
            // The average divides by the number of samples added so far, not by the slot count, so
            // a single 1 averages to 1.
            Assert.Equal(1, average.AverageValue);
            average.AddValue(2);
            average.AddValue(3);
            Assert.Equal(2, average.AverageValue);
            // The fourth value replaces the oldest one, 1, so the average becomes (2 + 3 + 4) / 3
            // = 3.
            average.AddValue(4);
            Assert.Equal(3, average.AverageValue);
        }
    }
}
