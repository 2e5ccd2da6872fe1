/*
 * Shows, in a panel sized to the desktop's middle area, the choices for one list parameter of the
 * selected device as a button list, and applies the one the user clicks. The descriptor is taken
 * from Parent.Tag each time the widget becomes visible. A ListParameterDescriptor takes its
 * current value from the device's DeviceParametersValue and offers its Values list. A
 * ListParameterKNXDescriptor reads its value through Com_GetKnxObjectParameter and offers the
 * entries of its Values dictionary. A click writes the value back by the matching path, rebuilds
 * the device's buffers and sets the parent ViewContainerWidget back to index 0, so the parent must
 * be of that type.
 */
using System;
using System.Drawing;
using Braroren.KeyTouch;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// This class represents a list view of device parameters.
    /// </summary>
    public sealed class DeviceParametersListViewWidget : Widget
    {
        /// <summary>
        /// Created once in InitializeWidgets, then cleared and refilled by InitializeParameters on
        /// every show.
        /// </summary>
        private ButtonListWidget _parametersList;
        /// <summary>
        /// Set by InitializeParameters and read by the click handler, so a click acts on whatever
        /// descriptor was loaded at the last show.
        /// </summary>
        private ParameterDescriptor _parameterDescriptor;

        /// <summary>
        /// Gets or sets a boolean value that indicates whether the Widget is visible or not.
        /// </summary>
        /// <remarks>When a Widget becomes visible, its parameters must be updated.</remarks>
        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                // The list is rebuilt on every change to true, not only the first, so it follows
                // the device's current value and the parent's current Tag; setting false only
                // hides it.
                base.Visible = value;
                if (value) InitializeParameters();
            }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="DeviceParametersListViewWidget"/>.
        /// </summary>
        public DeviceParametersListViewWidget()
        {
            RelativeLeft = 0;
            RelativeTop = 0;
            // The size is copied once here; later changes to MiddleBounds do not resize the
            // widget.
            Width = KeyTouchApplication.Desktop.MiddleBounds.Width;
            Height = KeyTouchApplication.Desktop.MiddleBounds.Height;
            InitializeWidgets();
        }


        public override void InitializeWidgets()
        {
            // ParametersList_W is used only to center the list: x = (Width - 170) / 2, so a Width
            // of 480 places it at 155.
            int ParametersList_W = 170;
            int i_Panel_H = Height;

            _parametersList = new ButtonListWidget((Width - ParametersList_W) / 2, 40, Width, Height);
            _parametersList.DrawOutline = true;
            _parametersList.OnItemClick += new EventHandler<DeviceListButtonEventArgs>(_parametersList_OnItemClick);
            Controls.Add(_parametersList);
        }

        private void _parametersList_OnItemClick(object sender, DeviceListButtonEventArgs e)
        {
            // The chosen value is saved to user settings, with Index converted by Convert.ToInt32
            // for that call. It is also stored under the unconverted Index in the device's value
            // dictionary, so a later show selects the same item.
            if (_parameterDescriptor is ListParameterDescriptor)
            {
                KeyTouchApplication.UserSettings.SaveParameterValue(KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceID, Convert.ToInt32(_parameterDescriptor.Index), e.Value);
                KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceParametersValue[_parameterDescriptor.Index] = e.Value;

                // Update all Widgets that are affected by this modification.
                string[] i_s_ForElementId = _parameterDescriptor.ForElementId.Split(new char[] { ';' });
                // ForElementId is a ';'-separated list of ids, so "a;b" refreshes every child
                // whose DescriptorId is "a" or "b". Children that do not implement
                // IWidgetParameter are skipped, and the inner break refreshes each widget at most
                // once.
                foreach (Widget widget in KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.Controls)
                {
                    IWidgetParameter i_IWidgetParameter = widget as IWidgetParameter;
                    if (i_IWidgetParameter != null)
                    {
                        foreach (string s in i_s_ForElementId)
                        {
                            if (i_IWidgetParameter.DescriptorId == s)
                            {
                                i_IWidgetParameter.RefreshParameterValue();
                                break;
                            }
                        }
                    }
                }
            }
            else if (_parameterDescriptor is ListParameterKNXDescriptor)
            {
                // On the KNX path the value goes only to Com_SetKnxObjectParameter: nothing is
                // saved to user settings or the local dictionary, and no child widget is refreshed
                // one by one.
                KeyTouchApplication.Com_SetKnxObjectParameter(
                                            KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceID,
                                            (_parameterDescriptor as ListParameterKNXDescriptor).KNXName,
                                            e.Value);
            }

            // This runs after either path, and also when the descriptor matched neither type; the
            // buffers are invalidated before RefreshBuffers is called.
            KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.InvalidateBuffers(true, true, true);
            KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.RefreshBuffers(false, false);

            ((ViewContainerWidget)Parent).SelectedWidgetIndex = 0;
        }

        /// <summary>
        /// The list is cleared first, so each show starts empty. If the Tag is neither descriptor
        /// type, the list stays empty and _parameterDescriptor becomes null. With no Parent, the
        /// list also stays empty but _parameterDescriptor keeps its previous value.
        /// </summary>
        private void InitializeParameters()
        {
            _parametersList.Clear();

            if (Parent != null)
            {
                // ListParameterDescriptor is tried first, and the KNX type is only tried when that
                // cast fails.
                _parameterDescriptor = Parent.Tag as ListParameterDescriptor;

                if (_parameterDescriptor == null)
                {
                    _parameterDescriptor = Parent.Tag as ListParameterKNXDescriptor;
                    if (_parameterDescriptor != null)
                    {
                        String i_String_Value = KeyTouchApplication.Com_GetKnxObjectParameter(
                                                         KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceID,
                                                         (_parameterDescriptor as ListParameterKNXDescriptor).KNXName);

                        string i_s_visibleValue = null;
                        SerializableDictionary<string, string> i_SerializableDictionary = ((ListParameterKNXDescriptor)_parameterDescriptor).Values;
                        // The raw value is mapped to its display string. If the key is absent,
                        // i_s_visibleValue stays null, no entry matches and the selection falls
                        // back to index 0.
                        if (i_SerializableDictionary.ContainsKey(i_String_Value))
                        {
                            i_s_visibleValue = i_SerializableDictionary[i_String_Value];
                        }

                        int i_i_Index = 0;
                        int i_i_SelectedIndex = 0;
                        // Each entry adds its display string and its key, and the match is by
                        // display string: with {"0":"Off","1":"On"} and a current value of "1",
                        // the visible value is "On" and index 1 is selected. If two keys share a
                        // display string, the later index wins.
                        foreach (System.Collections.Generic.KeyValuePair<String, String> i_KeyValuePair_Value in i_SerializableDictionary)
                        {
                            _parametersList.Add(i_KeyValuePair_Value.Value, i_KeyValuePair_Value.Key);

                            if (i_KeyValuePair_Value.Value == i_s_visibleValue)
                            {
                                i_i_SelectedIndex = i_i_Index;
                            }
                            ++i_i_Index;
                        }

                        _parametersList.SelectedIndex = i_i_SelectedIndex;
                        return;
                    }
                }
                else
                {
                    // When the dictionary has no value for this Index, _String_Value stays null,
                    // so no item matches and index 0 is selected.
                    String _String_Value = null;
                    // The parameter may not have a value yet.
                    if (KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceParametersValue.ContainsKey(_parameterDescriptor.Index))
                    {
                        _String_Value = KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceParametersValue[_parameterDescriptor.Index];
                    }
                    System.Collections.Generic.List<string> i_list_s_Values = (_parameterDescriptor as ListParameterDescriptor).Values;
                    int i_i_Index = 0;
                    int i_i_SelectedIndex = 0;
                    // Each value is passed as both arguments, so values ["Low","High"] with "High"
                    // stored select index 1; with duplicates, the last match wins.
                    foreach (string s_Value in i_list_s_Values)
                    {
                        _parametersList.Add(s_Value, s_Value);

                        if (s_Value == _String_Value)
                        {
                            i_i_SelectedIndex = i_i_Index;
                        }
                        ++i_i_Index;
                    }

                    _parametersList.SelectedIndex = i_i_SelectedIndex;
                }
            }
        }

        /// <summary>
        /// Only children whose AbsoluteBounds meet the rounded clip rectangle are drawn, in
        /// Controls order, so later children paint over earlier ones; the widget paints no
        /// background of its own and skips null entries.
        /// </summary>
        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                var clippingRegion = Rectangle.Round(gx.ClipBounds);
                for (int i_i_Index = 0; i_i_Index < Controls.Count; ++i_i_Index)
                {
                    Widget currentChildWidget = Controls[i_i_Index];
                    if (currentChildWidget != null)
                    {
                        Rectangle modifiedRegion = Rectangle.Intersect(clippingRegion, currentChildWidget.AbsoluteBounds);
                        if (!modifiedRegion.IsEmpty)
                        {
                            currentChildWidget.DrawInternal(gx);
                        }
                    }
                }
            }
        }
    }
}
