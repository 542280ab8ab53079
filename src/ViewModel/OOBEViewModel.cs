using Evritra.Voice.VoiceViewModel.ViewModel.common;

namespace Evritra.Voice.VoiceViewModel.ViewModel
{
    /// <summary>
    /// The set-up window.
    /// </summary>
    public class OOBEViewModel : VoiceViewModelBase
    {
    }
}
