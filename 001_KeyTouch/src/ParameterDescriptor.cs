using System;
using System.Xml.Serialization;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Descriptor permettant de stocker les informations descriptives afin d'afficher un paramètre.
    /// </summary>
    /// <remarks>
    /// Aucune information d'exécution ne sont stockées dans ce descriptor.
    /// </remarks>
    [Serializable()]
    [XmlInclude(typeof(ListParameterKNXDescriptor))]
    [XmlInclude(typeof(ListParameterDescriptor))]
    [XmlInclude(typeof(FieldParameterDescriptor))]
    
    public class ParameterDescriptor
    {
        /// <summary>
        /// Champs "index"
        /// </summary>
        private string _index;

        /// <summary>
        /// Champs "index"
        /// </summary>
        public string Index
        {
            // The index is kept as text, so comparing two indexes as strings puts "10" before "9".
            // Numeric order needs the value parsed first.
            get
            {
                return _index;
            }
            set
            {
                // Values compare by content. Any text, null or empty included, is stored without
                // validation.
                if (value != _index)
                {
                    _index = value;
                }
            }
        }

        /// <summary>
        /// Champs "id"
        /// </summary>
        private string _id;

        /// <summary>
        /// Champs "id"
        /// </summary>
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (value != _id)
                {
                    _id = value;
                }
            }
        }

        /// <summary>
        /// Champs "forelementid"
        /// </summary>
        private string _forElementId;

        /// <summary>
        /// Champs "forelementid"
        /// </summary>
        public string ForElementId
        {
            get
            {
                return _forElementId;
            }
            set
            {
                if (value != _forElementId)
                {
                    _forElementId = value;
                }
            }
        }

        /// <summary>
        /// Champs "attribut"
        /// </summary>
        private string _attribute;

        /// <summary>
        /// Champs "attribut"
        /// </summary>
        public string Attribute
        {
            get
            {
                return _attribute;
            }
            set
            {
                if (value != _attribute)
                {
                    _attribute = value;
                }
            }
        }

        /// <summary>
        /// Le nom du paramètre affiché
        /// Il permet également de l'afficher automatiquement si liste/nombre entier
        /// </summary>
        private string _name;

        /// <summary>
        /// Le nom du paramètre affiché
        /// Il permet également de l'afficher automatiquement si liste/nombre entier
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                }
            }
        }

        /// <summary>
        /// Valeur par défaut du paramètre sélectionnable par l'utilisateur
        /// </summary>
        private string _defaultValue;

        /// <summary>
        /// Valeur par défaut du paramètre sélectionnable par l'utilisateur
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return _defaultValue;
            }
            set
            {
                if (value != _defaultValue)
                {
                    _defaultValue = value;
                }
            }
        }

        /// <summary>
        /// Constructeur de la classe ParameterDescriptor
        /// </summary>
        public ParameterDescriptor() { }
    }

    /// <summary>
    /// Sous-classe de type "list" avec récupération du KNX
    /// </summary>
    [Serializable()]
    public class ListParameterKNXDescriptor : ParameterDescriptor
    {
        /// <summary>
        /// Noms KNX partagés entre l'activateur et le device pour parler avec le KNX
        /// </summary>
        private string _knxName;

        private KNXSerializedDictionary _values;

        public KNXSerializedDictionary Values
        {
            get
            {
                return _values;
            }
            set
            {
                // Assignment is skipped only when == reports the incoming value equal to the
                // current one. Otherwise it replaces the dictionary created by the constructor.
                if (((_values == value)) == false)
                {
                    _values = value;
                }
            }
        }

        /// <summary>
        /// Liste des éléments d'un groupe auquel peut appartenir un paramètre
        /// </summary>
        private string _objectLinked;

        /// <summary>
        /// Liste des éléments d'un groupe auquel peut appartenir un paramètre
        /// </summary>
        public string ObjectLinked
        {
            get
            {
                return _objectLinked;
            }
            set
            {
                if (value != _objectLinked)
                {
                    _objectLinked = value;
                }
            }
        }

        /// <summary>
        /// Noms KNX partagés entre l'activateur et le device pour parler avec le KNX
        /// </summary>
        public string KNXName
        {
            get
            {
                return _knxName;
            }
            set
            {
                if (value != _knxName)
                {
                    _knxName = value;
                }
            }
        }

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public ListParameterKNXDescriptor()
        {
            // Created here so Values can be used on a freshly built descriptor. XmlSerializer runs
            // this constructor and does not touch members absent from the document, so Values
            // still holds this empty dictionary when the XML has no Values element.
            _values = new KNXSerializedDictionary();
        }
    }
}
