using Evritra.Voice.VoiceViewModel.ViewModel.common;

namespace Evritra.Voice.VoiceViewModel.ViewModel.VoiceInput
{
    /// <summary>
    /// The voice-input window.
    /// </summary>
    public class VoiceInputViewModel : VoiceViewModelBase
    {
    }
}
