using System.ComponentModel;

namespace Evritra.Voice.VoiceViewModel.ViewModel.common
{
    /// <summary>
    /// The base of the view models: change notifications for the views' bindings.
    /// </summary>
    public class VoiceViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
