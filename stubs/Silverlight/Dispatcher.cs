// Stand-in for Silverlight: the UI dispatcher and its timer. Nothing queued runs until the dispatcher runs.
using System.Collections.Generic;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static readonly Dispatcher UI = new Dispatcher();
        internal readonly Queue<Action> Queue = new Queue<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();

        public void BeginInvoke(Action a)
        {
            Queue.Enqueue(a);
        }

        // Runs what is queued, and the timers that are due, until neither is left.
        internal void RunUntilIdle()
        {
            while (true)
            {
                if (Queue.Count > 0)
                {
                    Queue.Dequeue()();
                    continue;
                }
                // A timer ticks only while RunUntilIdle runs and the timer is already due; it
                // never waits for the next tick. A started Silverlight DispatcherTimer ticks on
                // its own each time its interval passes.
                DispatcherTimer due = Timers.Find(t => DateTime.UtcNow - t.Started >= t.Interval);
                if (due == null)
                {
                    return;
                }
                due.Started = DateTime.UtcNow;
                due.RaiseTick();
            }
        }
    }

    public class DispatcherTimer
    {
        internal DateTime Started;
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;
        public bool IsEnabled { get { return Dispatcher.UI.Timers.Contains(this); } }

        public void Start()
        {
            Started = DateTime.UtcNow;
            if (!IsEnabled)
            {
                Dispatcher.UI.Timers.Add(this);
            }
        }

        public void Stop()
        {
            Dispatcher.UI.Timers.Remove(this);
        }

        internal void RaiseTick()
        {
            if (Tick != null)
            {
                Tick(this, EventArgs.Empty);
            }
        }
    }
}

namespace System.Windows
{
    public class Deployment
    {
        public static readonly Deployment Current = new Deployment();
        public Threading.Dispatcher Dispatcher { get { return Threading.Dispatcher.UI; } }
    }
}
