using System.Xml.Serialization;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// XML serializable dictionary to set name to KNX dynamic group addresses.
    /// </summary>
    [XmlRoot("KNX")]
    public class KNXSerializedDictionary : SerializableDictionary<string, string>
    {
    }
}
