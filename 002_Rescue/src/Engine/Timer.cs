/*
 * Measures frame time for the game loop from Stopwatch timestamps. The nested FrameworkTimer keeps
 * raw counter readings: a base reading that GetTime subtracts, a stop reading that freezes every
 * time query while nonzero, and a last reading for elapsed-time queries. The outer class starts it
 * in its static constructor and, on each Tick, derives the frame delta, the 0.1 s and 1 s window
 * flags and the frame count from GetTime, storing them in static fields that the properties read.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace Rescue.Engine
{
    /// <summary>
    /// Frame clock built on the system's high-resolution counter. Tick must be called once per frame for
    /// FPS, DeltaTime and the interval flags to be right.
    /// </summary>
    public static class Timer
    {
        /// <summary>
        /// Ticks counted in the last completed one-second window; 100 is reported until the first
        /// window closes.
        /// </summary>
        private static int previousFPS;

        /// <summary>
        /// Ticks so far in the open window.
        /// </summary>
        private static int currentFPS;

        private static float lastFPSCalculationTime;




        /// <summary>
        /// GetTime reading, in seconds, at the previous Tick.
        /// </summary>
        private static float lastTickTime;
        private static float deltaTime;
        private static bool hasOneSecondPassed;


        private static float lastDotOneSecondCalculationTime;
        private static bool hasDotOneSecondPassed;
        /// <summary>
        /// Fields hold raw counter ticks. A stopTime of 0 means running; any other value is the
        /// reading time queries return instead of the live counter.
        /// </summary>
        private static class FrameworkTimer
        {
            /// <summary>
            /// QueryPerformanceFrequency here always returns true, so the isUsingQPF guards never
            /// return early and the -1 results are not produced.
            /// </summary>
            static bool isUsingQPF = false;
            static bool isTimerStopped = true;
            static long ticksPerSecond = 0;
            static long stopTime = 0;
            static long lastElapsedTime = 0;
            static long baseTime = 0;
            public static bool QueryPerformanceFrequency(ref long PerformanceFrequency) // 64-bit value
            {
                PerformanceFrequency = System.Diagnostics.Stopwatch.Frequency;
                return true;
            }

            /// <summary>
            /// Both wrappers fill the ref argument from Stopwatch and always succeed.
            /// </summary>
            public static bool QueryPerformanceCounter(ref long PerformanceCount) // 64-bit value
            {
                PerformanceCount = System.Diagnostics.Stopwatch.GetTimestamp();
                return true;
            }

            static FrameworkTimer()
            {
                isUsingQPF = QueryPerformanceFrequency(ref ticksPerSecond);    // number of ticks per second
                
            }
            /// <summary>
            /// Makes GetTime count from now, or from the frozen reading, and leaves the timer
            /// running.
            /// </summary>
            public static void Reset()
            {
                if (!isUsingQPF)
                    return;

                // Get either the current time or the stop time, depending
                // on whether we're stopped.
                long time = 0;
                if (stopTime != 0)
                    time = stopTime;
                else
                    QueryPerformanceCounter(ref time);

                baseTime = time;
                lastElapsedTime = time;
                stopTime = 0;
                isTimerStopped = false;
            }
            public static void Start()
            {
                if (!isUsingQPF)
                    return;

                // Get the current time.
                long time = 0;
                if (stopTime != 0)
                    time = stopTime;
                else
                    QueryPerformanceCounter(ref time);

                // Accumulate the stop time.
                if (isTimerStopped)
                    baseTime += time - stopTime;
                stopTime = 0;
                lastElapsedTime = time;
                isTimerStopped = false;
            }

            
            /// <summary>
            /// Freezes time queries at the current reading; the isTimerStopped guard makes repeated
            /// calls do nothing.
            /// </summary>
            public static void Stop()
            {
                if (!isUsingQPF)
                    return;

                if (!isTimerStopped)
                {
                    // Get either the current time or the stop time, depending
                    // on whether we have stopped the timer.
                    long time = 0;
                    if (stopTime != 0)
                        time = stopTime;
                    else
                        QueryPerformanceCounter(ref time);

                    stopTime = time;
                    lastElapsedTime = time;
                    isTimerStopped = true;
                }
            }
            ///<summary>
            /// Advance the timer by 1/10th second.
            ///</summary>
            public static void Advance()
            {
                if (!isUsingQPF)
                    return;

                stopTime += ticksPerSecond / 10;
            }
            ///<summary>
            ///Get the absolute system time
            ///</summary>
            public static double GetAbsoluteTime()
            {
                if (!isUsingQPF)
                    return -1.0;

                // Get either the current time or the stop time, depending
                // on whether we have stopped the timer.
                long time = 0;
                if (stopTime != 0)
                    time = stopTime;
                else
                    QueryPerformanceCounter(ref time);

                // Whole counter converted to seconds, not relative to baseTime.
                double absoluteTime = time / (double)ticksPerSecond;
                return absoluteTime;
            }

            public static double GetTime()
            {
                if (!isUsingQPF)
                    return -1.0;
                long time = 0;
                if (stopTime != 0)
                    time = stopTime;
                else
                    QueryPerformanceCounter(ref time);

                // Seconds since baseTime. Example: at 10,000,000 ticks per second, a reading
                // 25,000,000 ticks past baseTime gives 2.5.
                double appTime = (time - baseTime) / (double)ticksPerSecond;
                return appTime;
            }

            public static float GetElapsedTime()
            {
                if (!isUsingQPF)
                    return -1.0f;

                long time = 0;
                if (stopTime != 0)
                    time = stopTime;
                else
                    QueryPerformanceCounter(ref time);

                // lastElapsedTime moves to this reading, so each call returns the time since the
                // previous call or the last Start, Stop or Reset.
                double elapsedTime = (time - lastElapsedTime) / (double)ticksPerSecond;
                lastElapsedTime = time;
                return (float)elapsedTime;
            }
            public static bool IsStopped { get { return isTimerStopped; } }

        }
        

        /// <summary>
        /// Start runs in the initial stopped state with stopTime 0, so baseTime becomes the current
        /// counter and GetTime starts near 0. deltaTime holds 0.01 until the first Tick.
        /// </summary>
        static Timer()
        {
            FrameworkTimer.Start();
            previousFPS = 100;
            currentFPS = 0;
            float currentTime = (float)FrameworkTimer.GetTime();
            lastTickTime = currentTime;
            lastFPSCalculationTime = currentTime;
            lastDotOneSecondCalculationTime = currentTime;

            deltaTime = 0.01f;
            hasOneSecondPassed = false;
            hasDotOneSecondPassed = false;

        }
        public static void Tick()
        {
            float currentTime = (float)FrameworkTimer.GetTime();
            // Seconds since the previous Tick; the first call measures from class initialization.
            deltaTime = (currentTime - lastTickTime);
            lastTickTime = currentTime;

            // The 0.1 s window restarts at the tick that closes it, so the flag is true on at most
            // one tick in every 0.1 s.
            if ((currentTime - lastDotOneSecondCalculationTime) >= .1)
            {
                hasDotOneSecondPassed = true;
                lastDotOneSecondCalculationTime = currentTime;
            }
            else
            {
                hasDotOneSecondPassed = false;
            }
            // The closing tick is counted too. Example: with ten ticks spaced just over 0.1 s
            // apart, the first nine raise currentFPS to 9 and the tenth crosses 1 s, storing 10
            // and starting a new window.
            if ((currentTime - lastFPSCalculationTime) >= 1f)
            {
                previousFPS = currentFPS+1;
                currentFPS = 0;
                lastFPSCalculationTime = currentTime;
                hasOneSecondPassed = true;
            }
            else
            {
                hasOneSecondPassed = false;
                currentFPS = currentFPS + 1;
            }
        }
        public static int FPS
        {
            get {return previousFPS; }
        }
        public static float DeltaTime
        {
            get { return deltaTime; }
            
        }
        public static bool HasOneSecondPassed
        {
            get { return hasOneSecondPassed; }
        }
        public static bool HasDotOneSecondPassed
        {
            get { return hasDotOneSecondPassed; }
        }

    }

}
