namespace Galmetec.ServerEngine.Client.JsonFx
{
    /// <summary>How JsonWriter lays out its text.</summary>
    public class JsonWriterSettings
    {
        /// <summary>New lines and indentation between members; off gives one line.</summary>
        public bool PrettyPrint { get; set; }

        public string Tab = "\t";

        public string NewLine = "\n";
    }
}
