// Stand-in for WPF's System.Windows.Threading.DispatcherTimer: raises Tick every Interval on the
// dispatcher of the thread that created it.
namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        private readonly object _lock = new object();
        private System.Threading.Timer _timer;
        private bool _tickQueued;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public bool IsEnabled
        {
            get
            {
                lock (_lock)
                {
                    return _timer != null;
                }
            }
        }

        public void Start()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = new System.Threading.Timer(OnElapsed, null, Interval, Interval);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Queues one Tick at a time, so a busy dispatcher does not pile them up.
        /// </summary>
        private void OnElapsed(object state)
        {
            lock (_lock)
            {
                if (_tickQueued || _timer == null)
                {
                    return;
                }
                _tickQueued = true;
            }
            _dispatcher.BeginInvoke(new Action(() =>
            {
                lock (_lock)
                {
                    _tickQueued = false;
                    if (_timer == null)
                    {
                        return;
                    }
                }
                Tick?.Invoke(this, EventArgs.Empty);
            }));
        }
    }
}
