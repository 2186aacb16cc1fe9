// Stand-in for System.Windows.Threading of Windows Phone 8: the UI thread's dispatcher, which runs queued actions
// in order on one thread of its own, and the timer that ticks on it.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> m_actions = new BlockingCollection<Action>();

        internal Dispatcher()
        {
            Thread thread = new Thread(Run);
            thread.Name = "UI thread";
            thread.IsBackground = true;
            thread.Start();
        }

        public void BeginInvoke(Action a)
        {
            m_actions.Add(a);
        }

        private void Run()
        {
            foreach (Action action in m_actions.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    Application.Current.OnUnhandledException(exception);
                }
            }
        }
    }

    public class DispatcherTimer
    {
        private Timer m_timer;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            m_timer = new Timer(state => Deployment.Current.Dispatcher.BeginInvoke(OnTick), null, Interval, Timeout.InfiniteTimeSpan);
        }

        // The next tick is timed once this one has run, so ticks never pile up on a busy UI thread.
        private void OnTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
            m_timer.Change(Interval, Timeout.InfiniteTimeSpan);
        }
    }
}
