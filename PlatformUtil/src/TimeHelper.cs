using System;
using System.Linq;
using System.Diagnostics;

namespace PlatformUtil
{
    /// <summary>
    /// These stopwatches are shared by the whole game. systemWatch starts when this type is
    /// initialized, so system times count from that point.
    /// </summary>
    public static class TimeHelper
    {
        // System Watch contains the amount of milliseconds since the system started,
        // which is used to animate things like the day/night cycles
        // System Watch starts right away, when declared and is never reset, started or stopped.
        private static Stopwatch systemWatch = Stopwatch.StartNew();

        // The Game watch should be stopped when the game is paused and only run when
        // the game is unpaused - this stopwatch represents running "game-time".
        private static Stopwatch gameWatch = new Stopwatch();

        // An Extra watch. Use or not use it as you see fit; let gameWatch do its own thing (so that, for example, 
        // you don't have to type "gameWatch.Stop(); gameWatch.Reset();" to reset it to zero.
        private static Stopwatch altWatch = new Stopwatch();

        public static void startGamewatch()
        {
            gameWatch.Start();
        }

        public static void stopGamewatch()
        {
            gameWatch.Stop();
        }

        public static void resetGamewatch()
        {
            gameWatch.Reset();
        }

        public static bool isGamewatchRunning()
        {
            return gameWatch.IsRunning;
        }

        public static long getElapsedGameMillis()
        {
            return gameWatch.ElapsedMilliseconds;
        }

        public static void startAltWatch()
        {
            altWatch.Start();
        }

        public static void stopAltWatch()
        {
            altWatch.Stop();
        }

        public static void resetAltWatch()
        {
            altWatch.Reset();
        }

        public static bool isAltWatchRunning()
        {
            return altWatch.IsRunning;
        }

        public static long getElapsedAltMillis()
        {
            return altWatch.ElapsedMilliseconds;
        }

        /// <summary>
        /// Returns the amount of milliseconds elapsed since the game system was booted up
        /// </summary>
        /// <returns></returns>
        public static long getElapsedSystemMillis()
        {
            return systemWatch.ElapsedMilliseconds;
        }

        /// <summary>
        /// A simple method for pulsing the alpha of a menu text selection. Calculate which value you need from the filled in
        /// interval and multiple that with your current alpha value, then set the color's alpha.
        /// </summary>
        /// <param name="interval">number of milliseconds for it to "pulse" and start repeating</param>
        /// <returns></returns>
        public static float getIntervalPct(long interval)
        {
            long nowMillis = getElapsedSystemMillis();
            // interval must be positive. A zero interval throws DivideByZeroException on this long
            // modulo.
            long pctOfMillis = nowMillis % interval;
            float pctOfInterval = (float)pctOfMillis / (float)interval;

            // This is a triangle wave. With interval 1000 it gives 1 at 0 ms, 0.5 at 250 ms, 0 at
            // 500 ms, and back to 1 at 1000 ms.
            float value = Math.Abs(pctOfInterval - 0.5f) * 2f; // between 0.0 and 1.0, smoothing

            return value;
        }

        /// <summary>
        /// A sine-based pulse over the given interval, returning values between -1.0 and 1.0.
        /// </summary>
        /// <param name="interval">number of milliseconds for it to "pulse" and start repeating</param>
        /// <returns></returns>
        public static float getIntervalRange(long interval)
        {
            long nowMillis = getElapsedSystemMillis();
            long pctOfMillis = nowMillis % interval;
            // This maps the position in the interval onto 0..π. The sine then rises 0→1→0, so the
            // result runs -1→1→-1. With interval 1000 it gives 1 at 500 ms.
            double val = pctOfMillis * ((float)Math.PI / interval);

            float value = ((float)Math.Sin(val) * 2) - 1.0f;
            return value;
        }

        /// <summary>
        /// A simple method for transitioning from one value to another over some interval; used mainly for the color-
        /// changing star glitters when the player finds an item. Pass in the point in time at which the transition
        /// started, its length, and the minimum and maximum values (when the elapsed time equals startTime, the maxValue
        /// is returned; when it equals startTime + interval, the minValue is returned; afterwards 0 is returned)
        /// </summary>
        /// <param name="interval">number of milliseconds for it to go from maxValue to minValue</param>
        /// <returns></returns>
        public static float getElapsedTimeValue(long startTime, long interval, float minValue, float maxValue)
        {
            long elapsedTime = getElapsedSystemMillis();
            // startTime must come from getElapsedSystemMillis, because it is compared against the
            // system watch. After the interval ends the result is 0, not minValue. Before
            // startTime it rises above maxValue.
            if (elapsedTime > startTime + interval)
            {
                return 0.0f;
            }
            // the interval (amount of time since this function was called) as a percentage of the total time
            float intervalPct = 1.0f - (float)(elapsedTime - startTime) / (float)interval;
            // For example, with start 1000, interval 400, min 0.2 and max 1.0, at 1100 ms
            // intervalPct is 0.75 and the result is 0.8*0.75+0.2 = 0.8.
            return (((maxValue - minValue) * intervalPct) + minValue);
        }
    }
}
