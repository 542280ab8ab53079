using System;

namespace Evritra.Voice.Common.MediaCard
{
    /// <summary>
    /// A media card that a client module asks the views to show.
    /// </summary>
    public class MediaCardModuleEventArgs : EventArgs
    {
        public string Service { get; set; }

        public string Content { get; set; }
    }
}
