/*
 * Holds, as a serializable object, the description of one kind of device: its category and type
 * names and labels, a default name, icon and image strings, two background strings with their
 * ShowImage flags, and lists of action, indicator, parameter, label, icon header, image and
 * trivial command descriptors. Each property is a plain get and set over a private field, and no
 * setter does anything beyond storing the value. The constructor creates every list empty, so a
 * new descriptor returns non-null lists until a caller assigns null.
 */
using System;
using System.Collections.Generic;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Because the class is marked Serializable, a field-based formatter such as BinaryFormatter
    /// stores the private fields below, while XmlSerializer would go through the public read/write
    /// properties; both are present for every value here.
    /// </summary>
    [Serializable]
    public class DeviceDescriptor
    {
        /// <summary>
        /// The names in _categoryName and _typeName are kept apart from _categoryLabel and
        /// _typeLabel further down, and nothing in this class keeps the two pairs in step.
        /// </summary>
        string _categoryName;
        string _typeName;

        string _defaultName;
        string _icon;
        string _image;
        /// <summary>
        /// These lists start empty from the constructor, but a setter can replace any of them with
        /// another list or with null.
        /// </summary>
        List<ActionDescriptor> _actions;
        List<IndicatorDescriptor> _indicators;
        List<ParameterDescriptor> _parameters;
        string _categoryLabel;
        string _typeLabel;

        List<LabelDescriptor> _labels;
        List<IconHeaderDescriptor> _iconsheader;
        List<ImageDescriptor> _images;

        /// <summary>
        /// The contracted and expanded states each have their own background string and ShowImage
        /// flag, and the class does not check that the pairs agree.
        /// </summary>
        string _bkgndContracted;
        string _bkgndExpanded;
        bool _showImageExpanded;
        bool _showImageContracted;

        List<TrivialDescriptor> _trivialCommands;

        /// <summary>
        /// For string properties the != check compares by value, so assigning an equal string keeps
        /// the old reference; since no notification follows, the result is the same as assigning
        /// unconditionally.
        /// </summary>
        public string BkgndContracted
        {
            get { return _bkgndContracted; }
            set
            {
                if (value != _bkgndContracted)
                {
                    _bkgndContracted = value;
                }
            }
        }

        public string BkgndExpanded
        {
            get { return _bkgndExpanded; }
            set
            {
                if (value != _bkgndExpanded)
                {
                    _bkgndExpanded = value;
                }
            }
        }

        public string CategoryName
        {
            get { return _categoryName; }
            set
            {
                if (value != _categoryName)
                {
                    _categoryName = value;
                }
            }
        }

        public string TypeName
        {
            get { return _typeName; }
            set
            {
                if (value != _typeName)
                {
                    _typeName = value;
                }
            }
        }

        public string DefaultName
        {
            get { return _defaultName; }
            set
            {
                if (value != _defaultName)
                {
                    _defaultName = value;
                }
            }
        }

        public string Icon
        {
            get { return _icon; }
            set
            {
                if (value != _icon)
                {
                    _icon = value;
                }
            }
        }

        public string Image
        {
            get { return _image; }
            set
            {
                if (value != _image)
                {
                    _image = value;
                }
            }
        }

        /// <summary>
        /// For list properties != compares references, so a different list with the same items
        /// still replaces the field; the getter returns the live list, so a caller adding to it
        /// changes this descriptor directly.
        /// </summary>
        public List<ActionDescriptor> Actions
        {
            get { return _actions; }
            set
            {
                if (value != _actions)
                {
                    _actions = value;
                }
            }
        }

        public List<IndicatorDescriptor> Indicators
        {
            get { return _indicators; }
            set
            {
                if (value != _indicators)
                {
                    _indicators = value;
                }
            }
        }

        public List<ParameterDescriptor> Parameters
        {
            get { return _parameters; }
            set
            {
                if (value != _parameters)
                {
                    _parameters = value;
                }
            }
        }

        public string CategoryLabel
        {
            get { return _categoryLabel; }
            set
            {
                if (value != _categoryLabel)
                {
                    _categoryLabel = value;
                }
            }
        }

        public string TypeLabel
        {
            get { return _typeLabel; }
            set
            {
                if (value != _typeLabel)
                {
                    _typeLabel = value;
                }
            }
        }

        public List<LabelDescriptor> Labels
        {
            get { return _labels; }
            set
            {
                if (value != _labels)
                {
                    _labels = value;
                }
            }
        }

        public List<IconHeaderDescriptor> Iconsheader
        {
            get { return _iconsheader; }
            set
            {
                if (value != _iconsheader)
                {
                    _iconsheader = value;
                }
            }
        }

        public List<ImageDescriptor> Images
        {
            get { return _images; }
            set
            {
                if (value != _images)
                {
                    _images = value;
                }
            }
        }


        /// <summary>
        /// Both ShowImage flags start false, because the constructor leaves them unset.
        /// </summary>
        public bool ShowImageContracted
        {
            get { return _showImageContracted; }
            set
            {
                if (value != _showImageContracted)
                {
                    _showImageContracted = value;
                }
            }
        }

        public bool ShowImageExpanded
        {
            get { return _showImageExpanded; }
            set
            {
                if (value != _showImageExpanded)
                {
                    _showImageExpanded = value;
                }
            }
        }

        public List<TrivialDescriptor> TrivialCommands
        {
            get { return _trivialCommands; }
            set
            {
                if (value != _trivialCommands)
                {
                    _trivialCommands = value;
                }
            }
        }

        /// <summary>
        /// Only the seven lists are created here; every string field starts null and both flags
        /// start false.
        /// </summary>
        public DeviceDescriptor()
        {
            _actions = new List<ActionDescriptor>();
            _indicators = new List<IndicatorDescriptor>();
            _parameters = new List<ParameterDescriptor>();

            _labels = new List<LabelDescriptor>();
            _iconsheader = new List<IconHeaderDescriptor>();
            _images = new List<ImageDescriptor>();

            _trivialCommands = new List<TrivialDescriptor>();
        }
    }
}
