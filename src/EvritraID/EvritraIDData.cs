namespace Evritra.Voice.VoiceViewModel.EvritraID
{
    /// <summary>
    /// The Evritra ID account: the app it signs in for, the token and the user.
    /// </summary>
    public class EvritraIDData
    {
        public string AppID { get; set; }

        public string Token { get; set; }

        public string UserID { get; set; }

        public string UserGuid { get; set; }

        public string UserName { get; set; }

        public string NickName { get; set; }

        public string DeviceID { get; set; }

        public string HeadImageUrl { get; set; }
    }

    public enum EvritraIDLoginStatus
    {
        OFFLINE = 0,
        ONLINE = 1
    }
}
