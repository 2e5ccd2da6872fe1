/*
 * Container for the device parameter screens: an information view, an image picker view and a
 * parameter list view, added in that order. Showing it disables the header's user settings entry
 * and empties the footer. Hiding it re-enables that entry and puts the footer back in
 * configuration mode. Its Tag is copied from the parent each time visibility is set.
 */
namespace Braroren.KeyTouch
{
    /// <summary>
    /// Class qui gère et contient toutes les views de l'utilisateur
    /// </summary>
    public class DeviceParametersWidget : ViewContainerWidget
    {
        /// <summary>
        /// Cache ou affiche l'entierte de la vue.
        /// </summary>
        public override bool Visible
        {
            set
            {
                // The Tag is copied from the parent on every show or hide, so Parent must be set
                // before Visible is assigned.
                Tag = this.Parent.Tag;
                KeyTouchApplication.Desktop.Header.IsUserSettingsEnabled = !value;

                if (value)
                {
                    KeyTouchApplication.Desktop.Footer.SwitchToFullEmpty();
                }
                else
                {
                    KeyTouchApplication.Desktop.Footer.SwitchToConfiguration(true);
                }

                base.Visible = value;
            }
            get
            {
                return base.Visible;
            }
        }
        #region constructors

        /// <summary>
        /// Constructor parameters widget
        /// </summary>
        public DeviceParametersWidget()
        {
            AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
            InitializeWidgets();
        }
        #endregion

        #region methods
        /// <summary>
        /// This method initialize the user Parameters
        /// </summary>
        public override void InitializeWidgets()
        {
            // The base setup runs first, and then the three views are added in order.
            base.InitializeWidgets();

            DeviceParametersViewWidget viewDeviceInfo = new DeviceParametersViewWidget();
            viewDeviceInfo.TranslationKey = "Device.Parameters";
            AddView(viewDeviceInfo);

            DeviceParametersImagePickerViewWidget viewDeviceImage = new DeviceParametersImagePickerViewWidget();
            viewDeviceImage.TranslationKey = "Device.Parameters.ChangeImage";
            AddView(viewDeviceImage);

            DeviceParametersListViewWidget viewPrameters = new DeviceParametersListViewWidget();
            AddView(viewPrameters);
        }
        #endregion
    }
}
