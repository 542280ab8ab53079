/*
 * Runs a live subtitle session and turns its events into UI state. StartStopCommand leads to
 * StartPrivate, which clears the parser state and calls StartSubtitleService; that method awaits
 * SpeechServiceManager.StartSubtitle and records audio to the save path plus ".wav.tmp". The
 * service then reports back through OnSpeechSubtitleEvent, which moves EngineStateForUser to
 * Started or Ready, passes recognized data to the base parser (which calls back into UpdateUIText)
 * and restarts the session when _needRestartTranslate is set. On close, ClosingWindow asks for
 * confirmation, keeps or deletes the temporary text and audio files, and resets the session data
 * so the next start picks a new file name.
 */
using Evritra.Voice.Common;
using Evritra.Voice.Common.LUDP;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.Localization.PresenterDisplay;
using Evritra.Voice.VoiceSpeechService;
using Evritra.Voice.VoiceViewModel.Model;
using Evritra.Voice.VoiceViewModel.Model.Translator;
using Evritra.Voice.VoiceViewModel.ViewModel.common;
using Evritra.Voice.VoiceViewModel.ViewModel.Feedback;
using Evritra.Voice.VoiceViewModel.ViewModel.Setting;
using Evritra.Voice.VoiceViewModel.ViewModel.Transcribe;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;

namespace Evritra.Voice.VoiceViewModel.ViewModel.Subtitle
{
    public class SubtitleViewModel : TranscribeDataParserBase
    {
        /// <summary>
        /// Class tag passed as the first argument to every Logger call in this class.
        /// </summary>
        private static string ClassName = "SubtitleViewModel";

        private object _lock = new object();

        /// <summary>
        /// Language and save settings for the subtitle view. ConfigInstance and SubConfigInstance
        /// read and write this same field.
        /// </summary>
        private SubtitleConfigLocal _configInstance = new SubtitleConfigLocal(ViewType.Subtitle);

        private string _notificationText = "";

        /// <summary>
        /// Starts as the idle prompt. UpdateUIText clears it when the first text arrives, and
        /// SetSubtitlePromptTextWhenStop restores it only when nothing is on display.
        /// </summary>
        private string _subtitlePromptText = StringResources.Subtitle_StartPrompt;

        /// <summary>
        /// Set by StartPrivate. A manual stop uses it to report how many seconds the session ran.
        /// </summary>
        private DateTimeOffset _startTranslateTime;

        /// <summary>
        /// Set after a user-driven stop. SetSubtitlePromptTextWhenStop reads it once to show the
        /// paused notification, then clears it.
        /// </summary>
        private bool _isStopManually;

        /// <summary>
        /// Set when the account becomes paid during a running session. The SubtitleStop event
        /// handler reads it to start again instead of going idle.
        /// </summary>
        private bool _needRestartTranslate;

        /// <summary>
        /// One-shot timer created by CheckAutoHideNotification. Its Elapsed handler sets the field
        /// back to null.
        /// </summary>
        private Timer _autoHideNotificationTimer;

        #region basic

        public event EventHandler TranslateStarted;

        /// <summary>
        /// The setter casts with "as", so any value that is not a SubtitleConfigLocal stores null.
        /// </summary>
        public override TranscribeLanguageConfig ConfigInstance
        {
            get
            {
                return _configInstance;
            }

            set
            {
                _configInstance = value as SubtitleConfigLocal;
                OnPropertyChanged("ConfigInstance");
            }
        }

        public SubtitleConfigLocal SubConfigInstance
        {
            get
            {
                return _configInstance;
            }

            set
            {
                this._configInstance = value;
                OnPropertyChanged("SubConfigInstance");
            }
        }

        private bool _isCheckMic;

        /// <summary>
        /// Turning the option on first unmutes the system microphone if it is muted. If the value
        /// changes while the engine is Started, the start/stop command stops the session; that path
        /// also marks the stop as manual and returns early when VSI is not authorized. There is no
        /// automatic restart. The new value is stored before the next start, where
        /// StartSubtitleService reads _isCheckMic to choose the microphone or the communication
        /// source. Each set is written to client config under the key Subtitle_MicOpen.
        /// </summary>
        public bool IsCheckMic
        {
            get
            {
                return _isCheckMic;
            }

            set
            {
                if (value && !ViewModelManager.Instance.IsMicrophoneOn)
                {
                    ViewModelManager.Instance.SwitchMicrophoneStatus();
                }

                if (value != _isCheckMic && EngineStateForUser == SpeechEngineStateEnum.Started)
                {
                    OnStartStopCommandExecute(null);
                }

                _isCheckMic = value;
                ClientConfigManager.Instance.Write(
                    ConfigCategory.subtitle.ToString(),
                    "Subtitle_MicOpen",
                    value.ToString(),
                    false);
                OnPropertyChanged("IsCheckMic");
            }
        }

        public string NotificationText
        {
            get
            {
                return _notificationText;
            }

            set
            {
                _notificationText = value;
                OnPropertyChanged("NotificationText");
            }
        }

        public string SubtitlePromptText
        {
            get
            {
                return _subtitlePromptText;
            }

            set
            {
                _subtitlePromptText = value;
                OnPropertyChanged("SubtitlePromptText");
            }
        }

        /// <summary>
        /// Read by SaveTranslateFile to decide whether the recorded audio is kept.
        /// ClearSubtitleDatas resets it to false.
        /// </summary>
        public bool ToSaveAudioFile { get; set; }

        /// <summary>
        /// Read by SaveTranslateFile to decide whether the transcript text file is kept.
        /// ClearSubtitleDatas resets it to false.
        /// </summary>
        public bool ToSaveTextFile { get; set; }

        /// <summary>
        /// Always false for this view model.
        /// </summary>
        public bool IsTesting
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Every command here can always execute. Authorization checks such as IsVsiAuthorized
        /// happen inside the handlers instead.
        /// </summary>
        public SubtitleViewModel()
        {
            Logger.Instance.Info(ClassName, "SubtitleViewModel", "start");
            DisplayItemCount = 2;
            _ownerViewType = ViewType.Subtitle;
            StartStopCommand = new DelegateCommand(OnStartStopCommandExecute, (p) => { return true; });
            PauseCommand = new DelegateCommand(OnPauseCommandExecute, (p) => { return true; });

            ChangeSourceLanguageCommand = new DelegateCommand(OnChangeSourceLanguageCommandExecute, (p) => { return true; });
            ChangeTragetLanguageCommand = new DelegateCommand(OnChangeTargetLanguageCommandExecute, (p) => { return true; });
            SaveSettingCommand = new DelegateCommand(OnSaveSettingCommandExecute, (p) => { return true; });
            SwapLanguageCommands = new DelegateCommand(OnSwapLanguageCommandExecute, (p) => { return true; });
            // Each subscription is removed before it is added, so this instance holds each handler
            // once.
            SpeechServiceManager.Instance.SpeechSubtitleEvent -= OnSpeechSubtitleEvent;
            SpeechServiceManager.Instance.SpeechSubtitleEvent += OnSpeechSubtitleEvent;
            SpeechServiceManager.Instance.LanguageCapabilityChanged -= OnLanguageCapabilityChanged;
            SpeechServiceManager.Instance.LanguageCapabilityChanged += OnLanguageCapabilityChanged;
            ViewModelManager.Instance.VSIStatusChangedEvent -= Instance_VSIStatusChanged;
            ViewModelManager.Instance.VSIStatusChangedEvent += Instance_VSIStatusChanged;
            ViewModelManager.Instance.MicrophoneStatusChanged -= System_MicrophoneChanged;
            ViewModelManager.Instance.MicrophoneStatusChanged += System_MicrophoneChanged;
            ViewModelManager.Instance.WindowHintEvent -= Instance_WindowHintEvent;
            ViewModelManager.Instance.WindowHintEvent += Instance_WindowHintEvent;

            BalanceManager.Instance.UpdateAccountBalanceStatus -= OnAccountBalanceChanged;
            BalanceManager.Instance.UpdateAccountBalanceStatus += OnAccountBalanceChanged;

            ViewModelManager.Instance.SettingViewModelInstance.InputDeviceDefaultChangedEvent -= OnInputDeviceDefaultChanged;
            ViewModelManager.Instance.SettingViewModelInstance.InputDeviceDefaultChangedEvent += OnInputDeviceDefaultChanged;
            ViewModelManager.Instance.SettingViewModelInstance.OutputDeviceDefaultChangedEvent -= OnOutputDeviceDefaultChanged;
            ViewModelManager.Instance.SettingViewModelInstance.OutputDeviceDefaultChangedEvent += OnOutputDeviceDefaultChanged;
            Logger.Instance.Info(ClassName, "SubtitleViewModel", "end");
        }

        /// <summary>
        /// Stops a running session when the account is paid and ADRenderStatus is true. The flag
        /// makes the SubtitleStop event call StartPrivate, which runs SetADStatus again before
        /// restarting. If any condition fails, nothing changes and the flag keeps its old value.
        /// </summary>
        private void OnAccountBalanceChanged()
        {
            Logger.Instance.Info(ClassName, "OnAccountBalanceChanged", $"Begin and IsPaiedAccount={BalanceManager.Instance.IsPaiedAccount} and ADRenderStatus = {ViewModelManager.Instance.ADRenderStatus}");
            if (BalanceManager.Instance.IsPaiedAccount
                && ViewModelManager.Instance.ADRenderStatus
                && EngineStateForUser == SpeechEngineStateEnum.Started)
            {
                _needRestartTranslate = true;
                StopPrivate();
            }

            Logger.Instance.Info(ClassName, "OnAccountBalanceChanged", $"End and _needRestartTranslate={_needRestartTranslate}");
        }

        /// <summary>
        /// Maps speech service events onto the view. SubtitleStart with no error code means the
        /// engine is running. With an error code, the error is shown and the view falls back to the
        /// stopped prompt. Both stop types commit whatever sentence is current. SubtitleData goes
        /// to the base parser, and TrialFinished is shown as an alarm. Any other type is ignored,
        /// and exceptions are logged and swallowed.
        /// </summary>
        private void OnSpeechSubtitleEvent(object sender, ServiceSubtitleEventArgs e)
        {
            try
            {
                switch (e.Type)
                {
                    case SpeechServiceEventType.SubtitleStart:
                        IsNotificationVisible = false;
                        if (string.IsNullOrEmpty(e.ErrorCode))
                        {
                            EngineStateForUser = SpeechEngineStateEnum.Started;
                            SubtitlePromptText = StringResources.Subtitle_Recoginizing_Prompt;
                        }
                        else
                        {
                            ProcessErrorInfor(e.ErrorCode, e.ErrorMsg);
                            SetSubtitlePromptTextWhenStop();
                        }

                        break;
                    case SpeechServiceEventType.SubtitleStop:
                    case SpeechServiceEventType.DictateStop:
                        EngineStateForUser = SpeechEngineStateEnum.Ready;
                        // Commits the partial sentence, so text recognized just before the stop is
                        // not lost from the list.
                        AddItemToList(CurrentTranscribeItem);
                        if (!string.IsNullOrEmpty(e.ErrorCode) || !string.IsNullOrEmpty(e.ErrorMsg))
                        {
                            ProcessErrorInfor(e.ErrorCode, e.ErrorMsg);
                        }

                        // A restart takes the place of the stopped prompt and notification.
                        // _isStopManually is left untouched on this path.
                        if (_needRestartTranslate)
                        {
                            Logger.Instance.Info("SubtitleViewModel", "OnSpeechSubtitleEvent", "restart subtitle service because user change to paied user.");
                            _needRestartTranslate = false;
                            StartPrivate();
                        }
                        else
                        {
                            SetSubtitlePromptTextWhenStop();
                        }

                        break;
                    case SpeechServiceEventType.SubtitleData:
                        ProcessTranscribeData(e);
                        break;
                    case SpeechServiceEventType.TrialFinished:
                        ProcessAlarmInformation(e.ErrorCode);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error("TranslateViewModel", "Instance_SpeechTranslationEvent", "Failed for {0}", ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the supported language lists when the service reports new capabilities.
        /// </summary>
        private void OnLanguageCapabilityChanged(object sender, LanguagesConfigData e)
        {
            SubConfigInstance.SetSupportedLanguageList();
        }

        /// <summary>
        /// VSI authorization gates the start/stop, pause and swap commands.
        /// </summary>
        private void Instance_VSIStatusChanged(bool vsiAvailable)
        {
            IsVsiAuthorized = vsiAvailable;
        }

        /// <summary>
        /// A non-null hint replaces the current notification with the hint's link text. A null hint
        /// clears the notification only when a window hint is the one showing, so a microphone or
        /// device notice stays up.
        /// </summary>
        private void Instance_WindowHintEvent(HintRowItem hintRow)
        {
            if (hintRow != null)
            {
                Notification = new NotificationInfo() { PreText = hintRow.hintLink?.linkText, CloseNotifiCationAction = OnCloseWindowHint };
                LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Window hint");
                IsNotificationVisible = true;
                _windowHintShowing = true;
            }
            else
            {
                if (_windowHintShowing)
                {
                    Notification = null;
                    IsNotificationVisible = false;
                    _windowHintShowing = false;
                }
            }
        }

        /// <summary>
        /// Mirrors the system microphone state into IsCheckMic, whose setter may stop a running
        /// session. Muting shows a notification whose link turns the microphone back on. Unmuting
        /// hides whatever notification is visible.
        /// </summary>
        private void System_MicrophoneChanged(bool isMicrophoneOn)
        {
            IsCheckMic = isMicrophoneOn;
            if (!isMicrophoneOn)
            {
                LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Microphone mute");
                IsNotificationVisible = true;
                Notification = new NotificationInfo()
                {
                    PreText = StringResources.Notify_MicrophoneMute_Group,
                    CloseNotifiCationAction = OnCloseNotification,
                    HyperLinkAction = SwitchMicrophoneOn,
                    LinkText = StringResources.Notify_MicrophoneMuteAction_Group
                };
            }
            else
            {
                IsNotificationVisible = false;
            }
        }

        /// <summary>
        /// Goes through the IsCheckMic setter, which unmutes the system microphone when it is off.
        /// </summary>
        private void SwitchMicrophoneOn()
        {
            IsCheckMic = true;
        }
        #endregion basic

        #region Command
        public DelegateCommand StartStopCommand { get; private set; }

        /// <summary>
        /// Toggles the session. The parameter "close" only stops: no click is reported and the stop
        /// is not marked as manual. Otherwise a Started engine is stopped, and any other state
        /// starts a new session. For example, a session started at 10:00:00 and stopped at 10:01:30
        /// reports 90 seconds.
        /// </summary>
        private void OnStartStopCommandExecute(object obj)
        {
            if (!IsVsiAuthorized)
            {
                return;
            }

            try
            {
                Logger.Instance.Info(ClassName, "OnStartStopExecute", "Begin and engineStateForUser is {0}", EngineStateForUser);
                if (obj != null && obj.ToString() == "close")
                {
                    StopPrivate();
                }
                else
                {
                    if (EngineStateForUser == SpeechEngineStateEnum.Started)
                    {
                        LVALudp.Instance.Ludp_Subtitle_TranslationStopClick((DateTimeOffset.Now - _startTranslateTime).TotalSeconds);
                        StopPrivate();
                        // Set after StopPrivate returns at its await. The SubtitleStop handler
                        // reads it later through SetSubtitlePromptTextWhenStop.
                        _isStopManually = true;
                    }
                    else
                    {
                        LVALudp.Instance.Ludp_Subtitle_TranslationStartClick(_configInstance?.CurrentSourceLanguage?.ID, _configInstance?.CurrentTargetLanguage?.ID);
                        StartPrivate();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "OnStartStopExecute", "Exception:{0}", ex.Message);
            }

            Logger.Instance.Info(ClassName, "OnStartStopExecute", "End");
        }

        public DelegateCommand PauseCommand { get; private set; }

        private void OnPauseCommandExecute(object obj)
        {
            if (!IsVsiAuthorized)
            {
                return;
            }
        }

        public DelegateCommand ChangeSourceLanguageCommand { get; private set; }

        /// <summary>
        /// Only stops a running session. The new languages take effect at the next start, when
        /// StartSubtitleService reads them.
        /// </summary>
        private void OnChangeSourceLanguageCommandExecute(object obj)
        {
            LanguageSelectionChangedExecute();
        }

        public DelegateCommand ChangeTragetLanguageCommand { get; private set; }

        private void OnChangeTargetLanguageCommandExecute(object obj)
        {
            LanguageSelectionChangedExecute();
        }

        public DelegateCommand SaveSettingCommand { get; private set; }

        /// <summary>
        /// Persists the current language and save settings through the config object.
        /// </summary>
        private void OnSaveSettingCommandExecute(object obj)
        {
            Logger.Instance.Info(ClassName, "OnSaveSettingCommandExecute", "Begin");
            SubConfigInstance.SaveSetting();
            Logger.Instance.Info(ClassName, "OnSaveSettingCommandExecute", "End");
        }

        public DelegateCommand SwapLanguageCommands { get; private set; }

        /// <summary>
        /// Swaps by ID, and each side changes only if the other side's language is in its supported
        /// list. With source en and target fr, the source becomes fr if fr is a supported source,
        /// and the target becomes en if en is a supported target. If one lookup fails, both sides
        /// can end up with the same language. A running session is then stopped.
        /// </summary>
        private void OnSwapLanguageCommandExecute(object obj)
        {
            Logger.Instance.Info(ClassName, "OnSwapLanguageCommandExecute", "Begin");
            if (!IsVsiAuthorized)
            {
                return;
            }

            // The old source ID is kept first, because the first loop overwrites
            // CurrentSourceLanguage.
            var oldSourceLanguage = _configInstance.CurrentSourceLanguage.ID;
            foreach (var languageItem in _configInstance.SupportedSourceLanguages)
            {
                if (languageItem.ID == SubConfigInstance.CurrentTargetLanguage.ID)
                {
                    SubConfigInstance.CurrentSourceLanguage = languageItem;
                    break;
                }
            }

            foreach (var languageItem in _configInstance.SupportedTargetLanguages)
            {
                if (languageItem.ID == oldSourceLanguage)
                {
                    SubConfigInstance.CurrentTargetLanguage = languageItem;
                    break;
                }
            }

            LanguageSelectionChangedExecute();
            Logger.Instance.Info(ClassName, "OnSwapLanguageCommandExecute", "End");
        }
        #endregion

        #region Private function

        /// <summary>
        /// A missing or unparsable stored value leaves isMicOpen false, so the microphone option
        /// defaults off. Setting IsCheckMic writes the value back to config.
        /// </summary>
        public void LoadData()
        {
            bool.TryParse(ClientConfigManager.Instance.Read(
                    ConfigCategory.subtitle.ToString(),
                    "Subtitle_MicOpen",
                    null,
                    false), out bool isMicOpen);
            IsCheckMic = isMicOpen;
            SubConfigInstance.LoadSetting();
        }

        /// <summary>
        /// Resets the parser state before each start. _targetWords is set to null while
        /// _sourceWords is only emptied; UpdateUIText recreates either list when it is null.
        /// </summary>
        public void ClearData()
        {
            _dropSentenceCount = 0;
            DisplayTranslateItem = new TranslateItem();
            CurrentTranscribeItem = new TranslateItem();
            _finishedSentencesOfWaitingToAdd.Clear();
            _targetWords?.Clear();
            _targetWords = null;
            _sourceWords?.Clear();
        }

        /// <summary>
        /// Empties the committed items and the save path, so the next StartSubtitleService creates
        /// a new file name. It also clears the keep flags, the notification and any pending
        /// restart.
        /// </summary>
        private void ClearSubtitleDatas()
        {
            TranscribeDataItems.Clear();
            SubConfigInstance.SavePath = string.Empty;
            ToSaveAudioFile = false;
            ToSaveTextFile = false;
            IsNotificationVisible = false;
            SubtitlePromptText = StringResources.Subtitle_StartPrompt;
            _needRestartTranslate = false;
        }

        /// <summary>
        /// Called by the base parser for each recognized item. A valid item that follows a
        /// completed sentence with visible text starts a new line: a "\n" marker goes into both
        /// word lists and the finished sentence is committed. The item then becomes current, and a
        /// completed item also triggers ProcessSkipItem. An invalid item is ignored until more than
        /// five have been dropped. Past that point the current sentence is forced complete and
        /// committed, so the view does not stall.
        /// </summary>
        protected override void UpdateUIText(TranslateItem translateItem)
        {
            try
            {
                Logger.Instance.Info(ClassName, "UpdateUIText", "Begin");
                if (!string.IsNullOrEmpty(SubtitlePromptText))
                {
                    SubtitlePromptText = "";
                }

                if (IsSentenceValid(translateItem))
                {
                    if (CurrentTranscribeItem.IsCompleted && !string.IsNullOrEmpty(DisplayTranslateItem.SourceText))
                    {
                        if (_sourceWords == null)
                        {
                            _sourceWords = new List<string>();
                        }

                        if (_targetWords == null)
                        {
                            _targetWords = new List<string>();
                        }

                        // These markers are what CheckCurrentSentenceStartPosition searches for to
                        // find where the current sentence begins.
                        _sourceWords.Add("\n");
                        _targetWords.Add("\n");
                        AddItemToList(CurrentTranscribeItem);
                    }

                    ProcessTranslateItem(translateItem);
                    CurrentTranscribeItem = translateItem;
                    if (translateItem.IsCompleted)
                    {
                        ProcessSkipItem();
                    }
                }
                else if (_dropSentenceCount > 5)
                {
                    CurrentTranscribeItem.IsCompleted = true;
                    AddItemToList(CurrentTranscribeItem);
                    ProcessSkipItem();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "UpdateUIText", "Failed for " + ex.Message);
            }

            Logger.Instance.Info(ClassName, "UpdateUIText", "End");
        }

        /// <summary>
        /// Finds where the current sentence starts. The first place searched is the last "\n"
        /// marker in _targetWords, and the result is the index after it. If there is no marker, it
        /// uses the last newline in the displayed target text, plus one. Otherwise it returns 0.
        /// For example, ["a","b","\n","c"] gives (true, 3), and with no marker a target text of
        /// "ab\ncd" gives (false, 3). The flag tells the caller whether the index points into the
        /// word list or into the text.
        /// </summary>
        protected override (bool findInWordsList, int currentItemStartIndex) CheckCurrentSentenceStartPosition()
        {
            Logger.Instance.Info(ClassName, "CheckCurrentSentenceStartPosition", $"Begin and this._targetWords.count={_targetWords?.Count ?? 0}");
            int currentItemStartIndex = -1;
            bool findInWordsList = false;
            try
            {
                if (_targetWords != null && _targetWords.Count > 0)
                {
                    currentItemStartIndex = _targetWords.FindLastIndex(s => s.Equals("\n"));
                }

                if (currentItemStartIndex < 0)
                {
                    if (!string.IsNullOrEmpty(DisplayTranslateItem.TargetText))
                    {
                        currentItemStartIndex = DisplayTranslateItem.TargetText.LastIndexOf("\n");
                    }
                }
                else
                {
                    findInWordsList = true;
                }

                if (currentItemStartIndex < 0)
                {
                    currentItemStartIndex = 0;
                }
                else
                {
                    currentItemStartIndex += 1;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "CheckCurrentSentenceStartPosition", "Failed for " + ex.Message);
            }

            Logger.Instance.Info(ClassName, "CheckCurrentSentenceStartPosition", $"End and findInWordsList={findInWordsList} and currentItemStartIndex={currentItemStartIndex}");
            return (findInWordsList, currentItemStartIndex);
        }

        /// <summary>
        /// Hides the notification but keeps the Notification object in place.
        /// </summary>
        protected override void OnCloseNotification()
        {
            IsNotificationVisible = false;
        }

        /// <summary>
        /// Writes a committed item using the base save path. SaveTranslateFile later looks for that
        /// path plus ".tmp".
        /// </summary>
        protected override void WriteItemToFile(TranslateItem item)
        {
            ViewModelFilesHelper.Instance.WriteTranslateItemToFile(SubConfigInstance.SavePath, item);
        }

        /// <summary>
        /// Besides hiding the hint locally, it passes null to the manager to report that the hint
        /// was dismissed.
        /// </summary>
        private void OnCloseWindowHint()
        {
            Notification = null;
            IsNotificationVisible = false;
            _windowHintShowing = false;
            ViewModelManager.Instance.WindowHintChanged(null);
        }

        /// <summary>
        /// Produces a base path with no extension. Other methods append ".tmp", ".wav.tmp", ".txt"
        /// or ".wav" to it.
        /// </summary>
        private void SetSubtitleSaveFileName()
        {
            Logger.Instance.Info(ClassName, "SetSubtitleSaveFileName", "Begin");
            SubConfigInstance.SavePath = ViewModelFilesHelper.Instance.GetSubtitleSaveFileName("Subtitle");
            Logger.Instance.Info(ClassName, "SetSubtitleSaveFileName", "End and savetranslate path is {0}", SubConfigInstance.SavePath);
        }

        /// <summary>
        /// Stops a session that is starting or running. Ready and Stopping are left as they are.
        /// </summary>
        private void LanguageSelectionChangedExecute()
        {
            try
            {
                Logger.Instance.Info(ClassName, "LanguageSelectionChangedExecute", "Start and EngineStateForUser: {0}", EngineStateForUser);
                if (EngineStateForUser == SpeechEngineStateEnum.Begining || EngineStateForUser == SpeechEngineStateEnum.Started)
                {
                    StopPrivate();
                }

                Logger.Instance.Info(ClassName, "LanguageSelectionChangedExecute", "End and EngineStateForUser: {0}", EngineStateForUser);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "LanguageSelectionChangedExecute", "Failed for {0}", ex.Message);
            }
        }

        /// <summary>
        /// Also runs on a failed start, which is why it sets Ready itself. The paused
        /// notification's link calls StartPrivate directly, so that restart skips the VSI check and
        /// the start-click report.
        /// </summary>
        private void SetSubtitlePromptTextWhenStop()
        {
            EngineStateForUser = SpeechEngineStateEnum.Ready;
            if (string.IsNullOrEmpty(DisplayTranslateItem.SourceText) && string.IsNullOrEmpty(DisplayTranslateItem.TargetText))
            {
                SubtitlePromptText = StringResources.Subtitle_StartPrompt;
            }

            if (_isStopManually)
            {
                _isStopManually = false;
                LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Trasnlator pause prompt");
                IsNotificationVisible = true;
                Notification = new NotificationInfo()
                {
                    PreText = StringResources.Subtitle_StopStatus_Prompt,
                    CloseNotifiCationAction = OnCloseNotification,
                    HyperLinkAction = StartPrivate,
                    LinkText = StringResources.TranslateTimeoutPrompt_LinkText
                };
            }
        }

        /// <summary>
        /// Settles the temporary files at close. Each one is deleted when its keep flag is off or
        /// nothing was committed, and any survivor is renamed to .txt or .wav. For example, with
        /// text kept, audio not kept and three items, .tmp becomes .txt and .wav.tmp is deleted.
        /// File.Move throws if the target already exists; the exception is logged, the later steps
        /// are skipped, and the data is still cleared.
        /// </summary>
        private void SaveTranslateFile()
        {
            try
            {
                Logger.Instance.Info(ClassName, "SaveTranslateFile", "Begin and this.SaveTranslateFilePath is " + SubConfigInstance.SavePath);
                if (System.IO.File.Exists(SubConfigInstance.SavePath + ".tmp"))
                {
                    if (!ToSaveTextFile || this.TranscribeDataItems.Count == 0)
                    {
                        System.IO.File.Delete(SubConfigInstance.SavePath + ".tmp");
                    }
                }

                if (System.IO.File.Exists(SubConfigInstance.SavePath + ".wav.tmp"))
                {
                    if (!ToSaveAudioFile || this.TranscribeDataItems.Count == 0)
                    {
                        System.IO.File.Delete(SubConfigInstance.SavePath + ".wav.tmp");
                    }
                }

                if (System.IO.File.Exists(SubConfigInstance.SavePath + ".tmp"))
                {
                    System.IO.File.Move(SubConfigInstance.SavePath + ".tmp", SubConfigInstance.SavePath + ".txt");
                }

                if (System.IO.File.Exists(SubConfigInstance.SavePath + ".wav.tmp"))
                {
                    System.IO.File.Move(SubConfigInstance.SavePath + ".wav.tmp", SubConfigInstance.SavePath + ".wav");
                }

                if (System.IO.File.Exists(SubConfigInstance.SavePath + ".txt") || System.IO.File.Exists(SubConfigInstance.SavePath + ".wav"))
                {
                    ShowFileSavedToast();
                }

                Logger.Instance.Info(ClassName, "SaveTranslateFile", "End");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "SaveTranslateFile", "Failed for " + ex.Message);
            }

            // Runs after the catch, so the session data is reset even when a file step fails.
            ClearSubtitleDatas();
        }

        /// <summary>
        /// Returns the first open window named SubtitleMainWindow, or null. It is used as the owner
        /// of the close dialog.
        /// </summary>
        private Window GetSubtitleWindow()
        {
            Window win = null;
            foreach (Window window in Application.Current.Windows)
            {
                if ("SubtitleMainWindow".Equals(window?.Name))
                {
                    win = window;
                    break;
                }
            }

            return win;
        }

        /// <summary>
        /// The message shows the base save path without an extension. Any failure while raising the
        /// event is logged and swallowed.
        /// </summary>
        private void ShowFileSavedToast()
        {
            Logger.Instance.Info(ClassName, "ShowFileSavedToast", "Begin and the SaveTranslateFilePath is ", SubConfigInstance.SavePath);
            try
            {
                string messageText = string.Format(StringResources.SavePrompt, SubConfigInstance.SavePath);
                ChangeViewEventArgs customToastChangeViewEvent = new ChangeViewEventArgs()
                {
                    FromView = ViewType.Translator,
                    ToView = ViewType.CustomToast,
                    Placement = EM_Placement.Screen,
                    MainMessage = messageText
                };

                ViewModelManager.Instance.ShowMessageDialogEvent?.Invoke(customToastChangeViewEvent);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "ShowFileSavedToast", "Failed for {0}", ex.Message);
            }

            Logger.Instance.Info(ClassName, "ShowFileSavedToast", "End");
        }

        /// <summary>
        /// Returns true when the window may close, and by then the files are settled and the data
        /// cleared. Returns false when the user cancels, and nothing is changed.
        /// </summary>
        public bool ClosingWindow(object parameter, bool isClose = false)
        {
            if (CloseConfirm(parameter, isClose))
            {
                SaveTranslateFile();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only a dialog result of true allows the close. False or null keeps the window open.
        /// </summary>
        private bool CloseConfirm(object obj, bool isClose)
        {
            Logger.Instance.Info(ClassName, "CloseConfirm", "Start");

            bool isClosed = false;
            // A dialog is needed only when there is content: committed items, or a current
            // sentence with an ID. With nothing to lose, the close goes ahead without asking, and
            // SaveTranslateFile drops the temp files before it clears the data.
            if (this.TranscribeDataItems.Count > 0 || !string.IsNullOrEmpty(this.CurrentTranscribeItem.SentenceId))
            {
                // When there is content but no handler for ShowMessageDialogEvent, isClosed stays
                // false and the close is refused.
                if (ViewModelManager.Instance.ShowMessageDialogEvent != null)
                {
                    ChangeViewEventArgs changeViewArg = new ChangeViewEventArgs()
                    {
                        FromView = ViewType.Subtitle,
                        ToView = ViewType.MessageDialog,
                        Placement = EM_Placement.CenterOwner,
                        MainMessage = StringResources.Subtitle_CloseConfrim_MainMessage,
                        Title = StringResources.Dialog_Confirm_Title,
                        MessageDialogType = Dialog_Type.Confirm,
                        ShowSaveFileCheck = true,
                        Sender = GetSubtitleWindow(),
                        YesBtn_Text = StringResources.Translator_Sesstion_Close,
                    };
                    bool? dlgResult = ViewModelManager.Instance.ShowMessageDialogEvent(changeViewArg);
                    if (dlgResult.HasValue && dlgResult.Value)
                    {
                        isClosed = true;
                    }
                    else
                    {
                        isClosed = false;
                    }
                }
            }
            else
            {
                isClosed = true;
            }

            Logger.Instance.Info(ClassName, "CloseConfirm", "End, IsClosed={0}", isClosed.ToString());
            return isClosed;
        }

        /// <summary>
        /// This is async void, so StartPrivate continues once the first await suspends, and any
        /// exception is caught and logged here. The state moves to Begining right away. The final
        /// Started state comes from the SubtitleStart event, and a failed start returns the state
        /// to Ready.
        /// </summary>
        private async void StartSubtitleService()
        {
            try
            {
                Logger.Instance.Info(ClassName, "StartSubtitleService", "Start");
                FeedbackRaise.Instance.StartTimer(TranslateMode.Subtitle);
                EngineStateForUser = SpeechEngineStateEnum.Begining;
                // A save path is created only when none exists, so restarts within one window
                // session keep writing to the same files until ClearSubtitleDatas empties it.
                if (string.IsNullOrEmpty(SubConfigInstance.SavePath))
                {
                    SetSubtitleSaveFileName();
                }

                Logger.Instance.Info(ClassName, "StartSubtitleService", "subtitle parameter is {0}, source Lang is {1}, target Lang is {2}, translate save file path is {3}", VoiceSourceType.DefaultCommunication, SubConfigInstance?.CurrentSourceLanguage?.ID, SubConfigInstance?.CurrentTargetLanguage?.ID, SubConfigInstance.SavePath);
                VoiceSourceType voiceSource = VoiceSourceType.DefaultCommunication;
                if (_isCheckMic)
                {
                    voiceSource = VoiceSourceType.DefaultMicrophone;
                }

                // The device check always uses DefaultCommunication, whichever source was picked.
                // If no device is found, a notification with a link to the sound settings is
                // shown, and the start still goes ahead.
                var (status, usedDevice) = ViewModelManager.Instance.SettingViewModelInstance.CheckCurrentDeviceAvailable(VoiceSourceType.DefaultCommunication);
                if (!status)
                {
                    this.IsNotificationVisible = true;
                    this.Notification = new NotificationInfo()
                    {
                        CloseNotifiCationAction = this.OnCloseNotification,
                        HyperLinkAction = this.ChangedUsedOutputDevice,
                        LinkText = StringResources.SoundDevice_Output_NoDevice,
                    };
                }

                // Audio is recorded to the base path plus ".wav.tmp", the file SaveTranslateFile
                // later renames or deletes.
                bool speechStartStatus = await SpeechServiceManager.Instance.StartSubtitle(
                    voiceSource,
                    new LanguageInfo()
                    {
                        FromLanguage = SubConfigInstance?.CurrentSourceLanguage?.ID,
                        ToLanguage = SubConfigInstance?.CurrentTargetLanguage?.ID,
                    },
                    SubConfigInstance.SavePath + ".wav.tmp",
                    ViewModelManager.Instance.SettingViewModelInstance.CurrentWorkingInputDevice?.DeviceID,
                    ViewModelManager.Instance.SettingViewModelInstance.CurrentWorkingOutputDevice?.DeviceID);
                if (!speechStartStatus)
                {
                    this.EngineStateForUser = SpeechEngineStateEnum.Ready;
                }
                else
                {
                    var checkDeviceLoop = await ViewModelManager.Instance.SettingViewModelInstance.NeedCheckLoopbackDevice();
                    if (checkDeviceLoop)
                    {
                        // This notice appears only if the SubtitleStart event has already set
                        // Started by the time the loopback check finishes.
                        if (this.EngineStateForUser == SpeechEngineStateEnum.Started)
                        {
                            LVALudp.Instance.Ludp_Subtitle_ToastDisplay("No audio device");
                            this.IsNotificationVisible = true;
                            this.Notification = new NotificationInfo()
                            {
                                CloseNotifiCationAction = this.OnCloseNotification,
                                HyperLinkAction = this.ChangedUsedOutputDevice,
                                LinkText = StringResources.SoundDevice_OpenPage,
                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "StartSubtitleService", "Exception:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Stops the base word-jump timer and clears the parser state before starting, so no text
        /// from the last session carries over. The start time is recorded once StartSubtitleService
        /// has returned at its first await.
        /// </summary>
        protected override void StartPrivate()
        {
            Logger.Instance.Info(ClassName, "StartPrivate", "Begin");
            if (_targetWordsJumpTimer.IsEnabled)
            {
                _targetWordsJumpTimer.Stop();
            }

            ClearData();

            ViewModelManager.Instance.SetADStatus();
            StartSubtitleService();
            _startTranslateTime = DateTimeOffset.Now;

            Logger.Instance.Info(ClassName, "StartPrivate", "End");
        }

        /// <summary>
        /// The feedback timer is reset on every call, even when nothing is running. The state
        /// changes from Stopping to Ready only when the SubtitleStop event arrives.
        /// </summary>
        public override async void StopPrivate()
        {
            Logger.Instance.Info(ClassName, "StopPrivate", "Start");
            FeedbackRaise.Instance.ResetTimer();
            try
            {
                // A Started engine, or one still in Begining, is stopped. Stopping is set before
                // the await, so a second call during the stop does nothing.
                if (EngineStateForUser == SpeechEngineStateEnum.Started || EngineStateForUser == SpeechEngineStateEnum.Begining)
                {
                    EngineStateForUser = SpeechEngineStateEnum.Stopping;
                    await SpeechServiceManager.Instance.StopSubtitle();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "StopPrivate", "Exception:{0}", ex.Message);
            }

            Logger.Instance.Info(ClassName, "StopPrivate", "End");
        }

        /// <summary>
        /// Hides the notification and asks the manager to open the sound settings view.
        /// </summary>
        public override void ChangedUsedOutputDevice()
        {
            IsNotificationVisible = false;
            ViewModelManager.Instance.ChangeViewEvent?.Invoke(
                 new ChangeViewEventArgs()
                 {
                     FromView = ViewType.Translator,
                     ToView = ViewType.SoundSetting,
                 });
        }

        /// <summary>
        /// Same action as ChangedUsedOutputDevice: it also opens the sound settings view.
        /// </summary>
        public void ChangedUsedInputDevice()
        {
            IsNotificationVisible = false;
            ViewModelManager.Instance.ChangeViewEvent?.Invoke(
                 new ChangeViewEventArgs()
                 {
                     FromView = ViewType.Translator,
                     ToView = ViewType.SoundSetting,
                 });
        }

        private void OnInputDeviceDefaultChanged(SoundDevice device)
        {
        }

        /// <summary>
        /// Shown only while a session is starting or running. It is marked to auto-hide after 10000
        /// ms.
        /// </summary>
        private void OnOutputDeviceDefaultChanged(SoundDevice device)
        {
            if (EngineStateForUser == SpeechEngineStateEnum.Begining || EngineStateForUser == SpeechEngineStateEnum.Started)
            {
                IsNotificationVisible = true;
                this.Notification = new NotificationInfo()
                {
                    AutoHide = true,
                    AutoHideTime = 10000,
                    CloseNotifiCationAction = this.OnCloseNotification,
                    HyperLinkAction = this.ChangedUsedOutputDevice,
                    LinkText = StringResources.SoundDevice_Output_DefaultChanged,
                };
            }
        }

        /// <summary>
        /// An auto-hide notification stays up for at least 10 seconds: an AutoHideTime of 3000
        /// becomes 10000, while 15000 is kept. The timer fires once, and System.Timers.Timer raises
        /// Elapsed on a thread-pool thread, so the hide runs off the UI thread. For a notification
        /// without auto-hide, any pending timer is stopped so it cannot hide the new notice.
        /// </summary>
        private void CheckAutoHideNotification(NotificationInfo notification)
        {
            if (notification.AutoHide)
            {
                var showTime = notification.AutoHideTime < 10000 ? 10000 : notification.AutoHideTime;
                _autoHideNotificationTimer = new Timer(showTime);
                _autoHideNotificationTimer.Elapsed += (s, e) =>
                {
                    this.IsNotificationVisible = false;
                    _autoHideNotificationTimer = null;
                };

                _autoHideNotificationTimer.AutoReset = false;
                _autoHideNotificationTimer.Enabled = true;
                _autoHideNotificationTimer.Start();
            }
            else
            {
                if (_autoHideNotificationTimer != null)
                {
                    _autoHideNotificationTimer.Stop();
                }
            }
        }

        #endregion
    }
}
