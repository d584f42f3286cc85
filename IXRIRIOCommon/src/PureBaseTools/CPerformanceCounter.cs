using System.Diagnostics;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// High-resolution stopwatch (microseconds) and an absolute millisecond clock.
    /// </summary>
    public class CPerformanceCounter
    {
        private static readonly Stopwatch m_absoluteClock = Stopwatch.StartNew();
        private long m_nStartTicks;

        public CPerformanceCounter()
        {
            start();
        }

        public void start()
        {
            m_nStartTicks = Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Microseconds since start().
        /// </summary>
        public long endus()
        {
            return (Stopwatch.GetTimestamp() - m_nStartTicks) * 1000000L / Stopwatch.Frequency;
        }

        /// <summary>
        /// Milliseconds of a monotonic clock; never 0 (callers use 0 as "not set"), it starts at 1.
        /// </summary>
        public static long getAbsoluteMS()
        {
            return m_absoluteClock.ElapsedMilliseconds + 1;
        }
    }
}
