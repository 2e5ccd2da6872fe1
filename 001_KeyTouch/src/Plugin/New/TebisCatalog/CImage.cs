using System.Xml;

namespace Braroren.KeyTouch.Plugin.New.TebisCatalog
{
    /// <summary>
    /// Une image du catalogue tebis
    /// </summary>
    public class CImage
    {
        /// <summary>
        /// Identifiant (contient son type - plugin / exterieur)
        /// </summary>
        public string Id
        { get; set; }

        /// <summary>
        /// Nom de l'image
        /// Si l'image est dans le plugin des images_tebis : c'est l'entiere qualification de l'image
        /// </summary>
        public string Name
        { get; set; }

        /// <summary>
        /// Si l'image est exterieur aux plugins : c'est le repertoire (avec la qualification) de l'image
        /// </summary>
        public string Folder
        { get; set; }
        
        /// <summary>
        /// Initialiser une image en passant par un lecteur de catalogue Tebis
        /// </summary>
        /// <param name="pTebisCatelogReader"></param>
        /// <returns>L'image initialisee</returns>
        public CImage Initialize(XmlReader pTebisCatelogReader)
        {
            // The reader must be positioned on the image element, since GetAttribute reads only
            // the current node. A missing attribute sets its property to null instead of throwing.
            Id = pTebisCatelogReader.GetAttribute("id");
            Name = pTebisCatelogReader.GetAttribute("name");
            Folder = pTebisCatelogReader.GetAttribute("folder");

            // Returning this lets creation and filling chain, as in new
            // CImage().Initialize(reader).
            return this;
        }
    }
}
