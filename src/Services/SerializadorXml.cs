/*
 * Saves objects to XML files and reads them back. Writing builds an XmlSerializer from the
 * object's runtime type; reading builds one from T.
 */
using System.IO;
using System.Xml.Serialization;

namespace ValnoNex.Services
{
    public class SerializadorXml
    {
        public static void Serializar(object obj, FileInfo xml)
        {
            var serializador = new XmlSerializer(obj.GetType());

            // StreamWriter overwrites the file, or creates it if it does not exist.
            using (StreamWriter writer = new StreamWriter(xml.FullName))
            {
                serializador.Serialize(writer, obj);
            }
        }

        public static T Desserializar<T>(FileInfo xml)
        {
            var serializador = new XmlSerializer(typeof(T));

            using (StreamReader reader = new StreamReader(xml.FullName))
            {
                // T must be a type that XmlSerializer can handle, and the file's root element must
                // match it.
                return (T)serializador.Deserialize(reader);
            }
        }
    }
}
