namespace Evritra.Voice.DataModels.Command
{
    /// <summary>
    /// An interaction with a widget: the action, the module it acts on and its properties.
    /// </summary>
    public class DCCSResponseData
    {
        public string Action { get; set; }

        public string Module { get; set; }

        public PropertyData[] Properties { get; set; }
    }

    public class PropertyData
    {
        public string Key { get; set; }

        public string[] Values { get; set; }
    }

    /// <summary>
    /// An action the engine asks the client to carry out for a skill's result.
    /// </summary>
    public class SkillResultActionData
    {
        public string ActionName { get; set; }

        public string ActionData { get; set; }

        public string ActionItem { get; set; }
    }

    /// <summary>
    /// The client's answer to a skill's intent.
    /// </summary>
    public class SkillIntentCallback
    {
        public string IntentName { get; set; }

        public int Status { get; set; }

        public string Response { get; set; }
    }
}
