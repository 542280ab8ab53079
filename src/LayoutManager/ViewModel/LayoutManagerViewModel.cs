using System;

namespace Evritra.Voice.VoiceViewModel.LayoutManager.ViewModel
{
    /// <summary>
    /// The disabled layout manager's window, which raises these when its list or editor is shown.
    /// </summary>
    public class LayoutManagerViewModel
    {
        public static event EventHandler ListDisplayHandler;

        public static event EventHandler EditDisplayHandler;
    }
}
