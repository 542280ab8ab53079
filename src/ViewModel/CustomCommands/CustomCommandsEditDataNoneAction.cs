/*
 * Holds only the list of action types offered for an edit item with no action, built as in the
 * action edit item: one combo entry per CustomCommandsActionType name with its text for the
 * current UI culture. The class is marked obsolete, so the compiler warns wherever it is used.
 */
using System.Collections.ObjectModel;
using Evritra.Voice.ActionEngine.CustomCommands;
using Evritra.Voice.Common;

namespace Evritra.Voice.VoiceViewModel.ViewModel.CustomCommands
{
    [System.Obsolete]
    public class CustomCommandsEditDataNoneAction : CustomCommandsEditDataBase
    {
        #region Data Context

        private ObservableCollection<CustomCommandsComboBoxItemData> _actionItems;

        public ObservableCollection<CustomCommandsComboBoxItemData> ActionItems
        {
            get => _actionItems;
            set
            {
                _actionItems = value;
                OnPropertyChanged();
            }
        }

        #endregion


        /// <summary>
        /// Each entry's key is the enum name and its shown text comes from resource
        /// "CustomCommands_" plus that name.
        /// </summary>
        public CustomCommandsEditDataNoneAction()
        {
            ActionItems = new ObservableCollection<CustomCommandsComboBoxItemData>();
            foreach (var name in System.Enum.GetNames(typeof(CustomCommandsActionType)))
            {
                ActionItems.Add(new CustomCommandsComboBoxItemData
                {
                    ItemKey = name,
                    ItemValue = Evritra.Voice.Localization.PresenterDisplay.StringResources.ResourceManager.GetString($"CustomCommands_{name}", CultureInfoManager.CurrentUICulture)
                });
            }
        }
    }
}
