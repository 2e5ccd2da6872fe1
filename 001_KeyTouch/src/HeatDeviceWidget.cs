/*
 * Drives a heating thermostat tile whose plus and minus buttons send a new set point to the
 * device, while device state updates track the current HVAC mode and the effective heat set point.
 * DeviceStateChanged records each mode change and, on the next set point report after it,
 * recalculates the offset stored for the new mode so that set point plus offset still equals the
 * value before the change. The button handlers send the reported set point plus the current mode's
 * offset, one step up or down. A lock set by a press is cleared only when the next state change
 * arrives, so further presses are ignored until the device reports back.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace Braroren.KeyTouch
{
    public class HeatDeviceWidget : DeviceWidget
    {
        #region statics

        /// <summary>
        /// Each plus press adds 0.5 and each minus press removes DEC_STEP, also 0.5.
        /// </summary>
        protected readonly double INC_STEP = 0.5;

        protected readonly double DEC_STEP = 0.5;

        protected readonly double DEFAULT_COMFORT_VALUE = 20;

        private static readonly Object lockObject = new Object();

        /// <summary>
        /// The fr-FR number format is used both to write sent values and to parse reported ones, so
        /// the decimal separator is a comma on both sides, e.g. 21.5 is written as "21,5".
        /// </summary>
        private static readonly CultureInfo frenchCulture = CultureInfo.GetCultureInfo("fr-FR");
        #endregion

        #region protected variables

        /// <summary> 
        /// Receive true if there is modification to send to Tebis, otherwise receive false.
        /// </summary>
        protected Boolean _updateComfortValue;

        protected Double _comfortValue;

        #endregion

        #region private variables

        /// <summary>
        /// HVAC mode codes as reported by DP_HVAC_MODE_EFF; the current and previous codes are both
        /// needed to recompute an offset when the mode changes. Codes "2", "3" and "4" have their
        /// own offset, any other code has none.
        /// </summary>
        private String _currentModeSelected = "1";
        private String _previousModeSelected = "1";

        /// <summary>
        /// Previous and latest effective set points from DP_TEMP_ROOM_STEP_SET_HEAT_EFF, both 20
        /// until the device reports one.
        /// </summary>
        private Double _prevTempConsHeat = 20d;
        private Double _tempConsHeat = 20d;

        /// <summary>
        /// Offsets added to the reported set point for modes "2", "3" and "4", starting at 1, 3 and
        /// 12 and overwritten by DeviceStateChanged after each mode change.
        /// </summary>
        private Double _ecoMode_DeltaHeatTemp = 1d;
        private Double _reduceMode_DeltaHeatTemp = 3d;
        private Double _noFrostMode_DeltaHeatTemp = 12d;


        /// <summary>
        /// _modechangedheat marks a mode change still awaiting its next set point report; _gotMode
        /// stays false until the first mode report, and until then set point reports and button
        /// presses are ignored.
        /// </summary>
        private Boolean _modechangedheat = false;
        private Boolean _gotMode = false;

        /// <summary>
        /// Set by a plus or minus press and cleared in DeviceStateChanged's finally block, so a
        /// second press is ignored until the device sends any state change.
        /// </summary>
        private bool boolLock = false;
        #endregion

        #region constructors

        /// <summary>
        /// Create a new instance of HeatDeviceWidget
        /// </summary>
        /// <param name="device">Device belonging to the Widget</param>
        /// <param name="left">Left position of the Widget</param>
        /// <param name="top">Top position of the Widget</param>
        public HeatDeviceWidget(Device device, Int32 left, Int32 top)
            : base(device, left, top)
        {
            // B1 to B4 lose their expanded icon at the Seven resolution; B5 and B6 have their
            // default mouse handlers removed and replaced by the plus and minus handlers below,
            // which Dispose detaches again.
            foreach (Widget c in Controls)
            {
				DeviceButtonWidget dbc = c as DeviceButtonWidget;
				if(dbc!=null)
				{
					switch (dbc.Descriptor.ActionId)
					{
					    case "B1":
	                        if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven)
	                        {
	                            dbc.IconExpanded = null;
	                        }
		                    break;
					    case "B2":
	                        if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven)
	                        {
	                            dbc.IconExpanded = null;
	                        }
		                    break;
					    case "B3":
	                        if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven)
	                        {
	                            dbc.IconExpanded = null;
	                        }
		                    break;
					    case "B4":
	                        if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Seven)
	                        {
	                            dbc.IconExpanded = null;
	                        }
		                    break;
					    case "B5" : // PLUS she represent the CONFORT in the DeviceThermostat.
	                        dbc.RemoveMouseEventHandlers();
	                        dbc.MouseDown += ButtonPlus_MouseDown;
		                    break;
					    case "B6" : // MINUS she represent the CONFORT in the DeviceThermostat.
	                        dbc.RemoveMouseEventHandlers();
	                        dbc.MouseDown += ButtonMinus_MouseDown;
		                    break;
					}
				}
            }
        }

        #endregion

        #region privates functions

        /// <summary>
        /// Change the SCE value when the button "+" in the middle of the widget is touched.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Braroren.KeyTouch.CustomMouseEventArgs"/> instance containing the event data.</param>
        private void ButtonPlus_MouseDown(Object sender, CustomMouseEventArgs e)
        {
            // A press is ignored when another handler already used the event, when a previous
            // press is still waiting for a device update, or before the first mode report.
            if (e.IsUsed == false && boolLock == false && _gotMode)
            {

                boolLock = true;
                e.IsUsed = true;
                DeviceButtonWidget but = sender as DeviceButtonWidget;
                but.Animate();
                but.Refresh();
                // Plus properites
                if (_currentModeSelected != "4")
                {

                    // Sends reported set point plus the mode's offset plus one step, e.g. in mode
                    // "2" with set point 20 and offset 1 the value is 21.5, written as "21,5". In
                    // mode "4" nothing is sent, yet the lock stays set until the next state
                    // change.
                    but.PressCommand.Value = (_tempConsHeat + GetDeltaHeatTemp(_currentModeSelected) + INC_STEP).ToString(frenchCulture.NumberFormat);
                    KeyTouchApplication.Com_SendAction(but.PressCommand, but.DeviceID, false);
                }
            }
        }

        /// <summary>
        /// Change the SCE value when the button "-" in the middle of the widget is touched.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonMinus_MouseDown(Object sender, CustomMouseEventArgs e)
        {
            if (e.IsUsed == false && boolLock == false && _gotMode)
            {

                boolLock = true;
                e.IsUsed = true;
                DeviceButtonWidget but = sender as DeviceButtonWidget;
                but.Animate();
                but.Refresh();
                if (_currentModeSelected != "4")
                {

                    // Same value as the plus handler but one step down: set point 20 in mode "3"
                    // with offset 3 gives 22.5.
                    but.PressCommand.Value = (_tempConsHeat + GetDeltaHeatTemp(_currentModeSelected) - DEC_STEP).ToString(frenchCulture.NumberFormat);
                    KeyTouchApplication.Com_SendAction(but.PressCommand, but.DeviceID, false);
                }
            }

        }

        /// <summary>
        /// Handle the specific event "ON mouse down" that is not manage by "KeyTouch" , only 
        /// the button + and - was manage for the moment.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(Object sender, CustomMouseEventArgs e)
        {
			if(!_isDisposed & !e.IsUsed)
            {
				// While the device list is collapsed and the tile is visible, a touch in the click
				// zone expands this device; the zone takes its offset and height from _clickZone
				// but spans the full widget width. Any other touch goes to the children in order
				// until one marks the event used.
				if(!KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded && Visible)
				{
					Rectangle clickZone = new Rectangle(AbsoluteBounds.X+ _clickZone.X,AbsoluteBounds.Y + _clickZone.Y, AbsoluteBounds.Width ,_clickZone.Height);
					if(clickZone.Contains(e.X,e.Y))
					{
						e.IsUsed = true;
						KeyTouchApplication.Desktop.RegisterConsumer(this);
						KeyTouchApplication.Desktop.DevicesListWidget.ShowExpandedDevice(this);
					}
					else if(Controls.Count>0)
					{
						// In runtime mode the buffers are invalidated before the children handle
						// the touch; in configuration mode they are refreshed afterwards.
						if(KeyTouchApplication.ApplicationMode == ApplicationMode.Runtime)
						{
		                   InvalidateBuffers(true,false);
						}
						foreach (Widget w in Controls)
						{
							w.RaiseOnMouseDown(e);
							if(e.IsUsed==true)
							{
								break;
							}
						}
						if(KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration)
						{
							RefreshBuffers(false,false);
						}
					}
				}
				else
				{
					// When the list is expanded or the tile hidden, only device buttons whose
					// bounds contain the touch are served: B5 and B6 go straight to the plus and
					// minus handlers, others get the event raised on them.
					InvalidateBuffers(true,false);
	                foreach (Widget childWidget in Controls)
					{
						DeviceButtonWidget childWidgetDeviceButton = childWidget as DeviceButtonWidget;
						if (childWidgetDeviceButton != null)
						{
							if(childWidgetDeviceButton.AbsoluteBounds.Contains(e.X,e.Y))
							{
								switch (childWidgetDeviceButton.Descriptor.ActionId)
								{
	                                case "B5":
	                                    ButtonPlus_MouseDown(childWidgetDeviceButton, e);
	                                    break;
	                                case "B6":
	                                    ButtonMinus_MouseDown(childWidgetDeviceButton, e);
	                                    break;
									default:
	                                	childWidgetDeviceButton.RaiseOnMouseDown(e);
			                            break;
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
                // le but est de ne pas toucher a la valeur en manuel: on ne modifie la constante que si l'emplacement est en auto tout le temps
                if ((e.IndicatorName == "DP_TEMP_ROOM_STEP_SET_HEAT_EFF") && _gotMode)
                {
                    // Each accepted report shifts the stored set point into _prevTempConsHeat
                    // before parsing the new one.
                    _prevTempConsHeat = _tempConsHeat;
                    _tempConsHeat = Double.Parse(e.CurrentValue, frenchCulture.NumberFormat);

                    // On the first set point report after a mode change the new mode's offset is
                    // set so the sum is unchanged: going from mode "1" (offset 0) at 20 to mode
                    // "2" reported at 19 gives an eco offset of 20 + 0 - 19 = 1. Mode "1" stores
                    // no offset.
                    if (_modechangedheat == true)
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
                else if (e.IndicatorName == "DP_HVAC_MODE_EFF")
                {
                    // A mode report only records the change; offsets are recomputed when the
                    // following set point report arrives.
                    _gotMode = true;
                    _modechangedheat = true;
                    _previousModeSelected = _currentModeSelected;
                    _currentModeSelected = e.CurrentValue;

                }
            }
            catch (Exception exception)
            {
                // A value that fails to parse is logged and dropped; the finally block releases
                // the press lock after every state change, whatever its indicator.
                KeyTouchApplication.Log("Exception in HeatDeviceWidget.DeviceStateChanged",exception);
            }
            finally
            {
                boolLock = false;
            }
        }
        /// <summary>
        /// Code "1" and any unknown code give an offset of 0.
        /// </summary>
        private Double GetDeltaHeatTemp(String SelectedMode)
        {
            switch (SelectedMode)
            {
                case "1":
                    break;
                case "2":
                    return _ecoMode_DeltaHeatTemp;
                case "3":
                    return _reduceMode_DeltaHeatTemp;
                case "4":
                    return _noFrostMode_DeltaHeatTemp;
            }
            return 0.0d;
        }

        /// <summary>
        /// Codes other than "2", "3" and "4" leave all offsets unchanged.
        /// </summary>
        private void SetDeltaHeatTemp(Double DeltaTemp, String SelectedMode)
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
            }
        }

        #endregion

        #region overrides
        /// <summary>
        /// Destroy the widget
        /// </summary>
        public override void Dispose()
        {
            if (Controls != null)
            {
                foreach (Widget c in Controls)
                {
	                DeviceButtonWidget dbc = c as DeviceButtonWidget;
					if(dbc!=null)
					{
						switch (dbc.Descriptor.ActionId)
						{
						    case "B5" : // PLUS she represent the CONFORT in the DeviceThermostat.
		                        dbc.MouseDown -= ButtonPlus_MouseDown;
			                    break;
						    case "B6" : // MINUS she represent the CONFORT in the DeviceThermostat.
		                        dbc.MouseDown -= ButtonMinus_MouseDown;
			                    break;
						}
					}
                }
            }
            // The state change handler is removed from the device before base disposal, along with
            // the two button handlers above.
            _device.StateChanged -= DeviceStateChanged;
            base.Dispose();
        }

        #endregion


    }
}
