using System.Collections.Generic;
using System.Xml;
using System;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    public class CButtonAction : CAction
    {
        /// <summary>
        /// \~english The label. This is the displayled text.
        /// \~french Le label. Il s'agit du texte affiché.
        /// </summary>
        public String Label
        {
            get;
            set;
        }

        /// <summary>
        /// \~english The icon identifier.
        /// \~french L'identifiant d'icône.
        /// </summary>
        public String Icon
        {
            get;
            set;
        }

        /// <summary>
        /// \~english The sub commands.
        /// \~french Les sous commandes.
        /// </summary>
        public List<CCommand> Commands
        {
            get;
            set;
        }

        /// <summary>
        /// \~english The sub layouts.
        /// \~french Les sous layout.
        /// </summary>
        public List<CLayout> Layouts
        {
            get;
            set;
        }

        override public CAction Initialize(XmlReader pTebisCatelogReader)
        {
            this.InitializeCommon(
                pTebisCatelogReader);

            Label = pTebisCatelogReader.GetAttribute("label");
            Icon = pTebisCatelogReader.GetAttribute("icon");

            Commands = new List<CCommand>();
            Layouts = new List<CLayout>();
            if (pTebisCatelogReader.IsEmptyElement)
            {
                return this;
            }
            while (pTebisCatelogReader.Read())
            {
                if ( // start first child = commands
                    pTebisCatelogReader.NodeType == XmlNodeType.Element &&
                    pTebisCatelogReader.Name == "commands"
                    )
                {
                    while (pTebisCatelogReader.Read() &&
                        !( // end children = commands
                            pTebisCatelogReader.NodeType == XmlNodeType.EndElement &&
                            pTebisCatelogReader.Name == "commands"
                        ))
                    {
                        if (pTebisCatelogReader.NodeType == XmlNodeType.Element)
                        {
                            Commands.Add(
                                new CCommand().Initialize(
                                    pTebisCatelogReader
                            ));
                        }
                    } // end children = commands
                } // end first child = commands
                else if ( // start second child = layouts
                     pTebisCatelogReader.NodeType == XmlNodeType.Element &&
                     pTebisCatelogReader.Name == "layouts")
                {
                    while (pTebisCatelogReader.Read() &&
                        !( // end children = layouts
                             pTebisCatelogReader.NodeType == XmlNodeType.EndElement &&
                             pTebisCatelogReader.Name == "layouts"
                        ))
                    {
                        if (pTebisCatelogReader.NodeType == XmlNodeType.Element)
                        {
                            Layouts.Add(
                                new CButtonLayout().Initialize(
                                    pTebisCatelogReader
                            ));
                        }
                    }// end children = layouts
                } // end second child = layouts
                else if (
                    pTebisCatelogReader.NodeType == XmlNodeType.EndElement &&
                    pTebisCatelogReader.Name == "button"
                )
                {
                    break;
                }

            }

            return this;
        }

    }
}
