/*
 * Holds an array of TranslatedText and round-trips it through an XML file with XmlSerializer. Save
 * creates or overwrites the file at path. Load needs an existing file and reads it with
 * XmlResolver set to null, so external references are not resolved.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class TextTranslator
{
    public TranslatedText[] TextData;

    public void Save(string path)
    {
        var serializer = new XmlSerializer(typeof(TextTranslator));
        using (var stream = new FileStream(path, FileMode.Create))
        {
            serializer.Serialize(stream, this);
        }
    }

    public static TextTranslator Load(string path)
    {
        var serializer = new XmlSerializer(typeof(TextTranslator));
        using (var stream = new FileStream(path, FileMode.Open))
        {
            var settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            using (var reader = XmlReader.Create(stream, settings))
            {
                return serializer.Deserialize(reader) as TextTranslator;
            }
        }
    }
}
