using System;
using Evritra.Voice.Common;

namespace Evritra.Voice.DataModels.UI
{
    /// <summary>
    /// Asks the views to show a window, a dialog or a toast.
    /// </summary>
    public class ChangeViewEventArgs : EventArgs
    {
        public ViewType FromView { get; set; }

        public ViewType ToView { get; set; }

        public ViewType SettingSubView { get; set; }

        public EM_Placement Placement { get; set; }

        public object Sender { get; set; }

        public object Data { get; set; }

        public string Title { get; set; }

        public string MainMessage { get; set; }

        public string YesBtn_Text { get; set; }

        public string NoBtn_Text { get; set; }

        public Dialog_Type MessageDialogType { get; set; }

        public bool ShowSaveFileCheck { get; set; }
    }

    /// <summary>
    /// Asks the views to close a window.
    /// </summary>
    public class CloseViewEventArgs : EventArgs
    {
        public ViewType CloseView { get; set; }

        public object Sender { get; set; }

        public object Data { get; set; }
    }

    /// <summary>
    /// Asks the main window (tray icon, hotkeys, set-up, updates) to do something.
    /// </summary>
    public class MainWindowEventArgs : EventArgs
    {
        public MainWindowEventType Type { get; set; }

        public object Args { get; set; }
    }

    public enum MainWindowEventType
    {
        TryToRefreshHotKey,
        ShowNotifyIcon,
        ChangeNotifyIcon,
        ChangeNotifyIconTextLeftBtn,
        ChangeNotifyIconTextRightBtn,
        ShowNotifyIconContextMenu,
        ChangeNotifyIconContentxMenu,
        ShowOOBE,
        ShowOOBEFromSettings,
        ShowOOBEFromProSplitTips,
        ChangeModuleFeatures,
        CloseClient,
        InstallOrUpdateService,
        QueryVoicePanelStatus,
        RegisterVoiceFeatureUsageWithFDN,
        UWPAutoUpdateSettingChanged,
        UWPUpdateCheckManually,
        Win32AutoUpdateSettingChanged,
        Win32UpdateCheckManually,
        FDNSettingChanged,
        VoicePenDoubleClick,
        HasNewUpdatePackage
    }

    public enum EM_Placement
    {
        Screen,
        Ball,
        BottomRightScreen,
        CenterOwner
    }

    public enum Dialog_Type
    {
        Confirm
    }

    /// <summary>
    /// The tray icon's state.
    /// </summary>
    public enum VSIStatusType
    {
        VSIUnavailable,
        VSIUnavailable_HasUpgradePack,
        VSIAvailable,
        VSIAvailable_HasUpgradePack,
        VSIAvailableMicrophoneMute,
        VSIAvailableMicrophoneMute_HasUpgradePack
    }

    /// <summary>
    /// A hint about another window that the open windows show.
    /// </summary>
    public class HintRowItem
    {
        public HintLink hintLink { get; set; }
    }

    public class HintLink
    {
        public string linkText { get; set; }
    }
}
