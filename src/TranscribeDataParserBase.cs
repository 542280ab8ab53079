/*
 * Turns streaming recognition and translation results into the text a transcribe view shows, and
 * turns engine error and alarm codes into user notifications. Incoming event args become
 * TranslateItem objects that are handed to UpdateUIText; IsSentenceValid judges items by sentence
 * id and sequence number. ProcessTranslateItem merges an item's source and target text into
 * DisplayTranslateItem, keeping the characters already on screen and queuing the rest as words in
 * _sourceWords and _targetWords. Two 30 ms DispatcherTimers move those queued words into the
 * displayed text, and old lines are trimmed so only the latest remain. Error codes set
 * EngineStateForUser to Ready and publish a NotificationInfo, and some of these hide themselves
 * and restart the engine through a timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Evritra.Voice.Ad;
using Evritra.Voice.Common;
using Evritra.Voice.Common.LUDP;
using Evritra.Voice.Localization.PresenterDisplay;
using Evritra.Voice.VoiceEngine;
using Evritra.Voice.VoiceViewModel.EvritraID;
using Evritra.Voice.VoiceViewModel.Model.Translator;
using Evritra.Voice.VoiceViewModel.ViewModel.common;
using Evritra.Voice.VoiceViewModel.ViewModel.Transcribe;

namespace Evritra.Voice.VoiceViewModel
{
    /// <summary>
    /// Derived view models fill in the empty virtual hooks (engine start and stop, UI update, file
    /// output, sentence start lookup). This base keeps the text merging, the word-by-word reveal
    /// and the notification state that those hooks are called from.
    /// </summary>
    public class TranscribeDataParserBase : VoiceViewModelBase
    {
        /// <summary>
        /// Tag passed as the first argument of every Logger call in this class.
        /// </summary>
        private string BaseClassName = "TranscribeDataParserBase";

        /// <summary>
        /// Passed as the view type to the login call when ProcessErrorInfor handles NO_BALANCE
        /// while the user is offline.
        /// </summary>
        protected ViewType _ownerViewType;

        /// <summary>
        /// Held by ProcessTranslateItem around both replace steps, so one item's source and target
        /// text are merged together. The timer ticks lock the word lists themselves, not this
        /// object.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Holds the finished sentences. AddItemToList adds an item only when its SentenceId is not
        /// already present, so each sentence id appears at most once.
        /// </summary>
        private ObservableCollection<TranslateItem> _transcribeDataItems = new ObservableCollection<TranslateItem>();

        /// <summary>
        /// Supplies CurrentSourceLanguage and CurrentTargetLanguage, whose IDs decide how text is
        /// split into words and whether words are joined with spaces.
        /// </summary>
        private TranscribeLanguageConfig _configInstance = new TranscribeLanguageConfig(ViewType.Translator);

        /// <summary>
        /// IsLastCharIsPunctuation checks a word's last character against this table. It holds both
        /// ASCII marks and their full-width forms, so a word can end a phrase in either script.
        /// </summary>
        protected char[] punctuationTable = new char[]
        {
            ',', '.', '?', '!', ':', ';',
            '，', '。', '！', '：', '；', '？',
            ',', '、', };

        #region Notification Flags
        /// <summary>
        /// Created again for each auto-hide notification and set to null once it fires; the Elapsed
        /// handler compares itself against this field to ignore timers that were replaced.
        /// </summary>
        private Timer _autoHideNotificationTimer;
        /// <summary>
        /// Cleared each time a new Notification is assigned.
        /// </summary>
        protected bool _windowHintShowing = false;
        /// <summary>
        /// Time of the last error that asks for auto-restart. A new such error within 15 s of it
        /// only restarts when a restart is still pending.
        /// </summary>
        private DateTimeOffset _restartDateTime;
        /// <summary>
        /// Set when an auto-restart error is handled and cleared when the auto-hide timer actually
        /// calls StartPrivate, so later errors inherit the pending restart.
        /// </summary>
        private bool _isRestarting;
        #endregion

        /// <summary>
        /// The sentence currently being received. IsSentenceValid compares incoming items with it,
        /// and its setter swaps null for an empty item, so SentenceId and SequenceID can always be
        /// read.
        /// </summary>
        private TranslateItem _currentTranscribeItem = new TranslateItem();

        /// <summary>
        /// Holds the text actually on screen. Its SourceText and TargetText are edited in place by
        /// the replace methods and grown by the timer ticks.
        /// </summary>
        private TranslateItem _displayTranslateItem = new TranslateItem();

        /// <summary>
        /// Counts items rejected because a new sentence arrived before the current one finished;
        /// AddItemToList sets it back to 0.
        /// </summary>
        protected int _dropSentenceCount = 0;

        /// <summary>
        /// Finished sentences that arrived while another sentence was still open. ProcessSkipItem
        /// merges them, adds them to the list and then empties this list.
        /// </summary>
        protected List<TranslateItem> _finishedSentencesOfWaitingToAdd = new List<TranslateItem>();

        /// <summary>
        /// Source words waiting to be shown, oldest first. An entry equal to "\n" marks a line
        /// break; it is appended together with the word after it, and ReplaceSourceText uses the
        /// last one as the start of the current sentence.
        /// </summary>
        protected List<string> _sourceWords = new List<string>();

        /// <summary>
        /// Target words waiting to be shown. It stays null until the first ReplaceTargetText, and
        /// ReplaceDisplayedTargetText may replace it with a new list.
        /// </summary>
        protected List<string> _targetWords = null;

        /// <summary>
        /// Appends one queued source word per 30 ms tick. It runs on the dispatcher of the thread
        /// that built this object.
        /// </summary>
        protected DispatcherTimer _sourceWordsJumpTimer = new DispatcherTimer();

        /// <summary>
        /// Appends one or more queued target words per 30 ms tick; the count comes from
        /// _jumpTargetWordsCount.
        /// </summary>
        protected DispatcherTimer _targetWordsJumpTimer = new DispatcherTimer();

        /// <summary>
        /// Recomputed on every target tick from the queue length, so a long backlog is shown
        /// faster.
        /// </summary>
        protected int _jumpTargetWordsCount = 1;

        /// <summary>
        /// Three-second timer. It is started when the source queue empties and stopped each time
        /// ProcessTranscribeData accepts an event.
        /// </summary>
        protected DispatcherTimer _waitingEndTimer = new DispatcherTimer();

        public int DisplayItemCount = 1;

        /// <summary>
        /// Invoked after a target line break and the word after it are appended, so the view can
        /// react to the new line.
        /// </summary>
        public Action OnTargetTextChanged;

        public Action OnSourceTextChanged;

        /// <summary>
        /// Bound flag raised through OnPropertyChanged. Nothing in this class reads it.
        /// </summary>
        private bool _isVsiAuthorized = false;

        /// <summary>
        /// Gates the pipeline: ProcessTranscribeData works only in Started, and the timer ticks
        /// stop themselves only when their queue is empty in Ready.
        /// </summary>
        private SpeechEngineStateEnum _engineStateForUser = SpeechEngineStateEnum.Ready;
        private NotificationInfo _notification = new NotificationInfo();
        private bool _isNotificationVisible = false;
        #region Constructor
        /// <summary>
        /// Only sets intervals and handlers; the timers are started later, by the replace methods
        /// and the source tick.
        /// </summary>
        public TranscribeDataParserBase()
        {
            _sourceWordsJumpTimer.Interval = TimeSpan.FromMilliseconds(30);
            _sourceWordsJumpTimer.Tick += SourceWordsJumpTimer_Tick;

            _targetWordsJumpTimer.Interval = TimeSpan.FromMilliseconds(30);
            _targetWordsJumpTimer.Tick += TargetWordJumpTimer_Tick;

            _waitingEndTimer.Interval = TimeSpan.FromSeconds(3);
            _waitingEndTimer.Tick += WaitingEndTimer_Tick;
        }
        #endregion

        #region virtual method
        protected virtual void OnCloseNotification()
        {

        }

        public virtual void ChangedUsedOutputDevice()
        {

        }

        /// <summary>
        /// Used as the restart action: the auto-hide timer calls it for auto-restart notifications,
        /// and several notifications offer it as their link action.
        /// </summary>
        protected virtual void StartPrivate()
        {

        }

        /// <summary>
        /// Called before the long-time notice is shown, so the engine is already stopped when the
        /// user sees the prompt to continue.
        /// </summary>
        public virtual void StopPrivate()
        {

        }

        /// <summary>
        /// Receives every item built by ProcessTranscribeData. It gets null when the event args are
        /// none of the three handled types.
        /// </summary>
        protected virtual void UpdateUIText(TranslateItem translateItem)
        {

        }

        /// <summary>
        /// Called once per sentence, right after AddItemToList adds it to TranscribeDataItems.
        /// </summary>
        protected virtual void WriteItemToFile(TranslateItem item)
        { }

        /// <summary>
        /// Tells ReplaceTargetText where the current sentence starts. The flag says whether that
        /// start lies in _targetWords, and the index is a queue index or a character index in the
        /// displayed target text. The base answer (false, 0) means character 0 of the displayed
        /// text.
        /// </summary>
        protected virtual (bool findInWordsList, int currentItemStartIndex) CheckCurrentSentenceStartPosition()
        {
            return (false, 0);
        }
        #endregion
        #region property
        public ObservableCollection<TranslateItem> TranscribeDataItems
        {
            get => _transcribeDataItems;
            set
            {
                _transcribeDataItems = value;
                this.OnPropertyChanged("TranscribeDataItems");
            }
        }

        public virtual TranscribeLanguageConfig ConfigInstance
        {
            get => _configInstance;
            set
            {
                _configInstance = value;
                this.OnPropertyChanged("ConfigInstance");
            }
        }

        public TranslateItem CurrentTranscribeItem
        {
            get => _currentTranscribeItem;
            set
            {
                // Null becomes a fresh empty item, so comparisons in IsSentenceValid never meet a
                // null current item.
                if (value == null)
                {
                    _currentTranscribeItem = new TranslateItem();
                }
                else
                {
                    _currentTranscribeItem = value;
                }
                this.OnPropertyChanged("CurrentTranscribeItem");
            }
        }

        public TranslateItem DisplayTranslateItem
        {
            get => _displayTranslateItem;
            set
            {
                _displayTranslateItem = value;
                this.OnPropertyChanged("DisplayTranslateItem");
            }
        }

        public SpeechEngineStateEnum EngineStateForUser
        {
            get => _engineStateForUser;
            set
            {
                _engineStateForUser = value;
                this.OnPropertyChanged("EngineStateForUser");
            }
        }

        public bool IsVsiAuthorized
        {
            get => _isVsiAuthorized;
            set
            {
                _isVsiAuthorized = value;
                this.OnPropertyChanged(nameof(IsVsiAuthorized));
            }
        }

        /// <summary>
        /// Assigning a notification is what arms or cancels the auto-hide timer, through
        /// CheckAutoHideNotification after the change event.
        /// </summary>
        public NotificationInfo Notification
        {
            get => _notification;
            set
            {
                _windowHintShowing = false;
                _notification = value;
                this.OnPropertyChanged("Notification");
                CheckAutoHideNotification(value);
            }
        }

        public bool IsNotificationVisible
        {
            get
            {
                return _isNotificationVisible;
            }
            set
            {
                _isNotificationVisible = value;
                this.OnPropertyChanged("IsNotificationVisible");
            }
        }
        #endregion
        /// <summary>
        /// For auto-hide notifications it replaces any running timer with a one-shot timer. When
        /// that timer fires, the notification is hidden on the UI thread, and StartPrivate is
        /// called when AutoRestart is set. Any other notification, including null, stops the
        /// pending timer, so an earlier auto-restart cannot fire behind it.
        /// </summary>
        private void CheckAutoHideNotification(NotificationInfo notification)
        {
            if (notification != null && notification.AutoHide)
            {
                // AutoHideTime is in milliseconds and is raised to at least 10000; for example
                // 3000 becomes 10000, while 15000 stays 15000.
                int timeout = notification.AutoHideTime < 10000 ? 10000 : notification.AutoHideTime; // minimum 10s
                // A newer notification replaces the older one's timer, so only it hides and restarts.
                _autoHideNotificationTimer?.Stop();
                _autoHideNotificationTimer = new Timer(timeout);
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler is
                // posted to the UI thread, where a timer that was replaced meanwhile does nothing.
                _autoHideNotificationTimer.Elapsed += (s, e) => Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (s != _autoHideNotificationTimer)
                    {
                        return;
                    }
                    // _isRestarting is cleared only when a restart really happens; a notification
                    // without AutoRestart leaves it set.
                    if (notification.AutoRestart)
                    {
                        StartPrivate();
                        _isRestarting = false;
                    }
                    IsNotificationVisible = false;
                    // Setting the field to null means a later Notification assignment has no old
                    // timer to stop.
                    _autoHideNotificationTimer = null;
                }));
                // With AutoReset false, Elapsed fires once, so the engine restarts at most once
                // per notification.
                _autoHideNotificationTimer.AutoReset = false;
                _autoHideNotificationTimer.Enabled = true;
                _autoHideNotificationTimer.Start();
            }
            else
            {
                // prevent timer from running
                if (_autoHideNotificationTimer != null)
                {
                    // Only stopped, not set to null; a stopped timer raises no Elapsed, so its
                    // restart never runs.
                    _autoHideNotificationTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Runs its body on the UI thread through Dispatcher.Invoke. The lambda is async void, so
        /// Invoke returns as soon as the awaited login first yields, and the rest continues later
        /// on the UI thread. Every exception inside is logged and swallowed.
        /// </summary>
        protected void ProcessErrorInfor(string errorCode, string errorMsg)
        {
            Application.Current.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    Logger.Instance.Error(BaseClassName, "ProcessErrorInfor", "Start and errorMsg is {0}", errorCode);
                    // Saved before the reset below, because the default branch decides by the
                    // state the engine was in when the error arrived.
                    var stateOnEntry = EngineStateForUser;
                    // Every error code puts the state back to Ready. This also lets both timer
                    // ticks stop themselves once their queues are empty.
                    EngineStateForUser = SpeechEngineStateEnum.Ready;
                    switch (errorCode)
                    {
                        /* Service Begin */
                        case "TRANSLATION_START_FAILED":
                            // Start failure shows the timeout text without a continue link, so the
                            // user can only close it.
                            LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Start error");
                            IsNotificationVisible = true;
                            Notification = new NotificationInfo()
                            {
                                PreText = StringResources.TranslateTimeoutPrompt,
                                CloseNotifiCationAction = OnCloseNotification
                            };
                            break;
                        // Unlike a start failure, a timeout offers StartPrivate as a link to
                        // resume.
                        case "TIME_OUT":
                            LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Trasnlator pause");
                            IsNotificationVisible = true;
                            Notification = new NotificationInfo()
                            {
                                PreText = StringResources.TranslateTimeoutPrompt,
                                CloseNotifiCationAction = OnCloseNotification,
                                HyperLinkAction = StartPrivate,
                                LinkText = StringResources.TranslateTimeoutPrompt_LinkText
                            };
                            break;
                        case "NO_BALANCE":
                            // An offline user is sent to login and sees no balance prompt.
                            // Otherwise StartPrivate is passed as the last argument only while the
                            // ad service is connected.
                            if (EvritraIDManager.Instance.GetUserLoginStatus() == EvritraIDLoginStatus.OFFLINE)
                            {
                                await EvritraIDManager.Instance.Login(null, _ownerViewType);
                                break;
                            }
                            if (AdvertisementManager.Instance.IsAdServiceStayConnected())
                            {
                                BalanceManager.Instance.PromptForNoBalance(ViewType.Subtitle, null, StartPrivate);
                            }
                            else
                            {
                                BalanceManager.Instance.PromptForNoBalance(ViewType.Subtitle, null, null);
                            }
                            break;
                        /* Service End*/

                        /* Connection Begin */
                        case "NETWORK_ERROR":
                            // The AutoRestart rule is shared by the network, server,
                            // connection-reset and internal-error cases. The first such error gets
                            // a restart, because the saved time starts at its default. After a
                            // restart at t=10 s, a new error at t=12 s is 12 s from the saved
                            // time, which is under 15 s, so it only hides. It still sets
                            // _isRestarting, so the error after it restarts again.
                            LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Network error");
                            IsNotificationVisible = true;
                            Notification = new NotificationInfo()
                            {
                                PreText = StringResources.NetWorkErrorMsg + StringResources.Notification_AutoRestart,
                                CloseNotifiCationAction = OnCloseNotification,
                                AutoHide = true,
                                AutoRestart = _isRestarting || (DateTimeOffset.Now - _restartDateTime) > TimeSpan.FromSeconds(15)
                            };
                            // Saved after AutoRestart is computed, so the 15 s window is measured
                            // from the previous error, not this one.
                            _restartDateTime = DateTimeOffset.Now;
                            _isRestarting = true;
                            break;
                        // Same auto-hide and auto-restart rule as a network error, with the second
                        // network message.
                        case "SERVER_ERROR":
                            LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Server error");
                            IsNotificationVisible = true;
                            Notification = new NotificationInfo()
                            {
                                PreText = StringResources.NetWorkErrorMsg2 + StringResources.Notification_AutoRestart,
                                CloseNotifiCationAction = OnCloseNotification,
                                AutoHide = true,
                                AutoRestart = _isRestarting || (DateTimeOffset.Now - _restartDateTime) > TimeSpan.FromSeconds(15)
                            };
                            _restartDateTime = DateTimeOffset.Now;
                            _isRestarting = true;
                            break;
                        case "ACCOUNT_OCCUPIED":
                            LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Multiple login");
                            IsNotificationVisible = true;
                            Notification = new NotificationInfo()
                            {
                                PreText = StringResources.Account_Occupied,
                                CloseNotifiCationAction = OnCloseNotification
                            };
                            break;
                        /* Connection End*/

                        /* others Begin */
                        case "LONGTIME_NORESULT_TRANSLATION":
                            LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Translator pause, click go on");
                            IsNotificationVisible = true;
                            Notification = new NotificationInfo()
                            {
                                PreText = StringResources.TranslateTimeoutPrompt,
                                CloseNotifiCationAction = OnCloseNotification,
                                HyperLinkAction = StartPrivate,
                                LinkText = StringResources.TranslateTimeoutPrompt_LinkText
                            };
                            break;
                        // Same auto-hide and auto-restart rule as a network error, with the
                        // connection-reset message.
                        case "CONNECTION_RESET":
                            LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Translator connection reset");
                            IsNotificationVisible = true;
                            Notification = new NotificationInfo()
                            {
                                PreText = StringResources.Service_Connection_Reset + StringResources.Notification_AutoRestart,
                                CloseNotifiCationAction = OnCloseNotification,
                                AutoHide = true,
                                AutoRestart = _isRestarting || (DateTimeOffset.Now - _restartDateTime) > TimeSpan.FromSeconds(15)
                            };
                            _restartDateTime = DateTimeOffset.Now;
                            _isRestarting = true;
                            break;
                        // Only a toast; no notification is shown, although the state was still set
                        // to Ready above.
                        case "ERR_DEVICE_UNAVAILABLE":
                            LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Translator pause, ERR_DEVICE_UNAVAILABLE");
                            break;
                        // The link runs the ChangedUsedOutputDevice hook; the notification has no
                        // PreText, only the link text.
                        case "ERR_AUDIO_OUTPUT_UNAVAILABLE":
                            LVALudp.Instance.Ludp_Translator_ToastDisplay("Translator pause, ERR_AUDIO_OUTPUT_UNAVAILABLE");
                            IsNotificationVisible = true;
                            Notification = new NotificationInfo()
                            {
                                CloseNotifiCationAction = OnCloseNotification,
                                HyperLinkAction = ChangedUsedOutputDevice,
                                LinkText = StringResources.SoundDevice_OpenPage
                            };
                            break;
                        case "ERR_AUDIO_INPUT_UNAVAILABLE":
                            LVALudp.Instance.Ludp_Translator_ToastDisplay("Translator pause, ERR_AUDIO_INPUT_UNAVAILABLE");
                            IsNotificationVisible = true;
                            Notification = new NotificationInfo()
                            {
                                CloseNotifiCationAction = OnCloseNotification,
                                LinkText = StringResources.SoundInputDevice_OpenPage
                            };
                            break;
                        /* others End */
                        case "INTERNAL_ERROR":
                            // Internal errors show no toast but follow the same auto-hide and
                            // auto-restart rule as a network error.
                            IsNotificationVisible = true;
                            Notification = new NotificationInfo()
                            {
                                PreText = StringResources.Notification_InternalError + StringResources.Notification_AutoRestart,
                                CloseNotifiCationAction = OnCloseNotification,
                                AutoHide = true,
                                AutoRestart = _isRestarting || (DateTimeOffset.Now - _restartDateTime) > TimeSpan.FromSeconds(15)
                            };
                            _restartDateTime = DateTimeOffset.Now;
                            _isRestarting = true;
                            break;
                        default:
                            // Unknown errors are ignored while the engine is starting or stopping,
                            // judged by the state held on entry, before it was set to Ready above.
                            if (stateOnEntry == SpeechEngineStateEnum.Stopping || stateOnEntry == SpeechEngineStateEnum.Begining)
                            { // to prevent multi-hint from engine 1st translate result and 2nd error information
                                Logger.Instance.Info(BaseClassName, "ProcessErrorInfor", string.Format("Retrun because this engine is {0}", stateOnEntry));
                                return;
                            }
                            else
                            {
                                LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Unknown error");
                                IsNotificationVisible = true;
                                Notification = new NotificationInfo()
                                {
                                    PreText = StringResources.Default_ErrorMessage,
                                    CloseNotifiCationAction = OnCloseNotification
                                };
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(BaseClassName, "ProcessErrorInfor", "Failed for {0}", ex.Message);
                }

                Logger.Instance.Info(BaseClassName, "ProcessErrorInfor", "End");
            }));
        }

        /// <summary>
        /// Unlike ProcessErrorInfor it runs on the caller's thread and leaves EngineStateForUser
        /// unchanged. Codes it does not list are only logged.
        /// </summary>
        protected void ProcessAlarmInformation(string errorCode)
        {
            try
            {
                Logger.Instance.Error(BaseClassName, "ProcessAlarmInformation", "Start and errorCode is {0}", errorCode);

                switch (errorCode)
                {
                    case "LONG_TIME_TRANSLATION":
                        // The engine is stopped first, and the link calls StartPrivate to resume.
                        StopPrivate();
                        LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Work long time");
                        IsNotificationVisible = true;
                        Notification = new NotificationInfo()
                        {
                            PreText = StringResources.TooLongTimePrompt,
                            CloseNotifiCationAction = OnCloseNotification,
                            HyperLinkAction = StartPrivate,
                            LinkText = StringResources.TranslateTimeoutPrompt_LinkText
                        };
                        break;
                    // The engine keeps running; the link starts a purchase through BalanceManager.
                    case "LOW_WATER_BALANCE":
                        LVALudp.Instance.Ludp_Subtitle_ToastDisplay("Balance will empty");
                        IsNotificationVisible = true;
                        Notification = new NotificationInfo()
                        {
                            CloseNotifiCationAction = OnCloseNotification,
                            HyperLinkAction= BalanceManager.Instance.StartPurchase,
                            LinkText = StringResources.ServiceExpiredReminder
                        };
                        break;
                    // Logged only; no notification is shown for this code.
                    case "LONG_GAP_TRANSLATION":
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(BaseClassName, "ProcessAlarmInformation", "Failed for {0}", ex.Message);
            }

            Logger.Instance.Info(BaseClassName, "ProcessAlarmInformation", "End");
        }

        /// <summary>
        /// True only when the item is non-null, has a non-empty SentenceId, and no item in
        /// TranscribeDataItems has that id. For example, "S7" is new until an item with "S7" is
        /// added. The check scans the whole list each time.
        /// </summary>
        protected bool IsNewSentence(TranslateItem item)
        {
            Logger.Instance.Info(BaseClassName, "IsNewSentence", "Begin");

            bool isNewSentence = false;
            // The whole list is scanned before the empty-id check, so an item with an empty id
            // still costs a full scan and then returns false.
            if (item != null && TranscribeDataItems.Where(r => r.SentenceId == item.SentenceId).FirstOrDefault() == null && !string.IsNullOrEmpty(item.SentenceId))
            {
                isNewSentence = true;
            }

            Logger.Instance.Info(BaseClassName, "IsNewSentence", string.Format("End return value is {0}", isNewSentence));

            return isNewSentence;
        }

        /// <summary>
        /// Adds and writes a sentence only the first time its id is seen, so repeated calls with
        /// the same item leave the list unchanged.
        /// </summary>
        protected void AddItemToList(TranslateItem translateItem)
        {
            Logger.Instance.Info(BaseClassName, "AddItemToList", "Begin");

            if (IsNewSentence(translateItem))
            {
                TranscribeDataItems.Add(translateItem);
                WriteItemToFile(translateItem);
            }

            // Reset even when the item was a duplicate and nothing was added.
            _dropSentenceCount = 0;

            Logger.Instance.Info(BaseClassName, "AddItemToList", "End");
        }

        /// <summary>
        /// Turns one engine event into a TranslateItem and hands it to UpdateUIText. Events are
        /// dropped unless the state is Started and both source and target text are non-empty.
        /// SequenceID must be a decimal integer string, because Int32.Parse throws otherwise and
        /// this method does not catch.
        /// </summary>
        protected void ProcessTranscribeData(EventArgs e)
        {
            Logger.Instance.Info(BaseClassName, "ProcessTranslateData", "Begin");

            // Results that arrive while starting, stopping or after an error reset to Ready are
            // ignored.
            if (this.EngineStateForUser != SpeechEngineStateEnum.Started)
            {
                return;
            }

            // Each accepted event cancels the three-second wait that an empty source queue
            // started.
            _waitingEndTimer.Stop();

            TranslateItem translateItem = null;

            // The three branches build the same item. The voice input branch is the only one that
            // leaves CurrentOffset and CurrentTime unset.
            if (e is ServiceSubtitleEventArgs)
            {
                ServiceSubtitleEventArgs subtitleEvent = e as ServiceSubtitleEventArgs;
                if (string.IsNullOrEmpty(subtitleEvent.SourceText) || string.IsNullOrEmpty(subtitleEvent.TargetText))
                {
                    Logger.Instance.Error(BaseClassName, "ProcessTranslateData", "return because the return translate value is null");
                    return;
                }

                translateItem = new TranslateItem()
                {
                    SentenceId = subtitleEvent.SentenceId,
                    SequenceID = Int32.Parse(subtitleEvent.SequenceID),
                    SourceText = subtitleEvent.SourceText,
                    TargetText = subtitleEvent.TargetText,
                    CurrentOffset = subtitleEvent.CurrentOffset,
                    CurrentTime = subtitleEvent.CurrentTime,
                    IsCompleted = subtitleEvent.IsEnd
                };
            }
            else if (e is ServiceTranslationEventArgs)
            {
                ServiceTranslationEventArgs subtitleEvent = e as ServiceTranslationEventArgs;

                if (string.IsNullOrEmpty(subtitleEvent.SourceText) || string.IsNullOrEmpty(subtitleEvent.TargetText))
                {
                    Logger.Instance.Error(BaseClassName, "ProcessTranslateData", "return because the return translate value is null");
                    return;
                }

                translateItem = new TranslateItem()
                {
                    SentenceId = subtitleEvent.SentenceId,
                    SequenceID = Int32.Parse(subtitleEvent.SequenceID),
                    SourceText = subtitleEvent.SourceText,
                    TargetText = subtitleEvent.TargetText,
                    CurrentOffset = subtitleEvent.CurrentOffset,
                    CurrentTime = subtitleEvent.CurrentTime,
                    IsCompleted = subtitleEvent.IsEnd
                };

            }
            else if (e is ServiceVoiceinputEventArgs)
            {
                ServiceVoiceinputEventArgs subtitleEvent = e as ServiceVoiceinputEventArgs;
                if (string.IsNullOrEmpty(subtitleEvent.SourceText) || string.IsNullOrEmpty(subtitleEvent.TargetText))
                {
                    Logger.Instance.Error(BaseClassName, "ProcessTranslateData", "return because the return translate value is null");
                    return;
                }

                translateItem = new TranslateItem()
                {
                    SentenceId = subtitleEvent.SentenceId,
                    SequenceID = Int32.Parse(subtitleEvent.SequenceID),
                    SourceText = subtitleEvent.SourceText,
                    TargetText = subtitleEvent.TargetText,
                    IsCompleted = subtitleEvent.IsEnd
                };
            }

            // Reached with null when e is none of the three types, so overrides must handle a null
            // item.
            UpdateUIText(translateItem);
            Logger.Instance.Info(BaseClassName, "ProcessTranslateData", "End");
        }

        /// <summary>
        /// Merges the source text first and then the target text into DisplayTranslateItem; both
        /// replace methods catch their own errors, so the outer catch logs at Info level.
        /// </summary>
        protected void ProcessTranslateItem(TranslateItem newItem)
        {
            try
            {
                lock (_lock)
                {
                    Logger.Instance.Info(BaseClassName, "ProcessTranslateItem", "Begin");

                    this.ReplaceSourceText(newItem);

                    this.ReplaceTargetText(newItem);

                    Logger.Instance.Info(BaseClassName, "ProcessTranslateItem", "End");
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Info(BaseClassName, "ProcessTranslateItem", "Failed for " + e.Message);
            }

        }

        /// <summary>
        /// Finds where the current sentence starts and replaces its text. If a "\n" is still queued
        /// in _sourceWords, the queued words after it are swapped for the new words. Otherwise the
        /// new text is compared character by character with the displayed text from the start of
        /// the last displayed line: changed characters are overwritten, extra displayed text is
        /// cut, and new text is queued. Example: "hello wor" on screen and "hello world again"
        /// received gives display "hello world" and queue ["again"].
        /// </summary>
        protected void ReplaceSourceText(TranslateItem newItem)
        {
            Logger.Instance.Info(BaseClassName, "ReplaceSourceText", "Begin");

            try
            {
                _sourceWordsJumpTimer.Stop();

                bool isFoundInWordsList = false;

                int currentSentenceStartPosition = -1;

                // A queued "\n" means the current sentence has not reached the screen yet, so its
                // words can be replaced in the queue without touching the display.
                int listIndex = _sourceWords.LastIndexOf("\n");
                if (listIndex >= 0)
                {
                    isFoundInWordsList = true;
                    currentSentenceStartPosition = listIndex;
                }
                else if (!string.IsNullOrEmpty(this.DisplayTranslateItem.SourceText))
                {
                    // Without a queued break, the sentence starts after the last displayed line
                    // break. With none it stays -1, and the +1 below turns that into 0, the start
                    // of the text.
                    currentSentenceStartPosition = this.DisplayTranslateItem.SourceText.LastIndexOf("\n");
                }

                // Turns a break index into the first index after the break. For example, a queue
                // ["a","\n","b"] gives 2, so "b" onward is replaced and "a\n" is kept.
                currentSentenceStartPosition += 1;

                if (isFoundInWordsList) // find \n in the  words list
                {
                    var receivedWords = StringToWordsList(newItem.SourceText, ConfigInstance.CurrentSourceLanguage.ID);
                    // Removes everything after the break; AddRange then queues the whole re-split
                    // sentence, so earlier partial words are replaced, not added twice.
                    _sourceWords.RemoveRange(currentSentenceStartPosition, _sourceWords.Count - currentSentenceStartPosition);
                    _sourceWords.AddRange(receivedWords);
                }
                else// can't find in the words list
                {
                    int newIndex = 0;
                    int dIndex = currentSentenceStartPosition;

                    // Runs until either the displayed text or the new text ends. dIndex walks the
                    // screen and newIndex walks the new text, so the two cursors stay in step.
                    for (; dIndex < (this.DisplayTranslateItem.SourceText == null ? 0 : this.DisplayTranslateItem.SourceText.Length) && newIndex < newItem.SourceText.Length; dIndex++, newIndex++)
                    {
                        // Only differing characters are rewritten, so text that is already correct
                        // stays as it is on screen.
                        if (this.DisplayTranslateItem.SourceText[dIndex] != newItem.SourceText[newIndex])
                        {
                            this.DisplayTranslateItem.SourceText = this.DisplayTranslateItem.SourceText.Remove(dIndex, 1);

                            this.DisplayTranslateItem.SourceText = this.DisplayTranslateItem.SourceText.Insert(dIndex, newItem.SourceText[newIndex].ToString());
                        }
                    }

                    // The new text ran out first, which includes the case where both ran out
                    // together.
                    if (newIndex == newItem.SourceText.Length) // displayed Item is larger than new Item
                    {
                        // Cuts everything after the last matched character; with equal lengths
                        // dIndex is the end, so nothing is removed.
                        this.DisplayTranslateItem.SourceText = this.DisplayTranslateItem.SourceText.Remove(dIndex, this.DisplayTranslateItem.SourceText.Length - dIndex);

                        if (!isFoundInWordsList)
                        {
                            _sourceWords.Clear();
                        }
                    }
                    else // displayed Item is smaller than new Item
                    {
                        // The part of the new text not yet on screen; it starts where the display
                        // ended.
                        var otherwords = newItem.SourceText.Substring(newIndex);

                        // For space-separated languages the partly shown word is finished at once.
                        // With "wor" shown and "ld again" left over, "ld" is appended and " again"
                        // is queued.
                        if (LanguageIsLatinSeries(ConfigInstance.CurrentSourceLanguage.ID))
                        {
                            int index = otherwords.IndexOf(' ');
                            // No space means the rest is a single word continuing the shown one,
                            // so all of it is appended and nothing is queued.
                            if (index < 0)
                            {
                                this.DisplayTranslateItem.SourceText += otherwords;
                                otherwords = "";
                            }
                            else if (index > 0)
                            {
                                // An index of 0 means the rest starts with a space, so the
                                // displayed word was already complete and the rest goes to the
                                // queue unchanged.
                                this.DisplayTranslateItem.SourceText += otherwords.Substring(0, index);
                                otherwords = otherwords.Substring(index);
                            }
                        }

                        // Replaces the queue rather than extending it, so words queued from the
                        // previous result are dropped in favour of the new text.
                        _sourceWords = StringToWordsList(otherwords.Trim(), ConfigInstance.CurrentSourceLanguage.ID);
                    }
                }

                // Keeps at most two displayed source lines by dropping the first one; "a\nb\nc"
                // becomes "b\nc". Only one line is dropped per call.
                if (this.DisplayTranslateItem.SourceText != null && this.DisplayTranslateItem.SourceText.Split('\n').Count() >= 3)
                {
                    var index = this.DisplayTranslateItem.SourceText.IndexOf('\n');
                    this.DisplayTranslateItem.SourceText = this.DisplayTranslateItem.SourceText.Substring(index + 1);
                }

                // Stopped at entry and started again here, so a tick never runs between the two
                // edits and the 30 ms interval starts again from now.
                _sourceWordsJumpTimer.Start();
            }
            catch (Exception e)
            {
                Logger.Instance.Error(BaseClassName, "ReplaceSourceText:Failed for ", e.Message);
            }

            Logger.Instance.Info(BaseClassName, "ReplaceSourceText", "End and displayed SourceText = " + this.DisplayTranslateItem.SourceText);
        }

        private void WaitingEndTimer_Tick(object sender, EventArgs e)
        {



        }

        /// <summary>
        /// Moves one queued source word onto the screen per tick. A "\n" entry is appended together
        /// with the word after it and raises OnSourceTextChanged. When the queue empties, the
        /// three-second wait starts. With an empty queue the timer stops only in Ready, so while
        /// Started it keeps ticking and waits for more words.
        /// </summary>
        protected void SourceWordsJumpTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (this._sourceWords != null && this._sourceWords.Count() > 0)
                {
                    lock (_sourceWords)
                    {
                        // A space separates words only in space-separated languages, and not at
                        // the start of a line or of empty text.
                        if (LanguageIsLatinSeries(ConfigInstance.CurrentSourceLanguage.ID) && !string.IsNullOrEmpty(this.DisplayTranslateItem.SourceText))
                        {
                            if (this.DisplayTranslateItem.SourceText.Last().ToString() != "\n")
                            {
                                this.DisplayTranslateItem.SourceText += " ";
                            }
                        }
                            
                        // The word is appended before it is checked, so a "\n" entry is also
                        // followed by a space on the next tick only when the display does not end
                        // with "\n".
                        this.DisplayTranslateItem.SourceText += _sourceWords[0];

                        // A break and its following word are shown in the same tick, so a new line
                        // never appears empty.
                        if (_sourceWords[0] == "\n")
                        {
                            _sourceWords.RemoveAt(0);
                            if (_sourceWords.Count > 0)
                            {
                                this.DisplayTranslateItem.SourceText += _sourceWords[0];
                                _sourceWords.RemoveAt(0);
                            }

                            OnSourceTextChanged?.Invoke();
                        }
                        else
                        {
                            _sourceWords.RemoveAt(0);
                        }

                        // Starts the three-second wait as soon as the last queued word is shown;
                        // ProcessTranscribeData stops it again on the next event.
                        if(_sourceWords.Count <= 0)
                        {
                            _waitingEndTimer.Start();
                        }
                    }
                }
                else
                {
                    // While Started, an empty queue keeps the timer running so words queued later
                    // are shown without restarting it.
                    if (this.EngineStateForUser == SpeechEngineStateEnum.Ready)
                    {
                        _sourceWordsJumpTimer.Stop();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(BaseClassName, "SourceWordsJumpTimer_Tick", "Failed for " + ex.Message);
            }
        }

        /// <summary>
        /// Updates the target text only up to the point IsReceivedNewPunctuation treats as settled.
        /// The current sentence start comes from CheckCurrentSentenceStartPosition. If the start is
        /// in the queue the queued words are replaced; otherwise the displayed text is edited. When
        /// no cut point is found this call changes no text, but the timer is still restarted and
        /// old lines are still trimmed.
        /// </summary>
        private void ReplaceTargetText(TranslateItem newItem)
        {
            try
            {
                Logger.Instance.Info(BaseClassName, "UpdateTargetTextOnWordsInterval", "Begin and newSentenceid=" + newItem.SentenceId + "\ncurrent item sentenceid=" + this.CurrentTranscribeItem.SentenceId);

                _targetWordsJumpTimer.Stop();

                // Created here on first use, because the counting and replacing below read its
                // Count.
                if (this._targetWords == null)
                {
                    this._targetWords = new List<string>();
                }

                (bool, int) existsInWordsList = CheckCurrentSentenceStartPosition();
                bool isStartInWordsList = existsInWordsList.Item1;
                int currentSentenceStartPosition = existsInWordsList.Item2;

                // Item1 says whether to update at all; Item2 is the last character index of the
                // new target text to use, inclusive.
                Tuple<bool, int> isReceivedPunctuation = IsReceivedNewPunctuation(newItem, isStartInWordsList, currentSentenceStartPosition);

                bool isReceivedNewPunctuation = isReceivedPunctuation.Item1;
                int punctuationIndex = isReceivedPunctuation.Item2;

                if (isReceivedNewPunctuation)
                {
                    if (isStartInWordsList)
                    {
                        ReplaceTargetWordsList(newItem, punctuationIndex, currentSentenceStartPosition);
                    }
                    else
                    {
                        ReplaceDisplayedTargetText(newItem, punctuationIndex, currentSentenceStartPosition);
                    }
                }

                // Restarted even when nothing was replaced, so words queued earlier keep flowing.
                _targetWordsJumpTimer.Start();

                // Trimming runs after every result, keeping the display to its last lines.
                this.ClearTargetTextOld4Sentence();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(BaseClassName, "UpdateTargetTextOnWordsInterval", "Failed for " + ex.Message);
            }

        }

        /// <summary>
        /// Replaces the queued target words from currentItemStartIndex onward with the words of the
        /// new text up to and including the cut index. For example, queue ["a","\n","b","c"] with
        /// start 2 and received "b c d," becomes ["a","\n","b","c","d,"].
        /// </summary>
        private void ReplaceTargetWordsList(TranslateItem newItem, int punctuationIndex, int currentItemStartIndex)
        {
            try
            {
                lock (this._targetWords)
                {
                    Logger.Instance.Info(BaseClassName, "ReplaceTargetWordsList", string.Format("CurrentItemStartIndex={0} this._targetWords.Count={1}", currentItemStartIndex, this._targetWords.Count));

                    // Substring(0, cut + 1) keeps the punctuation character itself; text after it
                    // waits for a later result.
                    List<string> receivedWords = StringToWordsList(newItem.TargetText.Substring(0, (punctuationIndex + 1)), ConfigInstance.CurrentTargetLanguage.ID);

                    // A start index at or past the end of the queue removes nothing, and the new
                    // words are just appended.
                    if ((this._targetWords.Count - currentItemStartIndex) > 0)
                    {
                        this._targetWords.RemoveRange(currentItemStartIndex, this._targetWords.Count - currentItemStartIndex);
                    }

                    this._targetWords.AddRange(receivedWords);

                    Logger.Instance.Info(BaseClassName, "ReplaceTargetWordsList", "End");
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(BaseClassName, "ReplaceTargetWordsList", "Failed for " + e.Message);
            }
        }

        /// <summary>
        /// Edits the displayed target text of the current sentence up to the cut index, in the same
        /// way ReplaceSourceText does. If the display runs out first, the partial word is finished
        /// and the rest up to the cut is queued. If the cut comes first, the display is cut there
        /// and the queue is cleared. Example: "Good morn" on screen, "Good morning, everyone"
        /// received, cut 12 gives "Good morning," and an empty queue.
        /// </summary>
        private void ReplaceDisplayedTargetText(TranslateItem newItem, int punctuationIndex, int currentItemStartIndex)
        {
            try
            {
                Logger.Instance.Info(BaseClassName, "ReplaceDisplayedTargetText", string.Format("Begin and punctuationIndex={0}, currentItemStartIndex={1}", punctuationIndex, currentItemStartIndex));
                // i is the displayed length; the loop below walks the display from the sentence
                // start.
                int i = string.IsNullOrEmpty(this.DisplayTranslateItem.TargetText) ? 0 : this.DisplayTranslateItem.TargetText.Length;
                int currentDisplayedIndex = currentItemStartIndex;

                int j = 0;
                // Only characters up to the cut index, the punctuation, are compared. Text after
                // the punctuation is held back until a later result confirms it.
                for (; currentDisplayedIndex < i && j <= punctuationIndex; currentDisplayedIndex++, j++)
                {
                    // Differing characters are overwritten in place, so only the changed letters
                    // differ from the previous display.
                    if (this.DisplayTranslateItem.TargetText[currentDisplayedIndex] != newItem.TargetText[j])
                    {
                        this.DisplayTranslateItem.TargetText = this.DisplayTranslateItem.TargetText.Remove(currentDisplayedIndex, 1);

                        this.DisplayTranslateItem.TargetText = this.DisplayTranslateItem.TargetText.Insert(currentDisplayedIndex, newItem.TargetText[j].ToString());
                    }
                }

                // The display ran out before or at the cut, so the new text may still have unshown
                // characters up to the cut.
                if (currentDisplayedIndex == i) // displayed Item is smaller than new Item
                {
                    Logger.Instance.Info(BaseClassName, "ReplaceDisplayedTargetText", string.Format("i=={0} and this._words.count={1}, j={2}, newItem.TargetText.Length={3}", i, _targetWords?.Count, j, newItem.TargetText.Length));
                    // j past the cut means the display already reached it, so nothing is added.
                    if (j <= punctuationIndex)
                    {
                        // Finishes the partly shown word at once. If the leftover up to the cut
                        // has no space, all of it is appended, as "ing," in the example above.
                        if (!string.IsNullOrWhiteSpace(newItem.TargetText[j].ToString()) && LanguageIsLatinSeries(ConfigInstance.CurrentTargetLanguage.ID))
                        {
                            // ss covers the new text from j to the cut, inclusive.
                            var ss = newItem.TargetText.Substring(j, punctuationIndex - j + 1);
                            int index = ss.IndexOf(' ');
                            if (index < 0)
                            {
                                this.DisplayTranslateItem.TargetText += ss;
                                j += ss.Length;
                            }
                            else
                            {
                                this.DisplayTranslateItem.TargetText += newItem.TargetText.Substring(j, index);
                                j += index;
                            }
                        }
                    }

                    // Stays empty when the leftover was fully appended above, so the queue becomes
                    // empty.
                    var otherWords = new List<string>();
                    if (j <= punctuationIndex)
                    {
                        otherWords = StringToWordsList(newItem.TargetText.Substring(j, punctuationIndex - j + 1).Trim(), ConfigInstance.CurrentTargetLanguage.ID);
                    }

                    // Replaces the queue object itself; words queued from the previous result are
                    // dropped.
                    _targetWords = otherWords;
                }
                else // displayed Item is larger than new Item
                {
                    Logger.Instance.Info(BaseClassName, "ReplaceDisplayedTargetText", "the dispaly text is larger than new item target text.");

                    // The cut came before the end of the display, so text shown past it, from an
                    // earlier longer guess, is removed.
                    this.DisplayTranslateItem.TargetText = this.DisplayTranslateItem.TargetText.Remove(currentDisplayedIndex, this.DisplayTranslateItem.TargetText.Length - currentDisplayedIndex);

                    lock (_targetWords)
                    {
                        if (_targetWords.Count > 0)
                        {
                            _targetWords.Clear();
                        }
                    }
                }

                Logger.Instance.Info(BaseClassName, "ReplaceDisplayedTargetText", "End and DisplayTargetText is \n" + this.DisplayTranslateItem.TargetText);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(BaseClassName, "ReplaceDisplayedTargetText", "Error for " + e.Message);
            }
        }

        /// <summary>
        /// Appends queued target words, _jumpTargetWordsCount per tick. A "\n" entry is appended
        /// only together with the word after it, so a break alone at the end of the queue waits.
        /// The timer stops itself only when the queue empties while the state is Ready.
        /// </summary>
        private void TargetWordJumpTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (this._targetWords != null && this._targetWords.Count() > 0)
                {
                    lock (_targetWords)
                    {
                        //dynamic jump target word by word count because some times .net can't handle so many timer data
                        if (_targetWords.Count >= 25)
                        {
                            // For example, 24 queued words give 1 per tick, 25 give 2, and 60 give
                            // 60/25+1 = 3.
                            _jumpTargetWordsCount = _targetWords.Count / 25 + 1;
                        }
                        else
                        {
                            _jumpTargetWordsCount = 1;
                        }

                        for (int i = 0; i < _jumpTargetWordsCount; i++)
                        {
                            // The space goes in only when this tick appends a word: a line break
                            // that waits alone for its next word appends nothing.
                            if (LanguageIsLatinSeries(ConfigInstance.CurrentTargetLanguage.ID) && !string.IsNullOrEmpty(this.DisplayTranslateItem.TargetText)
                                && (_targetWords[0] != "\n" || _targetWords.Count > 1))
                            {
                                if (this.DisplayTranslateItem.TargetText.Last().ToString() != "\n")
                                {
                                    this.DisplayTranslateItem.TargetText += " ";
                                }
                            }

                            // A break alone at the end of the queue is left in place, so later
                            // ticks append nothing until its next word arrives.
                            if (_targetWords[0] == "\n")
                            {
                                if (_targetWords.Count>1)
                                {
                                    this.DisplayTranslateItem.TargetText += _targetWords[0];
                                    _targetWords.RemoveAt(0);
                                    if (_targetWords.Count > 0)
                                    {
                                        this.DisplayTranslateItem.TargetText += _targetWords[0];
                                        _targetWords.RemoveAt(0);
                                    }

                                    OnTargetTextChanged?.Invoke();
                                }
                            }
                            else
                            {
                                this.DisplayTranslateItem.TargetText += _targetWords[0];
                                _targetWords.RemoveAt(0);
                            }

                            // While Started the loop keeps going after the queue empties, so the
                            // timer keeps running for later words.
                            if (_targetWords.Count == 0 && this.EngineStateForUser==SpeechEngineStateEnum.Ready)
                            {
                                _targetWordsJumpTimer.Stop();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(BaseClassName, "TargetWordJumpTimer_Tick", "Failed for " + ex.Message);
            }
        }

        /// <summary>
        /// When the displayed target text has four or more lines, it keeps only the last two.
        /// Example: "a\nbb\nccc\ndd" has 4 lines; the kept length is 3+2+1 = 6, so the text becomes
        /// "ccc\ndd".
        /// </summary>
        private void ClearTargetTextOld4Sentence()
        {
            try
            {
                Logger.Instance.Info(BaseClassName, "ClearTargetTextOld4Sentence", "Begin");

                if (!string.IsNullOrEmpty(this.DisplayTranslateItem.TargetText))
                {
                    var displayedItems = this.DisplayTranslateItem.TargetText.Split('\n');
                    int count = displayedItems.Count();

                    // Three lines are left alone, so up to three lines can be shown between trims.
                    if (count >= 4)
                    {
                        int index = 0;
                        // Adds the lengths of the last two lines; the separator between them is
                        // counted by the increment below.
                        for (int i = count - 1; i >= (count - 2); i--)
                        {
                            index += displayedItems[i].Length;
                        }

                        index++;
                        Logger.Instance.Info(BaseClassName, "ClearTargetTextOld4Sentence", string.Format("the target text items count is {0}", count));

                        // Text whose first character is a line break is not trimmed.
                        if (this.DisplayTranslateItem.TargetText.IndexOf("\n") > 0)
                        {
                            this.DisplayTranslateItem.TargetText = this.DisplayTranslateItem.TargetText.Substring(this.DisplayTranslateItem.TargetText.Length - index);
                        }
                    }
                }

                Logger.Instance.Info(BaseClassName, "ClearTargetTextOld4Sentence", "End");
            }
            catch (Exception e)
            {
                Logger.Instance.Error(BaseClassName, "ClearTargetTextOld4Sentence", "Failed for " + e.Message);
            }
        }

        /// <summary>
        /// Decides how much of the new target text is settled enough to show, as (update, last
        /// character index). A finished item or an empty display takes the whole text. Otherwise
        /// the words already shown or queued for this sentence count as stable. The cut comes at
        /// the first new word ending in punctuation found at position 5 or more among the new
        /// words. Without such a word, more than 10 new words take the whole text. In every other
        /// case it returns (false, -1) and nothing is updated.
        /// </summary>
        private Tuple<bool, int> IsReceivedNewPunctuation(TranslateItem newItem, bool isStartInWordsList, int currentSentenceStartPosition)
        {
            Logger.Instance.Info(BaseClassName, "IsReceivedNewPunctuation", string.Format("Begin and isStartInWordsList={0}, currentSentenceStartPosition={1} ", isStartInWordsList, currentSentenceStartPosition));
            Logger.Instance.Info(BaseClassName, "IsReceivedNewPunctuation", "targettext=" + DisplayTranslateItem.TargetText);

            // Default: no update. It is kept when the new text has no more words than the stable
            // count.
            Tuple<bool, int> result = new Tuple<bool, int>(false, -1);
           
            // A completed item always replaces the sentence in full, and an empty display has
            // nothing to protect.
            if (newItem.IsCompleted || string.IsNullOrEmpty(this.DisplayTranslateItem.TargetText))
            {
                Logger.Instance.Info(BaseClassName, "IsReceivedNewPunctuation", "targettext=" + DisplayTranslateItem.TargetText);

                result = new Tuple<bool, int>(true, newItem.TargetText.Length - 1);
            }

            else
            {
                int currentDisplayedItemWordsCount = 0;//stable
                int newItemTotalWordsCount = 0;//received

                // The whole new target text as words; the stable count below is the number of
                // leading words treated as already handled.
                var newItemToLists = StringToWordsList(newItem.TargetText, ConfigInstance.CurrentTargetLanguage.ID);

                if (!isStartInWordsList) // find \n failed in the  words list
                {
                    // Displayed text from the current sentence start; with the base hook that is
                    // the whole displayed target text.
                    var currentDisplayOnlyItem = this.DisplayTranslateItem.TargetText.Substring(currentSentenceStartPosition);
                    // Words on screen for this sentence plus every queued target word; both count
                    // as already handled.
                    currentDisplayedItemWordsCount = StringToWordsList(currentDisplayOnlyItem, ConfigInstance.CurrentTargetLanguage.ID).Count() + this._targetWords.Count();

                    newItemTotalWordsCount = newItemToLists.Count();

                    Logger.Instance.Info(BaseClassName, "IsReceivedNewPunctuation", string.Format("stableWordsCont={0} and receivedWordsCount={1}", currentDisplayedItemWordsCount, newItemTotalWordsCount));

                }
                else
                {
                    // FindLastIndex gives -1 when the queue holds no break, so every queued word
                    // then counts as stable.
                    int index = this._targetWords.FindLastIndex(s => s.Equals("\n"));
                    // When the current sentence starts in the queue, the stable count is the words
                    // queued after the last line break, which itself is not counted.
                    currentDisplayedItemWordsCount = this._targetWords.Count() - index - 1;
                    newItemTotalWordsCount = newItemToLists.Count();

                    Logger.Instance.Info(BaseClassName, "IsReceivedNewPunctuation", string.Format("stableWordsCont={0} and receivedWordsCount={1}", currentDisplayedItemWordsCount, newItemTotalWordsCount));
                }


                // Only new words past the stable count can bring new punctuation.
                if (newItemTotalWordsCount > currentDisplayedItemWordsCount)
                {
                    bool isGotNewPunctuation = false;
                    // Walks only the new words, in order, and stops at the first punctuation word
                    // that passes the position check.
                    foreach (var word in newItemToLists.Skip(currentDisplayedItemWordsCount))
                    {
                        if (IsLastCharIsPunctuation(word))
                        {
                            // The index is the last equal word among the new words. A repeated
                            // word such as "yes," resolves to its last occurrence, which can lie
                            // after the word being checked.
                            int index = newItemToLists.Skip(currentDisplayedItemWordsCount).ToList().LastIndexOf(word); // must be last punctuation index

                            Logger.Instance.Info(BaseClassName, "IsReceivedNewPunctuation", string.Format("word index is {0}", index));

                            // The punctuation word must have at least five new words before it.
                            // With a stable count of 3 and 12 words in total, a "," at new
                            // position 2 is skipped, and a "." at new position 6 cuts at overall
                            // word 9.
                            if (index >= 5) // received new punctuation
                            { 
                                // The two branches turn the word index into a character index
                                // differently, because words are split differently for the two
                                // kinds of language.
                                if (LanguageIsLatinSeries(ConfigInstance.CurrentTargetLanguage.ID))
                                {
                                    // For space-separated languages the word index is turned into
                                    // a character index by adding each word's length plus one
                                    // separator. With words "Hi" and "there," at index 1 the
                                    // position is 3+7=10, and 10-2 gives 8, the index of the
                                    // comma (the last separator is not in the text).
                                    int position = 0;
                                    for (int i = 0; i <= (index + currentDisplayedItemWordsCount); i++)
                                    {
                                        position += newItemToLists[i].Length;
                                        position++;
                                    }

                                    result = new Tuple<bool, int>(true, position - 2);
                                }
                                else
                                {
                                    // Without spaces each word is one character, so the word index
                                    // plus the stable count is already the character index.
                                    result = new Tuple<bool, int>(true, index + currentDisplayedItemWordsCount);
                                }

                                isGotNewPunctuation = true;

                                break;
                            }
                        }

                    }


                    // Shows a long run of unpunctuated words anyway: with stable 2 and 13
                    // received, 11 new words pass the check and the whole text is used.
                    if (!isGotNewPunctuation && (newItemTotalWordsCount - currentDisplayedItemWordsCount) > 10)
                    {
                        Logger.Instance.Info(BaseClassName, "IsReceivedNewPunctuation", "the receive count more than stablecount 8");

                        result = new Tuple<bool, int>(true, newItem.TargetText.Length - 1);
                    }
                }

            }

            Logger.Instance.Info(BaseClassName, "IsReceivedNewPunctuation", string.Format("result is ({0}, {1})", result.Item1, result.Item2));

            return result;
        }

        /// <summary>
        /// Compares case-insensitively against three IDs. Every other ID, including unknown ones,
        /// counts as space-separated. A null ID throws.
        /// </summary>
        protected bool LanguageIsLatinSeries(string languageID)
        {
            return languageID.ToLower() != "ja-jp" && languageID.ToLower() != "chinese" && languageID.ToLower() != "zh-hant";
        }

        /// <summary>
        /// Splits text into display units: one character per entry for the three IDs that
        /// LanguageIsLatinSeries rejects, and pieces between single spaces for all others.
        /// Splitting on spaces keeps empty pieces, so "a  b" gives ["a","","b"], and empty text
        /// gives one empty entry.
        /// </summary>
        protected List<string> StringToWordsList(string text, string languageID)
        {
            Logger.Instance.Info(BaseClassName, "StringToWordsList", "Begin and text = " + text);

            List<string> words = null;

            try
            {
                switch (languageID.ToLower())
                {
                    case "ja-jp":
                    case "chinese":
                    case "zh-hant":
                        // Each character becomes its own entry, so word counts and character
                        // indexes match for these languages.
                        words = text.Select(c => c.ToString()).ToList();
                        break;
                    case "english":
                    case "fr-fr":
                    case "it-it":
                    case "ru-ru":
                    case "ar-eg":
                    case "hi-in":
                    case "pt-pt":
                    case "de-de":
                    case "ko-kr":
                    default:
                        // The listed IDs only lead to the default, so any ID not in the group
                        // above is split on spaces.
                        words = text.Split(' ').ToList<string>();
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(BaseClassName, "StringToWordsList", "Failed for " + e.Message);
            }

            Logger.Instance.Info(BaseClassName, "StringToWordsList", string.Format("ends and words count = {0}", words.Count));

            return words;
        }

        /// <summary>
        /// Only the last character is checked: "Hello," and "是。" count, "(x)" does not because ')'
        /// is not in the table, and an empty or null word gives false.
        /// </summary>
        protected bool IsLastCharIsPunctuation(string word)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(word))
            {
                char lastchar = word.ToLower().Last();
                if (this.punctuationTable.Contains(lastchar))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Accepts an item for the current sentence only when its SequenceID is higher than the
        /// current one; equal or lower ones are stale. An item for another sentence is rejected if
        /// that sentence is already listed, or if the current sentence is still open. In the open
        /// case the drop is counted, and a completed item is kept for ProcessSkipItem. Any
        /// exception also gives false.
        /// </summary>
        protected bool IsSentenceValid(TranslateItem translateItem)
        {
            bool isValid = true;
            try
            {
                Logger.Instance.Info(BaseClassName, "IsSentenceValid", "Begin");

                // For example, with current "S1" at sequence 4, an "S1" item with sequence 4 is
                // rejected and one with sequence 5 is accepted.
                if (translateItem.SentenceId == this.CurrentTranscribeItem.SentenceId)
                {
                    if (this.CurrentTranscribeItem.SequenceID >= translateItem.SequenceID)
                    {
                        Logger.Instance.Error(BaseClassName, "IsSentenceValid", string.Format("Return new item sequenceid = {0} is less than old item sequenceid = {1}", translateItem.SequenceID, this.CurrentTranscribeItem.SequenceID));

                        isValid = false;
                    }
                }
                else
                {
                    if (this.IsNewSentence(translateItem))
                    {
                        // A new sentence is accepted only after the current one is completed, so
                        // sentences are taken one at a time.
                        if (!this.CurrentTranscribeItem.IsCompleted)
                        {
                            Logger.Instance.Info(BaseClassName, "IsSentenceValid", "The sentenceid is different and the current is not finish");

                            this._dropSentenceCount++;
                            isValid = false;

                            // Only finished items are kept; unfinished ones for the other sentence
                            // are dropped because a later result will replace them.
                            if (translateItem.IsCompleted)
                            {
                                this._finishedSentencesOfWaitingToAdd.Add(translateItem);
                            }
                        }
                    }
                    else
                    {
                        // A sentence already in TranscribeDataItems is never shown again.
                        Logger.Instance.Error(BaseClassName, "IsSentenceValid", "Received item that has been in the list.");

                        isValid = false;
                    }

                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(BaseClassName, "IsSentenceValid", "Failed for " + e.Message);

                isValid = false;
            }

            Logger.Instance.Info(BaseClassName, "IsSentenceValid", string.Format("End and result is {0}", isValid));

            return isValid;
        }

        /// <summary>
        /// Adds each waiting item through AddItemToList, which skips ids already listed and writes
        /// each new one to file. The list itself is not emptied here.
        /// </summary>
        protected void AddWaitingItemsToTranslateList()
        {
            Logger.Instance.Info(BaseClassName, "ProcessWaitingItems", string.Format("Begin and _finishedSentencesOfWaitingToAdd.Count = {0}", _finishedSentencesOfWaitingToAdd.Count));
            if (_finishedSentencesOfWaitingToAdd != null && _finishedSentencesOfWaitingToAdd.Count > 0)
            {
                foreach (var waitingItem in _finishedSentencesOfWaitingToAdd)
                {
                    this.AddItemToList(waitingItem);
                }

            }
            Logger.Instance.Info(BaseClassName, "ProcessWaitingItems", "End");
        }

        /// <summary>
        /// Order matters: each waiting item is first merged into the display, then added to the
        /// list, and only then is the waiting list cleared. Because AddItemToList resets
        /// _dropSentenceCount, the final log shows 0 whenever an item was waiting.
        /// </summary>
        protected void ProcessSkipItem()
        {
            Logger.Instance.Info(BaseClassName, "ProcessSkipItem", "Begin");
            
            // Each item is merged in arrival order, so the display ends with the text of the last
            // waiting sentence.
            foreach (var item in this._finishedSentencesOfWaitingToAdd)
            {
                this.ProcessTranslateItem(item);
            }

            AddWaitingItemsToTranslateList();

            // Cleared after adding, so the same items are not replayed by the next call.
            _finishedSentencesOfWaitingToAdd.Clear();

            Logger.Instance.Info(BaseClassName, "ProcessSkipItem", string.Format("End and _dropSentenceCount = {0}", _dropSentenceCount));
        }
    }
}
