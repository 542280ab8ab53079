// Stand-in for WPF's System.Windows.Threading.Dispatcher: Mono's WindowsBase has no
// Invoke(Action) and leaves BeginInvoke(Delegate, object[]) unimplemented. One dispatcher per
// thread, with a queue that Run works through until ExitAllFrames.
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        [ThreadStatic]
        private static Dispatcher _current;

        private readonly Queue<Action> _queue = new Queue<Action>();
        private bool _exitRequested;

        private Dispatcher()
        {
            Thread = Thread.CurrentThread;
        }

        public static Dispatcher CurrentDispatcher => _current ?? (_current = new Dispatcher());

        public Thread Thread { get; }

        /// <summary>
        /// Runs the action at once on the dispatcher's own thread; from another thread, queues it
        /// and waits until the dispatcher has run it.
        /// </summary>
        public void Invoke(Action action)
        {
            if (Thread == Thread.CurrentThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Queues the call; the dispatcher's thread runs it in its loop.
        /// </summary>
        public void BeginInvoke(Delegate method, params object[] args)
        {
            Enqueue(() => method.DynamicInvoke(args));
        }

        /// <summary>
        /// Runs the current thread's dispatcher, one queued call after another, until
        /// ExitAllFrames is called on that thread.
        /// </summary>
        public static void Run()
        {
            var dispatcher = CurrentDispatcher;
            while (true)
            {
                Action next;
                lock (dispatcher._queue)
                {
                    while (dispatcher._queue.Count == 0 && !dispatcher._exitRequested)
                    {
                        Monitor.Wait(dispatcher._queue);
                    }
                    if (dispatcher._exitRequested)
                    {
                        dispatcher._exitRequested = false;
                        return;
                    }
                    next = dispatcher._queue.Dequeue();
                }
                next();
            }
        }

        /// <summary>
        /// Ends the current thread's Run once the call that asks it returns.
        /// </summary>
        public static void ExitAllFrames()
        {
            var dispatcher = CurrentDispatcher;
            lock (dispatcher._queue)
            {
                dispatcher._exitRequested = true;
                Monitor.PulseAll(dispatcher._queue);
            }
        }

        private void Enqueue(Action action)
        {
            lock (_queue)
            {
                _queue.Enqueue(action);
                Monitor.PulseAll(_queue);
            }
        }
    }
}
