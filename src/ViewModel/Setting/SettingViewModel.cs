using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritra.Voice.Common;
using Evritra.Voice.Localization.PresenterDisplay;
using Evritra.Voice.VoiceEngine.Data;
using Evritra.Voice.VoiceEngine.Setting;
using Evritra.Voice.VoiceSpeechService;
using Evritra.Voice.VoiceViewModel.Model;
using Evritra.Voice.VoiceViewModel.ViewModel.common;
using MvaActivation.Win32;

namespace Evritra.Voice.VoiceViewModel.ViewModel.Setting
{
    /// <summary>
    /// The settings window: the hotkey and its feature, the AI chip, the user-experience plan,
    /// wake-on-voice, the enabled features, the product languages and the audio devices.
    /// </summary>
    public class SettingViewModel : VoiceViewModelBase
    {
        private const string HotKeyOpenKey = "HotKeyOpen";
        private const string AIChipOpenKey = "AIChipOpen";
        private const string AIChipItemKey = "AIChipItem";
        private const string UserExperiencePlanKey = "UserExperiencePlan";

        private bool _userExperiencePlan;
        private bool _isWakeUpByVoiceOn;
        private bool _hasNewUpdatePackage;

        public SettingViewModel()
        {
            AudioDevices.DefaultDeviceChanged += OnDefaultDeviceChanged;
        }

        /// <summary>
        /// The features a hotkey can open, each with its label.
        /// </summary>
        public List<Tuple<string, string>> HotKeyItems { get; } = Items(
            Constants.SettingConfig_Setting_FnsOpenValue_VoiceAssistant,
            Constants.SettingConfig_Setting_FnsOpenValue_Translator,
            Constants.SettingConfig_Setting_FnsOpenValue_VoiceInput,
            Constants.SettingConfig_Setting_FnsOpenValue_Subtitle);

        /// <summary>
        /// What the AI chip's key does, each with its label.
        /// </summary>
        public List<Tuple<string, string>> AIChipItems { get; } = Items(
            Constants.AIChipConfig_ItemKey_Music,
            Constants.AIChipConfig_ItemKey_News,
            Constants.AIChipConfig_ItemKey_Weather,
            Constants.AIChipConfig_ItemKey_Standby);

        public bool IsHotKeyChecked { get; set; } = true;

        public Tuple<string, string> CurrentHotKeyItem { get; set; }

        public bool IsAIChipChecked { get; set; }

        public Tuple<string, string> CurrentAIChipItem { get; set; }

        /// <summary>
        /// Whether this machine has the AI chip.
        /// </summary>
        public bool AIChipEnable { get; set; }

        public string HotKeyName { get; private set; }

        public string VoicePanelHoldPlaceText { get; private set; }

        public bool CognitiveEnabled { get; private set; }

        public bool TranslationEnabled { get; private set; }

        public bool VoiceInputEnabled { get; private set; }

        public bool SubtitleEnabled { get; private set; }

        public bool IsVSIAvailable { get; private set; }

        public List<LanguageItem> ProductLanguages { get; private set; } = new List<LanguageItem>();

        public SoundDevice CurrentWorkingInputDevice => ToDevice(AudioDevices.DefaultInputDevice);

        public SoundDevice CurrentWorkingOutputDevice => ToDevice(AudioDevices.DefaultOutputDevice);

        public Action<SoundDevice> InputDeviceDefaultChangedEvent;

        public Action<SoundDevice> OutputDeviceDefaultChangedEvent;

        public bool UserExperiencePlan
        {
            get => _userExperiencePlan;
            set
            {
                _userExperiencePlan = value;
                ClientConfigManager.Instance.Write("setting", UserExperiencePlanKey, value.ToString());
                OnPropertyChanged(nameof(UserExperiencePlan));
            }
        }

        /// <summary>
        /// Turns wake-on-voice on or off in the activation driver; the config is not changed.
        /// </summary>
        public bool IsWakeUpByVoiceOn
        {
            get => _isWakeUpByVoiceOn;
            set
            {
                _isWakeUpByVoiceOn = value;
                VoiceActivationController.Instance.IsWovEnabled = value;
                OnPropertyChanged(nameof(IsWakeUpByVoiceOn));
            }
        }

        public bool HasNewUpdatePackage
        {
            get => _hasNewUpdatePackage;
            set
            {
                _hasNewUpdatePackage = value;
                OnPropertyChanged(nameof(HasNewUpdatePackage));
            }
        }

        /// <summary>
        /// Reads the hotkey, AI chip and user-experience plan settings from the client config.
        /// </summary>
        public void LoadSettingsFromConfig()
        {
            IsHotKeyChecked = !"false".Equals(ClientConfigManager.Instance.Read("setting", HotKeyOpenKey), StringComparison.OrdinalIgnoreCase);
            CurrentHotKeyItem = HotKeyItems.FirstOrDefault(i => i.Item1 == ClientConfigManager.Instance.Read("setting", Constants.SettingConfig_Setting_FnsOpen));
            IsAIChipChecked = "true".Equals(ClientConfigManager.Instance.Read("setting", AIChipOpenKey), StringComparison.OrdinalIgnoreCase);
            CurrentAIChipItem = AIChipItems.FirstOrDefault(i => i.Item1 == ClientConfigManager.Instance.Read("setting", AIChipItemKey));
            _userExperiencePlan = "true".Equals(ClientConfigManager.Instance.Read("setting", UserExperiencePlanKey), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Saves the hotkey the client listens to.
        /// </summary>
        public void UpdateHotKey(HotKeyData hotKey)
        {
            HotKeyName = hotKey?.Name;
            ClientConfigManager.Instance.Write("setting", "HotKeyType", hotKey?.Type.ToString());
            ClientConfigManager.Instance.Write("setting", "HotKeyName", hotKey?.Name);
            OnPropertyChanged(nameof(HotKeyName));
        }

        /// <summary>
        /// The voice panel's placeholder, which names the hotkey.
        /// </summary>
        public void UpdateVoicePanelHoldPlaceText(HotKeyData hotKey)
        {
            VoicePanelHoldPlaceText = string.Format(StringResources.VoicePanel_HoldPlaceText, hotKey?.Name);
            OnPropertyChanged(nameof(VoicePanelHoldPlaceText));
        }

        /// <summary>
        /// Takes the wake-on-voice state from the activation driver.
        /// </summary>
        public void UpdateWovSettings()
        {
            _isWakeUpByVoiceOn = VoiceActivationController.Instance.IsWovEnabled;
            OnPropertyChanged(nameof(IsWakeUpByVoiceOn));
        }

        public void UpdateBasicSettings()
        {
            var manager = ViewModelManager.Instance;
            CognitiveEnabled = manager.CognitiveEnabled;
            TranslationEnabled = manager.TranslationEnabled;
            VoiceInputEnabled = manager.VoiceInputEnabled;
            SubtitleEnabled = manager.SubtitleEnabled;
        }

        public void UpdateVSISettings()
        {
            lock (VoicePropertyManager.Instance.ProductLanguages)
            {
                ProductLanguages = new List<LanguageItem>(VoicePropertyManager.Instance.ProductLanguages);
            }
            IsVSIAvailable = ViewModelManager.Instance.IsVSIAvailable == true;
        }

        /// <summary>
        /// Whether the device a session would use is there: the output device for what the
        /// machine plays, the input device for the microphone.
        /// </summary>
        public (bool, SoundDevice) CheckCurrentDeviceAvailable(VoiceSourceType source)
        {
            var device = source == VoiceSourceType.DefaultMicrophone ? CurrentWorkingInputDevice : CurrentWorkingOutputDevice;
            return (device != null, device);
        }

        /// <summary>
        /// True when there is no output device to capture what the machine plays.
        /// </summary>
        public Task<bool> NeedCheckLoopbackDevice()
        {
            return Task.FromResult(CurrentWorkingOutputDevice == null);
        }

        private void OnDefaultDeviceChanged(bool isInput, string deviceId)
        {
            (isInput ? InputDeviceDefaultChangedEvent : OutputDeviceDefaultChangedEvent)?.Invoke(ToDevice(deviceId));
        }

        private static SoundDevice ToDevice(string deviceId)
        {
            return string.IsNullOrEmpty(deviceId) ? null : new SoundDevice() { DeviceID = deviceId, Name = deviceId };
        }

        private static List<Tuple<string, string>> Items(params string[] keys)
        {
            return keys.Select(k => Tuple.Create(k, StringResources.ResourceManager.GetString("Setting_Item_" + k, CultureInfoManager.CurrentUICulture) ?? k)).ToList();
        }
    }
}
