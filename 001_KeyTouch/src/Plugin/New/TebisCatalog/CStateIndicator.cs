/*
 * Parses a state indicator element from the catalog XML. It reads the common attributes first,
 * then walks forward through the children until the closing stateindicator tag or the end of
 * input. A states element is handed to CStates, and each layout element inside layouts becomes a
 * CLabelLayout added to StateIndicatorLayouts. One reader is shared with these nested parsers.
 */
using System.Xml;
using System.Collections.Generic;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    public class CStateIndicator : CIndicator
    {

        #region Properties

        public CStates States { get; set; }

        public List<CLayout> StateIndicatorLayouts { get; set; }

        #endregion

        #region CIndicator

        public override CIndicator Initialize(XmlReader pTebisCatelogReader)
        {
            // Get attributes of the device
            this.InitializeCommon(pTebisCatelogReader);

            // The list is created fresh on every call, so an element without layouts yields an
            // empty list rather than null; States keeps its previous value if no states element
            // appears.
            StateIndicatorLayouts = new List<CLayout>();
            // Parse the inside document tree
            while (pTebisCatelogReader.Read())
            {
                if (pTebisCatelogReader.NodeType == XmlNodeType.Element && pTebisCatelogReader.Name == "states")
                {
                    this.States = new CStates().Initialize(pTebisCatelogReader);
                }
                if (pTebisCatelogReader.NodeType == XmlNodeType.Element && pTebisCatelogReader.Name == "layouts")
                {
                    // Consumes children up to the closing layouts tag; only elements named layout
                    // are parsed, and any others are skipped.
                    while (pTebisCatelogReader.Read() && (pTebisCatelogReader.NodeType != XmlNodeType.EndElement || pTebisCatelogReader.Name != "layouts"))
                    {
                        if (pTebisCatelogReader.NodeType == XmlNodeType.Element)
                        {
                            if (pTebisCatelogReader.Name == "layout")
                            {
                                var stateIndicatorLayout = new CLabelLayout().Initialize(pTebisCatelogReader);
                                this.StateIndicatorLayouts.Add(stateIndicatorLayout);
                            }
                        }
                    }
                }
                else if (pTebisCatelogReader.NodeType == XmlNodeType.EndElement && pTebisCatelogReader.Name == "stateindicator")
                {
                    break;
                }
            }
            return this;
        }
        #endregion
    }
}
