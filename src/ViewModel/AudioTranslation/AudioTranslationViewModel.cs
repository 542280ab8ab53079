using Evritra.Voice.VoiceViewModel.ViewModel.common;

namespace Evritra.Voice.VoiceViewModel.ViewModel.AudioTranslation
{
    /// <summary>
    /// The audio translation window.
    /// </summary>
    public class AudioTranslationViewModel : VoiceViewModelBase
    {
    }
}
