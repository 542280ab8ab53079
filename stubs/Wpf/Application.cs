// Stand-in for WPF's System.Windows.Application (Mono has no PresentationFramework): the
// members the view models touch. Its constructor sets Current, as WPF's does.
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            Current = this;
        }

        public static Application Current { get; private set; }

        public Dispatcher Dispatcher { get; }

        /// <summary>
        /// The open windows.
        /// </summary>
        public List<Window> Windows { get; } = new List<Window>();
    }
}
