/*
 * Serializable record of one bus command, all as strings: a display name, the datapoint name and
 * type it targets, and the value to send. The parameterless constructor lets XML serialization
 * create it and then fill each property. Each setter assigns only when the new value differs from
 * the stored one.
 */
using System.Xml.Serialization;

namespace Braroren.KeyTouch
{
    [System.Serializable()]
    public class CommandDescriptor
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { if (value != _name)
                      _name = value;
            }
        }

        private string _dpName;
        public string DpName
        {
            get { return _dpName; }
            set { if (value != _dpName)
                     _dpName = value;
            }
        }

        private string _dpType;
        public string DpType
        {
            get { return _dpType; }
            set { if (value != _dpType)
                     _dpType = value;
            }
        }

        private string _value;
        public string Value
        {
            get { return _value; }
            set { if (value != _value)
                     _value = value;
            }
        }

        public CommandDescriptor() { }

        /// <summary>
        /// The parameter order differs from the property order: the datapoint name and type come
        /// first, then name and value.
        /// </summary>
        public CommandDescriptor(string dpName, string dpType, string name, string value)
        {
            _dpName = dpName;
            _dpType = dpType;
            _name = name;
            _value = value;
        }
    }
}
