using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Descripteur d'actions
    /// </summary>
    [Serializable()]
    [XmlInclude(typeof(SliderActionDescriptor))]
    [XmlInclude(typeof(PulseActionDescriptor))]
    [XmlInclude(typeof(ButtonActionDescriptor))]
    public class ActionDescriptor : BaseDescriptor
    {
        /// <summary>
        /// La liste des commandes
        /// </summary>
        private readonly List<CommandDescriptor> _commands;

        /// <summary>
        /// There is no setter on purpose. XmlSerializer fills a get-only list by calling Add on the
        /// instance returned here, so the list must already exist when deserialization reaches the
        /// commands.
        /// </summary>
        public List<CommandDescriptor> Commands
        {
            get { return _commands; }
        }

        /// <summary>
        /// Identifiant de l'action
        /// </summary>
        private string _actionId;

        /// <summary>
        /// Identifiant d'une action
        /// </summary>
        public string ActionId
        {
            get
            {
                return _actionId;
            }
            set
            {
                // Strings compare by content here, so assigning an equal value, or null over null,
                // leaves the field as it is.
                if (value != _actionId)
                {
                    _actionId = value;
                }
            }
        }

        public ActionDescriptor()
        {
            // The field is readonly and set only here, so Commands is never null. Subclass
            // constructors chain to this one implicitly, and XmlSerializer also calls it before
            // reading any element.
            _commands = new List<CommandDescriptor>();
        }
    }


    #region Sous-classes
    /// <summary>
    /// Sous-classe action de type button
    /// </summary>
    [Serializable()]
    public class ButtonActionDescriptor : ActionDescriptor
    {
        /// <summary>
        /// Texte devant être affiché dans le bouton
        /// </summary>
        private string _label;

        /// <summary>
        /// Texte devant être affiché dans le bouton
        /// </summary>
        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                if (value != _label)
                {
                    _label = value;
                }
            }
        }

        /// <summary>
        /// Image devant être chargée sous le nom représentant le button
        /// </summary>
        string _icon;

        /// <summary>
        /// Image devant être chargée sous le nom représentant le button
        /// </summary>
        public string Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                if (value != _icon)
                {
                    _icon = value;
                }
            }
        }

        /// <summary>
        /// Nom de l'image de fond du bouton en mode expandé
        /// </summary>
        string _backgroundExpand;

        /// <summary>
        /// Nom de l'image de fond du bouton en mode expandé
        /// </summary>
        public string BackgroundExpand
        {
            get
            {
                return _backgroundExpand;
            }
            set
            {
                if (value != _backgroundExpand)
                {
                    _backgroundExpand = value;
                }
            }
        }

        /// <summary>
        /// Nom de l'image de fond du bouton en mode contracté
        /// </summary>
        string _backgroundContracted;

        /// <summary>
        /// Nom de l'image de fond du bouton en mode contracté
        /// </summary>

        public string BackgroundContracted
        {
            get
            {
                return _backgroundContracted;
            }
            set
            {
                if (value != _backgroundContracted)
                {
                    _backgroundContracted = value;
                }
            }
        }

        /// <summary>
        /// Indique si on doit afficher le label en mode expandé
        /// </summary>
        private bool _showLabelExpand;

        /// <summary>
        /// Indique si on doit afficher le label en mode expandé
        /// </summary>
        public bool ShowLabelExpand
        {
            get
            {
                return _showLabelExpand;
            }
            set
            {
                if (value != _showLabelExpand)
                {
                    _showLabelExpand = value;
                }
            }
        }

        /// <summary>
        /// Indique si on doit afficher le label en mode contracté
        /// </summary>
        private bool _showLabelContracted;

        /// <summary>
        /// Indique si on doit afficher le label en mode contracté
        /// </summary>
        public bool ShowLabelContracted
        {
            get
            {
                return _showLabelContracted;
            }
            set
            {
                if (value != _showLabelContracted)
                {
                    _showLabelContracted = value;
                }
            }
        }

        /// <summary>
        /// Each read builds a new descriptor from BaseDescriptor.Default, so changes made to the
        /// returned object are lost on the next read. It is get-only and not a collection, so
        /// XmlSerializer does not write it.
        /// </summary>
        public ButtonActionDescriptor Default { get { return new ButtonActionDescriptor(BaseDescriptor.Default); } }

        /// <summary>
        /// Constructeur de la classe ButtonActionDescriptor
        /// </summary>
        public ButtonActionDescriptor() { }

        /// <summary>
        /// Constructeur de la classe ButtonActionDescriptor utilisant BaseDescriptor
        /// </summary>
        public ButtonActionDescriptor(BaseDescriptor b)
        {
            // Only the layout and visibility values are copied. Label, Icon and both background
            // names stay null, the show-label flags stay false, ActionId stays null and Commands
            // starts empty. A null b throws NullReferenceException.
            GraphContractHeight = b.GraphContractHeight;
            GraphContractWidth = b.GraphContractWidth;
            GraphContractX = b.GraphContractX;
            GraphContractY = b.GraphContractY;
            ShowOnContractedMode = b.ShowOnContractedMode;
            GraphExpandHeight = b.GraphExpandHeight;
            GraphExpandWidth = b.GraphExpandWidth;
            GraphExpandX = b.GraphExpandX;
            GraphExpandY = b.GraphExpandY;
            ShowOnExpandedMode = b.ShowOnExpandedMode;
        }
    }
    #endregion
}
