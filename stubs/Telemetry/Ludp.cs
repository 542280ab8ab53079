// Stand-in for the telemetry service, which is not rebuilt: each tracked event is written to
// the client log.
using System;
using Evritra.Voice.Common;

namespace Evritra.Voice.Common.LUDP
{
    public class LVALudp
    {
        public static LVALudp Instance { get; } = new LVALudp();

        public bool IsLoginIn { get; set; }

        public void Ludp_LayoutManager_ListDisplay(int count) => Track("LayoutManager_ListDisplay", count);

        public void Ludp_LayoutManager_EditDisplay() => Track("LayoutManager_EditDisplay");

        public void Ludp_Subtitle_ToastDisplay(string toast) => Track("Subtitle_ToastDisplay", toast);

        public void Ludp_Subtitle_TranslationStartClick(string from, string to) => Track("Subtitle_TranslationStartClick", from, to);

        public void Ludp_Subtitle_TranslationStopClick(double seconds) => Track("Subtitle_TranslationStopClick", seconds);

        public void Ludp_Translator_ToastDisplay(string toast) => Track("Translator_ToastDisplay", toast);

        public void Ludp_VoiceService_WoV(string keyword, string vendor) => Track("VoiceService_WoV", keyword, vendor);

        private void Track(string name, params object[] values)
        {
            Logger.Instance.Info(nameof(LVALudp), name, string.Join(", ", values));
        }
    }

    public class LudpWapper
    {
        public static LudpWapper Instance { get; } = new LudpWapper();

        public void Track(string category, string action, params Tuple<string, string>[] properties)
        {
            Logger.Instance.Info(nameof(LudpWapper), "Track", "{0}/{1} {2}", category, action, string.Join(", ", (object[])properties));
        }

        public void TrackStatusChange(string status)
        {
            Logger.Instance.Info(nameof(LudpWapper), "TrackStatusChange", status);
        }
    }
}
