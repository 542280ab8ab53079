using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Evritra.Voice.VoiceViewModel.ViewModel.CustomCommands
{
    /// <summary>
    /// The base of a custom command's edit rows: the command's id, the row's place among the rows
    /// of its type, and the error shown under it.
    /// </summary>
    public class CustomCommandsEditDataBase : INotifyPropertyChanged
    {
        private string _errorMsg;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }

        public int TypeIndex { get; set; }

        public int TypeCount { get; set; }

        public string ErrorMsg
        {
            get => _errorMsg;
            set
            {
                _errorMsg = value;
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
