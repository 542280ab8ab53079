namespace Evritra.Voice.ActionEngine.CustomCommands
{
    /// <summary>
    /// What a custom command's action does. Each name has its label in the string resource
    /// CustomCommands_{name}.
    /// </summary>
    public enum CustomCommandsActionType
    {
        OpenApp,
        OpenWebsite,
        OpenFile,
        OpenFolder
    }
}
