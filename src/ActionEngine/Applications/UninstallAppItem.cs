namespace Evritra.Voice.ActionEngine.Applications
{
    /// <summary>
    /// An installed application the user asked to uninstall.
    /// </summary>
    public class UninstallAppItem
    {
        public string AppName { get; set; }

        public string AppId { get; set; }
    }
}
