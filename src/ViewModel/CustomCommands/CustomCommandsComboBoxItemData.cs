namespace Evritra.Voice.VoiceViewModel.ViewModel.CustomCommands
{
    /// <summary>
    /// An item of a combo box: its key and its label.
    /// </summary>
    public class CustomCommandsComboBoxItemData
    {
        public string ItemKey { get; set; }

        public string ItemValue { get; set; }
    }
}
