using System.Diagnostics;

namespace Common.Helpers
{
    /// <summary>Measures the time between Start and Stop with the high-resolution counter.</summary>
    public class HiPerfTimer
    {
        private Stopwatch stopwatch = new Stopwatch();

        public void Start()
        {
            stopwatch.Restart();
        }

        public void Stop()
        {
            stopwatch.Stop();
        }

        /// <summary>Seconds between the last Start and Stop.</summary>
        public double Duration
        {
            get { return stopwatch.Elapsed.TotalSeconds; }
        }
    }
}
