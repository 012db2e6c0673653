/*
 * Measures elapsed seconds with the Windows performance counter: Start and Stop each sample the
 * counter, and Duration divides the tick difference by the counter frequency read once in the
 * constructor.
 */
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PCSteward
{
    public class HiPerfTimer
    {
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        private long startTime;
        private long stopTime;
        private long freq;
        // Constructor
        public HiPerfTimer()
        {
            startTime = 0;
            stopTime = 0;

            // A failed frequency query throws here, so no timer is built without a frequency.
            if (QueryPerformanceFrequency(out freq) == false)
            {
                // high-performance counter not supported
                throw new Win32Exception();
            }

        }

        // Start the timer
        public void Start()
        {
            // lets do the waiting threads there work
            Thread.Sleep(0);
            QueryPerformanceCounter(out startTime);
        }

        // Stop the timer
        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
        }

        // Returns the duration of the timer (in seconds)
        public double Duration
        {
            get
            {
                // Only meaningful after Start then Stop: on a new timer with Start but no Stop
                // yet, stopTime is still 0 and the result is negative; 3,000,000 ticks at
                // 10,000,000 Hz give 0.3 s.
                return (double)(stopTime - startTime) / freq;
            }
        }
        public long Frequency
        {
            get
            {
                return freq;
            }
        }
    }
}
