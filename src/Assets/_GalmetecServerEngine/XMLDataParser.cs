using System;
using Pathfinding.Serialization.JsonFx;

namespace Assets._GalmetecServerEngine
{
    /// <summary>
    /// Reads the init data text (a ModelsContainer written as JSON) into
    /// InitDataManager.ModelsContainer, and writes the loaded data back out as the same text.
    /// </summary>
    public class XMLDataParser
    {
        /// <summary>
        /// Parsing happens here; the parsed container replaces InitDataManager.ModelsContainer.
        /// Both load types hold the same JSON. Empty or unreadable text throws.
        /// </summary>
        public XMLDataParser(string data, LoadInitDataType loadDataType)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentException("No init data to parse (" + loadDataType + ")");
            }
            ModelsContainer container = JsonReader.Deserialize<ModelsContainer>(data);
            if (container == null)
            {
                throw new FormatException("Init data holds no models (" + loadDataType + ")");
            }
            InitDataManager.ModelsContainer = container;
        }

        /// <summary>
        /// The loaded container as it stands, written as init data text.
        /// </summary>
        public static string ExportAllInitDataToModelsContainer()
        {
            return JsonWriter.Serialize(InitDataManager.ModelsContainer);
        }

        /// <summary>
        /// All init data; the data is kept as one models container, so this is the same text as
        /// ExportAllInitDataToModelsContainer.
        /// </summary>
        public static string ExportAllInitData()
        {
            return ExportAllInitDataToModelsContainer();
        }
    }
}
