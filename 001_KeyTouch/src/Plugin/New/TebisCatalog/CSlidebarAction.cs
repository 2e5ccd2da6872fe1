using Braroren.KeyTouch.Plugin;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    public class CSlidebarAction : CAction
    {
        #region Proprietés

        /// <summary>
        /// Icone du bouton bas
        /// </summary>
        public string LowButtonIcon { get; set; }
        /// <summary>
        /// Icone du bouton haut
        /// </summary>
        public string HighButtonIcon { get; set; }
        /// <summary>
        /// Valeur minimum
        /// </summary>
        public byte MinValue { get; set; }
        /// <summary>
        /// Valeur maximum
        /// </summary>
        public byte MaxValue { get; set; }
        /// <summary>
        /// Incrément de la progressionSlider
        /// </summary>
        public byte Increment { get; set; }
        /// <summary>
        /// Délai pour l'envoi des valeurs du slider 
        /// </summary>
        public byte SendSliderValueOn { get; set; }
        /// <summary>
        /// Nom du slider
        /// </summary>
        public string DpName { get; set; }
        /// <summary>
        /// Envoi d'un complément
        /// </summary>
        public bool? SendComplement { get; set; }
        #endregion Proprietés

        /// <summary>
        /// Setter des proprietés
        /// </summary>
        /// <param name="pTebisCatelogReader"></param>
        /// <returns></returns>
        public override CAction Initialize(System.Xml.XmlReader pTebisCatelogReader)
        {
            this.InitializeCommon(pTebisCatelogReader);
            
            LowButtonIcon = pTebisCatelogReader.GetAttribute("lowButtonIcon");
            HighButtonIcon = pTebisCatelogReader.GetAttribute("highButtonIcon");
            MinValue = Byte.Parse(pTebisCatelogReader.GetAttribute("minValue"));
            MaxValue = Byte.Parse(pTebisCatelogReader.GetAttribute("maxValue"));
            Increment = Byte.Parse(pTebisCatelogReader.GetAttribute("increment"));
            SendSliderValueOn = Byte.Parse(pTebisCatelogReader.GetAttribute("sendSliderValueOn"));
            DpName = pTebisCatelogReader.GetAttribute("dpName");
            if (pTebisCatelogReader.GetAttribute("sendComplement") != null && pTebisCatelogReader.GetAttribute("sendComplement").Length > 0)
                SendComplement = Boolean.Parse(pTebisCatelogReader.GetAttribute("sendComplement"));

            return this;
        }
    }
}
