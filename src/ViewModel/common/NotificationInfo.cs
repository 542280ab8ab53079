using System;

namespace Evritra.Voice.VoiceViewModel.ViewModel.common
{
    /// <summary>
    /// A notice in a session window: its text, an optional link and what the link and the close
    /// button do, and whether it hides (and restarts the session) by itself.
    /// </summary>
    public class NotificationInfo
    {
        public string PreText { get; set; }

        public string LinkText { get; set; }

        public Action HyperLinkAction { get; set; }

        public Action CloseNotifiCationAction { get; set; }

        public bool AutoHide { get; set; }

        public int AutoHideTime { get; set; }

        public bool AutoRestart { get; set; }
    }
}
