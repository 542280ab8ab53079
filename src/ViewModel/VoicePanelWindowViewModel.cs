using Evritra.Voice.Common;
using Evritra.Voice.DataModels;
using Evritra.Voice.Message;
using Evritra.Voice.VoiceViewModel.ViewModel.common;

namespace Evritra.Voice.VoiceViewModel.ViewModel
{
    /// <summary>
    /// The voice panel: what a service shows in it and the engine's status.
    /// </summary>
    public class VoicePanelWindowViewModel : VoiceViewModelBase
    {
        /// <summary>
        /// True once the engine has asked to hide the panel.
        /// </summary>
        public bool WaitingForCloseWindow { get; set; }

        public ServiceType ContentServiceType { get; private set; }

        public string Content { get; private set; }

        public bool IsContentFinished { get; private set; }

        public CognitionStatusContent EngineStatus { get; private set; }

        /// <summary>
        /// Shows a service's content and answers the engine that it is shown.
        /// </summary>
        public void OnContentChanged(ServiceType serviceType, string content, string finish, MessageCallback callback)
        {
            ContentServiceType = serviceType;
            Content = content;
            IsContentFinished = "true".Equals(finish, System.StringComparison.OrdinalIgnoreCase);
            OnPropertyChanged(nameof(Content));
            ViewModelManager.Instance.ResponseOfOperation(serviceType, 0, callback, "OnContentChanged");
        }

        public void SetEngineStatus(CognitionStatusContent status)
        {
            EngineStatus = status;
            OnPropertyChanged(nameof(EngineStatus));
        }
    }
}
