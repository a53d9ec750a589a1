namespace PAS_901.Services
{
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Reads and writes one TModel as an XML file at a fixed path. XmlSerializer needs TModel to be
    /// public with a parameterless constructor.
    /// </summary>
    public class XmlService<TModel>
    {
        private XmlSerializer _xmlSerializer;
        private string _filePath;

        /// <summary>
        /// Model for TModel
        /// </summary>
        public TModel Model { get; private set; }

        public XmlService(string path, TModel model)
        {
            _filePath = path;
            Model = model;
            _xmlSerializer = new XmlSerializer(typeof(TModel));
        }

        /// <summary>
        /// Read XML file for TModel
        /// </summary>
        /// <returns>Returns the Model after reading</returns>
        public TModel ReadXmlFile()
        {
            using (StreamReader streamReader = new StreamReader(_filePath))
            {
                // Replaces Model with the file contents. A missing file or malformed XML throws
                // and leaves Model unchanged.
                Model = (TModel)_xmlSerializer.Deserialize(streamReader);
            }

            return Model;
        }

        /// <summary>
        /// Write XML file for TModel
        /// </summary>
        public void WriteXmlFile()
        {
            // StreamWriter overwrites an existing file rather than appending.
            using (TextWriter textWriter = new StreamWriter(_filePath))
            {
                _xmlSerializer.Serialize(textWriter, Model);
            }
        }

        /// <summary>
        /// Cleanup resources
        /// </summary>
        public void Dispose()
        {
            if (_xmlSerializer != null)
                _xmlSerializer = null;
        }
    }
}
