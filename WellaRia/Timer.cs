/*
 * Keeps named stopwatches in a static dictionary and advances a running one by the engine's
 * elapsed game time when Update is called with its name each frame. Time is kept in a double
 * millisecond accumulator plus a Time split into hours, minutes, seconds and milliseconds, which
 * ValidateTime keeps in range after each step. TimerStruct is a struct, so every method reads a
 * copy by name, changes it and writes it back. Helper methods convert between Time values and
 * whole milliseconds.
 */
using System.Collections.Generic;

namespace WellaRia
{
    public static class Timer
    {
        /// <summary>
        /// actualMilliseconds holds the part of a second not yet carried into seconds, and time
        /// holds the readable split.
        /// </summary>
        struct TimerStruct
        {
            public bool running;

            public double actualMilliseconds;

            public Time time;
        }

        /// <summary>
        /// Lookups go through the indexer, so an unknown name throws in every method except
        /// RemoveTimer and ContainsTimer.
        /// </summary>
        static Dictionary<string, TimerStruct> timers = new Dictionary<string, TimerStruct>();

        /// <summary>
        /// A new timer starts stopped at zero; Dictionary.Add throws on a name already in use.
        /// </summary>
        public static void CreateNewTimer(string name)
        {
            TimerStruct newTimer = new TimerStruct();
            newTimer.time = new Time();
            timers.Add(name, newTimer);
            ResetTimer(name);
        }

        public static void StartTimer(string name)
        {
            // The struct is copied out, so the changed copy has to be stored back for the flag to
            // stick.
            TimerStruct timer = timers[name];
            timer.running = true;
            timers[name] = timer;
        }

        public static void PauseTimer(string name)
        {
            TimerStruct timer = timers[name];
            timer.running = false;
            timers[name] = timer;
        }

        public static void ResetTimer(string name)
        {
            TimerStruct timer = timers[name];
            timer.running = false;
            timer.time.milliseconds = 0;
            timer.time.seconds = 0;
            timer.time.minutes = 0;
            timer.time.hours = 0;
            timer.actualMilliseconds = 0;
            timers[name] = timer;
        }

        /// <summary>
        /// Positive when the given time is later than the timer's reading, in milliseconds.
        /// </summary>
        public static int CalculateDifference(string name, Time time)
        {
            return (ConvertToMilliseconds(time)) - (ConvertToMilliseconds(timers[name].time));
        }

        public static int ConvertToMilliseconds(Time time)
        {
            // For example, 1 h 2 min 3 s 4 ms gives 3600000 + 120000 + 3000 + 4 = 3723004; the int
            // result overflows past about 596 hours.
            return (time.hours * 3600000) + (time.minutes * 60000) + (time.seconds * 1000) + time.milliseconds;
        }

        public static int ConvertToSeconds(int milliseconds)
        {
            // Integer division truncates, so 1999 gives 1.
            return milliseconds / 1000;
        }

        /// <summary>
        /// Removes each unit in turn, so 3723004 splits into 1 h, 2 min, 3 s and 4 ms; negative
        /// input gives negative fields because C# division truncates toward zero.
        /// </summary>
        public static Time ConvertToRealTime(int milliseconds)
        {
            Time timeReal = new Time();

            //calculate hours
            timeReal.hours = milliseconds / 3600000;
            milliseconds -= 3600000 * timeReal.hours;

            //calculate minutes
            timeReal.minutes = milliseconds / 60000;
            milliseconds -= 60000 * timeReal.minutes;

            //calculate seconds
            timeReal.seconds = milliseconds / 1000;
            milliseconds -= 1000 * timeReal.seconds;

            //place remaining milliseconds in time
            timeReal.milliseconds = milliseconds;

            return timeReal;
        }

        public static Time GetTime(string name)
        {
            return timers[name].time;
        }

        public static void RestartTimer(string name)
        {
            // Zeroes the timer, which also stops it, then sets it running in one call.
            ResetTimer(name);

            TimerStruct timer = timers[name];
            timer.running = true;
            timers[name] = timer;
        }

        public static bool IsRunning(string name)
        {
            return timers[name].running;
        }

        //only call in update if used
        public static void Update(string name)
        {
            // Stopped timers gain no time, so pausing loses nothing that was already counted.
            if (timers[name].running == false)
                return;

            TimerStruct updateTime = timers[name];

            //calculate time
            updateTime.actualMilliseconds += EngineResources.gameTime.ElapsedGameTime.TotalMilliseconds;

            //send back
            timers[name] = updateTime;

            // Carries whole seconds out of the accumulator straight after each addition.
            ValidateTime(name);
        }

        private static void ValidateTime(string name)
        {
            //temp create
            TimerStruct timer = timers[name];

            //if mille greater than
            if (timer.actualMilliseconds >= 1000)
            {
                // Only one second is carried per call, so after a frame over a second the
                // remainder stays at 1000 or more and is carried on later calls. For example,
                // 1016.7 becomes 16.7 with seconds up by one.
                timer.actualMilliseconds -= 1000;
                timer.time.seconds++;
            }

            // Minutes and hours carry at 60, one step per call, like seconds.
            if (timer.time.seconds >= 60)
            {
                timer.time.seconds -= 60;
                timer.time.minutes++;
            }

            if (timer.time.minutes >= 60)
            {
                timer.time.minutes -= 60;
                timer.time.hours++;
            }

            // Shows the remaining accumulator truncated, so 16.7 reads as 16.
            timer.time.milliseconds = (int)timer.actualMilliseconds;

            //send back
            timers[name] = timer;
        }

        public static void DisposeAllTimers()
        {
            timers.Clear();
        }

        /// <summary>
        /// Null or unknown names are ignored rather than throwing.
        /// </summary>
        public static void RemoveTimer(string name)
        {
            if (name == null)
                return;

            if (timers.ContainsKey(name))
                timers.Remove(name);
        }

        /// <summary>
        /// Returns the seconds field of the split time, in the range 0–59 once carried, not the
        /// total seconds elapsed.
        /// </summary>
        public static int GetTotalSeconds(string name)
        {
            return timers[name].time.seconds;
        }

        public static int GetTotalMilliseconds(string name)
        {
            return timers[name].time.milliseconds;
        }

        public static int GetTotalMinutes(string name)
        {
            return timers[name].time.minutes;
        }

        public static bool ContainsTimer(string name)
        {
            return timers.ContainsKey(name);
        }
    }
}
