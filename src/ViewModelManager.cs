/*
 * Lazily created singleton that connects the WPF views to the voice back end. Initial wires
 * engine, channel, activation, account and system callbacks, and UnInitial removes most of them.
 * Engine messages enter through Instance_EngineEvent and are dispatched by type and command into
 * view changes, panel content, wake-ups and skill actions. Outgoing requests become ClientMessage
 * objects sent to VoiceEngineController or over ChannelClient. The UI is reached only through
 * delegate fields and MainWindowEvent. IsVSIAvailable, the microphone and update flags together
 * pick the tray icon, and a VSI status change releases one-shot handlers queued by hot keys and
 * command-line arguments. CreateViewModelInstances must run before Initial.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Evritra.Voice.ActionEngine;
using Evritra.Voice.ActionEngine.WindowManagement;
using Evritra.Voice.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Evritra.Voice.Common.Logging;
using Evritra.Voice.Ad;
using Evritra.Voice.VoiceEngine;
using System.Diagnostics;
using Evritra.Voice.VoiceSpeechService;
using Evritra.Voice.VoiceClientModule;
using Evritra.Voice.ActionEngine.DesktopSettings;
using MvaActivation.Win32;
using Evritra.Voice.VoiceEngine.Data;
using Microsoft.Win32;
using Evritra.Voice.Common.LUDP;
using Evritra.Voice.DataModels;
using Evritra.Voice.DataModels.Command;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Evritra.Voice.Common.MediaCard;
using Evritra.Voice.DataModels.VoiceInput;
using Evritra.Voice.ActionEngine.CustomCommands;
using Evritra.Voice.Message;
using Evritra.Voice.VoiceViewModel.EvritraID;
using Evritra.Voice.VoiceEngine.Setting;
using Evritra.Voice.Ad.SSO;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.Localization.PresenterDisplay;
using Evritra.Voice.DataModels.FDN;
using Evritra.Voice.ActionEngine.Applications;
using Evritra.Voice.VoiceViewModel.ViewModel.Translator;
using Evritra.Voice.VoiceViewModel.ViewModel.Subtitle;
using Evritra.Voice.VoiceViewModel.ViewModel.VoiceInput;
using Evritra.Voice.VoiceViewModel.ViewModel.Setting;
using Evritra.Voice.VoiceViewModel.ViewModel.AudioTranslation;
using Evritra.Voice.VoiceViewModel.ViewModel.common;
using Evritra.Voice.VoiceViewModel.Util;
using Evritra.Voice.VoiceViewModel.ViewModel;
using Evritra.Voice.VoiceViewModel.TouchKeyBoard;
using Evritra.Voice.VoiceViewModel.Model;
using System.Diagnostics.Eventing.Reader;

namespace Evritra.Voice.VoiceViewModel
{
    /// <summary>
    /// Only one instance exists: the constructor is private and Instance creates the object on
    /// first access.
    /// </summary>
    public  class ViewModelManager
    {
        /// <summary>
        /// Backing field for the singleton; read without the lock on the fast path and assigned
        /// only while _sLock is held.
        /// </summary>
        private static ViewModelManager _instance;

        public static ViewModelManager Instance
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the object exists,
                // and the inner test stops two threads that both passed the outer test from each
                // constructing an instance.
                if (_instance == null)
                {
                    lock (_sLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ViewModelManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private readonly object _lock = new object();
        /// <summary>
        /// Interval in milliseconds of the OOBE reminder timer, loaded by WriteAndReadOOBEConf; 0
        /// means not configured and is replaced there by one hour.
        /// </summary>
        private int OOBE_TimeValue = 0;
        /// <summary>
        /// Number of OOBE reminder timer firings, persisted as setting/CurrentTime so it
        /// accumulates across runs and is compared with the entries of OOBE_IntervalCheck.
        /// </summary>
        private int OOBE_CurrentTime = 0;

        /// <summary>
        /// Created only when voice is disabled and the OOBE window was not shown at startup; set to
        /// null after the firing that requests the reminder dialog.
        /// </summary>
        private System.Timers.Timer _OOBEStartTimer;
        /// <summary>
        /// Maps the service name of a V1 operation message to the ServiceType the panel renders.
        /// Several names share a type, e.g. "idiom" and "feedback" both map to DIALOG. Lookups are
        /// case-sensitive, and ProcessOperationByCommandName uses NONE for any name not listed.
        /// </summary>
        private Dictionary<string, ServiceType> _strServerTypeMap = new Dictionary<string, ServiceType>()
        {
            {"idiom", ServiceType.DIALOG},
            {"dialog", ServiceType.DIALOG},
            {"common", ServiceType.COMMON},
            {"none", ServiceType.NONE},
            {"weather", ServiceType.WEATHER},
            {"wiki", ServiceType.WIKI},
            {"help", ServiceType.HELP},
            {"musickugou", ServiceType.MUSICKUGOU},
            {"feedback", ServiceType.DIALOG},
            {"translation", ServiceType.TRANSLATION},
            {"voiceinput", ServiceType.VOICEINPUT},
            {"urldialog", ServiceType.URLDIALOG},
            {"helpurldialog", ServiceType.HELPURLDIALOG},
            {"locallinkdialog", ServiceType.LOCALLINKDIALOG }
        };

        /// <summary>
        /// Location code to display name for each endpoint in the cloud configuration.
        /// QueryProductComponent clears and refills it, so it stays empty for a non-CN endpoint or
        /// a failed download; InitialVSIEngine copies it into
        /// VoicePropertyManager.ProductLanguages.
        /// </summary>
        private Dictionary<string, string> _serverEndpoints = new Dictionary<string, string>();

        /// <summary>
        /// Comma-separated firing counts at which the OOBE reminder appears, defaulting to
        /// "2,4,7,14,30". Entries are compared as exact strings after Split, so an entry written as
        /// " 4" would not match a count of 4.
        /// </summary>
        private string OOBE_IntervalCheck = string.Empty;

        /// <summary>
        /// Starts with type None, so neither the software nor the hardware hot-key path acts until
        /// a hot key of the matching type is assigned.
        /// </summary>
        public HotKeyData HotKey { get; set; } = new HotKeyData() { Type = HotKeyType.None, Name= string.Empty };

        public bool IsUserInputText = false;

        /// <summary>
        /// True once OOBE has been completed; read at startup from the profile key "enable_0303175"
        /// and set by UpdateOOBEInfo. While it is false, most entry points show the OOBE window
        /// instead of acting.
        /// </summary>
        public bool IsVoiceEnabled { get; private set; }
        public string ProductLanguage { get; private set; }
        public string ProductEndpoint { get; private set; }
        /// <summary>
        /// Server environment from the registry value "cuiserver", falling back to ServerTypes.prd
        /// when it is missing or blank; handed to the ad manager, CuiRequestAgent and the engine.
        /// </summary>
        public string ServerType { get; private set; }
        public bool GetBalanceFailed { get; private set; }
        /// <summary>
        /// The four feature flags start true and InitialVSIEngine sets them true again; they gate
        /// the Activate methods and the fallback choice of the voice-key action.
        /// </summary>
        public bool CognitiveEnabled { get; private set; }
        public bool TranslationEnabled { get; private set; }
        public bool VoiceInputEnabled { get; private set; }
        public bool SubtitleEnabled { get; private set; }

        /// <summary>
        /// Guards Initial against running twice; UnInitial clears it so Initial can run again.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// These view models are created by CreateViewModelInstances, and most members here
        /// dereference them without a null check, so that call must come first.
        /// </summary>
        public VoicePanelWindowViewModel VoicePanelWindowViewModelInstance;

        public TranslateViewModel TranslateViewModelInstance;

        public SubtitleViewModel SubtitleViewModelInstance;

        public VoiceInputViewModel VoiceInputViewModelInstance;

        public SettingViewModel SettingViewModelInstance;

        public AudioTranslationViewModel AudioTranslationViewModel;

        public OOBEViewModel OOBEViewModelInstance;

        /// <summary>
        /// One context object reused for every context update; UpdateCognitionContextToService
        /// refreshes its user-experience settings before each send.
        /// </summary>
        private readonly CognitionContext cognitionContext = new CognitionContext();

        /// <summary>
        /// Tri-state VSI availability that starts null; every check in this class treats null the
        /// same as false.
        /// </summary>
        private bool? _isVSIAvailable;

        /// <summary>
        /// Held by ParseCommandLineArg so two command-line arguments are never processed at the
        /// same time.
        /// </summary>
        private readonly object _commandLine_Mutex = new object();

        public bool? IsVSIAvailable
        {
            get
            {
                return _isVSIAvailable;
            }
            // Every assignment recomputes the tray icon, and only a true value pushes the
            // cognition context to the service; null or false sends nothing. VSIStatusChangedEvent
            // is not raised here, UpdateVSIStatusCheckAuthTokenOnly raises it after assigning.
            set
            {
                _isVSIAvailable = value;
                SyncNotifyIcon(_isVSIAvailable, this.IsMicrophoneOn, this.HasNewUpdatePackage);

                if (_isVSIAvailable.HasValue)
                {
                    if (_isVSIAvailable.Value)
                    {
                        UpdateCognitionContextToService("IsVSIAvailable");
                    }
                }

            }
        }

        #region MVA

        /// <summary>
        /// Set by the voice_session_active and voice_session_deactive control events; while a
        /// session is active, wake-word activation is stopped.
        /// </summary>
        public bool IsVoiceSessionActive = false;

        #endregion

        #region event

        /// <summary>
        /// Delegates supplied by the window layer: ChangeViewEvent opens or moves a view,
        /// CloseViewEvent closes one and ShowMessageDialogEvent shows a dialog or toast and returns
        /// its result. With no subscriber, the requests that use them have no visible effect.
        /// </summary>
        public Action<ChangeViewEventArgs> ChangeViewEvent;

        public Action<CloseViewEventArgs> CloseViewEvent;

        public Func<ChangeViewEventArgs, bool?> ShowMessageDialogEvent;

        /// <summary>
        /// Consulted by CheckFeaturesBeforeExit; with no handler, exit is allowed.
        /// </summary>
        public Func<bool> CheckFeaturesBeforeExitEvent;

        /// <summary>
        /// Carries tray, OOBE, update, hot-key and other shell requests to the main window,
        /// distinguished by MainWindowEventType.
        /// </summary>
        public event EventHandler<MainWindowEventArgs> MainWindowEvent;

        public Action<HintRowItem> WindowHintEvent;

        /// <summary>
        /// Raised by the IsMicrophoneOn setter, and only while IsVSIAvailable is true.
        /// </summary>
        public Action<bool> MicrophoneStatusChanged;

        /// <summary>
        /// Raised with the new availability by UpdateVSIStatusCheckAuthTokenOnly. The
        /// HandleVoiceKeyEvent_*, HandleCommandLineArg_* and HandleAiChipEvent_Cognition handlers
        /// attach to it to run a request that arrived before VSI was available.
        /// </summary>
        public Action<bool> VSIStatusChangedEvent;
        #endregion
        /// <summary>
        /// Assumed on until Initial reads the real state from AudioDevices.
        /// </summary>
        private bool _isMicrophoneOn = true;

        public bool IsMicrophoneOn
        {
            get
            {
                return _isMicrophoneOn;
            }
            // Assigned from Initial and OnSystemValueChanged. A mute change before VSI is
            // available updates the icon but raises no MicrophoneStatusChanged; the icon is
            // refreshed in every case.
            private set
            {
                _isMicrophoneOn = value;
                if(this.IsVSIAvailable != null)
                {
                    if (this.IsVSIAvailable.Value)
                    {
                        if (value)
                        {
                            this.MicrophoneStatusChanged?.Invoke(true);
                        }
                        else
                        {
                            this.MicrophoneStatusChanged?.Invoke(false);
                        }
                    }
                }
                SyncNotifyIcon(this.IsVSIAvailable, _isMicrophoneOn, this.HasNewUpdatePackage);
            }
        }

        private bool _hasNewUpdatePackage = false;

        /// <summary>
        /// Set by SyncUpdatePackagePrompt; each assignment recomputes the tray icon.
        /// </summary>
        public bool HasNewUpdatePackage
        {
            get
            {
                return _hasNewUpdatePackage;
            }
            set
            {
                _hasNewUpdatePackage = value;
                SyncNotifyIcon(this.IsVSIAvailable, this.IsMicrophoneOn, _hasNewUpdatePackage);
            }
        }
        /// <summary>
        /// Last advertisement-renderer readiness reported to the engine by SetADStatus.
        /// </summary>
        public bool ADRenderStatus { get; set; }

        /// <summary>
        /// Private so that only Instance creates the object; all four features start enabled.
        /// </summary>
        private ViewModelManager()
        {
            this.CognitiveEnabled = true;
            this.TranslationEnabled = true;
            this.SubtitleEnabled = true;
            this.VoiceInputEnabled = true;
        }

        /// <summary>
        /// True when the configured endpoint, lower-cased, equals Constants.EndpointCode_CN; a null
        /// endpoint gives null from the null-conditional and so false. Reading it creates the
        /// singleton if it does not exist yet.
        /// </summary>
        public static bool S_IsChinaEndPoint
        {
            get
            {
                return ViewModelManager.Instance.ProductEndpoint?.ToLower() == Constants.EndpointCode_CN;
            }
        }

        /// <summary>
        /// Startup sequence; requires CreateViewModelInstances to have run. Each subscription is
        /// removed before it is added, so calling Initial again after UnInitial does not attach
        /// handlers twice. Settings are read in order (voice flag, language and endpoint, registry
        /// server type); then either the engine is started and the command-line argument handled,
        /// or the OOBE window or reminder timer is set up.
        /// </summary>
        public void Initial(string args = null)
        {
            Logger.Instance.Info(ClassName, "Initial", "Begin");
            // IsInitialized becomes true only at the very end, so an exception part-way leaves it
            // false and a later call runs the whole sequence again.
            if (IsInitialized)
            {
                Logger.Instance.Info(ClassName, "Initial", "Has been initialized!");
                return;
            }

            #region 添加LenovoID监听
            EvritraIDManager.Instance.UnSubscribeCallback(OnEvritraIDLogin, OnEvritraIDLogout);
            EvritraIDManager.Instance.SubscribeCallbackEvent(OnEvritraIDLogin, OnEvritraIDLogout);
            EvritraIDManager.Instance.RefreshTokenEvent -= OnEvritraIDRefreshToken;
            EvritraIDManager.Instance.RefreshTokenEvent += OnEvritraIDRefreshToken;
            #endregion

            VoiceClientModuleController.Instance.TranslationEvent -= Instance_TranslationEvent;
            VoiceClientModuleController.Instance.TranslationEvent += Instance_TranslationEvent;

            VoiceClientModuleController.Instance.DictationEvent -= Instance_DictationEvent;
            VoiceClientModuleController.Instance.DictationEvent += Instance_DictationEvent;

            VoiceClientModuleController.Instance.MediaCardModuleEvent -= Instance_MediaCardModuleEvent;
            VoiceClientModuleController.Instance.MediaCardModuleEvent += Instance_MediaCardModuleEvent;

            // Uses Application.Current, so Initial must run inside a running WPF application.
            VoiceClientModuleController.Instance.Initial(Application.Current.Dispatcher);

            SpeechServiceManager.Instance.SendMessageToServiceEvent -= Instance_SendMessageToServiceEvent;
            SpeechServiceManager.Instance.SendMessageToServiceEvent += Instance_SendMessageToServiceEvent;
            SpeechServiceManager.Instance.Initial();

            // The two-letter UI language, such as "en" or "zh", selects the desktop-settings
            // profile.
            var appLanguage = CultureInfoManager.CurrentUICulture.TwoLetterISOLanguageName;
            ActionEngine.DesktopSettings.SettingProfileController.Instance.Initialize(appLanguage);

            //快捷指令
            CustomCommandsManager.Instance.Initialize(Paths.CustomCommandsFilename);

            PowerPointController.Instance.NewPresentationOpened -= Instance_NewPresentationOpened;
            PowerPointController.Instance.NewPresentationOpened += Instance_NewPresentationOpened;
            PowerPointController.Instance.AllPresentationClosed -= Instance_AllPresentationClosed;
            PowerPointController.Instance.AllPresentationClosed += Instance_AllPresentationClosed;

            //LayoutManager 布局管理器
            InitLayoutManager();

            SystemPropertyChangedRiser.SystemPropertyChangedEvent -= OnSystemValueChanged;
            SystemPropertyChangedRiser.SystemPropertyChangedEvent += OnSystemValueChanged;
            SystemPropertyChangedNotifierManager.Instance.Initial();
            SystemPropertyChangedNotifierManager.Instance.RegisterAudio();

            // Goes through the setter, which also sets the tray icon; IsVSIAvailable is still null
            // here, so MicrophoneStatusChanged is not raised.
            this.IsMicrophoneOn = AudioDevices.GetMicrophoneOn();

            // Only the text "true", in any case, enables voice; a missing or different value
            // leaves IsVoiceEnabled false.
            string voiceSetting = NativeWrapper.ReadProfile("setting", "enable_0303175");
            if ((voiceSetting != null) && voiceSetting.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                this.IsVoiceEnabled = true;
            }

            this.ProductLanguage = ClientConfigManager.Instance.Read("setting", "Language");
            this.ProductEndpoint = ClientConfigManager.Instance.Read("setting", "EndPoint");

            // The registry key may be absent; ServerType then stays null and the default below
            // applies.
            var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra\LVAD");
            if (key != null)
            {
                ServerType = key.GetValue("cuiserver") as string;
                key.Close();
            }
            if (string.IsNullOrWhiteSpace(ServerType))
            {
                ServerType = ServerTypes.prd;
            }

            //settings 配置
            this.SettingViewModelInstance.PropertyChanged -= OnSettingPropertyChanged;
            // Throws if CreateViewModelInstances has not run, because SettingViewModelInstance is
            // null until then.
            this.SettingViewModelInstance.PropertyChanged += OnSettingPropertyChanged;

            //广告
            AdvertisementManager.Instance.Initial(VoicePropertyManager.Instance?.AuthToken, Constants.EndpointCode_CN, ServerType);
            //快捷键
            var hotkey = new HotKeyData()
            {
                Type = HotKeyType.SoftwareHotKey,
                Name = "Win+Alt+V"
            };

            // Announces the software hot key Win+Alt+V to the main window; a hardware hot key
            // reported later by ProcessRegisteredEvent replaces it.
            TryToRefreshHotKey(hotkey);

            this.ShowNotifyIcon();

            // All three must hold: a stored voice flag is not enough when language or endpoint is
            // missing, and in that case the stored values are cleared and the user goes back
            // through OOBE.
            if (this.IsVoiceEnabled &&
                !string.IsNullOrEmpty(this.ProductEndpoint) &&
                !string.IsNullOrEmpty(this.ProductLanguage))
            {
                // InitialVSIEngine returns at once and finishes on a background task, so when
                // ParseCommandLineArg runs next IsVSIAvailable is usually still null and the
                // requested action is queued on VSIStatusChangedEvent.
                this.InitialVSIEngine("Initial");
                this.ParseCommandLineArg(args);
            }
            else
            {
                // Clearing both values keeps the next start from finding a language or endpoint
                // while the voice flag is off.
                this.IsVoiceEnabled = false;
                ClientConfigManager.Instance.Write("setting", "Language", null);
                ClientConfigManager.Instance.Write("setting", "EndPoint", null);

                // IsVoiceEnabled is false at this point, so only the "lva:silent" argument
                // suppresses the OOBE window.
                var showOOBE = this.CheckShowOOBEOrNot(this.IsVoiceEnabled, args);
                Logger.Instance.Info(ClassName, "Initial", $"showOOBE={showOOBE}.");

                if (showOOBE)
                {
                    this.ShowOOBEWindow();
                }
                else
                {
                    Logger.Instance.Info(ClassName, "Initial", "Begin WriteAndReadOOBEConf and StartOOBETimer");
                    // Configuration is loaded first because StartOOBETimer reads OOBE_TimeValue
                    // and its elapsed handler reads OOBE_IntervalCheck.
                    this.WriteAndReadOOBEConf();
                    this.StartOOBETimer();
                    Logger.Instance.Info(ClassName, "Initial", "End WriteAndReadOOBEConf and StartOOBETimer");
                }
            }

            WindowsPowerModeController.Instance.Initial();
            this.IsInitialized = true;

            Logger.Instance.Info(ClassName, "Initial", "End");
        }

        /// <summary>
        /// Loads the OOBE reminder settings and writes defaults for missing ones; does nothing once
        /// voice is enabled. A non-numeric stored value makes int.Parse throw, and the catch resets
        /// all three fields so every default below is rewritten.
        /// </summary>
        private void WriteAndReadOOBEConf()
        {
            Logger.Instance.Info(ClassName, "WriteAndReadOOBEConf", "Begin WriteAndReadOOBEConf");
            // 写入配置
            if (!this.IsVoiceEnabled)
            {
                try
                {
                    this.OOBE_IntervalCheck = ClientConfigManager.Instance.Read("setting", "IntervalCheck");
                    string TimeValue_str = ClientConfigManager.Instance.Read("setting", "TimeValue");
                    this.OOBE_TimeValue = (string.IsNullOrEmpty(TimeValue_str)) ? 0 : int.Parse(TimeValue_str);
                    string CurrentTime_Str = ClientConfigManager.Instance.Read("setting", "CurrentTime");
                    this.OOBE_CurrentTime = (string.IsNullOrEmpty(CurrentTime_Str)) ? 0 : int.Parse(CurrentTime_Str);
                    Logger.Instance.Info(ClassName, "WriteAndReadOOBEConf", $"Read config file,get OOBE_IntervalCheck={this.OOBE_IntervalCheck},OOBE_TimeValue={this.OOBE_TimeValue},OOBE_CurrentTime={this.OOBE_CurrentTime}.");
                }
                catch (Exception ex)
                {
                    this.OOBE_IntervalCheck = null;
                    this.OOBE_TimeValue = 0;
                    this.OOBE_CurrentTime = 0;
                    Logger.Instance.Error(ClassName, "WriteAndReadOOBEConf", $"Read config file,get exception={ex.Message},set OOBE_IntervalCheck={this.OOBE_IntervalCheck},OOBE_TimeValue={this.OOBE_TimeValue},OOBE_CurrentTime={this.OOBE_CurrentTime}.");
                }
                // Default reminder points: the dialog is requested when the count reaches 2, 4, 7,
                // 14 or 30.
                if (this.OOBE_IntervalCheck == null)
                {
                    ClientConfigManager.Instance.Write("setting", "IntervalCheck", "2,4,7,14,30");
                    this.OOBE_IntervalCheck = "2,4,7,14,30";
                }
                // 60 * 60 * 1000 = 3,600,000 ms, so by default the timer fires one hour after it
                // is started.
                if (this.OOBE_TimeValue == 0)
                {
                    ClientConfigManager.Instance.Write("setting", "TimeValue", (60 * 60 * 1000).ToString());
                    this.OOBE_TimeValue = (60 * 60 * 1000);
                }
                // Writes "0" so the counter key is present in the config.
                if (this.OOBE_CurrentTime == 0)
                {
                    ClientConfigManager.Instance.Write("setting", "CurrentTime", (0).ToString());
                    this.OOBE_CurrentTime = 0;
                }
                Logger.Instance.Error(ClassName, "WriteAndReadOOBEConf", $"After checking null,OOBE_IntervalCheck={this.OOBE_IntervalCheck},OOBE_TimeValue={this.OOBE_TimeValue},OOBE_CurrentTime={this.OOBE_CurrentTime}.");
            }
            Logger.Instance.Info(ClassName, "WriteAndReadOOBEConf", "End WriteAndReadOOBEConf");
        }

        /// <summary>
        /// Arms a one-shot timer (AutoReset is false), so the counter advances at most once per
        /// run, OOBE_TimeValue milliseconds after start. Example: stored CurrentTime 3 with the
        /// list "2,4,7,14,30" becomes 4, is written back, and because "4" is listed the reminder
        /// dialog is requested; a stored 4 becomes 5 and nothing is shown.
        /// </summary>
        private void StartOOBETimer()
        {
            Logger.Instance.Info(ClassName, "StartOOBETimer", "Begin StartOOBETimer");
            // 10,000 ms fallback when no interval was loaded.
            int tmpOOBE_TimeValue = this.OOBE_TimeValue == 0 ? 10000 : this.OOBE_TimeValue;
            this._OOBEStartTimer = new System.Timers.Timer(tmpOOBE_TimeValue);
            // No SynchronizingObject is set, so this handler runs on a thread-pool thread and
            // ShowMessageDialogEvent is invoked off the UI thread.
            this._OOBEStartTimer.Elapsed += (object s, ElapsedEventArgs e) =>
            {
                // Written back on every firing, before the list check, so the count grows even
                // when no dialog is shown.
                this.OOBE_CurrentTime++;
                ClientConfigManager.Instance.Write("setting", "CurrentTime", this.OOBE_CurrentTime.ToString());
                if (this.OOBE_IntervalCheck.Split(',').Contains(this.OOBE_CurrentTime.ToString()))
                {
                    if (ViewModelManager.Instance.ShowMessageDialogEvent != null)
                    {
                        var args = new ChangeViewEventArgs()
                        {
                            ToView = ViewType.OpenOOBEConfirm,
                            Data = "OpenOOBEConfirm",
                            Title = StringResources.ContextMenu_Title,
                            MainMessage = StringResources.Dialog_CompleteOOBE_Confirm_Msg,
                            YesBtn_Text = StringResources.CompleteOOBE_ConfirmWindow_OK,
                            NoBtn_Text = StringResources.CompleteOOBE_ConfirmWindow_Cancel
                        };
                        ViewModelManager.Instance.ShowMessageDialogEvent?.Invoke(args);
                    }
                    // set null after event handle
                    this._OOBEStartTimer = null;
                    Logger.Instance.Info(ClassName, "StartOOBETimer", $"set timer _OOBEStartTimer null.");
                }
            };
            this._OOBEStartTimer.AutoReset = false;
            this._OOBEStartTimer.Enabled = true;
            this._OOBEStartTimer.Start();
            Logger.Instance.Info(ClassName, "StartOOBETimer", "End StartOOBETimer");
        }

        /// <summary>
        /// Detaches and shuts down what Initial and InitialVSIEngine started, then clears
        /// IsInitialized. The EvritraID callbacks and the settings PropertyChanged handler stay
        /// attached; Initial removes each before adding it, so a later Initial does not attach them
        /// twice.
        /// </summary>
        public void UnInitial()
        {
            Logger.Instance.Info(ClassName, "UnInitial", "Begin");
            VoiceClientModuleController.Instance.TranslationEvent -= Instance_TranslationEvent;
            VoiceClientModuleController.Instance.DictationEvent -= Instance_DictationEvent;
            VoiceClientModuleController.Instance.MediaCardModuleEvent -= Instance_MediaCardModuleEvent;
            VoiceClientModuleController.Instance.UnInitial();

            VoiceActivationController.Instance.UninitActivation();

            SpeechServiceManager.Instance.SendMessageToServiceEvent -= Instance_SendMessageToServiceEvent;
            SpeechServiceManager.Instance.UnInitial();
            VoiceEngineController.Instance.EngineEvent -= Instance_EngineEvent;
            VoiceEngineController.Instance.UnInitial();
            SystemPropertyChangedRiser.SystemPropertyChangedEvent -= OnSystemValueChanged;
            SystemPropertyChangedNotifierManager.Instance.UnInitial();

            WindowManager.Instance.UnInit();

            PowerPointController.Instance.NewPresentationOpened -= Instance_NewPresentationOpened;
            PowerPointController.Instance.AllPresentationClosed -= Instance_AllPresentationClosed;
            PowerPointController.Instance.UnInit();

            LayoutManager.ViewModel.LayoutManagerViewModel.ListDisplayHandler -= Instance_ListDisplayHandler;
            LayoutManager.ViewModel.LayoutManagerViewModel.EditDisplayHandler -= LayoutManagerForLudp;
            LayoutManager.LayoutManager.Instance.UnInitial();

            VoicePropertyManager.Instance.VsiPropertyChange -= OnUpdateVsiProperty;

            IsInitialized = false;

            TouchKeyboard.Dispose();

            WindowsPowerModeController.Instance.UnInitial();

            Logger.Instance.Info(ClassName, "UnInitial", "End");
        }

        /// <summary>
        /// Starts or stops a cognition session by sending WakeupStart with the trigger type, or
        /// WakeupStop, to the engine. Starting is refused while OOBE is incomplete and shows the
        /// OOBE window instead; stopping is sent in every case. Exceptions are logged, never
        /// rethrown.
        /// </summary>
        public void Wakeup(bool isWakeup, ACTIVATION_TYPE triggerType = ACTIVATION_TYPE.AUTH)
        {
            Logger.Instance.Info(ClassName, "Wakeup", "Begin");
            try
            {
                if (isWakeup)
                {
                    if (!IsVoiceEnabled)
                    {
                        this.ShowOOBEWindow();
                        return;
                    }

                    // The trigger type travels as the content value, with its runtime type
                    // recorded in ContentType.
                    var content = new ContentData()
                    {
                        Name = "WakeupTrigger",
                        Content = triggerType,
                        ContentType = typeof(ACTIVATION_TYPE)
                    };
                    ClientMessage clientMessage = new ClientMessage()
                    {
                        Msg = Constants.MessageType_Cognition,
                        Command = Constants.CognitionCommand_Cognition_WakeupStart,
                        Content = content
                    };
                    this.SendMessageToService(clientMessage);
                }
                else
                {
                    ClientMessage clientMessage = new ClientMessage()
                    {
                        Msg = Constants.MessageType_Cognition,
                        Command = Constants.CognitionCommand_Cognition_WakeupStop
                    };
                    this.SendMessageToService(clientMessage);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "Wakeup", "Failed for {0}", ex.Message);
            }
            Logger.Instance.Info(ClassName, "Wakeup", "End");
        }

        /// <summary>
        /// Submits typed text for recognition; null or empty text is logged and dropped.
        /// HandleAIChip uses it to issue fixed localized phrases.
        /// </summary>
        public void TextRecognize(string text)
        {
            Logger.Instance.Info(ClassName, "TextRecognize", "Begin, text={0}", text);
            if (string.IsNullOrEmpty(text))
            {
                Logger.Instance.Error(ClassName, "TextRecognize", "param is null");
                return;
            }
            try
            {
                ContentData content = new ContentData()
                {
                    Name = Constants.CognitionCommand_Cognition_TextRecognize,
                    Content = text,
                    ContentType = typeof(string),
                    UnSerializable = true
                };

                ClientMessage clientMessage = new ClientMessage()
                {
                    Msg = Constants.MessageType_Cognition,
                    Command = Constants.CognitionCommand_Cognition_TextRecognize,
                    Content = content
                };
                this.SendMessageToService(clientMessage);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "TextRecognize", "Failed for {0}", ex.Message);
            }
            Logger.Instance.Info(ClassName, "TextRecognize", "End");
        }

        /// <summary>
        /// Asks the engine to speak the text; the optional callback is handed on only when a
        /// message is actually sent, not for empty text or when building the message throws.
        /// </summary>
        public void TextSpeechStart(string text, MessageCallback callback = null)
        {
            Logger.Instance.Info(ClassName, "TextSpeechStart", "Begin, text={0}", text);
            if (string.IsNullOrEmpty(text))
            {
                Logger.Instance.Error(ClassName, "TextSpeechStart", "param is null");
                return;
            }
            try
            {
                ContentData content = new ContentData()
                {
                    Name = Constants.CognitionCommand_Cognition_TextSpeechStart,
                    Content = text,
                    ContentType = typeof(string),
                    UnSerializable = true
                };

                ClientMessage clientMessage = new ClientMessage()
                {
                    Msg = Constants.MessageType_Cognition,
                    Command = Constants.CognitionCommand_Cognition_TextSpeechStart,
                    Content = content
                };
                this.SendMessageToService(clientMessage, callback);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "TextSpeechStart", "Failed for {0}", ex.Message);
            }
            Logger.Instance.Info(ClassName, "TextSpeechStart", "End");
        }

        /// <summary>
        /// TextSpeechStop and CognitionCancel each send a bare command with no content.
        /// </summary>
        public void TextSpeechStop()
        {
            Logger.Instance.Info(ClassName, "TextSpeechStop", "Begin.");
            try
            {
                ClientMessage clientMessage = new ClientMessage()
                {
                    Msg = Constants.MessageType_Cognition,
                    Command = Constants.CognitionCommand_Cognition_TextSpeechStop
                };
                this.SendMessageToService(clientMessage);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "TextSpeechStop", "Failed for {0}", ex.Message);
            }
            Logger.Instance.Info(ClassName, "TextSpeechStop", "End");
        }

        /// <summary>
        /// Also used when the panel asks to close, through OnClosePanelRequest.
        /// </summary>
        public void CognitionCancel()
        {
            Logger.Instance.Info(ClassName, "CognitionCancel", "Begin.");
            try
            {
                ClientMessage clientMessage = new ClientMessage()
                {
                    Msg = Constants.MessageType_Cognition,
                    Command = Constants.CognitionCommand_Cognition_Cancel
                };
                this.SendMessageToService(clientMessage);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "CognitionCancel", "Failed for {0}", ex.Message);
            }
            Logger.Instance.Info(ClassName, "CognitionCancel", "End");
        }

        public void OnClosePanelRequest()
        {
            this.CognitionCancel();
        }

        /// <summary>
        /// Any exception from the native check counts as not installed.
        /// </summary>
        public bool CheckIntallService()
        {
            Logger.Instance.Info(ClassName, "CheckIntallService", "Begin");

            bool isServiceInstalled = false;
            try
            {
                isServiceInstalled = NativeHelper.GetIsLvaInstalled();
            }
            catch
            {
                isServiceInstalled = false;
            }

            Logger.Instance.Info(ClassName, "CheckIntallService", "End");
            return isServiceInstalled;
        }

        /// <summary>
        /// Opens the translator after three checks in order: translation enabled, OOBE completed
        /// (otherwise the OOBE window is shown), and a ChangeViewEvent subscriber present.
        /// autoStart starts translating only after the view change and only when that subscriber
        /// exists; ActivateTranslator_CameraMeeting does these two steps in the opposite order.
        /// </summary>
        public void ActivateTranslator(bool autoStart = false)
        {
            try
            {
                Logger.Instance.Info("ViewModelManager", "ActivateTranslator", "Begin and autoStart is {0}", autoStart);
                if (!this.TranslationEnabled)
                {
                    Logger.Instance.Error(ClassName, "ActivateTranslator", "canceled as TranslationEnabled=false");
                    return;
                }

                if (!IsVoiceEnabled)
                {
                    ShowOOBEWindow();
                    return;
                }

                if (this.ChangeViewEvent != null)
                {
                    var args = new ChangeViewEventArgs()
                    {
                        ToView = ViewType.Translator
                    };
                    this.ChangeViewEvent(args);

                    if (autoStart)
                    {
                        TranslateViewModelInstance.StartTranslateAuto();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "ActivateTranslator", "Failed for {0}", ex.Message);
            }
        }

        /// <summary>
        /// Gated by TranslationEnabled and the OOBE state, then asks the window layer for the
        /// subtitle view.
        /// </summary>
        public void ActivateSubtitle()
        {
            try
            {
                Logger.Instance.Info(ClassName, "ActivateSubtitle", "Begin");
                if (!this.TranslationEnabled)
                {
                    Logger.Instance.Error(ClassName, "ActivateSubtitle", "canceled as TranslationEnabled=false");
                    return;
                }

                if (!IsVoiceEnabled)
                {
                    ShowOOBEWindow();
                    return;
                }

                if (this.ChangeViewEvent != null)
                {
                    var args = new ChangeViewEventArgs()
                    {
                        ToView = ViewType.Subtitle
                    };
                    this.ChangeViewEvent(args);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "ActivateSubtitle", "Failed for {0}", ex.Message);
            }
        }

        /// <summary>
        /// Stops translation in the view model before asking for the view to close; the stop
        /// happens even when no CloseViewEvent handler is attached.
        /// </summary>
        public void DeactivateTranslator()
        {
            if (!this.TranslationEnabled)
            {
                Logger.Instance.Error(ClassName, "DeactivateTranslator", "canceled as TranslationEnabled=false");
                return;
            }

            TranslateViewModelInstance.StopPrivate();

            if (this.CloseViewEvent != null)
            {
                var args = new CloseViewEventArgs()
                {
                    CloseView = ViewType.Translator
                };
                this.CloseViewEvent(args);
            }
        }

        /// <summary>
        /// Opens the dictation view on the screen. FromView is Translator while
        /// SpeechServiceManager reports translation as Started and None otherwise, which is the
        /// value the shouldShowToast log line records.
        /// </summary>
        public void ActivateVoiceInput()
        {
            try
            {
                if (!this.VoiceInputEnabled)
                {
                    Logger.Instance.Error(ClassName, "ActivateVoiceInput", "canceled as DictationEnabled=false");
                    return;
                }

                if (!IsVoiceEnabled)
                {
                    ShowOOBEWindow();
                    return;
                }

                bool shouldShowToast = SpeechServiceManager.Instance.TranslationStatus == SpeechServiceStatus.Started;
                Logger.Instance.Info(ClassName, "ActivateVoiceInput", "Begin and should show toast is {0}", shouldShowToast);
                if (this.ChangeViewEvent != null)
                {
                    var args = new ChangeViewEventArgs()
                    {
                        Placement = EM_Placement.Screen,
                        ToView = ViewType.VoiceInputMothed,
                        FromView = shouldShowToast ? ViewType.Translator : ViewType.None
                    };
                    this.ChangeViewEvent(args);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "ActivateVoiceInput", "Failed for {0}", ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other Activate methods, checks neither a feature flag nor the OOBE state.
        /// </summary>
        public void ActivateAudioTranslation()
        {
            try
            {
                if (this.ChangeViewEvent != null)
                {
                    var args = new ChangeViewEventArgs()
                    {
                        ToView = ViewType.AudioTranslation
                    };
                    this.ChangeViewEvent(args);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "ActivateVoiceInput", "Failed for {0}", ex.Message);
            }
        }

        /// <summary>
        /// Only closes the dictation view; unlike DeactivateTranslator, no view-model stop is
        /// called.
        /// </summary>
        public void DeactivateVoiceInput()
        {
            if (!this.VoiceInputEnabled)
            {
                Logger.Instance.Error(ClassName, "DeactivateVoiceInput", "canceled as DictationEnabled=false");
                return;
            }

            if (this.CloseViewEvent != null)
            {
                var args = new CloseViewEventArgs()
                {
                    CloseView = ViewType.VoiceInputMothed
                };
                this.CloseViewEvent(args);
            }
        }

        /// <summary>
        /// Opens settings at the given sub-view, e.g. ParseCommandLineArgPrivate opens
        /// AssistSetting with no source view; redirected to OOBE while voice is disabled.
        /// </summary>
        public void ActivateSetting(ViewType fromView, ViewType subView)
        {
            if (!IsVoiceEnabled)
            {
                this.ShowOOBEWindow();
                return;
            }

            this.ChangeViewEvent?.Invoke(new ChangeViewEventArgs()
            {
                FromView = fromView,
                ToView = ViewType.SettingView,
                SettingSubView = subView,
                Placement = EM_Placement.Screen
            });
        }

        public void DeactivateSetting()
        {
            this.CloseViewEvent?.Invoke(new CloseViewEventArgs { CloseView = ViewType.SettingView });
        }

        /// <summary>
        /// Both layout-manager methods only log, so a SkillResultAction_Launch_LayoutManager action
        /// has no visible effect.
        /// </summary>
        private void InitLayoutManager()
        {
            Logger.Instance.Info(ClassName, "InitLayoutManager", "LayoutManager disabled.");
        }

        public void LaunchLayoutManager(string argument = null)
        {
            Logger.Instance.Info(ClassName, "LaunchLayoutManager", "LayoutManager disabled.");
        }
        /// <summary>
        /// The sender's string form must be an integer, otherwise int.Parse throws inside this
        /// handler.
        /// </summary>
        private void Instance_ListDisplayHandler(object sender, EventArgs e)
        {
            LVALudp.Instance.Ludp_LayoutManager_ListDisplay(int.Parse(sender.ToString()));
        }

        private void LayoutManagerForLudp(object sender, EventArgs e)
        {
            LVALudp.Instance.Ludp_LayoutManager_EditDisplay();
        }

        public void ShowStoreProduct()
        {
            this.ChangeViewEvent?.Invoke(new ChangeViewEventArgs()
            {
                FromView = ViewType.SettingView,
                ToView = ViewType.StoreProduct,
                Placement = EM_Placement.Screen
            });
        }

        /// <summary>
        /// Only forwards the request to the main window, which does nothing if no window has
        /// subscribed; the hot key itself is not stored here.
        /// </summary>
        public void TryToRefreshHotKey(HotKeyData newHotKey)
        {
            this.MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.TryToRefreshHotKey,
                Args = newHotKey
            });
        }

        /// <summary>
        /// The tray and window methods below each forward one MainWindowEventType with an optional
        /// argument; with no MainWindowEvent subscriber they have no effect.
        /// </summary>
        public void ShowNotifyIcon()
        {
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.ShowNotifyIcon,
            });
        }

        public void ChangeNotifyIcon(VSIStatusType iconType)
        {
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.ChangeNotifyIcon,
                Args = iconType
            });
        }

        public void ChangeNotifyIconText_LeftBtn(string text)
        {
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.ChangeNotifyIconTextLeftBtn,
                Args = text
            });
        }

        public void ChangeNotifyIconText_RightBtn(string text)
        {
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.ChangeNotifyIconTextRightBtn,
                Args = text
            });
        }

        public void ShowNotifyIconContextMenu()
        {
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.ShowNotifyIconContextMenu,
            });
        }

        public void ChangeNotifyIconContextMenu()
        {
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.ChangeNotifyIconContentxMenu,
            });
        }

        /// <summary>
        /// Requested whenever voice is not enabled, and when the engine reports an authorisation
        /// failure.
        /// </summary>
        public void ShowOOBEWindow()
        {
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.ShowOOBE,
            });
        }

        /// <summary>
        /// Reloads the log level from configuration before the OOBE window is opened from settings.
        /// </summary>
        public void ShowOOBEWindowFromSettings()
        {
            Logger.Instance.RefreshConfig2LogLevel();
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.ShowOOBEFromSettings,
            });
        }

        public void ShowOOBEWIndowFromProSplitTips()
        {
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.ShowOOBEFromProSplitTips,
            });
        }

        public void ChangeModuleFeatures()
        {
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.ChangeModuleFeatures,
            });
        }

        public void ExitApplication(bool checkBeforeExit = true)
        {
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.CloseClient,
                Args = checkBeforeExit
            });
        }

        /// <summary>
        /// Stores the hot key and pushes it to the settings view model, which updates both its
        /// placeholder text and its hot-key state; UpdateOOBEInfo calls this with the current value
        /// to refresh settings.
        /// </summary>
        public void UpdateHotKey(HotKeyData hotKey)
        {
            HotKey = hotKey;
            //保存起来
            this.SettingViewModelInstance.UpdateVoicePanelHoldPlaceText(hotKey);
            this.SettingViewModelInstance.UpdateHotKey(hotKey);
        }

        /// <summary>
        /// Requests installation only when the service is missing; UpdateLvaService sends the same
        /// event type unconditionally, with the connection state as argument.
        /// </summary>
        public void CheckServiceInstalled()
        {
            if (!WindowsServiceHelper.IsServiceInstalled())
            {
                MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
                {
                    Type = MainWindowEventType.InstallOrUpdateService
                });
            }
        }

        public void UpdateLvaService(bool isServiceConnected)
        {
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.InstallOrUpdateService,
                Args = isServiceConnected
            });
        }

        public void ShowCustomizedTriggerWindow(Window owner)
        {
            this.ChangeViewEvent?.Invoke(new ChangeViewEventArgs
            {
                FromView = ViewType.SettingView,
                ToView = ViewType.CustomizedTrigger,
                Sender = owner
            });
        }

        public void ShowAccountInfoWindow(Window owner)
        {
            this.ChangeViewEvent?.Invoke(new ChangeViewEventArgs
            {
                FromView = ViewType.TVSSetting,
                ToView = ViewType.AccountInfo,
                Sender = owner
            });
        }

        public void ShowSourceLibaraiesWindow()
        {
            this.ChangeViewEvent?.Invoke(new ChangeViewEventArgs
            {
                FromView = ViewType.MainSetting,
                ToView = ViewType.SourceLibrary
            });
        }

        public void ShowActivationCodeWindow(Window owner)
        {
            this.ChangeViewEvent?.Invoke(new ChangeViewEventArgs
            {
                FromView = ViewType.SettingView,
                ToView = ViewType.ActivationCode,
                Sender = owner
            });
        }

        public void CloseActivationCodeWindow()
        {
            this.CloseViewEvent?.Invoke(new CloseViewEventArgs
            {
                CloseView = ViewType.ActivationCode
            });
        }

        public void ShowRatingPromptWindow()
        {
            this.ChangeViewEvent?.Invoke(new ChangeViewEventArgs
            {
                ToView = ViewType.RatingPrompt
            });
        }

        /// <summary>
        /// Builds a DCCSResponseData naming the LVA action and the microphone module with one
        /// entity-values property, wraps it as WidgetInteraction content and sends it to the engine
        /// as UI input.
        /// </summary>
        public void SwitchMicrophoneStatus()
        {
            // LVA 打开关闭
            DCCSResponseData dccsResponseData = new DCCSResponseData()
            {
                Action = Constants.WidgetInteractionAction_LVA,
                Module = Constants.WidgetInteractionModule_Microphone,
                Properties = new PropertyData[1]
                {
                    new PropertyData(){ Key = Constants.WidgetInteractionProperty_EntityValues,Values=new string[]{ "{MicrophoneOnOff: true}" }}
                }
            };
            ContentData content = new ContentData()
            {
                Name = "WidgetInteraction",
                Content = dccsResponseData,
                ContentType = typeof(DCCSResponseData),
                UnSerializable = true
            };

            ClientMessage clientMessage = new ClientMessage()
            {
                Msg = Constants.MessageType_UIInput,
                Command = Constants.CognitionCommand_Widget_Interaction,
                Content = content
            };
            SendMessageToService(clientMessage);
        }

        /// <summary>
        /// An empty configuration becomes "Menu", so the tray button always receives a value; the
        /// right-button handler below works the same way.
        /// </summary>
        public void HandleLeftBtnStartItemChangedEvent(string startConfig)
        {
            Logger.Instance.Info(ClassName, "HandleLeftBtnStartItemChangedEvent", "Begin, startConfig=" + startConfig + ".");
            if (string.IsNullOrEmpty(startConfig))
            {
                startConfig = "Menu";
            }

            ChangeNotifyIconText_LeftBtn(startConfig);

            Logger.Instance.Info(ClassName, "HandleLeftBtnStartItemChangedEvent", "End, startConfig=" + startConfig + ".");
        }

        public void HandleRightBtnStartItemChangedEvent(string startConfig)
        {
            Logger.Instance.Info(ClassName, "HandleRightBtnStartItemChangedEvent", "Begin, startConfig=" + startConfig + ".");
            if (string.IsNullOrEmpty(startConfig))
            {
                startConfig = "Menu";
            }

            ChangeNotifyIconText_RightBtn(startConfig);

            Logger.Instance.Info(ClassName, "HandleRightBtnStartItemChangedEvent", "End, startConfig=" + startConfig + ".");
        }

        /// <summary>
        /// Shows the voice panel at the ball position with the command as data, then starts a
        /// session with the AUTH trigger. The wake-up is sent even without a ChangeViewEvent
        /// handler, and Wakeup itself redirects to OOBE when voice is disabled.
        /// </summary>
        public void HandleFDNEvent(string command)
        {
            Logger.Instance.Info(ClassName, "HandleFDNEvent", "Command=" + command);

            if (Instance.ChangeViewEvent != null)
            {
                var windowArg = new ChangeViewEventArgs()
                {
                    ToView = ViewType.VoicePanelView,
                    Placement = EM_Placement.Ball,
                    Data = command
                };
                Instance.ChangeViewEvent(windowArg);
            }

            Instance.Wakeup(true,ACTIVATION_TYPE.AUTH);
        }

        /// <summary>
        /// The argument becomes the view data; SkillResultAction_Launch_CustomCommands always
        /// passes null.
        /// </summary>
        public void LaunchCustomCommands(string argument = null)
        {
            this.ChangeViewEvent?.Invoke(new ChangeViewEventArgs()
            {
                FromView = ViewType.SettingView,
                ToView = ViewType.CustomCommands,
                Placement = EM_Placement.Screen,
                Data = argument
            });
        }
      
        /// <summary>
        /// Triggered by the engine's OthersCommand_Cognition_QueryVoicePanelStatus message.
        /// </summary>
        public void QueryVoicePanelStatus()
        {
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.QueryVoicePanelStatus
            });
        }

        public void WindowHintChanged(HintRowItem hintRow)
        {
            if (WindowHintEvent != null)
            {
                WindowHintEvent(hintRow);
            }
        }

        /// <summary>
        /// Called after channel registration. A hardware hot-key name in the service configuration
        /// replaces the default software hot key. The return value is IsVoiceEnabled whether or not
        /// the message was a RegisterResultData; false also comes back when an exception is caught.
        /// </summary>
        public bool ProcessRegisteredEvent(object registerMsg)
        {
            Logger.Instance.Info(ClassName, "ProcessRegisteredEvent", "Begin.");

            try
            {
                var registerResultData = registerMsg as RegisterResultData;
                if (registerResultData != null)
                {
                    var hardwareHotKeyName = registerResultData?.LVAWinServiceConfigInfoData?.HWHotKeyName;
                    if (!string.IsNullOrEmpty(hardwareHotKeyName))
                    {
                        HotKeyData hotkey = new HotKeyData()
                        {
                            Type = HotKeyType.HardwareHotKey,
                            Name = hardwareHotKeyName
                        };
                        TryToRefreshHotKey(hotkey);
                    }
                }

                return IsVoiceEnabled;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "ProcessRegisteredEvent", "failed for {0}", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// On any disconnect type, reverts to the software hot key with no name set, because Fn key
        /// events are delivered only through channel messages.
        /// </summary>
        public void ProcessDisconnectEvent(ChannelDisconnectEventType disconnectType)
        {
            HotKeyData hotkey = new HotKeyData() { Type = HotKeyType.SoftwareHotKey };
            TryToRefreshHotKey(hotkey);
        }

        /// <summary>
        /// Entry point for raw channel text; exceptions are logged here so none escapes to the
        /// caller.
        /// </summary>
        public void ProcessChannelMessage(string message, ushort serialnum)
        {
            try
            {
                // handle message from SpeechData
                ProcessChannelMessageV2(message, serialnum);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "ProcessChannelMessage", "Failed for {0}", ex.Message);
            }
        }

        /// <summary>
        /// Sends the message over ChannelClient as JSON, unlike SendMessageToService, which hands
        /// the object to VoiceEngineController. Returns false for a null message, a failed send or
        /// any exception.
        /// </summary>
        public bool SendMessageToWinService(ClientMessage message, MessageCallback callback = null)
        {
            try
            {
                Logger.Instance.Info(ClassName, "SendMessageToWinService", "Begin.");
                if (message == null)
                {
                    Logger.Instance.Error(ClassName, "SendMessageToWinService", "Message null ");
                    return false;
                }
                string msg = JsonConvert.SerializeObject(message);
                if (!ChannelClient.Instance.SendMessage(msg, callback))
                {
                    Logger.Instance.Error(ClassName, "SendMessageToWinService", "ChannelClient sendMessage Failed ");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "SendMessageToWinService", "Failed for {0}", ex.Message);
            }
            Logger.Instance.Info(ClassName, "SendMessageToWinService", "End");
            return false;
        }

        /// <summary>
        /// Only messages whose Msg is MessageType_Others are acted upon; unparsable text and other
        /// types are ignored.
        /// </summary>
        private void ProcessChannelMessageV2(string message, ushort serialNum)
        {
            try
            {
                ServiceMessage serviceMessage = null;
                if (MessageParser.ParseStringToMessage<ServiceMessage>(message, out serviceMessage) && serviceMessage != null)
                {
                    switch (serviceMessage.Msg)
                    {
                        case Constants.MessageType_Others:
                            this.ProcessChannelMessageV2_Others(serviceMessage, serialNum);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "ProcessChannelMessageV2", "Exception=" + ex.Message + ".");
            }
        }

        /// <summary>
        /// Fn key events run the hardware hot-key path, VSI control strings go to
        /// OnVsiControlEvent, and a boolean AI-chip flag updates the settings view model. A payload
        /// of the wrong type is ignored.
        /// </summary>
        private void ProcessChannelMessageV2_Others(ServiceMessage sMessage, ushort serialNum)
        {
            switch (sMessage.Command)
            {
                case Constants.OthersCommand_FnkeyEvent:
                    {
                        this.ProcessHardwareHotKeyEvent();
                        break;
                    }
                case Constants.OthersCommand_Use_EngineAI_Control_VSI:
                    {
                        string request = sMessage?.Content?.Content as string;
                        if(request != null)
                        {
                            this.OnVsiControlEvent(request);
                        }
                        break;
                    }
                case Constants.OthersCommand_AIChip_DeviceControl:
                    {
                        var aiDeviceEnabled = sMessage?.Content?.Content;
                        if (aiDeviceEnabled is bool)
                        {
                            var value = (bool)aiDeviceEnabled;
                            this.SettingViewModelInstance.AIChipEnable = value;
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Legacy JSON format. "msg" and "command" must be present, otherwise the indexer returns
        /// null, ToString throws and the catch logs it; the other keys default to empty strings.
        /// Only operation messages are handled, e.g. one with service "weather" and no "finish" key
        /// reaches ProcessOperation with service "weather" and an empty finish value.
        /// </summary>
        private void ProcessEngineMessageV1(string message, MessageCallback callback)
        {
            Logger.Instance.Info(ClassName, "ProcessEngineMessageV1", "Begin and message is {0}, Serialnum is {1}", message, callback);
            try
            {
                var request = JObject.Parse(message);
                string msg = request["msg"].ToString();
                string command = request["command"].ToString();
                string content = request["content"] == null ? "" : request["content"].ToString();
                string action = request["action"] == null ? "" : request["action"].ToString();
                string finish = request["finish"] == null ? "" : request["finish"].ToString();
                if (msg == Constants.MessageType_Operation)
                {
                    string service = request["service"] == null ? "" : request["service"].ToString();
                    ProcessOperation(content, command, service, finish, message, callback);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "ProcessEngineMessageV1", "Failed for {0}", ex.Message);
            }
            Logger.Instance.Info(ClassName, "ProcessEngineMessageV1", "End");
        }

        /// <summary>
        /// Command-based handling is tried first; a command it does not recognise, or one that
        /// throws, falls through to service-based handling with the full original message.
        /// </summary>
        private void ProcessOperation(string sContent, string sCommand, string sService, string sFinish, string message, MessageCallback callback)
        {
            if (!ProcessOperationByCommandName(sContent, sCommand, sService, sFinish, callback))
            {
                ProcessOperationByServiceName(sService, message, callback);
            }
        }

        /// <summary>
        /// ShowContent and AddDialog both open the panel at the ball position and hand it the
        /// content, with the service name mapped through _strServerTypeMap: "feedback" renders as
        /// DIALOG and an unlisted name as NONE. Any other command, or an exception, returns false.
        /// </summary>
        private bool ProcessOperationByCommandName(string sContent, string sCommand, string sService, string sFinish, MessageCallback callback)
        {
            Logger.Instance.Info(ClassName, "ProcessOperationByCommandName", "Begin and command is {0}", sCommand);
            bool ret = true;

            try
            {
                if (sCommand == Constants.OperationCommand_ShowContent || sCommand == Constants.OperationCommand_AddDialog)
                {
                    // Resets the flag that the HidePanel command sets to true.
                    VoicePanelWindowViewModelInstance.WaitingForCloseWindow = false;
                    if (this.ChangeViewEvent != null)
                    {
                        var args = new ChangeViewEventArgs()
                        {
                            ToView = ViewType.VoicePanelView,
                            Placement = EM_Placement.Ball
                        };
                        this.ChangeViewEvent(args);
                    }
                    VoicePanelWindowViewModelInstance.OnContentChanged(_strServerTypeMap.ContainsKey(sService) ? _strServerTypeMap[sService] : ServiceType.NONE, sContent, sFinish, callback);
                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                ret = false;
                Logger.Instance.Error(ClassName, "ProcessOperationByCommandName", "Failed for {0}", ex.Message);
            }

            Logger.Instance.Info(ClassName, "ProcessOperationByCommandName", "End");
            return ret;
        }

        /// <summary>
        /// Delegates to VoiceClientModuleController. On false or an exception, a status-1 reply
        /// goes back through the callback with the module's response text, or with the default
        /// failure text "处理失败" when that text is empty.
        /// </summary>
        private bool ProcessOperationByServiceName(string sService, string message, MessageCallback callback)
        {
            Logger.Instance.Info(ClassName, "ProcessOperationByServiceName", "Begin and service={0}", sService);
            bool ret = true;
            string sResponse = "";

            try
            {
                ret = VoiceClientModuleController.Instance.ProcessOperation(sService, message, callback,out sResponse);
            }
            catch (Exception ex)
            {
                ret = false;
                Logger.Instance.Error(ClassName, "ProcessOperationByServiceName", "Failed for {0}", ex.Message);
            }


            if (!ret)
            {
                ServiceType serviceType = MessageAssembler.ServiceNameToType(sService);

                if (string.IsNullOrEmpty(sResponse))
                {
                    sResponse = "处理失败";
                }

                // ResponseOfOperation only invokes the callback while the channel is connected.
                this.ResponseOfOperation(serviceType, status: 1, callback: callback, keyword: "ProcessOperationByServiceName", response: sResponse);
            }
            Logger.Instance.Info(ClassName, "ProcessOperationByServiceName", "End");
            return ret;
        }

        /// <summary>
        /// Routes by message type: cognition is handled in this class, translation, subtitle and
        /// dictation go to SpeechServiceManager, Others to its own switch, and unknown types are
        /// dropped.
        /// </summary>
        private void ProcessEngineMessageV2(ServiceMessage sMessage, MessageCallback callback)
        {
            try
            {
                if (sMessage != null)
                {
                    switch (sMessage.Msg)
                    {
                        case Constants.MessageType_Cognition:
                            this.ProcessEngineMessageV2_Cognition(sMessage, callback);
                            break;
                        case Constants.MessageType_Translation:
                            this.ProcessEngineMessageV2_Translation(sMessage, callback);
                            break;
                        case Constants.MessageType_Subtitle:
                            this.ProcessEngineMessageV2_Subtitle(sMessage, callback);
                            break;
                        case Constants.MessageType_VoiceInput:
                            this.ProcessEngineMessageV2_Dictation(sMessage, callback);
                            break;
                        case Constants.MessageType_Others:
                            this.ProcessEngineMessageV2_Others(sMessage, callback);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "ProcessEngineMessageV2",
                    "Exception=" + ex.Message + ".");
            }
        }

        private void ProcessEngineMessageV2_Cognition(ServiceMessage sMessage, MessageCallback callback)
        {
            try
            {
                switch (sMessage.Command)
                {
                    case Constants.CognitionCommand_Cognition_EngineStatus:
                        {
                            var cognitionStatusContent = sMessage?.Content?.Content as CognitionStatusContent;
                            if (cognitionStatusContent != null)
                            {
                                VoicePanelWindowViewModelInstance.SetEngineStatus(cognitionStatusContent);
                                // An authorisation failure returns early after requesting the OOBE
                                // window, once the engine status has been recorded.
                                if (cognitionStatusContent.ErrorCode == MessageAssembler.ErrorCode_AuthIDFailed)
                                {
                                    //授权过期
                                    Instance.ShowOOBEWindow();
                                    return;
                                }
                            }
                            break;
                        }
                    // The engine asks for a wake-up; Wakeup then sends WakeupStart back with the
                    // trigger type, using AUTH when the content is not an ACTIVATION_TYPE.
                    case Constants.CognitionCommand_Cognition_WakeupStart:
                        {
                            var wakeupType = sMessage?.Content?.Content;
                            if (wakeupType is ACTIVATION_TYPE)
                            {
                                var type = (ACTIVATION_TYPE)wakeupType;
                                this.Wakeup(true,type);
                            }
                            else
                            {
                                this.Wakeup(true,Evritra.Voice.Common.ACTIVATION_TYPE.AUTH);
                            }
                            break;
                        }
                    // Marks the panel as waiting to close before any close event. The close
                    // happens only when a handler exists and the content is a double, and the
                    // delay is clamped to at least 1: 0.3 becomes 1, 5 stays 5. Any other content
                    // leaves the flag set without closing.
                    case Constants.CognitionCommand_Cognition_HidePanel:
                        {
                            VoicePanelWindowViewModelInstance.WaitingForCloseWindow = true;
                            if (CloseViewEvent != null)
                            {
                                var params_time = sMessage?.Content?.Content;
                                if (params_time is Double)
                                {
                                    var time = (Double)params_time;
                                    if (time < 1)
                                        time = 1;

                                    var args = new CloseViewEventArgs()
                                    {
                                        CloseView = ViewType.VoicePanelView,
                                        Sender = this,
                                        Data = time
                                    };
                                    this.CloseViewEvent(args);
                                }
                            }
                        }
                        break;
                    case Constants.CognitionCommand_Cognition_SkillResultAction:
                        {
                            var actionData = sMessage?.Content?.Content as SkillResultActionData;
                            if (actionData != null)
                            {
                                this.OnSkillResultAction(actionData, callback);
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "ProcessEngineMessageV2_Cognition",
                    "Exception=" + ex.Message + ".");
            }
        }

        /// <summary>
        /// Translation, subtitle and dictation messages are handled entirely by
        /// SpeechServiceManager, with the engine's callback passed along.
        /// </summary>
        private void ProcessEngineMessageV2_Translation(ServiceMessage sMessage, MessageCallback callback)
        {
            SpeechServiceManager.Instance.ProcessTranslationMessage(sMessage, callback);
        }

        private void ProcessEngineMessageV2_Subtitle(ServiceMessage sMessage, MessageCallback callback)
        {
            SpeechServiceManager.Instance.ProcessSubtitleMessage(sMessage, callback);
        }

        private void ProcessEngineMessageV2_Dictation(ServiceMessage sMessage, MessageCallback callback)
        {
            SpeechServiceManager.Instance.ProcessVoiceinputMessage(sMessage, callback);
        }

        /// <summary>
        /// CameraMeeting's bool becomes the autoStart argument of ActivateTranslator_CameraMeeting,
        /// a token expiry refreshes the account token, VSI control strings go to OnVsiControlEvent,
        /// feature usage is forwarded to the main window, and the audio-device result is ignored.
        /// </summary>
        private void ProcessEngineMessageV2_Others(ServiceMessage sMessage, MessageCallback callback)
        {
            switch (sMessage.Command)
            {
                case Constants.OthersCommand_CameraMeeting:
                    {
                        var closeWindow = sMessage?.Content?.Content;
                        if (closeWindow is bool)
                        {
                            this.ActivateTranslator_CameraMeeting((bool)closeWindow);
                        }
                        break;
                    }
                case Constants.OthersCommand_Lid_TokenExpired:
                    {
                        Logger.Instance.Info(ClassName, "ProcessEngineMessageV2_Others", "Lid_TokenExpired");
                        EvritraIDManager.Instance.RefreshToken();// 向CloudAPI发送Lid刷新请求
                        break;
                    }
                case Constants.OthersCommand_Use_EngineAI_Control_VSI:
                    {
                        string request = sMessage?.Content?.Content as string;
                        if (request != null)
                        {
                            this.OnVsiControlEvent(request);
                        }
                        break;
                    }
                // This case has no braces, so usageData is scoped to the whole switch block and no
                // other case may declare a variable with that name.
                case Constants.OthersCommand_Register_VoiceFeatureUsage:
                    var usageData = sMessage?.Content?.Content as VoiceFeatureUsage;
                    if (usageData != null)
                    {
                        //register the intent usage with the FDN service.
                        try
                        {
                            Logger.Instance.Debug(ClassName, "ProcessEngineMessageV2_Others", "Received RegisterVoiceFeatureUsageWithFDN message: Sending to MainWindow...");
                            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
                            {
                                Type = MainWindowEventType.RegisterVoiceFeatureUsageWithFDN,
                                Args = usageData
                            });
                        }
                        catch (Exception ex)
                        {
                            Logger.Instance.Error(ClassName, "ProcessEngineMessageV2_Others", "Exception handling RegisterVoiceFeatureUsageWithFDN message: " + ex.Message);
                        }
                    }
                    else
                    {
                        Logger.Instance.Warn(ClassName, "ProcessEngineMessageV2_Others", $"Received RegisterVoiceFeatureUsageWithFDN message: but it has the wrong content...");
                    }
                    break;
                case Constants.OthersCommand_SetAudioDeviceInUseResult:
                    break;
                case Constants.OthersCommand_Cognition_QueryVoicePanelStatus:
                    this.QueryVoicePanelStatus();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A voice-session request starts a session with the OVERSEA trigger and, when args is
        /// present, records a telemetry pair chosen by its code: 101 to 104 each map to the keyword
        /// and engine strings shown, any other value to "other"/"unknown". args must then be a
        /// boxed int, otherwise the cast throws.
        /// </summary>
        private void OnActivationEvent(ActivationEventType evt, object args)
        {
            switch (evt)
            {
                case ActivationEventType.VoiceSessionRequest:
                    {
                        this.Wakeup(true,Evritra.Voice.Common.ACTIVATION_TYPE.OVERSEA);

                        if (args!= null && (int)args == 101)
                        {
                            LVALudp.Instance.Ludp_VoiceService_WoV("nihaocydaria", "AISPEECH");
                        }
                        else if (args != null && (int)args == 102)
                        {
                            LVALudp.Instance.Ludp_VoiceService_WoV("xiaolexiaole", "AISPEECH");
                        }
                        else if (args != null && (int)args == 103)
                        {
                            LVALudp.Instance.Ludp_VoiceService_WoV("xiaolexiaole", "LRD");
                        }
                        else if (args != null && (int)args == 104)
                        {
                            LVALudp.Instance.Ludp_VoiceService_WoV("nihaocydaria", "LRD");
                        }
                        else if (args != null)
                        {
                            LVALudp.Instance.Ludp_VoiceService_WoV("other", "unknown");
                        }
                        break;
                    }

                case ActivationEventType.VoiceSessionRequestCustomized:
                    {
                        this.Wakeup(true,Evritra.Voice.Common.ACTIVATION_TYPE.CUSTOM_KEYWORD);
                        break;
                    }

                // A settings update from the activation controller refreshes the wake-on-voice
                // options in the settings view model; StateChanged is ignored.
                case ActivationEventType.VoiceSettingUpdated:
                    {
                        this.SettingViewModelInstance?.UpdateWovSettings();
                        break;
                    }
                case ActivationEventType.StateChanged:
                {
                    break;
                }

                // For args 2 the request text is {"event":"activation_setting", "param":"2"}; the
                // doubled braces in the format string produce literal braces.
                case ActivationEventType.SetActivation:
                    {
                        SendVsiControlRequestToService(string.Format("{{\"event\":\"activation_setting\", \"param\":\"{0}\"}}", (int)args));
                        break;
                    }

                // The try covers only the send; the lambda runs later, when the service replies. A
                // non-empty "param" that parses to 0 or more selects that hardware keyword index,
                // and negative values are ignored.
                case ActivationEventType.SetHwKeyword:
                    {
                        try
                        {
                            SendVsiControlRequestToService(
                                string.Format("{{\"event\":\"activation_select_hwkeyword\", \"param\":\"{0}\"}}", (int)args),
                                (reason, response) =>
                                {
                                    var request = JObject.Parse(response);
                                    var index = request["param"]?.ToString();
                                    if (!string.IsNullOrEmpty(index))
                                    {
                                        int value = int.Parse(index);
                                        if (value >= 0)
                                        {
                                            VoiceActivationController.Instance.OnHwkeywordSelected(value);
                                        }
                                    }
                                });
                        }
                        catch (Exception ex)
                        {
                            Logger.Instance.Info(nameof(ViewModelManager), nameof(OnActivationEvent),
                                $"SetHwKeyword ex: {ex.Message}");
                        }

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Forwards captured audio to the recogniser; the status argument is not used.
        /// </summary>
        private void OnAudioDataEvent(ActivationStatus status, byte[] data)
        {
            VoiceRecognizeController.Instance.SendSampleData(data);
        }

        /// <summary>
        /// async void, so callers do not wait and exceptions end in the catch here. JObject.Parse
        /// throws on invalid JSON instead of returning null, so bad text also lands in the catch.
        /// start_capture stops recognition when capture cannot start; voice_session_active pauses
        /// wake-word activation until voice_session_deactive restarts it.
        /// </summary>
        private async void OnVsiControlEvent(string message)
        {
            try
            {
                Logger.Instance.Info(nameof(ViewModelManager), "OnMVARequestEvent", message ?? "");
                var json = JObject.Parse(message);
                if (json == null)
                {
                    Logger.Instance.Warn(nameof(ViewModelManager), "OnMVARequestEvent", "Parse message failed");
                    return;
                }

                if (json[Constants.KeyEvent] == null)
                {
                    Logger.Instance.Warn(nameof(ViewModelManager), "OnMVARequestEvent", "Can't get event name");
                    return;
                }

                var evtName = json[Constants.KeyEvent]?.ToString();

                switch (evtName)
                {
                    case "start_capture":
                        {
                            var isPressedEvent = json[Constants.KeyParam]?.ToString();

                            if (!await VoiceActivationController.Instance.StartCapture(null))
                            {
                                VoiceRecognizeController.Instance.StopRecognize();
                            }
                        }
                        break;

                    case "voice_session_active":
                        {
                            IsVoiceSessionActive = true;
                            VoiceActivationController.Instance.StopActivation();
                        }
                        break;

                    case "voice_session_deactive":
                        {
                            IsVoiceSessionActive = false;
                            VoiceActivationController.Instance.StartActivation();
                        }
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(nameof(ViewModelManager), "OnMVARequestEvent", "Exception: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Applied when OOBE completes: updates the three values, switches the client culture,
        /// refreshes the hot key in settings and persists. The voice flag is written only when
        /// true, while language and endpoint are written every time, even when null.
        /// </summary>
        public void UpdateOOBEInfo(bool isVoiceEnabled, string language, string endpoint)
        {
            this.IsVoiceEnabled = isVoiceEnabled;
            this.ProductLanguage = language;
            this.ProductEndpoint = endpoint;

            CultureInfoManager.SetClientCulture(CreateSpecificCultureInfo(ProductLanguage));

            ViewModelManager.Instance.UpdateHotKey(this.HotKey);

            if (this.IsVoiceEnabled)
            {
                ClientConfigManager.Instance.Write("setting", "enable_0303175", "true");
            }
            ClientConfigManager.Instance.Write("setting", "Language", this.ProductLanguage);
            ClientConfigManager.Instance.Write("setting", "EndPoint", this.ProductEndpoint);
        }

        /// <summary>
        /// Falls back to the current UI culture for an empty name or one CultureInfo cannot create;
        /// a specific name such as "zh-CN" is kept, and a neutral name such as "en" is turned into
        /// a specific culture by CreateSpecificCulture.
        /// </summary>
        private CultureInfo CreateSpecificCultureInfo(string productLanguage)
        {
            if (string.IsNullOrEmpty(productLanguage))
            {
                Logger.Instance.Warn(ClassName, "CreateSpecificCultureInfo",
                    $"Unable to get product language, CurrentUICulture will be used.");
                return CultureInfoManager.CurrentUICulture;
            }

            try
            {
                return CultureInfo.CreateSpecificCulture(productLanguage);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "CreateSpecificCultureInfo",
                    $"Unable to create specific culture by {productLanguage}, CurrentUICulture will be used. Exception={ex.Message}");
                return CultureInfoManager.CurrentUICulture;
            }
        }

        /// <summary>
        /// async void called from OnUpdateVsiProperty without being awaited. An empty token marks
        /// VSI unavailable. Otherwise VSI is marked available first (which pushes the cognition
        /// context), then the ad token, account balance, ad state and shortcuts are refreshed, and
        /// only then is VSIStatusChangedEvent raised, so queued hot-key and command-line handlers
        /// run after all of that.
        /// </summary>
        private async void UpdateVSIStatusCheckAuthTokenOnly(string sender, string authToken, string vsiEvritraID)
        {
            if (string.IsNullOrEmpty(authToken))
            {
                Logger.Instance.Info(ClassName, "UpdateVSIStatusCheckAuthTokenOnly",
                    $"IsVSIAvailable=false, because authToken is null or empty, vsiEvritraID={vsiEvritraID}.");
                this.IsVSIAvailable = false;

                VSIStatusChangedEvent?.Invoke((bool)this.IsVSIAvailable);
            }
            else
            {
                Logger.Instance.Info(ClassName, "UpdateVSIStatusCheckAuthTokenOnly",
                    $"IsVSIAvailable=true, vsiEvritraID={vsiEvritraID}.");
                this.IsVSIAvailable = true;
                AdvertisementManager.Instance.RefreshToken(authToken);

                //get the user balance status from cloud services
                await BalanceManager.Instance.GetAvailableTimeAsync();
                BalanceManager.Instance.UpdateAccountBalanceStatus?.Invoke();

                this.SetADStatus();

                this.UpdateShortcutsToService();

                VSIStatusChangedEvent?.Invoke((bool)this.IsVSIAvailable);
            }
        }

        /// <summary>
        /// Returns false when voice is already enabled or the argument is "lva:silent" in any case;
        /// every other argument, null included, shows OOBE.
        /// </summary>
        private bool CheckShowOOBEOrNot(bool voiceEnable, string startupArg)
        {
            Logger.Instance.Info(ClassName, "CheckShowOOBEOrNot", $"voiceEnable={voiceEnable}, startupArg={startupArg}.");
            bool showOOBE;

            if (voiceEnable)
            {
                showOOBE = false;
                Logger.Instance.Info(ClassName, "CheckShowOOBEOrNot", $"showThisTime={showOOBE}, because voiceEnable=true.");
                return showOOBE;
            }

            if (((startupArg != null) && startupArg.Equals("lva:silent", StringComparison.OrdinalIgnoreCase)))
            {
                showOOBE = false;
                Logger.Instance.Info(ClassName, "CheckShowOOBEOrNot", $"showThisTime={showOOBE}, because startupArg={startupArg}.");
                return showOOBE;
            }
            showOOBE = true;

            return showOOBE;
        }

        /// <summary>
        /// Error codes 1 and 2 both count as a login and push the account data to the recogniser;
        /// any other code is ignored.
        /// </summary>
        private void OnEvritraIDLogin(string id, int errorCode)
        {
            if (errorCode == 1 || errorCode == 2)
            {
                var userData = EvritraIDManager.Instance.GetEvritraIDData();
                VoiceRecognizeController.Instance.UpdateEvritraIdStatus(userData.UserID, userData.Token, userData.DeviceID, userData.AppID);
            }
        }

        /// <summary>
        /// Only code 1 clears the recogniser's account data.
        /// </summary>
        private void OnEvritraIDLogout(int errorCode)
        {
            if (errorCode == 1)
            {
                //add the following function to update the Evritra ID token when the evritra ID is not logged in.
                VoiceRecognizeController.Instance.UpdateEvritraIdStatus(null, null, null, null);
            }
        }

        /// <summary>
        /// Unlike login, any code other than 1 clears the recogniser's account data.
        /// </summary>
        private void OnEvritraIDRefreshToken(int errorCode)
        {
            if (errorCode == 1)
            {
                var userData = EvritraIDManager.Instance.GetEvritraIDData();
                VoiceRecognizeController.Instance.UpdateEvritraIdStatus(userData.UserID, userData.Token, userData.DeviceID, userData.AppID);
            }
            else
            {
                Logger.Instance.Error(ClassName, "OnEvritraIDRefreshToken", "Refresh EvritraID token failed");
                VoiceRecognizeController.Instance.UpdateEvritraIdStatus(null, null, null, null);
            }
        }

        /// <summary>
        /// Returns immediately; the work runs on a thread-pool task, so the view-model calls inside
        /// it run off the UI thread. Order: choose the product components, publish the endpoint
        /// list, re-enable the features and refresh menus, initialise the account, start wake-word
        /// activation once, then start the engine with the account data.
        /// </summary>
        public void InitialVSIEngine(string sender)
        {
            Logger.Instance.Info(ClassName, "InitialVSIEngine", "Begin, sender=" + sender + ".");
            Task.Run(async () =>
            {
                CuiRequestAgent.SetLanguage(this.ProductEndpoint, this.ProductLanguage, this.ServerType);
                uint components = 0;
                // The BIOS SystemVersion is matched against the cloud "component" patterns and the
                // product serial number against the "specified" device lists.
                string machineType = Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemVersion", "") as string;
                string product_sn = NativeWrapper.GetProductSN();
                components = QueryProductComponent(this.ProductEndpoint, machineType, product_sn);
                // A zero result means neither the cloud nor the cached configuration supplied a
                // mask. Unless the registry marks the product channel as "preload", the fixed mask
                // 2112 is used instead; on preload it stays 0.
                if (components == 0)
                {
                    bool ispreload = false;
                    var regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra\LVAD", false);
                    if (regKey != null)
                    {
                        var productChannel = regKey.GetValue("ProductChannel") as string;
                        if (!string.IsNullOrEmpty(productChannel) && productChannel.Equals("preload", StringComparison.OrdinalIgnoreCase))
                        {
                            ispreload = true;
                        }
                        regKey.Close();
                    }
                    if (!ispreload)
                    {
                        components = 2112;
                    }
                }

                VoicePropertyManager.Instance.VsiPropertyChange -= OnUpdateVsiProperty;
                VoicePropertyManager.Instance.VsiPropertyChange += OnUpdateVsiProperty;

                // The lock covers the clear and the refill together.
                lock (VoicePropertyManager.Instance.ProductLanguages)
                {
                    VoicePropertyManager.Instance.ProductLanguages.Clear();
                    foreach (KeyValuePair<string, string> kvp in _serverEndpoints)
                    {
                        VoicePropertyManager.Instance.ProductLanguages.Add(new LanguageItem(kvp.Key, kvp.Value));
                    }
                }

                // All features are re-enabled whatever the component mask, then the window, tray
                // menu and basic settings are refreshed from these flags.
                this.CognitiveEnabled = true;
                this.TranslationEnabled = true;
                this.VoiceInputEnabled = true;
                this.SubtitleEnabled = true;
                this.ChangeModuleFeatures();
                this.ChangeNotifyIconContextMenu();
                this.SettingViewModelInstance.UpdateBasicSettings();

                // initial EvritraID
                Logger.Instance.Info(ClassName, "InitialVSIEngine", "initial EvritraID");
                // The account data must be initialised before the activation controller and engine
                // start. The engine receives it through GetEvritraIDData below.
                await EvritraIDManager.Instance.InitialEvritraIDInstance();

                // Skipped once activation is initialised, so repeated calls neither reinitialise
                // it nor touch its handlers.
                if (!VoiceActivationController.Instance.IsInited)
                {
                    // MVA
                    VoiceActivationController.Instance.AudioDataEvent -= OnAudioDataEvent;
                    VoiceActivationController.Instance.AudioDataEvent += OnAudioDataEvent;

                    VoiceActivationController.Instance.ActivationEvent -= OnActivationEvent;
                    VoiceActivationController.Instance.ActivationEvent += OnActivationEvent;

                    // InitActivation yields the enabled component bits; a set WOV bit reports
                    // far-field voice as available (1), otherwise unavailable (0).
                    if ((await VoiceActivationController.Instance.InitActivation(components) & (uint)VoiceActivationComponent.WOV) > 0)
                    {
                        Logger.Instance.Info(ClassName, "InitialVSIEngine", "mva available");
                        VoiceRecognizeController.Instance.SetVoiceStatus(
                            VOICE_STATUS_TYPE.VOICE_ACTIVE_FIELD_FAR,
                            1,
                            null);
                    }
                    else
                    {
                        Logger.Instance.Info(ClassName, "InitialVSIEngine", "mva unavailable");
                        VoiceRecognizeController.Instance.SetVoiceStatus(
                            VOICE_STATUS_TYPE.VOICE_ACTIVE_FIELD_FAR,
                            0,
                            null);
                    }
                    VoiceActivationController.Instance.StartActivation();
                    this.SettingViewModelInstance?.UpdateWovSettings();
                }

                //解析引擎服务消息和状态
                VoiceEngineController.Instance.EngineEvent -= Instance_EngineEvent;
                VoiceEngineController.Instance.EngineEvent += Instance_EngineEvent;
                // Read after InitialEvritraIDInstance has completed, so the engine starts with
                // the current account data.
                var userData = EvritraIDManager.Instance.GetEvritraIDData();
                // The engine is started last, with the component mask, server type, client log
                // settings and the account data read after InitialEvritraIDInstance completed.
                VoiceEngineController.Instance.Initial(this.ProductLanguage, this.ProductEndpoint, components, this.ServerType,
                    ClientConfigManager.Instance.ClientLogLevel,
                    ClientConfigManager.Instance.ClientLogPath,
                    userData);

                CheckServiceInstalled();

                Logger.Instance.Info(ClassName, "InitialVSIEngine", "Task End, sender=" + sender + ".");
            });
        }

        /// <summary>
        /// Runs on each VSI property change: updates the request token and speech-to-text config,
        /// then recomputes VSI availability without awaiting it, so the VSI settings refresh may
        /// run before the balance query finishes.
        /// </summary>
        private void OnUpdateVsiProperty(object sender, object param)
        {
            CuiRequestAgent.CuiToken = VoicePropertyManager.Instance.AuthToken;

            SpeechServiceManager.Instance.UpdateVoiceToTextConfig(VoicePropertyManager.Instance.VoiceToTextConfig);

            UpdateVSIStatusCheckAuthTokenOnly(
                "VsiProperty",
                VoicePropertyManager.Instance.AuthToken,
                VoicePropertyManager.Instance.EvritraID);

            this.SettingViewModelInstance.UpdateVSISettings();
        }

        /// <summary>
        /// Determines the feature mask for this device and caches it in the product profile. Only
        /// the CN endpoint consults the cloud; any other endpoint writes and returns 0. Bits:
        /// recognition 1, translation 2, voiceinput 4, subtitle 8, with the hex "wov" and "keyword"
        /// values OR'd in. A "specified" entry whose device list holds the serial wins, then a
        /// "component" entry whose pattern matches the model, then "defaultcomponent"; a match
        /// replaces the default rather than adding to it.
        /// </summary>
        public uint QueryProductComponent(string productEndpoint, string modelName, string productSn)
        {
            Logger.Instance.Info(ClassName, "QueryProductComponent", "Region=" + productEndpoint + ", modelName=" + modelName + ", productSn=" + productSn);
            // Cleared on every call, so the list reflects only this query.
            _serverEndpoints.Clear();
            uint retComponent = 0x00;
            if (productEndpoint.Equals(Constants.EndpointCode_CN, StringComparison.OrdinalIgnoreCase))
            {
                #region cloud setting
                string settings = null;
                try
                {
                    // The address can be set in the client config, so a run can use a server of its own.
                    string address = ClientConfigManager.Instance.Read("setting", "CloudConfigAddress");
                    // The "CloudConfigAddress" client setting, when present, replaces the built-in
                    // address.
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.IsNullOrEmpty(address) ? "https://cuiapi.example/fusionservice/lvaconfig/v1.0/download" : address);
                    request.Method = "GET";
                    //添加header
                    request.Headers.Add("Authorization", "Bearer <ACCESS_TOKEN>");

                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                        {
                            string body = sr.ReadToEnd();

                            // Keeps the text from the first '{' to the last '}', e.g. cb({"a":1});
                            // becomes {"a":1}. A body without '{' makes Substring throw, and the
                            // catch leaves settings null.
                            int startIndex = body.IndexOf('{');
                            int endIndex = body.LastIndexOf('}');
                            if (endIndex > startIndex)
                            {
                                settings = body.Substring(startIndex, endIndex - startIndex + 1);
                            }
                            else
                            {
                                settings = body.Substring(startIndex);
                            }

                            response.Close();
                            sr.Close();
                            stream.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Warn(ClassName, "QueryProductComponent", ex.Message);
                }

                try
                {
                    //error			
                    if (string.IsNullOrEmpty(settings))
                    {
                        // On download failure the mask cached by the last query is returned, e.g.
                        // a stored "15" gives 15, and this early return skips the profile write. A
                        // stored value that is not a number makes uint.Parse throw; the method
                        // then falls through to write and return 0.
                        Logger.Instance.Warn(ClassName, "QueryProductComponent", "Get cloud setting failed");
                        //return default
                        string componentstr = NativeWrapper.ReadProfile("product", "conponent");
                        if (!string.IsNullOrEmpty(componentstr))
                        {
                            retComponent = uint.Parse(componentstr);
                        }
                        return retComponent;
                    }

                    JObject jobj = JObject.Parse(settings);
                    JToken subJobj = null;
                    //endpoint			
                    if (jobj["endpoint"] != null && jobj["endpoint"].Count() > 0)
                    {
                        // When several entries share the product endpoint the last one is used;
                        // for each location the first display name seen is kept.
                        for (int i = 0; i < jobj["endpoint"].Count(); i++)
                        {
                            if (jobj["endpoint"][i]["location"] != null)
                            {
                                string location = jobj["endpoint"][i]["location"].ToString();
                                if (location.Equals(productEndpoint, StringComparison.OrdinalIgnoreCase))
                                {
                                    subJobj = jobj["endpoint"][i];
                                }
                                if (!_serverEndpoints.ContainsKey(location) && jobj["endpoint"][i]["displayname"] != null)
                                {
                                    _serverEndpoints.Add(location, jobj["endpoint"][i]["displayname"].ToString());
                                }
                            }
                        }
                    }
                    if (subJobj != null)
                    {
                        // Example: {"wov":"40","recognition":"true","translation":"true"} gives
                        // 0x40 | 1 | 2 = 67. Convert.ToUInt32 with base 16 throws on non-hex text,
                        // which ends in the outer catch with whatever mask had been assigned so
                        // far.
                        if (subJobj["defaultcomponent"] != null)
                        {
                            JToken tmpObj = subJobj["defaultcomponent"];
                            uint tmpComponent = 0;
                            if (tmpObj["wov"] != null)
                            {
                                var str = tmpObj["wov"].ToString();
                                tmpComponent |= Convert.ToUInt32(str, 16);
                            }
                            if (tmpObj["keyword"] != null)
                            {
                                var str = tmpObj["keyword"].ToString();
                                tmpComponent |= Convert.ToUInt32(str, 16);
                            }
                            if (tmpObj["recognition"] != null && tmpObj["recognition"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                            {
                                tmpComponent |= 1;
                            }
                            if (tmpObj["translation"] != null && tmpObj["translation"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                            {
                                tmpComponent |= 2;
                            }
                            if (tmpObj["voiceinput"] != null && tmpObj["voiceinput"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                            {
                                tmpComponent |= 4;
                            }
                            if (tmpObj["subtitle"] != null && tmpObj["subtitle"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                            {
                                tmpComponent |= 8;
                            }

                            retComponent = tmpComponent;
                        }

                        bool found = false;

                        // Exact serial-number match ignoring case; the first matching device ends
                        // both loops through found.
                        if (subJobj["specified"] != null)
                        {
                            JToken tmpArr = subJobj["specified"];
                            for (int i = 0; i < tmpArr.Count() && !found; i++)
                            {
                                var tmpObj = tmpArr[i];
                                if (tmpObj["devices"] != null)
                                {
                                    for (int u = 0; u < tmpObj["devices"].Count(); u++)
                                    {
                                        //region compare			
                                        if (tmpObj["devices"][u].ToString().Equals(productSn, StringComparison.OrdinalIgnoreCase))
                                        {
                                            uint tmpComponent = 0;
                                            if (tmpObj["wov"] != null)
                                            {
                                                var str = tmpObj["wov"].ToString();
                                                tmpComponent |= Convert.ToUInt32(str, 16);
                                            }
                                            if (tmpObj["keyword"] != null)
                                            {
                                                var str = tmpObj["keyword"].ToString();
                                                tmpComponent |= Convert.ToUInt32(str, 16);
                                            }
                                            if (tmpObj["recognition"] != null && tmpObj["recognition"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                                            {
                                                tmpComponent |= 1;
                                            }
                                            if (tmpObj["translation"] != null && tmpObj["translation"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                                            {
                                                tmpComponent |= 2;
                                            }
                                            if (tmpObj["voiceinput"] != null && tmpObj["voiceinput"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                                            {
                                                tmpComponent |= 4;
                                            }
                                            if (tmpObj["subtitle"] != null && tmpObj["subtitle"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                                            {
                                                tmpComponent |= 8;
                                            }
                                            retComponent = tmpComponent;
                                            found = true;
                                            break;
                                        }
                                        //endregion			
                                    }
                                }
                            }
                        }

                        // Each product entry is a regular expression anchored at both ends and
                        // matched ignoring case, e.g. "20A.*" matches the model "20AB" while "20A"
                        // matches only "20A". A null model name makes Regex.IsMatch throw into the
                        // catch.
                        if (!found && subJobj["component"] != null)
                        {
                            JToken tmpArr = subJobj["component"];
                            for (int i = 0; i < tmpArr.Count() && !found; i++)
                            {
                                var tmpObj = tmpArr[i];
                                if (tmpObj["products"] != null)
                                {
                                    for (int u = 0; u < tmpObj["products"].Count(); u++)
                                    {
                                        //region compare	
                                        var rules = $@"^{tmpObj["products"][u].ToString()}$";
                                        if (Regex.IsMatch(modelName, rules, RegexOptions.IgnoreCase))
                                        {
                                            uint tmpComponent = 0;
                                            if (tmpObj["wov"] != null)
                                            {
                                                var str = tmpObj["wov"].ToString();
                                                tmpComponent |= Convert.ToUInt32(str, 16);
                                            }
                                            if (tmpObj["keyword"] != null)
                                            {
                                                var str = tmpObj["keyword"].ToString();
                                                tmpComponent |= Convert.ToUInt32(str, 16);
                                            }
                                            if (tmpObj["recognition"] != null && tmpObj["recognition"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                                            {
                                                tmpComponent |= 1;
                                            }
                                            if (tmpObj["translation"] != null && tmpObj["translation"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                                            {
                                                tmpComponent |= 2;
                                            }
                                            if (tmpObj["voiceinput"] != null && tmpObj["voiceinput"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                                            {
                                                tmpComponent |= 4;
                                            }
                                            if (tmpObj["subtitle"] != null && tmpObj["subtitle"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                                            {
                                                tmpComponent |= 8;
                                            }
                                            retComponent = tmpComponent;
                                            found = true;
                                            break;
                                        }
                                        //endregion	
                                    }
                                }
                            }
                        }
                    }
                }

                catch (Exception ex)
                {
                    Logger.Instance.Error(ClassName, "QueryProductComponent", "Exception - {0}", ex.Message);
                }
                #endregion
            }

            // Rewritten on every path that reaches here, including 0 for a non-CN endpoint.
            NativeWrapper.WriteProfile("product", "conponent", $"{retComponent}");
            return retComponent;
        }

        /// <summary>
        /// Engine messages arrive either as a ServiceMessage object (V2 routing) or as raw JSON
        /// text (V1 routing); other event types and payloads are ignored.
        /// </summary>
        private void Instance_EngineEvent(object sender, EngineEventArgs e)
        {
            if(e.Type == EngineEventType.Message)
            {
                var serviceMessage = e?.Args as ServiceMessage;
                if(serviceMessage != null)
                {
                    this.ProcessEngineMessageV2(serviceMessage, e?.Callback);
                    return;
                }

                var msg = e?.Args as string;
                if(msg != null)
                {
                    this.ProcessEngineMessageV1(msg, e?.Callback);
                }
            }
        }

        /// <summary>
        /// In-process path to the engine, used by most outgoing requests in this class; returns
        /// true once handed over, false for null or an exception.
        /// </summary>
        public bool SendMessageToService(ClientMessage cMessage, MessageCallback callback = null)
        {
            try
            {
                Logger.Instance.Info(ClassName, "SendMessageToService", "Begin.");
                if (cMessage == null)
                {
                    Logger.Instance.Error(ClassName, "SendMessageToService", "Message null ");
                    return false;
                }
                VoiceEngineController.Instance.HandleClientMessageV2(cMessage, callback);

                return true;

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "SendMessageToService", "Failed for {0}", ex.Message);
            }
            Logger.Instance.Info(ClassName, "SendMessageToService", "End");
            return false;
        }

        /// <summary>
        /// Serialises the response to JSON and passes it to the callback with MsgFinish_OK; a null
        /// callback still returns true, a null response returns false.
        /// </summary>
        public bool ResponseSkillIntentCallbackToService(SkillIntentCallback response, MessageCallback callback)
        {
            try
            {
                Logger.Instance.Info(ClassName, "ResponseSkillIntentCallbackToService", "Begin.");
                if (response == null)
                {
                    return false;
                }

                string text = JsonConvert.SerializeObject(response);
                if (callback != null)
                {
                    callback(MsgFinishReason.MsgFinish_OK, text);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "ResponseSkillIntentCallbackToService", "Failed for {0}", ex.Message);
            }
            Logger.Instance.Info(ClassName, "ResponseSkillIntentCallbackToService", "End");
            return false;
        }

        /// <summary>
        /// Builds a status reply that reaches the requester only while the channel is connected and
        /// a callback was supplied; otherwise it is only logged.
        /// </summary>
        public void ResponseOfOperation(ServiceType type, int status, MessageCallback callback, string keyword, string response = "")
        {
            string msg = MessageAssembler.ResponseStatus(type, "", status, keyword, response);
            Logger.Instance.Info(ClassName, "ResponseOfOperation", "Begin and msg is : {0}", msg);

            if (ChannelClient.Instance.State == ChannelState.Connected && callback != null)
            {
                callback(MsgFinishReason.MsgFinish_OK, msg);
            }
            Logger.Instance.Info(ClassName, "ResponseOfOperation", "End");
        }

        /// <summary>
        /// Wraps a JSON control string as an Others/Use_EngineAI_Control_VSI message and sends it
        /// over ChannelClient; the callback receives the reply, which SetHwKeyword reads. Empty
        /// text returns false without sending.
        /// </summary>
        public bool SendVsiControlRequestToService(string message, MessageCallback callback = null)
        {
            try
            {
                Logger.Instance.Debug(ClassName, "SendVsiControlRequestToService", "Begin.");
                if (string.IsNullOrEmpty(message))
                {
                    return false;
                }

                var content = new ContentData()
                {
                    Content = message,
                    ContentType = typeof(string),
                    UnSerializable = true
                };
                var request = new ClientMessage()
                {
                    Msg = Constants.MessageType_Others,
                    Command = Constants.OthersCommand_Use_EngineAI_Control_VSI,
                    Content = content,
                };

                string msg = JsonConvert.SerializeObject(request);
                if (!ChannelClient.Instance.SendMessage(msg, callback))
                {
                    Logger.Instance.Error(ClassName, "SendVsiControlRequestToService", "ChannelClient send MVA message Failed ");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "SendVsiControlRequestToService", "Failed for {0}", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Must run before Initial and before any member that dereferences these view models.
        /// </summary>
        public void CreateViewModelInstances()
        {
            Logger.Instance.Info(ClassName, "CreateViewModelInstances", "Begin");

            this.SettingViewModelInstance = new SettingViewModel();
            this.VoicePanelWindowViewModelInstance = new VoicePanelWindowViewModel();
            this.TranslateViewModelInstance = new TranslateViewModel();
            this.SubtitleViewModelInstance = new SubtitleViewModel();
            this.VoiceInputViewModelInstance = new VoiceInputViewModel();
            this.AudioTranslationViewModel = new AudioTranslationViewModel();

            Logger.Instance.Info(ClassName, "CreateViewModelInstances", "End");
        }

        /// <summary>
        /// Asks the engine for its property values; the answer is not handled in this method.
        /// </summary>
        public void QueryAppSettings()
        {
            Logger.Instance.Info(ClassName, "QueryAppSettings", "Begin ");
            try
            {
                ClientMessage message = new ClientMessage()
                {
                    Msg = Constants.MessageType_Property,
                    Command = Constants.PropertyCommand_Property_Query,
                };
                ViewModelManager.Instance.SendMessageToService(message);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "QueryAppSettings", "Failed for {0}", ex.Message);
            }
            Logger.Instance.Info(ClassName, "QueryAppSettings", "End");
        }
        #region Translation 
        /// <summary>
        /// Module events carry a flag: true opens the view, false closes it; the translation
        /// handler below follows the same rule.
        /// </summary>
        private void Instance_DictationEvent(object sender, bool e)
        {
            if (e)
            {
                ActivateVoiceInput();
            }
            else
            {
                DeactivateVoiceInput();
            }
        }

        private void Instance_TranslationEvent(object sender, bool e)
        {
            if (e)
            {
                ActivateTranslator();
            }
            else
            {
                DeactivateTranslator();
            }
        }
        #endregion
        /// <summary>
        /// Media-card events open the card on the screen with the module's event arguments as view
        /// data.
        /// </summary>
        private void Instance_MediaCardModuleEvent(object sender, MediaCardModuleEventArgs e)
        {
            if (ChangeViewEvent != null)
            {
                var args = new ChangeViewEventArgs()
                {
                    ToView = ViewType.MediaCard,
                    Placement = EM_Placement.Screen,
                    Data = e
                };
                ChangeViewEvent(args);
            }
        }

        /// <summary>
        /// Requests raised by SpeechServiceManager go to the engine through SendMessageToService;
        /// the boolean result is discarded.
        /// </summary>
        private void Instance_SendMessageToServiceEvent(object sender, ClientMessage message)
        {
            this.SendMessageToService(message);
        }

        /// <summary>
        /// Only a change of UserExperiencePlan reaches the service; other property changes are
        /// ignored.
        /// </summary>
        private void OnSettingPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName.Equals("UserExperiencePlan"))
            {
                this.UpdateCognitionContextToService("OnSettingPropertyChanged");
            }
        }

        /// <summary>
        /// Sends the shared cognition context with the current user-experience transcript setting;
        /// invoked when VSI becomes available and when that setting changes. A failed send is only
        /// logged at debug level.
        /// </summary>
        private void UpdateCognitionContextToService(string sender)
        {
            Logger.Instance.Info(ClassName, "UpdateCognitionContextToService", "Begin, sender=" + sender + ".");
            try
            {
                if (this.cognitionContext == null)
                {
                    Logger.Instance.Warn(ClassName, "UpdateCognitionContextToService", "Cognition context is null");
                    return;
                }
                if (this.cognitionContext.UserExperiencePlanSettings == null)
                {
                    this.cognitionContext.UserExperiencePlanSettings = new UserExperiencePlanSettings();
                }
                this.cognitionContext.UserExperiencePlanSettings.Transcripts = this.SettingViewModelInstance.UserExperiencePlan;

                ContentData content = new ContentData()
                {
                    Name = Constants.CognitionCommand_Cognition_ContextUpdate,
                    Content = this.cognitionContext,
                    ContentType = typeof(CognitionContext)
                };

                ClientMessage clientMessage = new ClientMessage()
                {
                    Msg = Constants.MessageType_Context,
                    Command = Constants.CognitionCommand_Cognition_ContextUpdate,
                    Content = content
                };
                if (!this.SendMessageToService(clientMessage))
                {
                    Logger.Instance.Debug(ClassName, "UpdateCognitionContextToService", "SendMessageToService failed");
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "UpdateCognitionContextToService", "Failed for {0}", ex.Message);
            }
            Logger.Instance.Info(ClassName, "UpdateCognitionContextToService", "End");
        }

        private void Instance_NewPresentationOpened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// When the last presentation closes, a PowerpointRegister flag of false is sent; opening a
        /// presentation sends nothing.
        /// </summary>
        private void Instance_AllPresentationClosed(object sender, EventArgs e)
        {
            ContentData content = new ContentData()
            {
                Name = "PowerpointRegister",
                Content = false,
                ContentType = typeof(bool),
                UnSerializable = true
            };
            ClientMessage clientMessage = new ClientMessage()
            {
                Msg = Constants.MessageType_Others,
                Command = Constants.OthersCommand_Powerpoint_Register,
                Content = content
            };
            this.SendMessageToService(clientMessage);
        }

        /// <summary>
        /// Only the "microphone" source, in any case, is handled; 0 means off and any other value
        /// on.
        /// </summary>
        private void OnSystemValueChanged(string sourceName, int value)
        {
            if (sourceName.ToLower() == "microphone")
            {
                if (value == 0)
                {
                    this.IsMicrophoneOn = false;
                }
                else
                {
                    this.IsMicrophoneOn = true;
                }
            }
        }

        /// <summary>
        /// Gate for hot keys and command-line actions: OOBE must be complete (otherwise the OOBE
        /// window is shown) and the network reachable. BeginInvoke queues the toast on the UI
        /// thread and returns at once, so false is returned before the toast appears.
        /// </summary>
        private bool CheckClientStatus()
        {
            //Check the OOBE status
            if (!IsVoiceEnabled)
            {
                ShowOOBEWindow();
                Logger.Instance.Info(ClassName, "CheckClientStatus", $"False. IsVoiceEnabled={IsVoiceEnabled}.");
                return false;
            }

            //Check network status.
            if (!NetworkHelper.CheckNet())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var data = new ChangeViewEventArgs()
                    {
                        ToView = ViewType.CustomToast,
                        MainMessage = NetworkHelper.GetErrorDesc(),
                        Placement = EM_Placement.BottomRightScreen
                    };
                    Instance.ShowMessageDialogEvent?.Invoke(data);
                }));
                Logger.Instance.Info(ClassName, "CheckClientStatus", "False. CheckNet=false.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same checks as ActivateTranslator, but translation is started before the view change is
        /// requested, and nothing at all happens when no ChangeViewEvent handler exists.
        /// </summary>
        private void ActivateTranslator_CameraMeeting(bool autoStart)
        {
            try
            {
                Logger.Instance.Info("ViewModelManager", "ActivateTranslator_CameraMeeting", "Begin and autoStart is {0}", autoStart);
                if (!this.TranslationEnabled)
                {
                    Logger.Instance.Error(ClassName, "ActivateTranslator_CameraMeeting", "canceled as TranslationEnabled=false");
                    return;
                }

                if (!IsVoiceEnabled)
                {
                    ShowOOBEWindow();
                    return;
                }

                if (this.ChangeViewEvent != null)
                {
                    var args = new ChangeViewEventArgs()
                    {
                        ToView = ViewType.Translator
                    };

                    if (autoStart)
                    {
                        TranslateViewModelInstance.StartTranslateAuto();
                    }

                    this.ChangeViewEvent(args);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "ActivateTranslator_CameraMeeting", "Failed for {0}", ex.Message);
            }
        }

        /// <summary>
        /// Stops translation in every case and closes the view only when closeWindow is true.
        /// </summary>
        private void DeactivateTranslator_CameraMeeting(bool closeWindow)
        {
            if (!this.TranslationEnabled)
            {
                Logger.Instance.Error(ClassName, "DeactivateTranslator_CameraMeeting", "canceled as TranslationEnabled=false");
                return;
            }

            TranslateViewModelInstance.StopPrivate();

            if (closeWindow && this.CloseViewEvent != null)
            {
                var args = new CloseViewEventArgs()
                {
                    CloseView = ViewType.Translator
                };
                this.CloseViewEvent(args);
            }
        }

        /// <summary>
        /// Three checks in order: hot keys enabled in settings, the active hot key is the software
        /// one, and the client ready; only then is the configured action run.
        /// ProcessHardwareHotKeyEvent mirrors this for the hardware key.
        /// </summary>
        public void ProcessSoftwareHotKeyEvent()
        {
            if (!ViewModelManager.Instance.SettingViewModelInstance.IsHotKeyChecked)
            {
                Logger.Instance.Error(ClassName, "ProcessSoftwareHotKeyEvent", "IsHotKeyChecked=false.");
                return;
            }
            if (HotKey.Type != HotKeyType.SoftwareHotKey)
            {
                Logger.Instance.Error(ClassName, "ProcessSoftwareHotKeyEvent", "Software HotKey not availabled.");
                return;
            }
            if (!this.CheckClientStatus())
            {
                Logger.Instance.Error(ClassName, "ProcessSoftwareHotKeyEvent", "Client is not ready.");
                return;
            }

            this.HandleVoiceKeyEvent("HotKey", "SoftwareHotKeyEvents");
        }

        private void ProcessHardwareHotKeyEvent()
        {
            if (!ViewModelManager.Instance.SettingViewModelInstance.IsHotKeyChecked)
            {
                Logger.Instance.Error(ClassName, "ProcessHardwareHotKeyEvent", "IsHotKeyChecked=false.");
                return;
            }
            if (HotKey.Type != HotKeyType.HardwareHotKey)
            {
                Logger.Instance.Error(ClassName, "ProcessHardwareHotKeyEvent", "Hardware HotKey not availabled.");
                return;
            }
            if (!this.CheckClientStatus())
            {
                Logger.Instance.Error(ClassName, "ProcessHardwareHotKeyEvent", "Client is not ready.");
                return;
            }

            this.HandleVoiceKeyEvent("FnKey", "FnKeyEvents");
        }

        /// <summary>
        /// Runs the feature assigned to the voice key. With nothing selected, the first enabled
        /// feature in the order assistant, translator, dictation, subtitle is chosen and saved;
        /// e.g. with CognitiveEnabled false and TranslationEnabled true it becomes the translator.
        /// If all four are disabled, hotKey stays null and no case matches.
        /// </summary>
        private void HandleVoiceKeyEvent(string sCategory, string sAction)
        {
            var hotKey = ViewModelManager.Instance.SettingViewModelInstance?.CurrentHotKeyItem?.Item1;
            Logger.Instance.Info(ClassName, "HandleVoiceKeyEvent",
                $"Get hotKey from SettingViewModelInstance, hotKey={hotKey}, IsVSIAvailable={IsVSIAvailable}.");
            if (hotKey == null)
            {
                if (CognitiveEnabled)
                {
                    hotKey = Constants.SettingConfig_Setting_FnsOpenValue_VoiceAssistant;
                }
                else if (TranslationEnabled)
                {
                    hotKey = Constants.SettingConfig_Setting_FnsOpenValue_Translator;
                }
                else if (VoiceInputEnabled)
                {
                    hotKey = Constants.SettingConfig_Setting_FnsOpenValue_VoiceInput;
                }
                else if (SubtitleEnabled)
                {
                    hotKey = Constants.SettingConfig_Setting_FnsOpenValue_Subtitle;
                }
                Logger.Instance.Info(ClassName, "HandleVoiceKeyEvent",
                    "Unable get hotKey from SettingViewModelInstance, set default hotKey=" + hotKey + ".");
                ClientConfigManager.Instance.Write("setting", Constants.SettingConfig_Setting_FnsOpen, hotKey);
            }
            switch (hotKey)
            {
                case Constants.SettingConfig_Setting_FnsOpenValue_VoiceAssistant:
                    LudpWapper.Instance.Track(sCategory, sAction, new Tuple<string, string>("feature", "cognition"));
                    // Acts now when VSI is available, otherwise queues a one-shot handler on
                    // VSIStatusChangedEvent; removing before adding keeps repeated presses from
                    // queuing the action twice.
                    if (IsVSIAvailable != null && (bool)IsVSIAvailable)
                    {
                        Logger.Instance.Info(ClassName, "HandleVoiceKeyEvent",
                            "VSIAuthSucceed, Call Wakeup function by VoiceKey");
                        Wakeup(true,ACTIVATION_TYPE.VOICE_KEY);
                    }
                    else
                    {
                        //set the on VSI status changed event handler
                        Instance.VSIStatusChangedEvent -= HandleVoiceKeyEvent_Cognition;
                        Instance.VSIStatusChangedEvent += HandleVoiceKeyEvent_Cognition;
                    }
                    break;
                case Constants.SettingConfig_Setting_FnsOpenValue_Translator:
                    LudpWapper.Instance.Track(sCategory, sAction, new Tuple<string, string>("feature", "translation"));
                    if (IsVSIAvailable != null && (bool)IsVSIAvailable)
                    {
                        Logger.Instance.Info(ClassName, "HandleVoiceKeyEvent",
                            "VSIAuthSucceed, Call Translator function by VoiceKey");
                        ActivateTranslator(true);
                    }
                    else
                    {
                        //set the on VSI status changed event handler
                        Instance.VSIStatusChangedEvent -= HandleVoiceKeyEvent_Translator;
                        Instance.VSIStatusChangedEvent += HandleVoiceKeyEvent_Translator;
                    }
                    break;
                case Constants.SettingConfig_Setting_FnsOpenValue_VoiceInput:
                    LudpWapper.Instance.Track(sCategory, sAction, new Tuple<string, string>("feature", "dictation"));
                    if (IsVSIAvailable != null && (bool)IsVSIAvailable)
                    {
                        Logger.Instance.Info(ClassName, "HandleVoiceKeyEvent",
                            "VSIAuthSucceed, Call VoiceInput function by VoiceKey");
                        ActivateVoiceInput();
                    }
                    else
                    {
                        //set the on VSI status changed event handler
                        Instance.VSIStatusChangedEvent -= HandleVoiceKeyEvent_VoiceInput;
                        Instance.VSIStatusChangedEvent += HandleVoiceKeyEvent_VoiceInput;
                    }
                    break;
                // Unlike the other features, the subtitle branch records no telemetry.
                case Constants.SettingConfig_Setting_FnsOpenValue_Subtitle:
                    if (IsVSIAvailable != null && (bool)IsVSIAvailable)
                    {
                        Logger.Instance.Info(ClassName, "HandleVoiceKeyEvent",
                            "VSIAuthSucceed, Call Subtitle function by VoiceKey");
                        ActivateSubtitle();
                    }
                    else
                    {
                        //set the on VSI status changed event handler
                        Instance.VSIStatusChangedEvent -= HandleVoiceKeyEvent_Subtitle;
                        Instance.VSIStatusChangedEvent += HandleVoiceKeyEvent_Subtitle;
                    }
                    break;
            }
        }

        /// <summary>
        /// Stays attached while the reported availability is false and runs the AI-chip action on
        /// the first true.
        /// </summary>
        private void HandleAiChipEvent_Cognition(bool vsiAvailable)
        {
            Logger.Instance.Info(nameof(ViewModelManager), nameof(HandleAiChipEvent_Cognition), $"vsiAvailable={vsiAvailable}");
            if (vsiAvailable)
            {
                Instance.VSIStatusChangedEvent -= HandleAiChipEvent_Cognition;
                this.HandleAIChip();
            }
        }

        /// <summary>
        /// These one-shot handlers detach first and then act whatever availability was reported, so
        /// a false status still runs the action, which then meets its own checks.
        /// </summary>
        private void HandleVoiceKeyEvent_Cognition(bool vsiAvailable)
        {
            Instance.VSIStatusChangedEvent -= HandleVoiceKeyEvent_Cognition;
            Logger.Instance.Info(ClassName, "HandleVoiceKeyEvent_Cognition",
                $"Call Translation function by VoiceKey.");
            this.Wakeup(true,Evritra.Voice.Common.ACTIVATION_TYPE.VOICE_KEY);
        }

        private void HandleVoiceKeyEvent_Translator(bool vsiAvailable)
        {
            Instance.VSIStatusChangedEvent -= HandleVoiceKeyEvent_Translator;
            Logger.Instance.Info(ClassName, "HandleVoiceKeyEvent_Translator",
                $"Call Translator function by VoiceKey.");
            ActivateTranslator();
        }

        private void HandleVoiceKeyEvent_VoiceInput(bool vsiAvailable)
        {
            Instance.VSIStatusChangedEvent -= HandleVoiceKeyEvent_VoiceInput;
            Logger.Instance.Info(ClassName, "HandleVoiceKeyEvent_VoiceInput",
                $"Call VoiceInput function by VoiceKey.");
            ActivateVoiceInput();
        }

        private void HandleVoiceKeyEvent_Subtitle(bool vsiAvailable)
        {
            Instance.VSIStatusChangedEvent -= HandleVoiceKeyEvent_Subtitle;
            Logger.Instance.Info(ClassName, "HandleVoiceKeyEvent_Subtitle",
                $"Call Subtitle function by VoiceKey.");
            ActivateSubtitle();
        }

        /// <summary>
        /// Arguments are handled one after another under the lock; the AI-chip case can hold it for
        /// several seconds while waiting for the network.
        /// </summary>
        public void ParseCommandLineArg(string args)
        {
            lock (_commandLine_Mutex)
            {
                Logger.Instance.Info(ClassName,
                    "ParseCommandLineArg", $"commandline parameter={args}");
                ParseCommandLineArgPrivate(args);
            }
        }

        /// <summary>
        /// Maps a startup argument to an action. Feature cases check client readiness and the
        /// feature flag, then act now or queue on VSIStatusChangedEvent; a disabled feature opens
        /// the tray context menu instead. Unknown arguments do nothing.
        /// </summary>
        private void ParseCommandLineArgPrivate(string args)
        {
            Logger.Instance.Info(ClassName, "ParseCommandLineArgPrivate",
                $"Begin, commandline parameter={args}");
            switch (args)
            {
                case Constants.CommandLine_LvaCognition:
                    {
                        if (this.CheckClientStatus())
                        {
                            if (CognitiveEnabled)
                            {
                                if (IsVSIAvailable != null && (bool)IsVSIAvailable)
                                {
                                    Logger.Instance.Info(ClassName, "ParseCommandLineArgPrivate",
                                        "VSIAuthSucceed, Call Wakeup function by commandline parameter");
                                    Wakeup(true,ACTIVATION_TYPE.COMMAND_LINE);
                                }
                                else
                                {
                                    Instance.VSIStatusChangedEvent -= HandleCommandLineArg_Cognition;
                                    Instance.VSIStatusChangedEvent += HandleCommandLineArg_Cognition;
                                }
                            }
                            else
                            {
                                Logger.Instance.Error(ClassName, "ParseCommandLineArgPrivate",
                                    "Call Wakeup function by commandline parameter failed as CognitiveEnabled=false");
                                this.ShowNotifyIconContextMenu();
                            }
                        }
                        else
                        {
                            Logger.Instance.Error(ClassName, "ParseCommandLineArgPrivate", "Client is not ready.");
                        }
                        break;
                    }
                case Constants.CommandLine_LvaTranslation:
                    {
                        if (this.CheckClientStatus())
                        {
                            if (TranslationEnabled)
                            {
                                if (IsVSIAvailable != null && (bool)IsVSIAvailable)
                                {
                                    Logger.Instance.Info(ClassName, "ParseCommandLineArgPrivate",
                                        "VSIAuthSucceed, Call Translation function by commandline parameter");
                                    ActivateTranslator();
                                }
                                else
                                {
                                    Instance.VSIStatusChangedEvent -= HandleCommandLineArg_Translator;
                                    Instance.VSIStatusChangedEvent += HandleCommandLineArg_Translator;
                                }
                            }
                            else
                            {
                                Logger.Instance.Error(ClassName, "ParseCommandLineArgPrivate",
                                    "Call Translation function by commandline parameter failed as TranslationEnabled=false");
                                this.ShowNotifyIconContextMenu();
                            }
                        }
                        else
                        {
                            Logger.Instance.Error(ClassName, "ParseCommandLineArgPrivate", "Client is not ready.");
                        }
                        break;
                    }
                case Constants.CommandLine_LvaDictation:
                    {
                        if (this.CheckClientStatus())
                        {
                            if (VoiceInputEnabled)
                            {
                                if (IsVSIAvailable != null && (bool)IsVSIAvailable)
                                {
                                    Logger.Instance.Info(ClassName, "ParseCommandLineArgPrivate",
                                        "VSIAuthSucceed, Call VoiceInput function by commandline parameter");
                                    ActivateVoiceInput();
                                }
                                else
                                {
                                    Instance.VSIStatusChangedEvent -= HandleCommandLineArg_VoiceInput;
                                    Instance.VSIStatusChangedEvent += HandleCommandLineArg_VoiceInput;
                                }
                            }
                            else
                            {
                                Logger.Instance.Error(ClassName, "ParseCommandLineArgPrivate",
                                    "Call VoiceInput function by commandline parameter failed as DictationEnabled=false");
                                this.ShowNotifyIconContextMenu();
                            }
                        }
                        else
                        {
                            Logger.Instance.Error(ClassName, "ParseCommandLineArgPrivate", "Client is not ready.");
                        }
                        break;
                    }
                case Constants.CommandLine_LvaFnKey:
                    {
                        this.ProcessHardwareHotKeyEvent();
                        break;
                    }
                // Polls connectivity up to 10 times at 500 ms, blocking this thread for about 5
                // seconds at most, then checks once more. With a connection, the account data (or
                // nulls when there is none) is pushed to the recogniser and the AI-chip action
                // waits for VSI to become available.
                case Constants.CommandLine_LvaAIChip:
                    {
                        int netFlag = 0, i = 0;
                        for (; i < 10; i++)
                        {
                            if (NativeWrapper.InternetGetConnectedState(ref netFlag, 0))
                            {
                                break;
                            }
                            Logger.Instance.Info(ClassName, "ParseCommandLineArgPrivate",
                                $"AIChip, wait internet No.{i + 1}");
                            System.Threading.Thread.Sleep(500);
                        }
                        if (NativeWrapper.InternetGetConnectedState(ref netFlag, 0))
                        {
                            var userData = EvritraIDManager.Instance.GetEvritraIDData();
                            if (userData != null)
                            {
                                VoiceRecognizeController.Instance.UpdateEvritraIdStatus(userData.UserID, userData.Token, userData.DeviceID, userData.AppID);
                            }
                            else
                            {
                                VoiceRecognizeController.Instance.UpdateEvritraIdStatus(null, null, null, null);
                            }

                            Logger.Instance.Info(ClassName, "ParseCommandLineArgPrivate",
                               "AIChip, wait auth complete");
                            Instance.VSIStatusChangedEvent -= HandleAiChipEvent_Cognition;
                            Instance.VSIStatusChangedEvent += HandleAiChipEvent_Cognition;
                        }
                        else
                        {
                            Logger.Instance.Warn(ClassName, "ParseCommandLineArgPrivate",
                                "AIChip trigger, internet NOT ready");
                        }
                        break;
                    }
                // C# accepts null as a string case label, so a missing argument lands here and
                // opens the tray menu instead of throwing.
                case null:
                case "":
                case "lva:restart":
                    ShowNotifyIconContextMenu();
                    break;
                case Constants.CommandLine_LvaNewVersionDetected:
                    this.SyncUpdatePackagePrompt(true);
                    break;
                case Constants.CommandLine_LvaNewVersionNotDetected:
                    this.SyncUpdatePackagePrompt(false);
                    break;
                // Before activation is initialised the request is deferred to InitializedEvent.
                // Both handlers are removed first, so only the latest on/off request runs; e.g.
                // off then on before initialisation applies only on.
                case Constants.CommandLine_LvaWovOn:
                    if (VoiceActivationController.Instance.IsInited)
                    {
                        SetWakeupByVoiceOn();
                    }
                    else
                    {
                        VoiceActivationController.Instance.InitializedEvent -= SetWakeupByVoiceOff;
                        VoiceActivationController.Instance.InitializedEvent -= SetWakeupByVoiceOn;
                        VoiceActivationController.Instance.InitializedEvent += SetWakeupByVoiceOn;
                    }
                    break;
                case Constants.CommandLine_LvaWovOff:
                    if (VoiceActivationController.Instance.IsInited)
                    {
                        SetWakeupByVoiceOff();
                    }
                    else
                    {
                        VoiceActivationController.Instance.InitializedEvent -= SetWakeupByVoiceOn;
                        VoiceActivationController.Instance.InitializedEvent -= SetWakeupByVoiceOff;
                        VoiceActivationController.Instance.InitializedEvent += SetWakeupByVoiceOff;
                    }
                    break;
                case Constants.CommandLine_LvaWovSettings:
                    this.ActivateSetting(ViewType.None, ViewType.AssistSetting);
                    break;
            }
            Logger.Instance.Info(ClassName, "ParseCommandLineArgPrivate",
                $"End, commandline parameter={args}");
        }

        private void HandleCommandLineArg_Cognition(bool vsiAvailable)
        {
            Instance.VSIStatusChangedEvent -= HandleCommandLineArg_Cognition;
            Logger.Instance.Info(ClassName, "HandleCommandLineArg_Cognition",
                $"Call Translation function by commandline parameter");
            Wakeup(true,ACTIVATION_TYPE.COMMAND_LINE);
        }

        private void HandleCommandLineArg_Translator(bool vsiAvailable)
        {
            Instance.VSIStatusChangedEvent -= HandleCommandLineArg_Translator;
            Logger.Instance.Info(ClassName, "ParseCommandLineArgPrivate",
                $"Call Translator function by commandline parameter");
            ActivateTranslator();
        }

        private void HandleCommandLineArg_VoiceInput(bool vsiAvailable)
        {
            Instance.VSIStatusChangedEvent -= HandleCommandLineArg_VoiceInput;
            Logger.Instance.Info(ClassName, "HandleCommandLineArg_VoiceInput",
                $"Call VoiceInput function by commandline parameter");
            ActivateVoiceInput();
        }

        /// <summary>
        /// Loads persisted settings into the settings view model; CreateViewModelInstances must
        /// have run.
        /// </summary>
        public void InitSettings()
        {
            ViewModelManager.Instance.SettingViewModelInstance.LoadSettingsFromConfig();
        }

        /// <summary>
        /// The update-setting methods below forward UWP or Win32 update choices to the main window,
        /// with the chosen value as Args where there is one.
        /// </summary>
        public void UWPAutoUpdateSettingChanged(bool isAutoUpdate)
        {
            this.MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.UWPAutoUpdateSettingChanged,
                Args = isAutoUpdate
            });
        }

        public void UWPUpdateCheckManually()
        {
            this.MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.UWPUpdateCheckManually
            });
        }

        public void Win32AutoUpdateSettingChanged(bool isAutoUpdate)
        {
            this.MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.Win32AutoUpdateSettingChanged,
                Args = isAutoUpdate
            });
        }

        public void Win32UpdateCheckManually()
        {
            this.MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.Win32UpdateCheckManually
            });
        }

        public void FDNSettingChanged(bool fdnEnable)
        {
            this.MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.FDNSettingChanged,
                Args = fdnEnable
            });
        }

        /// <summary>
        /// Asks the engine to use the named device for the input type; the engine's
        /// SetAudioDeviceInUseResult reply is ignored by ProcessEngineMessageV2_Others.
        /// </summary>
        public void SetAudioDeviceInUse(VoiceSourceType inputType, string audioDeviceName)
        {
            SetAudioDeviceInUseRequestData setAudioDeviceInUseRequest = new SetAudioDeviceInUseRequestData()
            {
                InputType = inputType,
                AudioDeviceName = audioDeviceName
            };
            ContentData content = new ContentData()
            {
                Name = Constants.MessageType_Others,
                Content = setAudioDeviceInUseRequest,
                ContentType = typeof(SetAudioDeviceInUseRequestData),
            };

            ClientMessage clientMessage = new ClientMessage()
            {
                Msg = Constants.MessageType_Others,
                Command = Constants.OthersCommand_SetAudioDeviceInUse,
                Content = content
            };
            this.SendMessageToService(clientMessage);
        }

        /// <summary>
        /// A long press starts a session with the AUTH trigger and its release stops it; a double
        /// click is passed to the main window.
        /// </summary>
        public void VoicePenLongPress()
        {
            Logger.Instance.Info(ClassName, "VoicePenLongPress", "Invoke.");
            Wakeup(true,ACTIVATION_TYPE.AUTH);
        }

        public void VoicePenLongPressRelease()
        {
            Logger.Instance.Info(ClassName, "VoicePenLongPressRelease", "Invoke.");
            Wakeup(false,ACTIVATION_TYPE.AUTH);
        }

        public void VoicePenDoubleClick()
        {
            Logger.Instance.Info(ClassName, "VoicePenDoubleClick", "Invoke.");
            this.MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.VoicePenDoubleClick
            });
        }

        /// <summary>
        /// Sends a named custom context string, such as the ad-renderer state from SetADStatus; an
        /// empty context is skipped.
        /// </summary>
        public void UpdateContextToService(string name, string context)
        {
            Logger.Instance.Info(ClassName, "UpdateContextToService", "Begin");
            try
            {
                if (string.IsNullOrEmpty(context))
                {
                    Logger.Instance.Warn(ClassName, "UpdateContextToService", "context is null");
                    return;
                }

                CustomContext customContext = new CustomContext()
                {
                    Name = name,
                    Context = context
                };

                ContentData content = new ContentData()
                {
                    Name = Constants.CognitionCommand_Custom_ContextUpdate,
                    Content = customContext,
                    ContentType = typeof(CustomContext)
                };

                ClientMessage clientMessage = new ClientMessage()
                {
                    Msg = Constants.MessageType_Context,
                    Command = Constants.CognitionCommand_Custom_ContextUpdate,
                    Content = content
                };
                if (!this.SendMessageToService(clientMessage))
                {
                    Logger.Instance.Debug(ClassName, "UpdateContextToService", "SendMessageToService failed");
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "UpdateContextToService", "Failed for {0}", ex.Message);
            }
        }

        #region Notification

        public void HasNewUpdatePackageChanged(bool hasNewUpdatePackage)
        {
            MainWindowEvent?.Invoke(this, new MainWindowEventArgs()
            {
                Type = MainWindowEventType.HasNewUpdatePackage,
                Args = hasNewUpdatePackage
            });
        }

        #endregion

        /// <summary>
        /// Keeps three copies in step: this flag (which updates the tray icon), the settings view
        /// model and the main window.
        /// </summary>
        public void SyncUpdatePackagePrompt(bool hasNewPackage)
        {
            Logger.Instance.Info(ClassName, "SyncUpdatePackagePrompt", $"HasNewPackage={hasNewPackage}.");
            Instance.HasNewUpdatePackage = hasNewPackage;
            Instance.SettingViewModelInstance.HasNewUpdatePackage = hasNewPackage;
            HasNewUpdatePackageChanged(hasNewPackage);
        }

        /// <summary>
        /// Picks one of six icons: VSI availability first, then microphone mute (only when
        /// available), then whether an update is pending. Example: available, microphone off and
        /// update pending gives VSIAvailableMicrophoneMute_HasUpgradePack; null availability with
        /// no update gives VSIUnavailable whatever the microphone state.
        /// </summary>
        private void SyncNotifyIcon(bool? isVSIAvailable, bool isMicrophoneOn, bool hasNewPackage)
        {
            VSIStatusType iconType;
            if (isVSIAvailable != null && (bool)isVSIAvailable)
            {
                if (isMicrophoneOn)
                {
                    if (hasNewPackage)
                    {
                        iconType = VSIStatusType.VSIAvailable_HasUpgradePack;
                    }
                    else
                    {
                        iconType = VSIStatusType.VSIAvailable;
                    }
                }
                else
                {
                    if (hasNewPackage)
                    {
                        iconType = VSIStatusType.VSIAvailableMicrophoneMute_HasUpgradePack;
                    }
                    else
                    {
                        iconType = VSIStatusType.VSIAvailableMicrophoneMute;
                    }
                }
            }
            else
            {
                if (hasNewPackage)
                {
                    iconType = VSIStatusType.VSIUnavailable_HasUpgradePack;
                }
                else
                {
                    iconType = VSIStatusType.VSIUnavailable;
                }
            }

            ChangeNotifyIcon(iconType);
        }

        /// <summary>
        /// Runs when VSI first becomes available after an AI-chip start. Both the hardware flag and
        /// the user option must be on; with no selection Standby is used, which does nothing.
        /// Music, news and weather send their localized phrase through TextRecognize.
        /// </summary>
        private void HandleAIChip()
        {
            Logger.Instance.Info(ClassName, "HandleAIChip", "Begin");

            if (!Instance.SettingViewModelInstance.AIChipEnable)
            {
                Logger.Instance.Info(ClassName, "HandleAIChip", "AIChip unavailable.");
                return;
            }

            if (!Instance.SettingViewModelInstance.IsAIChipChecked)
            {
                Logger.Instance.Info(ClassName, "HandleAIChip", "AIChip unchecked.");
                return;
            }

            var aiChipItemKey = Instance.SettingViewModelInstance?.CurrentAIChipItem?.Item1;

            if (string.IsNullOrEmpty(aiChipItemKey))
            {
                aiChipItemKey = Constants.AIChipConfig_ItemKey_Standby;
            }
            Logger.Instance.Info(ClassName, "HandleAIChip", "CurrentAIChipItem=" + aiChipItemKey);

            switch (aiChipItemKey)
            {
                case Constants.AIChipConfig_ItemKey_Music:
                    this.TextRecognize(StringResources.AIChip_Item_Action_Music);
                    break;
                case Constants.AIChipConfig_ItemKey_News:
                    this.TextRecognize(StringResources.AIChip_Item_Action_News);
                    break;
                case Constants.AIChipConfig_ItemKey_Weather:
                    this.TextRecognize(StringResources.AIChip_Item_Action_Weather);
                    break;
                case Constants.AIChipConfig_ItemKey_Standby:
                    break;
            }
            Logger.Instance.Info(ClassName, "HandleAIChip", "End");
        }

        /// <summary>
        /// First copies the controller's actual wake-on-voice state, then assigns the requested
        /// value; SetWakeupByVoiceOff does the same with false.
        /// </summary>
        private void SetWakeupByVoiceOn()
        {
            Logger.Instance.Info(ClassName, "SetWakeupByVoiceOn", "Invoke.");
            ViewModelManager.Instance.SettingViewModelInstance.IsWakeUpByVoiceOn = VoiceActivationController.Instance.IsWovEnabled;
            ViewModelManager.Instance.SettingViewModelInstance.IsWakeUpByVoiceOn = true;//it will notify the event change not really save it to config.
        }

        private void SetWakeupByVoiceOff()
        {
            Logger.Instance.Info(ClassName, "SetWakeupByVoiceOff", "Invoke.");
            ViewModelManager.Instance.SettingViewModelInstance.IsWakeUpByVoiceOn = VoiceActivationController.Instance.IsWovEnabled;
            ViewModelManager.Instance.SettingViewModelInstance.IsWakeUpByVoiceOn = false;//it will notify the event change not really save it to config.
        }

        /// <summary>
        /// Executes an action the engine attaches to a skill result. Activation actions treat
        /// "true" in any case as activate, and only voice input has a deactivate path. Widget,
        /// music, search and local-link actions need non-empty data, reset the panel's close flag,
        /// open the panel at the ball position and then hand the data over. Exceptions are logged.
        /// </summary>
        private void OnSkillResultAction(SkillResultActionData actionData, MessageCallback callback)
        {
            try
            {
                switch (actionData.ActionName)
                {
                    case Constants.SkillResultAction_Application_Uninstall:
                        {
                            if (!string.IsNullOrEmpty(actionData.ActionData))
                            {
                                UninstallAppItem item = JsonConvert.DeserializeObject<UninstallAppItem>(actionData.ActionItem);
                                VoiceClientModuleController.Instance.UninstallApp(item);
                            }
                            break;
                        }
                    case Constants.SkillResultAction_MeetingArrange_Action:
                        {
                            break;
                        }
                    case Constants.SkillResultAction_Voiceinput_Activate:
                        {
                            if (!string.IsNullOrEmpty(actionData.ActionData))
                            {
                                bool bActivate = actionData.ActionData.Equals("true", StringComparison.OrdinalIgnoreCase);
                                if (bActivate)
                                {
                                    this.ActivateVoiceInput();
                                }
                                else
                                {
                                    this.DeactivateVoiceInput();
                                }
                            }

                            break;
                        }
                    case Constants.SkillResultAction_Subtitle_Activate:
                        {
                            if (!string.IsNullOrEmpty(actionData.ActionData))
                            {
                                bool bActivate = actionData.ActionData.Equals("true", StringComparison.OrdinalIgnoreCase);
                                if (bActivate)
                                {
                                    this.ActivateSubtitle();
                                }
                                else
                                {
                                    Logger.Instance.Warn(ClassName, "OnSkillResultAction", "DeactivateSubtitle is not implemented yet, because there's no requirment at this time.");
                                }
                            }
                            break;
                        }
                    case Constants.SkillResultAction_Translation_Activate:
                        {
                            if (!string.IsNullOrEmpty(actionData.ActionData))
                            {
                                bool bActivate = actionData.ActionData.Equals("true", StringComparison.OrdinalIgnoreCase);
                                if (bActivate)
                                {
                                    this.ActivateTranslator();
                                }
                                else
                                {
                                    Logger.Instance.Warn(ClassName, "OnSkillResultAction", "DeactivateTranslation is not implemented yet, because there's no requirment at this time.");
                                }
                            }
                            break;
                        }
                    case Constants.SkillResultAction_Only_Widget:
                        {
                            if (!string.IsNullOrEmpty(actionData.ActionData))
                            {
                                VoicePanelWindowViewModelInstance.WaitingForCloseWindow = false;
                                if (this.ChangeViewEvent != null)
                                {
                                    var args = new ChangeViewEventArgs()
                                    {
                                        ToView = ViewType.VoicePanelView,
                                        Placement = EM_Placement.Ball
                                    };
                                    this.ChangeViewEvent(args);
                                }
                                VoicePanelWindowViewModelInstance.OnContentChanged(ServiceType.ADDWIDGET, actionData.ActionData, Constants.WidgetProtocolState_True, callback);
                            }
                            break;
                        }
                    case Constants.SkillResultAction_Music_Prompt:
                        {
                            if (!string.IsNullOrEmpty(actionData.ActionData))
                            {
                                VoicePanelWindowViewModelInstance.WaitingForCloseWindow = false;
                                if (this.ChangeViewEvent != null)
                                {
                                    var args = new ChangeViewEventArgs()
                                    {
                                        ToView = ViewType.VoicePanelView,
                                        Placement = EM_Placement.Ball
                                    };
                                    this.ChangeViewEvent(args);
                                }
                                VoicePanelWindowViewModelInstance.OnContentChanged(ServiceType.MUSICKUGOU, actionData.ActionData, Constants.WidgetProtocolState_True, callback);
                            }
                            break;
                        }

                    case Constants.SkillResultAction_Launch_LayoutManager:
                        {
                            this.LaunchLayoutManager(actionData.ActionData);
                            break;
                        }
                    case Constants.SkillResultAction_Launch_CustomCommands:
                        {
                            this.LaunchCustomCommands(null);
                            break;
                        }
                    case Constants.SkillResultAction_Search_Action:
                        {
                            if (!string.IsNullOrEmpty(actionData.ActionData))
                            {
                                VoicePanelWindowViewModelInstance.WaitingForCloseWindow = false;
                                if (this.ChangeViewEvent != null)
                                {
                                    var args = new ChangeViewEventArgs()
                                    {
                                        ToView = ViewType.VoicePanelView,
                                        Placement = EM_Placement.Ball
                                    };
                                    this.ChangeViewEvent(args);
                                }
                                SearchWidgetViewModel.SearchCommandExecute(actionData.ActionData);
                            }
                            break;
                        }
                    case Constants.SkillResultAction_LocalLink_Action:
                    {
                        if (!string.IsNullOrEmpty(actionData.ActionData))
                        {
                            VoicePanelWindowViewModelInstance.WaitingForCloseWindow = false;
                            if (this.ChangeViewEvent != null)
                            {
                                var args = new ChangeViewEventArgs()
                                {
                                    ToView = ViewType.VoicePanelView,
                                    Placement = EM_Placement.Ball
                                };
                                this.ChangeViewEvent(args);
                            }
                            VoicePanelWindowViewModelInstance.OnContentChanged(ServiceType.LOCALLINKDIALOG,
                                actionData.ActionData, Constants.WidgetProtocolState_True, callback);
                        }

                        break;
                    }

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "OnSkillResultAction", "Exception=" + ex.Message);
            }
        }

        /// <summary>
        /// Screen off stops foreground activation; screen on refreshes the account token when the
        /// recogniser is initialised and restores foreground activation. Dimming only logs, and
        /// other states are ignored.
        /// </summary>
        public void OnMonitorPowerEvent(uint monitorState)
        {
            try
            {
                switch (monitorState)
                {
                    case NativeConst.VA_DISPLAY_STATE_OFF: //Monitor Off
                        Logger.Instance.Info(ClassName, "OnMonitorPowerEvent", "Monitor Power Off");
                        VoiceActivationController.Instance.SetForegroundActivation(false);
                        LudpWapper.Instance.TrackStatusChange("Inactive");
                        break;
                    case NativeConst.VA_DISPLAY_STATE_ON: //Monitor On
                        Logger.Instance.Info(ClassName, "OnMonitorPowerEvent", "Monitor Power On");
                        if (VoiceRecognizeController.Instance.IsInited)
                        {
                            EvritraIDManager.Instance.RefreshToken();
                        }
                        VoiceActivationController.Instance.SetForegroundActivation(true);
                        LudpWapper.Instance.TrackStatusChange("Active");
                        break;
                    case NativeConst.VA_DISPLAY_STATE_DIMMED:
                        Logger.Instance.Info(ClassName, "OnMonitorPowerEvent", "Monitor Power Dimm");
                        break;
                }


            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "OnMonitorPowerEvent", "Exception=" + ex.Message);
            }
        }

        /// <summary>
        /// With no handler, exit is always allowed.
        /// </summary>
        public bool CheckFeaturesBeforeExit()
        {
            return CheckFeaturesBeforeExitEvent == null ? true : CheckFeaturesBeforeExitEvent.Invoke();
        }

        /// <summary>
        /// Sends every custom command's id and invocation names to the engine as one JSON array
        /// string, which is "[]" when there are no commands; called once VSI becomes available.
        /// </summary>
        public void UpdateShortcutsToService()
        {
            Logger.Instance.Info(ClassName, "UpdateShortcutsToService", "Begin");
            try
            {
                var cmds = CustomCommandsManager.Instance.GetAllCustomCommands();
                string strShortcuts = "";
                List<VSIShortcutsData> list = new List<VSIShortcutsData>();
                foreach (var cmd in cmds)
                {
                    VSIShortcutsData data = new VSIShortcutsData()
                    {
                        Id = cmd.Id,
                        InvocationName = cmd.InvocationNames.ToArray()
                    };
                    list.Add(data);
                }
                strShortcuts = JsonConvert.SerializeObject(list.ToArray());
                Logger.Instance.Info(ClassName, "UpdateShortcutsToService", "shortcuts=" + strShortcuts);

                ContentData content = new ContentData()
                {
                    Name = Constants.CognitionCommand_Cognition_ShortcutUpdate,
                    Content = strShortcuts,
                    ContentType = typeof(string),
                    UnSerializable = true
                };

                ClientMessage clientMessage = new ClientMessage()
                {
                    Msg = Constants.MessageType_CognitionShortcut,
                    Command = Constants.CognitionCommand_Cognition_ShortcutUpdate,
                    Content = content
                };

                if (!this.SendMessageToService(clientMessage))
                {
                    Logger.Instance.Info(ClassName, "UpdateShortcutsToService", "SendMessageToService failed");
                }


            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "UpdateShortcutsToService", "Failed for {0}", ex.Message);
            }
            Logger.Instance.Info(ClassName, "UpdateShortcutsToService", "End");
        }

        /// <summary>
        /// The renderer is reported ready only when the ad service is connected and the account is
        /// not a paid one; either way the state goes to the engine as a context update and is kept
        /// in ADRenderStatus.
        /// </summary>
        public void SetADStatus()
        {
            if (AdvertisementManager.Instance.IsAdServiceStayConnected() && !BalanceManager.Instance.IsPaiedAccount)
            {
                string adRendererState = "{\"adRenderer\":{\"version\":\"1.0\",\"ready\":true}}";
                UpdateContextToService(Constants.CognitionCommand_Cognition_ContextUpdate_AdRendererState, adRendererState);
                ADRenderStatus = true;
            }
            else
            {
                string adRendererState = "{\"adRenderer\":{\"version\":\"1.0\",\"ready\":false}}";
                UpdateContextToService(Constants.CognitionCommand_Cognition_ContextUpdate_AdRendererState, adRendererState);
                ADRenderStatus = false;
            }
        }

        /// <summary>
        /// Static initialisers run before Instance is first used, so the lock exists before any
        /// creation attempt.
        /// </summary>
        private static object _sLock = new Object();
        /// <summary>
        /// Class name passed to every Logger call.
        /// </summary>
        private static string ClassName = typeof(ViewModelManager).Name;
    }
}
