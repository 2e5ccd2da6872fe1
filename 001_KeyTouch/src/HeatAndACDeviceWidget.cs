/*
 * Drives a heating and cooling device card: it rearranges its child buttons and indicators, turns
 * the B5 and B6 buttons into setpoint plus and minus keys, and reacts to device state reports. A
 * press computes a new setpoint as the last reported setpoint plus the offset for the active mode,
 * plus or minus half a degree, formats it with French number format and sends it; boolLock then
 * blocks further presses until DeviceStateChanged runs, whose finally block clears it. State
 * reports switch between the heating and cooling layouts and record the active mode. After a mode
 * change they relearn that mode's offset from the next setpoint report, so the mode report has to
 * arrive before the setpoint report.
 */
using Braroren;
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Braroren.KeyTouch
{
    public class HeatAndACDeviceWidget : DeviceWidget
    {
        /// <summary>
        /// Set by the first expanded-view press of any button other than B5 or B6 once B7 or B8 has
        /// been pressed; until then the plus and minus handlers do nothing and heat setpoint
        /// reports are ignored.
        /// </summary>
        bool _gotMode = false;
        /// <summary>
        /// Becomes true on the first B7 or B8 press in the expanded view and stays true, after
        /// which every button in the expanded view is passed on.
        /// </summary>
        bool _gotSuperMode = false;
        protected bool _updateComfortValue;
        protected double _comfortValue;
        static readonly Object lockObject = new Object();
        bool _modechangedheat = false;
        bool _modechangedcool = false;
        /// <summary>
        /// Taken by a plus or minus press and released only in DeviceStateChanged's finally block,
        /// so between two state reports only one press is handled. In mode "4" a press still takes
        /// the lock without sending anything.
        /// </summary>
        bool boolLock = false;
        /// <summary>
        /// The same culture formats outgoing setpoints and parses incoming ones, so both sides use
        /// a comma as decimal separator: 21.5 is sent as "21,5", and "19,5" is read back as 19.5.
        /// </summary>
        static readonly CultureInfo frenchCulture = CultureInfo.GetCultureInfo("fr-FR");
        /// <summary>
        /// True means heating and false means cooling; it is set from change-over reports "1" and
        /// "0" and starts as heating, which matches the layout the constructor sets up.
        /// </summary>
        bool _heatModeActivated = true;
        /// <summary>
        /// Mode codes "1" to "4" as reported in DP_HVAC_MODE_EFF; the previous code is kept so that
        /// a mode change can be related to the setpoint that was active before it.
        /// </summary>
        String _currentModeSelected = "1";
        String _previousModeSelected = "1";
        /// <summary>
        /// Last two heat setpoints reported by the device, parsed from
        /// DP_TEMP_ROOM_STEP_SET_HEAT_EFF.
        /// </summary>
        double _prevTempConsHeat = 20;
        double _tempConsHeat = 20;
        /// <summary>
        /// Half a degree per plus or minus press.
        /// </summary>
        protected readonly double INC_STEP = 0.5;
        protected readonly double DEC_STEP = 0.5;
        protected readonly double DEFAULT_COMFORT_VALUE = 20;
        /// <summary>
        /// Heat offsets per mode, added to _tempConsHeat when a press computes a new value: mode
        /// "2" starts at 1, "3" at 3 and "4" at 12, while mode "1" always uses 0. The stored values
        /// are overwritten when a mode change is relearned.
        /// </summary>
        double _ecoMode_DeltaHeatTemp = 1;
        double _reduceMode_DeltaHeatTemp = 3;
        double _noFrostMode_DeltaHeatTemp = 12;
        /// <summary>
        /// Last two cool setpoints reported through DP_TEMP_ROOM_STEP_COOL_EFF.
        /// </summary>
        double _prevTempConsCool = 22;
        double _tempConsCool = 22;
        /// <summary>
        /// Cool offsets per mode, starting at -3, -5, -7 and -18 for modes "1" to "4"; unlike
        /// heating, mode "1" has its own offset that can be relearned.
        /// </summary>
        double _confortMode_DeltaACTemp = -3;
        double _ecoMode_DeltaACTemp = -5;
        double _reduceMode_DeltaACTemp = -7;
        double _noHeatMode_DeltaACTemp = -18;

        public HeatAndACDeviceWidget(Device device, int left, int top) : base(device, left, top)
        {
            // Adjusts the children once at construction. At resolution Five the expanded icons of
            // B1 to B4 and B7 to B9 are cleared. B5 and B6 have RemoveMouseEventHandlers called
            // and then get the plus and minus handlers. I1 is shown and I13 hidden in contracted
            // mode, and I7 is shown and I11 hidden in expanded mode.
            foreach (Widget asset in Controls)
            {
                if (asset is DeviceButtonWidget)
                {
                    DeviceButtonWidget deviceAsset = (DeviceButtonWidget)asset;
                    switch (deviceAsset.Descriptor.ActionId)
                    {
                        case "B1":
                            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five)
                                deviceAsset.IconExpanded = null;
                            break;
                        case "B2":
                            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five)
                                deviceAsset.IconExpanded = null;
                            break;
                        case "B3":
                            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five)
                                deviceAsset.IconExpanded = null;
                            break;
                        case "B4":
                            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five)
                                deviceAsset.IconExpanded = null;
                            break;
                        case "B5":
                                deviceAsset.RemoveMouseEventHandlers();
                                deviceAsset.MouseDown += ButtonPlus_MouseDown;
                            break;
                        case "B6":
                                deviceAsset.RemoveMouseEventHandlers();
                                deviceAsset.MouseDown += ButtonMinus_MouseDown;
                            break;
                        case "B7":
                            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five)
                                deviceAsset.IconExpanded = null;
                            break;
                        case "B8":
                            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five)
                                deviceAsset.IconExpanded = null;
                            break;
                        case "B9":
                            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five)
                                deviceAsset.IconExpanded = null;
                            break;
                    }
                }
                else if (asset is StateWidget)
                {
                    StateWidget stateAsset = (StateWidget)asset;
                    switch (stateAsset.Descriptor.IndicatorID)
                    {
                        case "I1":
                            stateAsset.Descriptor.ShowOnContractedMode = true;
                            break;
                        case "I13":
                            stateAsset.Descriptor.ShowOnContractedMode = false;
                           break;
                    }
                }

                else if ((asset as ValueWidget) != null)
                {
                    var value = asset as ValueWidget;
                    switch (value.DescriptorId)
                    {
                        case "I7":
                            value.Descriptor.ShowOnExpandedMode = true;
                            break;
                        case "I11":
                            value.Descriptor.ShowOnExpandedMode = false;
                            break;
                    }
                }
            }
        }

        void ButtonPlus_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // The press is handled only if no other widget has used the event, no earlier press is
            // still waiting for a state report, and a mode has been selected through the expanded
            // view.
            if (!e.IsUsed && !boolLock && _gotMode)
            {
                boolLock = true;
                e.IsUsed = true;
                DeviceButtonWidget pushButton = sender as DeviceButtonWidget;
                pushButton.Animate();
                pushButton.Refresh();
                // Mode "4" sends nothing, although the lock above is already taken and stays taken
                // until the next state report. Example in heating with mode "2": 20 + 1 + 0.5 =
                // 21.5, sent as "21,5".
                if (_currentModeSelected != "4")
                {
                    if (_heatModeActivated)
                    {
                        pushButton.PressCommand.Value = (_tempConsHeat + GetDeltaHeatTemp(_currentModeSelected) + INC_STEP).ToString(frenchCulture.NumberFormat);
                        KeyTouchApplication.Com_SendAction(pushButton.PressCommand, pushButton.DeviceID, false);
                        return;
                    }
                    // Cooling path: with mode "1" and a cool setpoint of 22, 22 + (-3) + 0.5 =
                    // 19.5 is sent as "19,5".
                    pushButton.PressCommand.Value = (_tempConsCool + GetDeltaACTemp(_currentModeSelected) + INC_STEP).ToString(frenchCulture.NumberFormat);
                    KeyTouchApplication.Com_SendAction(pushButton.PressCommand, pushButton.DeviceID, false);
                }
            }
        }

        void ButtonMinus_MouseDown(object sender, CustomMouseEventArgs e)
        {
            if (!e.IsUsed && !boolLock && _gotMode)
            {
                boolLock = true;
                e.IsUsed = true;
                DeviceButtonWidget pushButton = sender as DeviceButtonWidget;
                pushButton.Animate();
                pushButton.Refresh();
                // Mirrors the plus handler with DEC_STEP subtracted: heating in mode "3" at 20
                // gives 20 + 3 - 0.5 = 22.5.
                if (_currentModeSelected != "4")
                {
                    if (_heatModeActivated)
                    {
                        pushButton.PressCommand.Value = (_tempConsHeat + GetDeltaHeatTemp(_currentModeSelected) - DEC_STEP).ToString(frenchCulture.NumberFormat);
                        KeyTouchApplication.Com_SendAction(pushButton.PressCommand, pushButton.DeviceID, false);
                        return;
                    }
                    pushButton.PressCommand.Value = (_tempConsCool + GetDeltaACTemp(_currentModeSelected) - DEC_STEP).ToString(frenchCulture.NumberFormat);
                    KeyTouchApplication.Com_SendAction(pushButton.PressCommand, pushButton.DeviceID, false);
                }
            }
        }

        protected override void OnMouseDown(object sender, CustomMouseEventArgs e)
        {
            // Acts only on a widget that is not disposed and an event that nobody has used; the
            // non-short-circuit & evaluates both sides.
            if (!_isDisposed & !e.IsUsed)
            {
                // With the list contracted and this card visible, a click on the title zone opens
                // the card and any other click goes to the children. Every other case, including
                // an expanded list or a hidden card, takes the expanded-view branch below.
                if (!KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded && Visible)
                {
                    // The hit zone is offset by _clickZone's position and takes _clickZone's
                    // height, but it uses the full widget width. Example: bounds at (100,50) with
                    // width 200 and a zone at (0,10) with height 40 give a rectangle from (100,60)
                    // to (300,100).
                    Rectangle rClick = new Rectangle(AbsoluteBounds.X + _clickZone.X, AbsoluteBounds.Y + _clickZone.Y, AbsoluteBounds.Width, _clickZone.Height);

                    if (rClick.Contains(e.X, e.Y))
                    {
                        e.IsUsed = true;
                        KeyTouchApplication.Desktop.RegisterConsumer(this);
                        KeyTouchApplication.Desktop.DevicesListWidget.ShowExpandedDevice(this);
                    }
                    else if (Controls.Count > 0)
                    {
                        // Buffers are invalidated before forwarding in Runtime mode and refreshed
                        // after forwarding in Configuration mode; the children are tried in order
                        // until one marks the event used.
                        if (KeyTouchApplication.ApplicationMode == ApplicationMode.Runtime)
                            InvalidateBuffers(true, false);

                        foreach (Widget asset in Controls)
                        {
                            asset.RaiseOnMouseDown(e);
                            if (e.IsUsed)
                                break;
                        }

                        if (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
                            RefreshBuffers(false, false);
                    }
                }
                else
                {
                    // Only DeviceButtonWidgets under the pointer are considered, and the loop
                    // keeps going after a button handles the event, so every button whose bounds
                    // contain the point is examined.
                    InvalidateBuffers(true, false);

                    foreach (Widget asset in Controls)
                    {
                        DeviceButtonWidget deviceAsset = (asset as DeviceButtonWidget);
                        if (deviceAsset != null)
                        {
                            if (deviceAsset.AbsoluteBounds.Contains(e.X, e.Y))
                            {
                                // Until B7 or B8 has been pressed, every other button is ignored
                                // here. The first B7 or B8 press sets _gotSuperMode and, because
                                // it is not B5 or B6, also sets _gotMode, which unlocks the plus
                                // and minus keys.
                                if (deviceAsset.Descriptor.ActionId == "B7"
                                    || deviceAsset.Descriptor.ActionId == "B8"
                                    || _gotSuperMode)
                                {
                                    _gotSuperMode = true;
                                    if (deviceAsset.Descriptor.ActionId != "B5"
                                        && deviceAsset.Descriptor.ActionId != "B6")
                                    {
                                        _gotMode = true;
                                    }
                                    switch (deviceAsset.Descriptor.ActionId)
                                    {
                                        // B5 and B6 call the setpoint handlers directly. B4 reacts
                                        // only while heating and B9 only while cooling, which
                                        // matches the button each change-over layout shows.
                                        case "B5":
                                            ButtonPlus_MouseDown(deviceAsset, e);
                                            break;
                                        case "B6":
                                            ButtonMinus_MouseDown(deviceAsset, e);
                                            break;
                                        case "B4":
                                            if (_heatModeActivated)
                                                deviceAsset.RaiseOnMouseDown(e);
                                            break;
                                        case "B9":
                                            if (!_heatModeActivated)
                                                deviceAsset.RaiseOnMouseDown(e);
                                            break;
                                        default:
                                            deviceAsset.RaiseOnMouseDown(e);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void DeviceStateChanged(object sender, StateChangedEventArgs e)
        {
            try
            {
                // Layout rebuild that runs only for change-over reports. "0" (cooling) hides B4
                // and I7 and shows B9 and I11, "1" (heating) does the reverse, and any other value
                // changes nothing but still refreshes. In every branch a child's Visible is taken
                // from its ShowOnExpandedMode flag.
                Action action = new Action(() =>
                {
                    bool isResolutionFive = KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five;
                    if (e.CurrentValue == "0")
                    {
                        foreach (Widget asset in Controls)
                        {
                            // At resolution Five, I5 and I10 swap in the expanded view, I1 and I13
                            // swap only their contracted flag, and B4 and B9 change only their
                            // expanded flag; at other resolutions B4, B9, I1 and I13 change both
                            // flags together.
                            if (isResolutionFive)
                            {
                                if (asset is StateWidget)
                                {
                                    var stateAsset = (asset as StateWidget);

                                    if (stateAsset.DescriptorId == "I5")
                                    {
                                        stateAsset.Descriptor.ShowOnExpandedMode = false;
                                        stateAsset.Visible = stateAsset.Descriptor.ShowOnExpandedMode;
                                    }

                                    if (stateAsset.DescriptorId == "I10")
                                    {
                                        stateAsset.Descriptor.ShowOnExpandedMode = true;
                                        stateAsset.Visible = stateAsset.Descriptor.ShowOnExpandedMode;
                                    }

                                    if (stateAsset.DescriptorId == "I1")
                                    {
                                        stateAsset.Descriptor.ShowOnContractedMode = false;
                                        stateAsset.Visible = stateAsset.Descriptor.ShowOnExpandedMode;
                                    }
                                    else if (stateAsset.DescriptorId == "I13")
                                    {
                                        stateAsset.Descriptor.ShowOnContractedMode = true;
                                        stateAsset.Visible = stateAsset.Descriptor.ShowOnExpandedMode;
                                    }
                                }

                                else if (asset is DeviceButtonWidget)
                                {
                                    var deviceAsset = (asset as DeviceButtonWidget);

                                    if (deviceAsset.DescriptorId == "B4")
                                    {
                                        deviceAsset.Descriptor.ShowOnExpandedMode = false;
                                        deviceAsset.Visible = deviceAsset.Descriptor.ShowOnExpandedMode;
                                    }

                                    if (deviceAsset.DescriptorId == "B9")
                                    {
                                        deviceAsset.Descriptor.ShowOnExpandedMode = true;
                                        deviceAsset.Visible = deviceAsset.Descriptor.ShowOnExpandedMode;
                                    }
                                }
                            }
                            else
                            {
                                if (asset is DeviceButtonWidget)
                                {
                                    var deviceAsset = (asset as DeviceButtonWidget);

                                    if (deviceAsset.DescriptorId == "B4")
                                    {
                                        deviceAsset.Descriptor.ShowOnExpandedMode = false;
                                        deviceAsset.Descriptor.ShowOnContractedMode = false;
                                        deviceAsset.Visible = deviceAsset.Descriptor.ShowOnExpandedMode;
                                    }

                                    if (deviceAsset.DescriptorId == "B9")
                                    {
                                        deviceAsset.Descriptor.ShowOnExpandedMode = true;
                                        deviceAsset.Descriptor.ShowOnContractedMode = true;
                                        deviceAsset.Visible = deviceAsset.Descriptor.ShowOnExpandedMode;
                                    }
                                }
                                if (asset is StateWidget)
                                {
                                    var stateAsset = (asset as StateWidget);

                                    if (stateAsset.DescriptorId == "I1")
                                    {
                                        stateAsset.Descriptor.ShowOnExpandedMode = false;
                                        stateAsset.Descriptor.ShowOnContractedMode = false;
                                        stateAsset.Visible = stateAsset.Descriptor.ShowOnExpandedMode;
                                    }
                                    else if (stateAsset.DescriptorId == "I13")
                                    {
                                        stateAsset.Descriptor.ShowOnExpandedMode = true;
                                        stateAsset.Descriptor.ShowOnContractedMode = true;
                                        stateAsset.Visible = stateAsset.Descriptor.ShowOnExpandedMode;
                                    }

                                }
                            }
                            // The ValueWidget changes apply at every resolution: I7 goes with
                            // heating and I11 with cooling.
                            if (asset is ValueWidget)
                            {
                                var valueAsset = (asset as ValueWidget);

                                if (valueAsset.DescriptorId == "I7")
                                {
                                    valueAsset.Descriptor.ShowOnExpandedMode = false;
                                    valueAsset.Visible = valueAsset.Descriptor.ShowOnExpandedMode;
                                }

                                if (valueAsset.DescriptorId == "I11")
                                {
                                    valueAsset.Descriptor.ShowOnExpandedMode = true;
                                    valueAsset.Visible = valueAsset.Descriptor.ShowOnExpandedMode;
                                }
                            }

                        }
                    }
                    else if (e.CurrentValue == "1")
                    {
                        // Reverse of the "0" layout: the same children, with every flag inverted.
                        foreach (Widget asset in Controls)
                        {
                            if (isResolutionFive)
                            {
                                if (asset is StateWidget)
                                {
                                    var stateAsset = (asset as StateWidget);

                                    if (stateAsset.DescriptorId == "I5")
                                    {
                                        stateAsset.Descriptor.ShowOnExpandedMode = true;
                                        stateAsset.Visible = stateAsset.Descriptor.ShowOnExpandedMode;
                                    }
                                    else if (stateAsset.DescriptorId == "I10")
                                    {
                                        stateAsset.Descriptor.ShowOnExpandedMode = false;
                                        stateAsset.Visible = stateAsset.Descriptor.ShowOnExpandedMode;
                                    }

                                    if (stateAsset.DescriptorId == "I1")
                                    {
                                        stateAsset.Descriptor.ShowOnContractedMode = true;
                                        stateAsset.Visible = stateAsset.Descriptor.ShowOnExpandedMode;
                                    }
                                    else if (stateAsset.DescriptorId == "I13")
                                    {
                                        stateAsset.Descriptor.ShowOnContractedMode = false;
                                        stateAsset.Visible = stateAsset.Descriptor.ShowOnExpandedMode;
                                    }
                                }
                                else if (asset is DeviceButtonWidget)
                                {
                                    var deviceAsset = (asset as DeviceButtonWidget);

                                    if (deviceAsset.DescriptorId == "B4")
                                    {
                                        deviceAsset.Descriptor.ShowOnExpandedMode = true;
                                        deviceAsset.Visible = deviceAsset.Descriptor.ShowOnExpandedMode;
                                    }

                                    if (deviceAsset.DescriptorId == "B9")
                                    {
                                        deviceAsset.Descriptor.ShowOnExpandedMode = false;
                                        deviceAsset.Visible = deviceAsset.Descriptor.ShowOnExpandedMode;
                                    }
                                }
                            }
                            else
                            {
                                if (asset is DeviceButtonWidget)
                                {
                                    var deviceAsset = (asset as DeviceButtonWidget);

                                    if (deviceAsset.DescriptorId == "B4")
                                    {
                                        deviceAsset.Descriptor.ShowOnExpandedMode = true;
                                        deviceAsset.Descriptor.ShowOnContractedMode = true;
                                        deviceAsset.Visible = deviceAsset.Descriptor.ShowOnExpandedMode;
                                    }

                                    if (deviceAsset.DescriptorId == "B9")
                                    {
                                        deviceAsset.Descriptor.ShowOnExpandedMode = false;
                                        deviceAsset.Descriptor.ShowOnContractedMode = false; ;
                                        deviceAsset.Visible = deviceAsset.Descriptor.ShowOnExpandedMode;
                                    }
                                }
                                if (asset is StateWidget)
                                {
                                    var stateAsset = (asset as StateWidget);

                                    if (stateAsset.DescriptorId == "I1")
                                    {
                                        stateAsset.Descriptor.ShowOnExpandedMode = true;
                                        stateAsset.Descriptor.ShowOnContractedMode = true;
                                        stateAsset.Visible = stateAsset.Descriptor.ShowOnExpandedMode;
                                    }
                                    else if (stateAsset.DescriptorId == "I13")
                                    {
                                        stateAsset.Descriptor.ShowOnExpandedMode = false;
                                        stateAsset.Descriptor.ShowOnContractedMode = false;
                                        stateAsset.Visible = stateAsset.Descriptor.ShowOnExpandedMode;
                                    }
                                }
                            }
                            if (asset is ValueWidget)
                            {
                                var valueAsset = (asset as ValueWidget);

                                if (valueAsset.DescriptorId == "I7")
                                {
                                    valueAsset.Descriptor.ShowOnExpandedMode = true;
                                    valueAsset.Visible = valueAsset.Descriptor.ShowOnExpandedMode;
                                }

                                if (valueAsset.DescriptorId == "I11")
                                {
                                    valueAsset.Descriptor.ShowOnExpandedMode = false;
                                    valueAsset.Visible = valueAsset.Descriptor.ShowOnExpandedMode;
                                }
                            }
                        }
                    }
                    Refresh();
                });
                // Change-over "0" selects cooling and "1" selects heating. Other values leave
                // _heatModeActivated unchanged, but the layout action still runs and refreshes.
                if (e.IndicatorName == "DP_CHANGE_OVER_STATUS_WATER")
                {
                    if (e.CurrentValue == "0")
                    {
                        _heatModeActivated = false;
                    }
                    else if (e.CurrentValue == "1")
                    {
                        _heatModeActivated = true;
                    }
                    action();
                }
                else if (e.IndicatorName == "DP_TEMP_ROOM_STEP_SET_HEAT_EFF" && _gotMode)
                {
                    _prevTempConsHeat = _tempConsHeat;
                    // A value that does not parse in French format throws here, with
                    // _prevTempConsHeat already overwritten; the catch logs it and the finally
                    // still releases boolLock.
                    _tempConsHeat = double.Parse(e.CurrentValue, frenchCulture.NumberFormat);
                    // After a mode change, the new mode's offset is chosen so that the new
                    // setpoint plus that offset equals the old setpoint plus the old mode's
                    // offset. Example: going from mode "1" at 20 to mode "2" with a reported 19.5
                    // gives 20 + 0 - 19.5 = 0.5, so the next plus press sends 19.5 + 0.5 + 0.5 =
                    // 20.5. Mode "1" keeps its fixed 0.
                    if (_modechangedheat)
                    {
                        _modechangedheat = false;
                        switch (_currentModeSelected)
                        {
                            case "1":
                                break;
                            case "2":
                                SetDeltaHeatTemp(_prevTempConsHeat + GetDeltaHeatTemp(_previousModeSelected) - _tempConsHeat, _currentModeSelected);
                                break;
                            case "3":
                                SetDeltaHeatTemp(_prevTempConsHeat + GetDeltaHeatTemp(_previousModeSelected) - _tempConsHeat, _currentModeSelected);
                                break;
                            case "4":
                                SetDeltaHeatTemp(_prevTempConsHeat + GetDeltaHeatTemp(_previousModeSelected) - _tempConsHeat, _currentModeSelected);
                                break;
                        }
                    }
                }
                else if (e.IndicatorName == "DP_TEMP_ROOM_STEP_COOL_EFF")
                {
                    // Unlike heat reports, cool reports are taken whether or not _gotMode is set.
                    _prevTempConsCool = _tempConsCool;
                    _tempConsCool = double.Parse(e.CurrentValue, frenchCulture.NumberFormat);
                    if (_modechangedcool)
                    {
                        _modechangedcool = false;
                        switch (_currentModeSelected)
                        {
                            // For mode "1" the cool offset is relearned from the current heat
                            // setpoint instead: heat 20 and cool 22 give 20 - 22 = -2. The other
                            // modes use the same rule as heating; for example, a previous cool of
                            // 22 in mode "1" with offset -3 and a new cool of 24 in mode "2" give
                            // 22 - 3 - 24 = -5.
                            case "1":
                                SetDeltaACTemp(_tempConsHeat - _tempConsCool, _currentModeSelected);
                                break;
                            case "2":
                                SetDeltaACTemp(_prevTempConsCool + GetDeltaACTemp(_previousModeSelected) - _tempConsCool, _currentModeSelected);
                                break;
                            case "3":
                                SetDeltaACTemp(_prevTempConsCool + GetDeltaACTemp(_previousModeSelected) - _tempConsCool, _currentModeSelected);
                                break;
                            case "4":
                                SetDeltaACTemp(_prevTempConsCool + GetDeltaACTemp(_previousModeSelected) - _tempConsCool, _currentModeSelected);
                                break;
                        }
                    }
                }
                else if (e.IndicatorName == "DP_HVAC_MODE_EFF")
                {
                    // A mode report arms both relearn flags, and each is cleared by the next heat
                    // or cool setpoint report that gets handled. A second mode report before then
                    // shifts _previousModeSelected again.
                    _modechangedheat = true;
                    _modechangedcool = true;
                    _previousModeSelected = _currentModeSelected;
                    _currentModeSelected = e.CurrentValue;
                }
            }
            catch (Exception ex)
            {
                KeyTouchApplication.Log("Exception in HeatAndACDeviceWidget.DeviceStateChanged", ex);
            }
            finally
            {
                // Runs after every state report, handled or not, so any report, even one for an
                // unrelated indicator, re-enables the plus and minus keys.
                boolLock = false;
            }
        }

        /// <summary>
        /// Heat offsets keyed by mode code; mode "1" and any unknown code give 0.
        /// </summary>
        double GetDeltaHeatTemp(String SelectedMode)
        {
            switch (SelectedMode)
            {
                case "1":
                    return 0;
                case "2":
                    return _ecoMode_DeltaHeatTemp;
                case "3":
                    return _reduceMode_DeltaHeatTemp;
                case "4":
                    return _noFrostMode_DeltaHeatTemp;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Stores a relearned heat offset; mode "1" and unknown codes are ignored, so the mode "1"
        /// heat offset stays 0.
        /// </summary>
        void SetDeltaHeatTemp(double DeltaTemp, String SelectedMode)
        {
            switch (SelectedMode)
            {
                case "1":
                    break;
                case "2":
                    _ecoMode_DeltaHeatTemp = DeltaTemp;
                    break;
                case "3":
                    _reduceMode_DeltaHeatTemp = DeltaTemp;
                    break;
                case "4":
                    _noFrostMode_DeltaHeatTemp = DeltaTemp;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unknown mode codes give 0, while mode "1" returns its own stored cooling offset.
        /// </summary>
        double GetDeltaACTemp(String SelectedMode)
        {
            switch (SelectedMode)
            {
                case "1":
                    return _confortMode_DeltaACTemp;
                case "2":
                    return _ecoMode_DeltaACTemp;
                case "3":
                    return _reduceMode_DeltaACTemp;
                case "4":
                    return _noHeatMode_DeltaACTemp;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Stores a relearned cool offset for modes "1" to "4"; any other code is ignored.
        /// </summary>
        void SetDeltaACTemp(double DeltaTemp, String SelectedMode)
        {
            switch (SelectedMode)
            {
                case "1":
                    _confortMode_DeltaACTemp = DeltaTemp;
                    break;
                case "2":
                    _ecoMode_DeltaACTemp = DeltaTemp;
                    break;
                case "3":
                    _reduceMode_DeltaACTemp = DeltaTemp;
                    break;
                case "4":
                    _noHeatMode_DeltaACTemp = DeltaTemp;
                    break;
                default:
                    break;
            }
        }

        public override void Dispose()
        {
            // Detaches the plus and minus handlers attached in the constructor, and the device's
            // StateChanged handler, before base disposal.
            if (Controls != null)
            {
                foreach (Widget asset in Controls)
                {
                    if (asset is DeviceButtonWidget)
                    {
                        DeviceButtonWidget deviceAsset = (DeviceButtonWidget)asset;
                        switch (deviceAsset.Descriptor.ActionId)
                        {
                            case "B5":
                                deviceAsset.MouseDown -= ButtonPlus_MouseDown;
                                break;
                            case "B6":
                                deviceAsset.MouseDown -= ButtonMinus_MouseDown;
                                break;
                        }
                    }
                }
            }
            _device.StateChanged -= DeviceStateChanged;
            base.Dispose();
        }

    }
}
