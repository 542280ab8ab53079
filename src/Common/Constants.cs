/*
 * Holds the string values by which the client and engine name messages, commands, launch
 * arguments, settings keys, skill actions and widget interactions, grouped by region. All are
 * const, so C# copies each value into every assembly compiled against it, and a changed value
 * reaches another assembly only when that assembly is rebuilt. Several values begin with another
 * whole value, as noted below.
 */
namespace Evritra.Voice.Common
{
    /// <summary>
    /// Message, command, command-line and configuration names shared by the client and the engine.
    /// </summary>
    public static class Constants
    {
        #region Endpoint
        public const string EndpointCode_CN = "cn";
        #endregion

        #region Message types
        /// <summary>
        /// The constant names pair message types with the command groups below: Cognition with
        /// CognitionCommand_, Operation with OperationCommand_, Others with OthersCommand_,
        /// Property with PropertyCommand_, and Subtitle, Translation and VoiceInput with the speech
        /// service commands.
        /// </summary>
        public const string MessageType_Cognition = "cognition";
        /// <summary>
        /// "cognition_shortcut" begins with the whole value of MessageType_Cognition, so code that
        /// matches by prefix rather than by whole string would take one for the other.
        /// </summary>
        public const string MessageType_CognitionShortcut = "cognition_shortcut";
        public const string MessageType_Context = "context";
        public const string MessageType_Operation = "operation";
        public const string MessageType_Others = "others";
        public const string MessageType_Property = "property";
        public const string MessageType_Subtitle = "subtitle";
        public const string MessageType_Translation = "translation";
        public const string MessageType_UIInput = "uiinput";
        public const string MessageType_VoiceInput = "voiceinput";
        #endregion

        #region Cognition commands
        /// <summary>
        /// Most values here repeat "cognition_" after the Cognition_ part of the name. The last
        /// two, custom_context_update and widget_interaction, do not, though they share the
        /// CognitionCommand_ name prefix.
        /// </summary>
        public const string CognitionCommand_Cognition_Cancel = "cognition_cancel";
        public const string CognitionCommand_Cognition_ContextUpdate = "cognition_context_update";
        /// <summary>
        /// Its value begins with the whole value of CognitionCommand_Cognition_ContextUpdate, so
        /// the same prefix caution applies.
        /// </summary>
        public const string CognitionCommand_Cognition_ContextUpdate_AdRendererState = "cognition_context_update_adrenderer_state";
        public const string CognitionCommand_Cognition_EngineStatus = "cognition_engine_status";
        public const string CognitionCommand_Cognition_HidePanel = "cognition_hide_panel";
        public const string CognitionCommand_Cognition_ShortcutUpdate = "cognition_shortcut_update";
        public const string CognitionCommand_Cognition_SkillResultAction = "cognition_skill_result_action";
        public const string CognitionCommand_Cognition_TextRecognize = "cognition_text_recognize";
        public const string CognitionCommand_Cognition_TextSpeechStart = "cognition_text_speech_start";
        public const string CognitionCommand_Cognition_TextSpeechStop = "cognition_text_speech_stop";
        public const string CognitionCommand_Cognition_WakeupStart = "cognition_wakeup_start";
        public const string CognitionCommand_Cognition_WakeupStop = "cognition_wakeup_stop";
        public const string CognitionCommand_Custom_ContextUpdate = "custom_context_update";
        public const string CognitionCommand_Widget_Interaction = "widget_interaction";
        #endregion

        #region Speech service commands (subtitle, translation and voice input)
        /// <summary>
        /// "started" and "stopped" begin with "start" and "stop", so these also need whole-string
        /// matching to be told apart.
        /// </summary>
        public const string SpeechCommand_Start = "start";
        public const string SpeechCommand_Stop = "stop";
        public const string SpeechCommand_Started = "started";
        public const string SpeechCommand_Stopped = "stopped";
        public const string SpeechCommand_Data = "data";
        public const string SpeechCommand_Alarm = "alarm";
        #endregion

        #region Operation and other commands
        /// <summary>
        /// The names mix groups here: two operation commands, then the others commands, then
        /// PropertyCommand_Property_Query at the end.
        /// </summary>
        public const string OperationCommand_AddDialog = "add_dialog";
        public const string OperationCommand_ShowContent = "show_content";
        public const string OthersCommand_AIChip_DeviceControl = "aichip_device_control";
        public const string OthersCommand_CameraMeeting = "camera_meeting";
        public const string OthersCommand_Cognition_QueryVoicePanelStatus = "query_voice_panel_status";
        public const string OthersCommand_FnkeyEvent = "fnkey_event";
        public const string OthersCommand_Lid_TokenExpired = "lid_token_expired";
        public const string OthersCommand_Powerpoint_Register = "powerpoint_register";
        public const string OthersCommand_Register_VoiceFeatureUsage = "register_voice_feature_usage";
        public const string OthersCommand_SetAudioDeviceInUse = "set_audio_device_in_use";
        /// <summary>
        /// Its value begins with the whole value of OthersCommand_SetAudioDeviceInUse.
        /// </summary>
        public const string OthersCommand_SetAudioDeviceInUseResult = "set_audio_device_in_use_result";
        public const string OthersCommand_Use_EngineAI_Control_VSI = "use_engineai_control_vsi";
        public const string PropertyCommand_Property_Query = "property_query";
        #endregion

        #region Command lines
        /// <summary>
        /// Every value begins with "lva:" and is all lowercase, unlike WidgetInteractionAction_LVA
        /// below, which is "LVA" with no colon.
        /// </summary>
        public const string CommandLine_LvaCognition = "lva:cognition";
        public const string CommandLine_LvaTranslation = "lva:translation";
        public const string CommandLine_LvaDictation = "lva:dictation";
        public const string CommandLine_LvaFnKey = "lva:fnkey";
        public const string CommandLine_LvaAIChip = "lva:aichip";
        public const string CommandLine_LvaNewVersionDetected = "lva:newversiondetected";
        public const string CommandLine_LvaNewVersionNotDetected = "lva:newversionnotdetected";
        public const string CommandLine_LvaWovOn = "lva:wovon";
        public const string CommandLine_LvaWovOff = "lva:wovoff";
        public const string CommandLine_LvaWovSettings = "lva:wovsettings";
        #endregion

        #region VSI control
        public const string KeyEvent = "event";
        public const string KeyParam = "param";
        #endregion

        #region Settings
        /// <summary>
        /// FnsOpen is a key, and the four FnsOpenValue_ constants after it are its values.
        /// "Translator" and "Subtitle" are spelled like the ViewType members of those names;
        /// "VoiceAssistant" and "VoiceInput" are not.
        /// </summary>
        public const string SettingConfig_Setting_FnsOpen = "FnsOpen";
        public const string SettingConfig_Setting_FnsOpenValue_VoiceAssistant = "VoiceAssistant";
        public const string SettingConfig_Setting_FnsOpenValue_Translator = "Translator";
        public const string SettingConfig_Setting_FnsOpenValue_VoiceInput = "VoiceInput";
        public const string SettingConfig_Setting_FnsOpenValue_Subtitle = "Subtitle";
        /// <summary>
        /// These keys are capitalized words like the FnsOpen values, unlike the snake_case command
        /// values above.
        /// </summary>
        public const string AIChipConfig_ItemKey_Music = "Music";
        public const string AIChipConfig_ItemKey_News = "News";
        public const string AIChipConfig_ItemKey_Weather = "Weather";
        public const string AIChipConfig_ItemKey_Standby = "Standby";
        #endregion

        #region Skill result actions
        /// <summary>
        /// Each value is the rest of the name in lowercase snake_case. Launch_CustomCommands and
        /// Launch_LayoutManager split their words at the capitals, while LocalLink_Action keeps
        /// locallink whole.
        /// </summary>
        public const string SkillResultAction_Application_Uninstall = "application_uninstall";
        public const string SkillResultAction_Launch_CustomCommands = "launch_custom_commands";
        public const string SkillResultAction_Launch_LayoutManager = "launch_layout_manager";
        public const string SkillResultAction_LocalLink_Action = "locallink_action";
        public const string SkillResultAction_MeetingArrange_Action = "meeting_arrange_action";
        public const string SkillResultAction_Music_Prompt = "music_prompt";
        public const string SkillResultAction_Only_Widget = "only_widget";
        public const string SkillResultAction_Search_Action = "search_action";
        public const string SkillResultAction_Subtitle_Activate = "subtitle_activate";
        public const string SkillResultAction_Translation_Activate = "translation_activate";
        public const string SkillResultAction_Voiceinput_Activate = "voiceinput_activate";
        #endregion

        #region Widget interaction
        /// <summary>
        /// Values here keep their capitals. WidgetProtocolState_True is the text "true", not a
        /// bool, so it can only be compared with strings.
        /// </summary>
        public const string WidgetInteractionAction_LVA = "LVA";
        public const string WidgetInteractionModule_Microphone = "Microphone";
        public const string WidgetInteractionProperty_EntityValues = "EntityValues";
        public const string WidgetProtocolState_True = "true";
        #endregion
    }
}
