using System;
using Evritra.Voice.ActionEngine;
using Evritra.Voice.VoiceViewModel.ViewModel.common;

namespace Evritra.Voice.VoiceViewModel.ViewModel
{
    /// <summary>
    /// The voice panel's search widget.
    /// </summary>
    public class SearchWidgetViewModel : VoiceViewModelBase
    {
        public const string SearchAddress = "https://www.bing.com/search?q=";

        /// <summary>
        /// Opens the web search for the text in the browser.
        /// </summary>
        public static void SearchCommandExecute(string text)
        {
            WebBrowser.Open(SearchAddress + Uri.EscapeDataString(text));
        }
    }
}
