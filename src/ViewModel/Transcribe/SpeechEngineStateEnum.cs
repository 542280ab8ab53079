namespace Evritra.Voice.VoiceViewModel.ViewModel.Transcribe
{
    /// <summary>
    /// A session's state as the user sees it.
    /// </summary>
    public enum SpeechEngineStateEnum
    {
        Ready,
        Begining,
        Started,
        Stopping
    }
}
