using System.Collections.Generic;

namespace Evritra.Voice.ActionEngine.CustomCommands
{
    /// <summary>
    /// A command the user defined: its id and the phrases that invoke it.
    /// </summary>
    public class CustomCommand
    {
        public string Id { get; set; }

        public List<string> InvocationNames { get; set; } = new List<string>();
    }
}
