// Stand-in for PowerPoint, which is not on this machine: its two events, raised when a caller
// hands them to it.
using System;
using Evritra.Voice.Common;

namespace Evritra.Voice.ActionEngine
{
    public class PowerPointController
    {
        public static PowerPointController Instance { get; } = new PowerPointController();

        public event EventHandler NewPresentationOpened;

        public event EventHandler AllPresentationClosed;

        public void RaiseNewPresentationOpened()
        {
            NewPresentationOpened?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseAllPresentationClosed()
        {
            AllPresentationClosed?.Invoke(this, EventArgs.Empty);
        }

        public void UnInit()
        {
            Logger.Instance.Info(nameof(PowerPointController), "UnInit", "Done");
        }
    }
}
