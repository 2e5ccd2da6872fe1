using System;
using System.Runtime.InteropServices;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// A High Resolution Timer class
    /// </summary>
    public class HiResTimer
    {
        /// <summary>
        /// Perf Counter Frequency
        /// </summary>
        private long frequency;

        /// <summary>
        /// Performance Counter Support
        /// </summary>
        private bool isPerfCounterSupported;

        /// <summary>
        /// Own QueryPerformance Counter Function
        /// </summary>
        /// <param name="lpPerformanceCount">Performance Count</param>
        /// <returns>Supported/Not Supported</returns>
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        /// <summary>
        /// Own QueryPerformance Frequency Function
        /// </summary>
        /// <param name="lpFrequency">Performance Frequency</param>
        /// <returns>Supported/Not Supported</returns>
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        /// <summary>
        /// Initializes a new instance of the HiResTimer class. 
        /// </summary>
        public HiResTimer()
        {
            // Initialize runs only here, so counter support and frequency are fixed for the life
            // of the object.
            this.Initialize();
        }

        /// <summary>
        /// Gets the frequency of the HiResTimer
        /// </summary>
        public long Frequency
        {
            get
            {
                return this.frequency;
            }
        }

        /// <summary>
        /// Gets the time value of the HiResTimer
        /// </summary>
        public long Value
        {
            get
            {
                long time = 0;

                // Value divided by Frequency gives seconds on either path. For example, at a
                // frequency of 10,000,000, two reads 5,000,000 apart are 0.5 s apart.
                if (this.isPerfCounterSupported)
                {
                    HiResTimer.QueryPerformanceCounter(out time);
                    return time;
                }
                else
                {
                    return Environment.TickCount;
                }
            }
        }

        /// <summary>
        /// Checks if High Resolution Timer (HiResTimer) is supported in hardware
        /// </summary>
        private void Initialize()
        {
            long time = 0;

            // Query Performance Counter Frequency
            if (!HiResTimer.QueryPerformanceFrequency(out time))
            {
                this.isPerfCounterSupported = false;
                // 1000 matches the millisecond units of Environment.TickCount, which Value returns
                // when the counter is not supported.
                this.frequency = 1000;
            }
            else
            {
                this.isPerfCounterSupported = true;
                this.frequency = time;
            }
        }
    }
}
