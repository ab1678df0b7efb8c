/*
 * Reads one PerformanceCounter on a DispatcherTimer and adds each reading, with the time it was
 * taken, to the inherited ring array for charts to read. Sampling starts in the constructor at a
 * 500 ms period. Run and the UpdateInterval setter switch the timer to the stored interval, and
 * Pause stops ticks without removing stored samples.
 */
using System;
using System.Diagnostics;
using Microsoft.Research.DynamicDataDisplay.Common;
using System.Collections.Concurrent;
using System.Windows.Threading;

namespace Dragon
{
    public class PerformanceInfo
    {
        public DateTime Time { get; set; }
        public double Value { get; set; }
    }

    public class PerformanceData : RingArray<PerformanceInfo>
    {
        private readonly PerformanceCounter counter;
        /// <summary>
        /// Starts at 5000 ms but reaches the timer only through Run or the setter; until then the
        /// timer keeps the 500 ms set in the constructor.
        /// </summary>
        private TimeSpan updateInterval = TimeSpan.FromMilliseconds(5000);
        private readonly DispatcherTimer timer = new DispatcherTimer();

        public PerformanceData(string categoryName, string counterName) : this(new PerformanceCounter(categoryName, counterName))
        {
        }

        /// <summary>
        /// Capacity is 2000 entries: at 500 ms per sample that covers 1000 seconds (about 16.7
        /// minutes), and at 5000 ms about 2.8 hours.
        /// </summary>
        public PerformanceData(PerformanceCounter counter): base(2000)
        {
            if (counter == null)
                throw new ArgumentNullException("counter");

            this.counter = counter;

            timer.Tick += OnTimerTick;
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Start();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            try
            {
                // DispatcherTimer ticks on the dispatcher of the thread that created it, so Add
                // runs there. If reading the counter throws, the exception is discarded and that
                // tick adds no entry.
                var info = new PerformanceInfo { Time = DateTime.Now, Value = counter.NextValue() };
                Add(info);
            }
            catch (Exception)
            {
            }
        }

        public TimeSpan UpdateInterval
        {
            get { return updateInterval; }
            set
            {
                updateInterval = value;
                timer.Interval = updateInterval;
            }
        }

        public void Run()
        {
            timer.Interval = updateInterval;
            timer.IsEnabled = true;
        }

        public void Pause()
        {
            timer.IsEnabled = false;
        }
    }
}
