/*
 * Holds the editable state of one custom command action for a bound view: an action type, its
 * argument and an optional sub type, plus the list of action types offered for picking. The
 * setters of ActionTypeName and ActionArgument clear dependent values as they change, so a stale
 * argument or sub type does not outlive the choice it belonged to. Either setter can also clear
 * ErrorMsg from the base class. Equals and GetHashCode compare two instances by id, type index and
 * count and the three action strings, ignoring case.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evritra.Voice.ActionEngine.CustomCommands;
using Evritra.Voice.Common;

namespace Evritra.Voice.VoiceViewModel.ViewModel.CustomCommands
{
    public class CustomCommandsEditDataAction : CustomCommandsEditDataBase, IEqualityComparer<CustomCommandsEditDataAction>
    {
        #region Data Context

        private string _actionTypeName;
        private string _actionArgument;
        private ObservableCollection<CustomCommandsComboBoxItemData> _actionItems;

        public string ActionTypeName
        {
            get => _actionTypeName;
            set
            {
                // Switching from one non-empty type to a different one resets the argument, and
                // that setter then also clears the sub type; a case-only change, or a change from
                // or to empty, keeps it.
                if (!string.IsNullOrEmpty(_actionTypeName) &&
                    !string.IsNullOrEmpty(value) &&
                    !string.Equals(_actionTypeName, value, System.StringComparison.OrdinalIgnoreCase))
                {
                    ActionArgument = null;
                }
                // This runs after the reset above, so a type switch that emptied the argument also
                // clears ErrorMsg.
                if (string.IsNullOrEmpty(_actionArgument) &&
                    !string.IsNullOrEmpty(value))
                {
                    ErrorMsg = null;
                }
                // Only OpenApp keeps a sub type; any other non-empty type drops it, while an empty
                // value leaves it as it is.
                if (!string.IsNullOrEmpty(value) &&
                    !string.Equals(value, "OpenApp", System.StringComparison.OrdinalIgnoreCase))
                {
                    ActionSubTypeName = null;
                }
                _actionTypeName = value; 
                OnPropertyChanged();
            }
        }

        public string ActionArgument
        {
            get => _actionArgument;
            set
            {
                // The error clears only when the new value has non-whitespace text and differs
                // from the old one, case-sensitively here; whitespace-only input keeps the
                // message.
                if (!string.IsNullOrEmpty(value?.Trim()) && _actionArgument != value)
                {
                    ErrorMsg = null;
                }
                // A null or empty argument drops the sub type; a whitespace-only argument does
                // not.
                if (string.IsNullOrEmpty(value))
                {
                    ActionSubTypeName = null;
                }
                _actionArgument = value; 
                OnPropertyChanged();
            }
        }

        public ObservableCollection<CustomCommandsComboBoxItemData> ActionItems
        {
            get => _actionItems;
            set
            {
                _actionItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A plain auto-property, so setting it raises no change notice.
        /// </summary>
        public string ActionSubTypeName { get; set; }

        #endregion


        /// <summary>
        /// Builds one entry per CustomCommandsActionType name, keyed by that name and shown with
        /// the resource text for the current UI culture; a name X looks up "CustomCommands_X".
        /// </summary>
        public CustomCommandsEditDataAction()
        {
            ActionItems = new ObservableCollection<CustomCommandsComboBoxItemData>();
            foreach (var name in System.Enum.GetNames(typeof(CustomCommandsActionType)))
            {
                ActionItems.Add(new CustomCommandsComboBoxItemData
                {
                    ItemKey = name,
                    ItemValue = Localization.PresenterDisplay.StringResources.ResourceManager.GetString($"CustomCommands_{name}", CultureInfoManager.CurrentUICulture)
                });
            }
        }

        /// <summary>
        /// Two nulls are equal and one null is not; otherwise all six fields must match, the
        /// strings ignoring case and TypeIndex and TypeCount exactly.
        /// </summary>
        public new bool Equals(CustomCommandsEditDataAction x, CustomCommandsEditDataAction y)
        {
            if (x == null && y == null)
            {
                return true;
            }
            if (x == null && y != null || x != null && y == null)
            {
                return false;
            }
            if (string.Equals(x.Id, y.Id, System.StringComparison.OrdinalIgnoreCase) &&
                x.TypeIndex == y.TypeIndex &&
                x.TypeCount == y.TypeCount &&
                string.Equals(x.ActionTypeName, y.ActionTypeName, System.StringComparison.OrdinalIgnoreCase) &&
                string.Equals(x.ActionArgument, y.ActionArgument, System.StringComparison.OrdinalIgnoreCase) &&
                string.Equals(x.ActionSubTypeName, y.ActionSubTypeName, System.StringComparison.OrdinalIgnoreCase)
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hashes the fields that Equals compares, ignoring case where Equals does, so equal
        /// actions hash alike; null, which Equals accepts, hashes to 0.
        /// </summary>
        public int GetHashCode(CustomCommandsEditDataAction obj)
        {
            if (obj == null)
            {
                return 0;
            }
            // Null strings hash as empty, so null and "" collide here, though Equals still tells
            // them apart.
            var comparer = System.StringComparer.OrdinalIgnoreCase;
            return (comparer.GetHashCode(obj.Id ?? ""), obj.TypeIndex, obj.TypeCount,
                comparer.GetHashCode(obj.ActionTypeName ?? ""),
                comparer.GetHashCode(obj.ActionArgument ?? ""),
                comparer.GetHashCode(obj.ActionSubTypeName ?? "")).GetHashCode();
        }
    }
}
