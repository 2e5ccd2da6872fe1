/*
 * Loads the one or two images a device picture needs and draws whichever one matches the current
 * list mode. The constructor stores the descriptor and immediately calls InitializeWidgets, which
 * picks a source folder from ImageFolder and loads only the images whose ShowOn flag is set;
 * RaiseDescriptorChange repeats that load. RefreshAbsoluteBounds sizes the widget from the
 * descriptor's expanded or contracted dimensions, and Draw picks the image by the devices list's
 * expansion rather than by the widget's own.
 */
using System.Drawing;

namespace Braroren.KeyTouch
{
    public class DeviceImageWidget : ExpandableWidget
    {
        private ImageDescriptor _descriptor;
        private AlphaImage _imageContracted;
        private AlphaImage _imageExpanded;

        /// <summary>
        /// Exposes the same ImageDescriptor held in _descriptor, so the ShowOn flags read through
        /// ExpandableDescriptor in InitializeWidgets are the same flags Draw checks on _descriptor.
        /// </summary>
        public override BaseDescriptor ExpandableDescriptor
        {
            get
            {
                return _descriptor;
            }
        }

        public DeviceImageWidget(ImageDescriptor descriptor)
        {
            _descriptor = descriptor;
            InitializeWidgets();
        }

        public override void InitializeWidgets()
        {
            // Each case joins a directory string and the image name by plain concatenation.
            // "skins" and any unrecognised folder value both read from SkinsDirectory, "resources"
            // loads by name alone through GetResourceAlphaImage, and "icons" is the only case that
            // uses different directories for the contracted and expanded image. An image whose
            // ShowOn flag is false is not assigned, so on a reload it keeps whatever it held
            // before, or stays null on the first load.
            switch (_descriptor.ImageFolder)
            {
                case "skins":
                    if (ExpandableDescriptor.ShowOnContractedMode)
                        _imageContracted = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + _descriptor.ImageNameContracted);
                    if (ExpandableDescriptor.ShowOnExpandedMode)
                        _imageExpanded = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + _descriptor.ImageNameExpanded);
                    break;

                case "images":
                    if (ExpandableDescriptor.ShowOnContractedMode)
                        _imageContracted = ResourceManager.GetAlphaImage(KeyTouchApplication.DeviceImagesDirectory + _descriptor.ImageNameContracted);
                    if (ExpandableDescriptor.ShowOnExpandedMode)
                        _imageExpanded = ResourceManager.GetAlphaImage(KeyTouchApplication.DeviceImagesDirectory + _descriptor.ImageNameExpanded);
                    break;

                case "customimages":
                    if (ExpandableDescriptor.ShowOnContractedMode)
                        _imageContracted = ResourceManager.GetAlphaImage(KeyTouchApplication.CustomDeviceImageDirectory + _descriptor.ImageNameContracted);
                    if (ExpandableDescriptor.ShowOnExpandedMode)
                        _imageExpanded = ResourceManager.GetAlphaImage(KeyTouchApplication.CustomDeviceImageDirectory + _descriptor.ImageNameExpanded);
                    break;

                case "resources":
                    if (ExpandableDescriptor.ShowOnContractedMode)
                        _imageContracted = ResourceManager.GetResourceAlphaImage(_descriptor.ImageNameContracted);
                    if (ExpandableDescriptor.ShowOnExpandedMode)
                        _imageExpanded = ResourceManager.GetResourceAlphaImage(_descriptor.ImageNameExpanded);
                    break;

                case "icons":
                    if (ExpandableDescriptor.ShowOnContractedMode)
                        _imageContracted = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsContractedDirectory + _descriptor.ImageNameContracted);
                    if (ExpandableDescriptor.ShowOnExpandedMode)
                        _imageExpanded = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsExpandedDirectory + _descriptor.ImageNameExpanded);
                    break;

				case "iconsStandard":
					if (ExpandableDescriptor.ShowOnContractedMode)
						_imageContracted = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + _descriptor.ImageNameContracted);
					if (ExpandableDescriptor.ShowOnExpandedMode)
						_imageExpanded = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + _descriptor.ImageNameExpanded);
					break;

				default:
                    if (ExpandableDescriptor.ShowOnContractedMode)
                        _imageContracted = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + _descriptor.ImageNameContracted);
                    if (ExpandableDescriptor.ShowOnExpandedMode)
                        _imageExpanded = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + _descriptor.ImageNameExpanded);
                    break;
            }
        }

		internal override void RefreshAbsoluteBounds()
        {
            // Sizing is skipped until isloaded is true. When it runs, the expanded or contracted
            // graph size is written into _Width and _Height before the base method runs, so the
            // base works from the size for the current mode.
            if (isloaded == true)
            {
                if (IsExpanded)
                {
                    _Width = _descriptor.GraphExpandWidth;
                    _Height = _descriptor.GraphExpandHeight;
                }
                else
                {
                    _Width = _descriptor.GraphContractWidth;
                    _Height = _descriptor.GraphContractHeight;
                }

                base.RefreshAbsoluteBounds();
            }

        }

        public override void Draw(Graphics gx)
        {

            if (CanDraw)
            {
                // The choice follows the devices list's IsExpanded, not this widget's own
                // IsExpanded that is used for sizing; the expanded image fills AbsoluteBounds and
                // the contracted one uses _contractedAbsoluteBound.
                if (KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded)
                {
					if (_descriptor.ShowOnExpandedMode)
					{
						_imageExpanded.Draw(gx, AbsoluteBounds);
					}
				}
                else
                {
                    if (_descriptor.ShowOnContractedMode)
                        _imageContracted.Draw(gx, _contractedAbsoluteBound);
                }
            }
        }

        public Size GetImageSize()
        {
            return GetImageSize(IsExpanded);
        }

        /// <summary>
        /// The size comes from the image already loaded for the requested mode, so it reflects the
        /// last InitializeWidgets run.
        /// </summary>
        public Size GetImageSize(bool isExpanded)
        {
            if (isExpanded)
            {
                return ResourceManager.GetAlphaImageSize(_imageExpanded);
            }
            else
            {
                return ResourceManager.GetAlphaImageSize(_imageContracted);
            }
        }

        public override void RaiseDescriptorChange()
        {
            InitializeWidgets();
        }
    }
}
