namespace Braroren.KeyTouch
{
    /// <summary>
    /// Horizontal alignment of a label (parsed by name, case-insensitive, from the catalog "align").
    /// </summary>
    public enum LabelAlign
    {
        left = 0,
        center = 1,
        right = 2
    }

    /// <summary>
    /// How a label handles a text larger than its width.
    /// </summary>
    public enum LabelLayout
    {
        Clip = 0,
        Expand = 1,
        Wrap = 2
    }

    /// <summary>
    /// Position of the navigation arrows of a list.
    /// </summary>
    public enum ArrowPosition
    {
        Right = 0,
        Left = 1,
        LeftRight = 2,
        TopBottom = 3
    }

    /// <summary>
    /// Result given by a popup when it is closed. Ok is another name of OK.
    /// </summary>
    public enum PopupResult
    {
        Yes = 0,
        No = 1,
        Cancel = 2,
        OK = 3,
        Ok = OK,
        Error = 4
    }

    /// <summary>
    /// Index of the views of the DevicesListWidget.
    /// </summary>
    public enum PopupIndexes
    {
        AddDevice = 1,
        SelectPage = 2,
        ConfigureAction = 3,
        ConfigureDevice = 4
    }

    /// <summary>
    /// Level shown by the AddDeviceViewWidget.
    /// </summary>
    public enum AddDeviceViewNavigation
    {
        Categories = 0,
        Types = 1,
        Devices = 2
    }

    /// <summary>
    /// A device widget whose text depends on a device parameter.
    /// </summary>
    public interface IWidgetParameter
    {
        string DescriptorId { get; }

        void RefreshParameterValue();
    }

    /// <summary>
    /// A device widget that follows the indicators of its device.
    /// </summary>
    public interface IIndicatorListener
    {
        void StateChangedHandler(object sender, StateChangedEventArgs e);
    }

    /// <summary>
    /// A widget that follows the tabs of the footer.
    /// </summary>
    public interface IFooterListener
    {
        void PageChangedHandler(object sender, TabPressedEventArgs e);
    }
}
