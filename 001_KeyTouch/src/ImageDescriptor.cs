using System;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Image descriptor.
    /// </summary>
    [Serializable]
    public class ImageDescriptor : BaseDescriptor
    {
        #region Fields

        /// <summary>
        /// Image identifier.
        /// </summary>
        private string _imageID;

        /// <summary>
        /// Image at isolated mode linked to graph.
        /// </summary>
        private string _imageNameExpanded;

        /// <summary>
        /// Image at tooltip mode linked to graph.
        /// </summary>
        private string _imageNameContracted;

        /// <summary>
        /// 'Wallpaper' / 'Screensaver'
        /// </summary>
        private string _folder;

        #endregion Fields

        #region Properties/Indexers/Events

        /// <summary>
        /// Gets/Sets the image identifier.
        /// </summary>
        public string ImageID
        {
            get { return _imageID; }
            set { _imageID = value; }
        }

        /// <summary>
        /// Gets/Sets the expand image file name.
        /// </summary>
        public string ImageNameExpanded
        {
            get { return _imageNameExpanded; }
            set { _imageNameExpanded = value; }
        }

        /// <summary>
        /// Gets the default image descriptor.
        /// </summary>
        public static ImageDescriptor DefaultImage
        {
            get
            {
                // Each get builds a new instance, so a caller can change it without affecting
                // other callers. Two reads get different ImageID values only if DateTime.Now.Ticks
                // has moved between them.
                return new ImageDescriptor(BaseDescriptor.Default)
                       {
                           ImageNameExpanded = "default.image.png",
                           ImageNameContracted = "default.image.png",
                           ImageFolder= "resources",
                           ImageID = "img_" + DateTime.Now.Ticks
                       };
            }
        }

        /// <summary>
        /// Image Folder.
        /// </summary>
        public string ImageFolder
        {
            // Holds a folder name such as "resources", which DefaultImage uses.
            get { return _folder; }
            set { _folder = value; }
        }

        /// <summary>
        /// Gets/Sets the ContractedimageName.
        /// </summary>
        public string ImageNameContracted
        {
            get { return _imageNameContracted; }
            set { _imageNameContracted = value; }
        }

        #endregion Properties/Indexers/Events

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ImageDescriptor()
        { }

        /// <summary>
        /// Constructor by copy (from an existing BaseDescriptor).
        /// </summary>
        /// <param name="b">BaseDescriptor to copy. </param>
        public ImageDescriptor(BaseDescriptor b)
        {
            // Only these ten members are taken from b; the image names, folder and ID start null.
            // A null b throws before anything is copied.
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

        #endregion Constructors
    }
}
