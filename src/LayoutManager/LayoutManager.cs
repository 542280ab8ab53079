using Evritra.Voice.Common;

namespace Evritra.Voice.VoiceViewModel.LayoutManager
{
    /// <summary>
    /// The layout manager, which is disabled in this client.
    /// </summary>
    public class LayoutManager
    {
        public static LayoutManager Instance { get; } = new LayoutManager();

        public void UnInitial()
        {
            Logger.Instance.Info(nameof(LayoutManager), "UnInitial", "LayoutManager disabled.");
        }
    }
}
