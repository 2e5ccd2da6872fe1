using System;
using System.Globalization;
using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    /// <summary>
    /// Action permettant de declencher une action au bout d'un temps.
    /// </summary>
    public class CPulseAction : CAction
    {
        /// <summary>
        /// Libelle du bouton
        /// </summary>
        public string Label
        { get; set; }

        /// <summary>
        /// Nom de l'image template de l'icone
        /// </summary>
        public string Icon
        { get; set; }
        
        /// <summary>
        /// Période du timer (en secondes)
        /// </summary>
        public decimal Period
        { get; set; }

        /// <summary>
        /// Initialiser une action en passant par un lecteur de catalogue Tebis
        /// </summary>
        /// <param name="pTebisCatelogReader"></param>
        /// <returns>L'action initialisée</returns>
        public override CAction Initialize(XmlReader pTebisCatelogReader)
        {
            InitializeCommon(pTebisCatelogReader);

            Label = pTebisCatelogReader.GetAttribute("label");
            Icon = pTebisCatelogReader.GetAttribute("icon");
            string period = pTebisCatelogReader.GetAttribute("period");
            if (period != null)
                Period = decimal.Parse(period, CultureInfo.InvariantCulture);

            return this;
        }
    }
}
