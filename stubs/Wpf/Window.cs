// Stand-in for WPF's System.Windows.Window (Mono has no PresentationFramework): a named window.
namespace System.Windows
{
    public class Window
    {
        public string Name { get; set; }
    }
}
