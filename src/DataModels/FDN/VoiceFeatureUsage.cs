namespace Evritra.Voice.DataModels.FDN
{
    /// <summary>
    /// A voice feature the user used, to be registered with the FDN service.
    /// </summary>
    public class VoiceFeatureUsage
    {
        public string FeatureName { get; set; }

        public string Intent { get; set; }
    }
}
