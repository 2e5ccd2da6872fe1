/*
 * Shows the selected device's image and a list of its parameters, each with its current value and
 * an edit button. The view sits inside a view container whose other pages are reached by switching
 * the container's selected index. The image label, the image and the edit-image button are built
 * once. Each time the widget is shown, ResetParameters drops the parameter rows and
 * InitializeParameters rebuilds them from the desktop's selected device. Field parameters are
 * edited through the on-screen keyboard, whose callback saves the value, refreshes matching
 * widgets on every device widget with the same ID and rebuilds the list; list parameters and the
 * image button switch the parent's page instead.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Provide a widget that displays the device parameters list.
    /// </summary>
    public sealed class DeviceParametersViewWidget : Widget
    {
        /// <summary>
        /// Switches the parent container to its page at index 1; it is one of the three widgets
        /// that survive every rebuild.
        /// </summary>
        private ButtonWidget _editImageButton;
        private ImageWidget _image;
        /// <summary>
        /// Device whose parameters are listed; taken from the desktop's selected device on each
        /// rebuild and read again by the keyboard callback.
        /// </summary>
        private DeviceWidget _device;
        private LabelWidget _imageLabel;

        /// <summary>
        /// Gets or sets whether this widget is visible or not.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
                // Only showing triggers a rebuild, so a device selected while this view was hidden
                // is picked up the next time it becomes visible; hiding leaves the current rows in
                // place.
                if (value)
                {
                    InitializeParameters();
                }
            }
        }

        /// <summary>
        /// Initialize the DevieParametersViewWidget class.
        /// </summary>
        public DeviceParametersViewWidget()
        {
            // Bounds come from the style sheet before the children are created.
            AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
            InitializeWidgets();
        }

        #region Initialization

        /// <summary>
        /// Initialize the device parameters widgets.
        /// </summary>
        public override void InitializeWidgets()
        {
            // Uses the same skin and icon images as the per-row modify buttons built in
            // InitializeParameters.
            _editImageButton = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_write.png"));
            _editImageButton.MouseDown += new EventHandler<CustomMouseEventArgs>(EditImageButton_MouseDown);

            // The expanded font colour is set to mid grey (125, 125, 125), the same grey used for
            // the parameter name labels.
            LabelDescriptor des = LabelDescriptor.Default;
            des.ExpandedFontColorB = 125;
            des.ExpandedFontColorG = 125;
            des.ExpandedFontColorR = 125;

            _imageLabel = new LabelWidget(des)
            {
                RelativeTop = 30,
                RelativeLeft = 15,
                TranslationKey = "Device.Parameters.Image",
                Font = new Font("Arial", 13f, FontStyle.Bold),
                ContractedForeColor = Color.Gray
            };
            
            _image = new ImageWidget
            {
                DrawOutline = true
            };

            // Placement depends on orientation and resolution. Landscape uses the same spots for
            // both resolutions, and portrait with the Eight resolution matches no branch, so both
            // widgets keep their default relative locations there.
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape
                && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                _image.RelativeLocation = new Point(190, 15);
                _editImageButton.RelativeLocation = new Point(370, 20);
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait
                && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                _image.RelativeLocation = new Point(120, 15);
                _editImageButton.RelativeLocation = new Point(220, 20);
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape
                && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                _image.RelativeLocation = new Point(190, 15);
                _editImageButton.RelativeLocation = new Point(370, 20);
            }

            // ResetParameters re-adds these three widgets in this same order after clearing the
            // collection.
            Controls.Add(_imageLabel);
            Controls.Add(_image);
            Controls.Add(_editImageButton);
        }

        #endregion

        /// <summary>
        /// Switches the parent to page 1; the cast throws if Parent is not a ViewContainerWidget.
        /// </summary>
        private void EditImageButton_MouseDown(object sender, CustomMouseEventArgs e)
        {
            ((ViewContainerWidget)Parent).SelectedWidgetIndex = 1;
        }

        #region Initialize Parameters

        /// <summary>
        /// Initialize the parameters widgets.
        /// </summary>
        private void InitializeParameters()
        {
            // Clearing first removes the rows of the previous build, so rows are not stacked again
            // on every show.
            ResetParameters();
            // A null selection would make the image lookup below throw, so a device must be
            // selected before this view is shown.
            _device = KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice;

            // Lookup order: a custom image file is preferred over the stock image directory, and
            // the bundled default image is used when neither file exists.
            if (System.IO.File.Exists(KeyTouchApplication.CustomDeviceImageDirectory + _device.DeviceImage))
                _image.ImagePath = KeyTouchApplication.CustomDeviceImageDirectory + _device.DeviceImage;
            else if (System.IO.File.Exists(KeyTouchApplication.DeviceImagesDirectory + _device.DeviceImage))
                _image.ImagePath = KeyTouchApplication.DeviceImagesDirectory + _device.DeviceImage;
            else
                _image.ImagePath = KeyTouchApplication.ApplicationDirectory + "Resources\\default.image.png";

            // The image is always 54 by 54 whatever image file was chosen.
            _image.Size = new Size(54, 54);

            // Vertical offset of the current row. In landscape, rows start at 80 and step by 55
            // (80, 135, 190). In portrait they step by 85 (80, 165, 250) because each row stacks
            // its name, value and button vertically.
            int distance = 80;
            foreach (ParameterDescriptor param in _device.DeviceParameters)
            {
                LabelDescriptor d = LabelDescriptor.Default;
                d.ContractedFontColorR = 125;
                d.ContractedFontColorG = 125;
                d.ContractedFontColorB = 125;
                d.ExpandedFontColorR = 125;
                d.ExpandedFontColorG = 125;
                d.ExpandedFontColorB = 125;

                LabelWidget labelParam = new LabelWidget(d)
                {
                    RelativeLeft = 15,
                    RelativeTop = distance,
                    TranslationKey = param.Name,
                    Font = new Font("Arial", 13f, FontStyle.Bold)
                };
                LabelWidget labelParamValue = new LabelWidget
                {
                    Font = new Font("Arial", 13f, FontStyle.Bold),
                    Width = 185,
                    LabelLayout = LabelLayout.Clip
                };
                ButtonWidget bwModify = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "config_BtSquare.png"),
                    0, 0, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "config_write.png"));

                // Portrait example at distance 80: separator line at y 80, name label at 95,
                // modify button at (220, 110) and value label at (15, 125). Landscape keeps the
                // name at 80, puts the value at (190, 80) and the button at (370, 75) on the same
                // line.
                if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
                {
                    labelParam.RelativeTop = labelParam.RelativeTop + 15;
                    HorizontalLineWidget line = new HorizontalLineWidget
                    {
                        X = 50,
                        Y = distance,
                        Length = 175,
                        Color = Color.FromArgb(128, 128, 128)
                    };

                    Controls.Add(line);
                    labelParamValue.RelativeLocation = new Point(15, distance + 45);
                    bwModify.RelativeLocation = new Point(220, distance + 30);
                }
                else
                {
                    labelParamValue.RelativeLocation = new Point(190, distance);
                    bwModify.RelativeLocation = new Point(370, distance - 5);
                }


                // For field and list parameters, the value stored under the parameter's index
                // becomes the value label's translation key; a missing index leaves the value
                // empty.
                if (param is FieldParameterDescriptor)
                {
                    if(_device.DeviceParametersValue.ContainsKey(param.Index))
                        labelParamValue.TranslationKey = _device.DeviceParametersValue[param.Index];
                    else
                        labelParamValue.Text = string.Empty;
                    
                    bwModify.MouseDown -= Parent_MouseDown;
                    bwModify.MouseDown += new EventHandler<CustomMouseEventArgs>(BwMouseDownField);
                }
                else if (param is ListParameterDescriptor)
                {
                    if(_device.DeviceParametersValue.ContainsKey(param.Index))
                        labelParamValue.TranslationKey = _device.DeviceParametersValue[param.Index];
                    else
                        labelParamValue.Text = string.Empty;
                    
                    bwModify.MouseDown += new EventHandler<CustomMouseEventArgs>(BwMouseDownList);
                }
                else if (param as ListParameterKNXDescriptor != null)
                {
                    // KNX list values do not come from the stored dictionary. The raw value is
                    // fetched by device ID and KNX name and mapped through the descriptor's Values
                    // table, and a value with no mapping shows empty.
                    ListParameterKNXDescriptor desc = param as ListParameterKNXDescriptor;
                    string value = KeyTouchApplication.Com_GetKnxObjectParameter(_device.DeviceID, desc.KNXName);

                    if(desc.Values.ContainsKey(value))
                        labelParamValue.TranslationKey = desc.Values[value];
                    else
                        labelParamValue.Text = string.Empty;
                    
                    bwModify.MouseDown += new EventHandler<CustomMouseEventArgs>(BwMouseDownList);
                }

                if (bwModify != null)
                {
                    // The descriptor kept in Tag lets the click handlers know which parameter was
                    // pressed, and lets ResetParameters pick which handler to detach.
                    bwModify.Tag = param;
                    Controls.Add(bwModify);
                }

                distance += 55;

                if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
                {
                    distance += 30;
                }

                Controls.Add(labelParam);
                Controls.Add(labelParamValue);
            }
        }

        #region Reset parameters

        /// <summary>
        /// Reset the parameters.
        /// </summary>
        private void ResetParameters()
        {
            _device = null;
            foreach (Widget w in Controls)
            {
                if (w.Tag != null)
                {
                    // The handler to detach is chosen by the descriptor type stored in Tag,
                    // mirroring the handler that was attached when the row was built.
                    if (w.Tag is FieldParameterDescriptor)
                        w.MouseDown -= BwMouseDownField;
                    else if (w.Tag is ListParameterDescriptor)
                        w.MouseDown -= BwMouseDownList;
                    else if (w.Tag is ListParameterKNXDescriptor)
                        w.MouseDown -= BwMouseDownList;
                }
            }

            // After the clear, only the three permanent widgets are put back, in their original
            // order.
            Controls.Clear();
            Controls.Add(_imageLabel);
            Controls.Add(_image);
            Controls.Add(_editImageButton);
        }

        #endregion

        #region MouseDown events

        /// <summary>
        /// Before opening the keyboard, this looks up the device-face widget that shows this field,
        /// so the keyboard can use its width and font.
        /// </summary>
        private void BwMouseDownField(object sender, CustomMouseEventArgs e)
        {
            FieldParameterDescriptor fpd = ((Widget)sender).Tag as FieldParameterDescriptor;

            if (fpd != null)
            {
                string translation = _device.DeviceParametersValue.ContainsKey(fpd.Index) ? _device.DeviceParametersValue[fpd.Index] : string.Empty;
                Widget label = null;
                int width = -1;

                // The type prefix is the text before whichever of '.' or ';' comes first: "B2;L5"
                // gives "B2" and "I1.x" gives "I1". A separator at index 0 is not counted, and
                // with no separator the prefix stays empty, so no widget is looked up.
                string idWidget = fpd.ForElementId;
                string type = "";
                int indexOfDot = idWidget.IndexOf('.');
                int indexOfSemiColon = idWidget.IndexOf(';');

                if (indexOfDot > 0 && indexOfSemiColon > 0)
                {
                    if (indexOfDot > indexOfSemiColon)
                        type = idWidget.Substring(0, indexOfSemiColon);
                    else
                        type = idWidget.Substring(0, indexOfDot);
                }
                else if (indexOfDot > 0)
                    type = idWidget.Substring(0, indexOfDot);
                else if (indexOfSemiColon > 0)
                    type = idWidget.Substring(0, indexOfSemiColon);

                // For a prefix starting with "I", the first StateWidget whose
                // StateIndicatorDescriptor has that IndicatorID supplies the width and the font.
                if (type.StartsWith("I"))
                {
                    foreach (ExpandableWidget widget in _device.Controls.FindAll(w => w is ExpandableWidget))
                    {
                        if (widget == null)
                            continue;

                        if (widget is StateWidget)
                        {
                            StateIndicatorDescriptor sid = widget.ExpandableDescriptor as StateIndicatorDescriptor;
                            if (sid != null)
                            {
                                if (sid.IndicatorID == type)
                                {
                                    width = widget.AbsoluteBounds.Width;
                                    label = widget;
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (type.StartsWith("B"))
                {
                    // With the Eight resolution, the match is the widget whose
                    // ButtonActionDescriptor has the prefix as ActionId. Its text width and text
                    // label are used, so that widget has to be a DeviceButtonWidget.
                    if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
                    {
                        foreach (ExpandableWidget widget in _device.Controls.FindAll(w => w is ExpandableWidget))
                        {
                            if (widget == null)
                                continue;

                            ButtonActionDescriptor buttonDescriptor = widget.ExpandableDescriptor as ButtonActionDescriptor;
                            if (buttonDescriptor != null)
                            {
                                if (buttonDescriptor.ActionId == type)
                                {
                                    DeviceButtonWidget deviceButtonWidget = widget as DeviceButtonWidget;
                                    width = deviceButtonWidget.TextWidth;
                                    label = deviceButtonWidget.TextLabel;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // At other resolutions, the text after the first ';' is matched against
                        // LabelID, so "B2;L5" looks for "L5". With no ';', IndexOf returns -1 and
                        // the whole id is used.
                        type = idWidget.Substring(idWidget.IndexOf(";") + 1);
                        foreach (ExpandableWidget widget in _device.Controls.FindAll(w => w is ExpandableWidget))
                        {
                            if (widget == null)
                                continue;

                            if (widget is LabelWidget)
                            {
                                LabelDescriptor ld = widget.ExpandableDescriptor as LabelDescriptor;
                                if (ld != null)
                                {
                                    if (ld.LabelID == type)
                                    {
                                        width = widget.AbsoluteBounds.Width;
                                        label = widget;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // With no match, -1 is passed unchanged and this widget's own font is used; a
                // match passes one less than its width. The keyboard starts from the translated
                // current value.
                KeyTouchApplication.Desktop.Keyboard.Show(() =>
                {
                    // Callback order: persist the value, refresh matching parameter widgets on all
                    // device widgets sharing the selected device's ID, update the in-memory value,
                    // then rebuild this list.
                    KeyTouchApplication.UserSettings.SaveParameterValue(_device.DeviceID, Convert.ToInt32(fpd.Index), KeyTouchApplication.Desktop.Keyboard.Text);

                    // The id is split on both separators, so each part ("B2" and "L5" for "B2;L5")
                    // is compared with a child's DescriptorId; a child refreshes once even if
                    // several parts match.
                    string[] ids = fpd.ForElementId.Split(';', '.');

                    List<DeviceWidget> devices = KeyTouchApplication.Desktop.DevicesListWidget.Devices.FindAll(dev => dev.DeviceID ==
                        KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceID);

                    foreach (DeviceWidget device in devices)
                    {
                        foreach (Widget childWidget in device.Controls)
                        {
                            IWidgetParameter wd = childWidget as IWidgetParameter;
                            if (wd != null)
                            {
                                foreach (string str in ids)
                                {
                                    if (wd.DescriptorId == str)
                                    {
                                        wd.RefreshParameterValue();
                                        break;
                                    }
                                }
                            }
                        }

                        // Buffers are invalidated and redrawn after the children refresh, so the
                        // device face shows the new value.
                        device.InvalidateBuffers(true, true, true);
                        device.RefreshBuffers(false, false);
                    }

                    // Written before InitializeParameters, which reads this dictionary to fill in
                    // the value labels.
                    _device.DeviceParametersValue[fpd.Index] = KeyTouchApplication.Desktop.Keyboard.Text;

                    InitializeParameters();
                }, KeyTouchApplication.Translation.GetText(translation), 20, width == -1 ? -1 : width - 1, (label ?? this).Font);
            }
        }


        private void BwMouseDownList(object sender, CustomMouseEventArgs e)
        {
            // The chosen descriptor is handed to the parent through its Tag. The parent's third
            // child gets the parameter name as its title before the parent switches to page 2.
            Parent.Tag = ((Widget)sender).Tag;
            Parent.Controls[2].TranslationKey = (Parent.Tag as ParameterDescriptor).Name;
            ((ViewContainerWidget)Parent).SelectedWidgetIndex = 2;
        }

        #endregion

        #endregion

        #region Draw
        /// <summary>
        /// Draw this widget on the screen.
        /// </summary>
        /// <param name="gx">Surface to draw widget on.</param>
        public override void Draw(Graphics gx)
        {
            // Only children whose absolute bounds intersect the current clip rectangle are drawn;
            // this widget paints nothing of its own.
            if (CanDraw)
            {
                Rectangle newBounds;
                Rectangle clipBounds = Rectangle.Round(gx.ClipBounds);

                // Draw other widgets
                for (int i = 0; i < Controls.Count; i++)
                {
                    Widget w = Controls[i];
                    if (w != null)
                    {
                        newBounds = Rectangle.Intersect(clipBounds, w.AbsoluteBounds);
                        if (!newBounds.IsEmpty)
                            w.DrawInternal(gx);
                    }
                }
            }
        }
        #endregion
    }
}
