namespace Evritra.Voice.VoiceEngine.Data
{
    /// <summary>
    /// A language by its id and its display name.
    /// </summary>
    public class LanguageItem
    {
        public LanguageItem(string id, string name)
        {
            ID = id;
            Name = name;
        }

        public string ID { get; set; }

        public string Name { get; set; }
    }
}
