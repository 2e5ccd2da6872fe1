/*
 * Holds one trivial command read from a catalog XML element: its action and stop action IDs and
 * commands, its indicator ID and its label.
 */
using System;
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    public class CTrivialCommand
    {
        #region Properties

        public String ActionID { get; set; }
        public String ActionCommand { get; set; }
        public String ActionIDStop { get; set; }
        public String ActionCommandStop { get; set; }
        public String IndicatorId { get; set; }
        public String Label { get; set; }
        #endregion Properties

        #region Fonctions

        #region Public
        /// <summary>
        /// Parse the xml
        /// </summary>
        /// <param name="pTebisCatelogReader">The xml reader</param>
        /// <returns>The structure</returns>
        public CTrivialCommand Initialize(XmlReader pTebisCatelogReader)
        {
            // Reads six attributes of the element the reader is on; any missing attribute leaves
            // its property null. Returns this, so new CTrivialCommand().Initialize(reader) yields
            // the filled object.
            ActionID = pTebisCatelogReader.GetAttribute("actionID");
            ActionCommand = pTebisCatelogReader.GetAttribute("actioncommand");
            ActionIDStop = pTebisCatelogReader.GetAttribute("actionIDStop");
            ActionCommandStop = pTebisCatelogReader.GetAttribute("actioncommandStop");
            IndicatorId = pTebisCatelogReader.GetAttribute("indicatorId");
            Label = pTebisCatelogReader.GetAttribute("label");
            return this;
        }
        #endregion Public
        #endregion Fonctions
    }
}
