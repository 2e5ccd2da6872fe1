/*
 * String-array dictionary serialized as XML under a States root element.
 */
using System.Xml.Serialization;

namespace Braroren.KeyTouch
{
    [XmlRoot("States")]
    public class StateSerializedDictionary : SerializableDictionary<string[], string[]>
    {
    }
}
