/*
 * A simulated clock driven by a Windows Forms timer. A Stopwatch measures the real time between
 * moves, and Advance adds that time, scaled by the multiplier, to the simulated time. Start, Pause
 * and the multiplier setter each either call Advance or restart the stopwatch first, so every
 * stretch of real time is booked exactly once, at the rate that held during it.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Common.Helpers
{
    public delegate void SimTimerTick(object sender, EventArgs e);
    public delegate void TimeChange(object sender, TimeChangeEventArgs e);
    public delegate void OnPause(object sender);
    public delegate void OnResume(object sender);
    public delegate void SpeedMultiplierChange(object sender, double multiplier);

    public class TimeChangeEventArgs : EventArgs
    {
        private DateTime now;

        public TimeChangeEventArgs(DateTime now)
        {
            this.now = now;
        }

        public DateTime Now
        {
            get { return now; }
        }
    }

    /// <summary>
    /// A simulated clock. Once started it ticks every <c>interval</c> real milliseconds on the UI
    /// thread; each tick moves Now on by the real time passed times SpeedMultiplier, then raises
    /// OnTick and onTimeChange. It starts paused; Pause stops the clock until Start.
    /// </summary>
    public class SimTimer
    {
        public event SimTimerTick OnTick;
        public event TimeChange onTimeChange;
        public event OnPause onPause;
        public event OnResume onResume;
        public event SpeedMultiplierChange onMultiplierChange;

        private Timer timer;
        private Stopwatch realTime;
        private DateTime now;
        private DateTime startTime;
        private double speedMultiplier;
        private bool paused = true;

        public SimTimer(DateTime start, int interval, double speedMultiplier)
        {
            now = start;
            startTime = start;
            this.speedMultiplier = speedMultiplier;
            realTime = new Stopwatch();
            timer = new Timer();
            timer.Interval = interval;
            timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>The simulated time.</summary>
        public DateTime Now
        {
            get { return now; }
        }

        /// <summary>The simulated time the clock was created at.</summary>
        public DateTime StartTime
        {
            get { return startTime; }
        }

        public bool Paused
        {
            get { return paused; }
        }

        public double SpeedMultiplier
        {
            get { return speedMultiplier; }
            set
            {
                // Books the real time passed so far at the old rate before the new rate applies: 2
                // real seconds at 60, then a change to 1, adds 120 simulated seconds first.
                Advance();
                speedMultiplier = value;
                if (onMultiplierChange != null)
                    onMultiplierChange(this, value);
            }
        }

        public void Start()
        {
            // Start on a running clock does nothing, so onResume is raised only on a real change.
            if (!paused)
                return;
            paused = false;
            // Restarting the stopwatch leaves the time spent paused out of the simulated time.
            realTime.Restart();
            timer.Start();
            if (onResume != null)
                onResume(this);
        }

        public void Pause()
        {
            if (paused)
                return;
            // This must come before paused is set, since Advance does nothing on a paused clock
            // and the last stretch of time would be lost.
            Advance();
            paused = true;
            realTime.Stop();
            timer.Stop();
            if (onPause != null)
                onPause(this);
        }

        /// <summary>Moves Now on by the real time passed since the last move, scaled.</summary>
        private void Advance()
        {
            if (paused)
                return;
            // The multiplier scales real ticks: 100 ms of real time (1,000,000 ticks) at 60 gives
            // 6 simulated seconds. The product is cut to a whole tick count.
            now = now.AddTicks((long)(realTime.Elapsed.Ticks * speedMultiplier));
            // Restarting here keeps the next move from counting the same real time again.
            realTime.Restart();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Ticks on a paused clock are ignored.
            if (paused)
                return;
            Advance();
            // OnTick is raised before onTimeChange, which carries the simulated time after this
            // tick's move.
            if (OnTick != null)
                OnTick(this, EventArgs.Empty);
            if (onTimeChange != null)
                onTimeChange(this, new TimeChangeEventArgs(now));
        }
    }
}
