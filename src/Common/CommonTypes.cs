namespace Evritra.Voice.Common
{
    public static class ServerTypes
    {
        public const string prd = "prd";
    }

    /// <summary>
    /// Sections of the client config file.
    /// </summary>
    public enum ConfigCategory
    {
        subtitle
    }

    /// <summary>
    /// The windows and dialogs the views can be asked to show.
    /// </summary>
    public enum ViewType
    {
        None,
        VoicePanelView,
        Translator,
        Subtitle,
        VoiceInputMothed,
        AudioTranslation,
        SettingView,
        MainSetting,
        AssistSetting,
        TVSSetting,
        SoundSetting,
        StoreProduct,
        CustomCommands,
        CustomizedTrigger,
        AccountInfo,
        SourceLibrary,
        ActivationCode,
        RatingPrompt,
        MediaCard,
        CustomToast,
        MessageDialog,
        OpenOOBEConfirm
    }

    /// <summary>
    /// What started a voice session.
    /// </summary>
    public enum ACTIVATION_TYPE
    {
        AUTH,
        COMMAND_LINE,
        CUSTOM_KEYWORD,
        OVERSEA,
        VOICE_KEY
    }

    public enum HotKeyType
    {
        None,
        SoftwareHotKey,
        HardwareHotKey
    }

    public class HotKeyData
    {
        public HotKeyType Type { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// The kind of content a service answers with.
    /// </summary>
    public enum ServiceType
    {
        NONE,
        DIALOG,
        COMMON,
        WEATHER,
        WIKI,
        HELP,
        MUSICKUGOU,
        TRANSLATION,
        VOICEINPUT,
        URLDIALOG,
        HELPURLDIALOG,
        LOCALLINKDIALOG,
        ADDWIDGET
    }

    public enum SpeechServiceEventType
    {
        SubtitleStart,
        SubtitleStop,
        SubtitleData,
        TranslationStart,
        TranslationStop,
        TranslationData,
        DictateStart,
        DictateStop,
        DictateData,
        TrialFinished
    }
}
