/*
 * Displays an indicator value as text. Incoming strings are parsed with a culture picked from
 * their decimal separator, converted to the descriptor's unit, rounded to its decimal count and
 * formatted in the application culture. The text lives in an inner label built from the indicator
 * descriptor's colours, fonts, alignment, sizes and visibility flags. Updates arrive through
 * StateChangedHandler and pass through the CurrentValue setter, which converts the value, updates
 * the label and marks a parent device widget's buffers for redraw. Drawing shows the label only in
 * the modes the descriptor enables and appends the translated unit name when expanded.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Provide a value widget.
    /// </summary>
    public class ValueWidget : ExpandableWidget, IIndicatorListener, IWidgetParameter
    {
        #region Fields

        /// <summary>
        /// Holds the converted, formatted text shown by the label, not the raw input.
        /// </summary>
        private string _currentValue;
        private ValueIndicatorDescriptor _indicatorDescriptor;
        private LabelWidget _lblText;

        #endregion

        #region Properties

        #region BaseDescriptor ExpandableDescriptor

        /// <summary>
        /// Gets the corresponding StateWidget descriptor.
        /// </summary>
        public override BaseDescriptor ExpandableDescriptor
        {
            get { return Descriptor; }
        }
        #endregion

        #region string CurrentValue

        /// <summary>
        /// Gets or sets the value of this state widget.
        /// </summary>
        public string CurrentValue
        {
            get { return _currentValue; }
            set
            {
                // Values starting with "--" skip conversion and are shown as given; a null value
                // throws here. Example: "21.456" with the Celsius unit and one decimal becomes
                // "21.5", or "21,5" under a comma culture.
                if (value.StartsWith("--"))
                    _currentValue = value;
                else
                    Convert(value);
                
                // The label must already exist when this setter runs, which is why the constructor
                // creates it before assigning CurrentValue.
                _lblText.Text = _currentValue;

                // Only a DeviceWidget parent has its buffers invalidated; with any other parent or
                // none, the widget just refreshes itself.
                if (Parent != null && Parent is DeviceWidget)
                    ((DeviceWidget)Parent).InvalidateBuffers(true, false, true);

                Refresh();
            }
        }
        #endregion

        #region ValueIndicatorDescriptor Descriptor

        /// <summary>
        /// Gets the value widget descriptor.
        /// </summary>
        public ValueIndicatorDescriptor Descriptor
        {
            get { return _indicatorDescriptor; }
        }
        #endregion

        #region string DescriptorId

        /// <summary>
        /// Gets the widget descriptor identifier property.
        /// </summary>
        public string DescriptorId
        {
            // The parameter editor compares this IndicatorID with the parts of a field's element
            // id to decide which widgets to refresh.
            get { return _indicatorDescriptor.IndicatorID; }
        }
        #endregion

        #endregion

        /// <summary>
        /// Initialize the class instance.
        /// </summary>
        /// <param name="indicatorDescriptor"></param>
        /// <param name="value"></param>
        public ValueWidget(ValueIndicatorDescriptor indicatorDescriptor, string value)
        {
            _indicatorDescriptor = indicatorDescriptor;

            // The label copies the indicator's colours, font settings, alignment, graph sizes and
            // visibility flags. Its graph X and Y are set to 0 instead of being copied.
            LabelDescriptor ld = LabelDescriptor.Default;
            ld.ContractedFontColorR = indicatorDescriptor.ContractedFontColorR;
            ld.ContractedFontColorG = indicatorDescriptor.ContractedFontColorG;
            ld.ContractedFontColorB = indicatorDescriptor.ContractedFontColorB;
            ld.ContractedFontIsBold = indicatorDescriptor.ContractedFontIsBold;
            ld.ContractedFontSize = indicatorDescriptor.ContractedFontSize;
            ld.ContractedLabelAlign = indicatorDescriptor.ContractedLabelAlign;

            ld.ExpandedFontColorB = indicatorDescriptor.ExpandedFontColorB;
            ld.ExpandedFontColorG = indicatorDescriptor.ExpandedFontColorG;
            ld.ExpandedFontColorR = indicatorDescriptor.ExpandedFontColorR;
            ld.ExpandedFontIsBold = indicatorDescriptor.ExpandedFontIsBold;
            ld.ExpandedFontSize = indicatorDescriptor.ExpandedFontSize;
            ld.ExpandedLabelAlign = indicatorDescriptor.ExpandedLabelAlign;

            ld.GraphContractHeight = indicatorDescriptor.GraphContractHeight;
            ld.GraphContractWidth = indicatorDescriptor.GraphContractWidth;
            ld.GraphContractX = 0;
            ld.GraphContractY = 0;

            ld.GraphExpandHeight = indicatorDescriptor.GraphExpandHeight;
            ld.GraphExpandWidth = indicatorDescriptor.GraphExpandWidth;
            ld.GraphExpandX = 0;
            ld.GraphExpandY = 0;

            ld.ShowOnContractedMode = indicatorDescriptor.ShowOnContractedMode;
            ld.ShowOnExpandedMode = indicatorDescriptor.ShowOnExpandedMode;
            _lblText = new LabelWidget(ld, LabelLayout.Clip);
            _lblText.UseDescriptorInBoundCalcul = UseDescriptorInBoundCalcul;
            InitializeWidgets();
            // Assigned after the label exists and before it is positioned and added, so the first
            // text goes through the same conversion as live updates.
            CurrentValue = value;
            CalculateTextPosition();
            Controls.Add(_lblText);
        }

        #region Initialization

        /// <summary>
        /// Initialize the widget controls.
        /// </summary>
        public override void InitializeWidgets()
        {
            
        }

        /// <summary>
        /// Calculate the label position.
        /// </summary>
        private void CalculateTextPosition()
        {
            // Positioning is left to the label's own RefreshText.
            _lblText.RefreshText();
        }
        #endregion

        #region Refresh

        /// <summary>
        /// Refrsh the widget.
        /// </summary>
        public override void RefreshText()
        {
            // The base refresh runs first, then the label is repositioned.
            base.RefreshText();
            CalculateTextPosition();
        }

        private void RefreshValue()
        {
            // Copies the already converted value to the label without running the conversion
            // again.
            _lblText.Text = CurrentValue;
            Refresh();
        }
        #endregion

        #region Convertion

        private void Convert(string value)
        {

            // Output uses KeyTouchApplication.CurrentCulture. The input culture is guessed from
            // the text: a '.' means en-US, otherwise fr-FR, whose decimal separator is ','. So
            // "21.5" and "21,5" both parse to 21.5.
            NumberFormatInfo myNumberFormat = KeyTouchApplication.CurrentCulture.NumberFormat;
            NumberFormatInfo otherNumberFormat = null;
            if(value.Contains("."))
                otherNumberFormat = CultureInfo.GetCultureInfo("en-US").NumberFormat;
            else
                otherNumberFormat = CultureInfo.GetCultureInfo("fr-FR").NumberFormat;

            // With NbDecUse set, Nbdec values 0, 1 and 2 pick F0, F1 and F2 rounding. Any other
            // count keeps the text unrounded, and in several units unconverted.
            if (_indicatorDescriptor.NbDecUse)
            {
                if (_indicatorDescriptor.Unit == "Temperature.Celsius")
                {
                    try
                    {
                        // Celsius values are only parsed and reformatted, with no unit conversion.
                        switch (_indicatorDescriptor.Nbdec)
                        {
                            case 0:
                                _currentValue = double.Parse(value, otherNumberFormat).ToString("F0", myNumberFormat);
                                break;
                            case 1:
                                _currentValue = double.Parse(value, otherNumberFormat).ToString("F1", myNumberFormat);
                                break;
                            case 2:
                                _currentValue = double.Parse(value, otherNumberFormat).ToString("F2", myNumberFormat);
                                break;
                            default:
                                _currentValue = value.ToString();
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        
                        // If parsing fails, the text is kept and its separator swapped toward the
                        // application culture's: ',' becomes '.' in a dot culture, otherwise '.'
                        // becomes that culture's separator.
                        if (myNumberFormat.NumberDecimalSeparator == ".")
                        {
                            _currentValue = value.Replace(",", myNumberFormat.NumberDecimalSeparator);
                        }
                        else
                        {
                            _currentValue = value.Replace(".", myNumberFormat.NumberDecimalSeparator);
                        }
                    }
                }
                else if (_indicatorDescriptor.Unit == "Temperature.Farenheit")
                {
                    try
                    {
                        // The input is read as Celsius and converted by ConvertionHelper. Its
                        // string result is parsed again with the thread's current culture before
                        // rounding; the default case keeps the helper's string as it is.
                        float celsius = float.Parse(value, otherNumberFormat);
                        switch (_indicatorDescriptor.Nbdec)
                        {
                            case 0:
                                _currentValue =
                                    double.Parse(ConvertionHelper.CelsiusToFahrenheit(celsius))
                                         .ToString("F0", myNumberFormat);
                                break;
                            case 1:
                                _currentValue =
                                    double.Parse(ConvertionHelper.CelsiusToFahrenheit(celsius))
                                         .ToString("F1", myNumberFormat);
                                break;
                            case 2:
                                _currentValue =
                                    double.Parse(ConvertionHelper.CelsiusToFahrenheit(celsius))
                                         .ToString("F2", myNumberFormat);
                                break;
                            default:
                                _currentValue = ConvertionHelper.CelsiusToFahrenheit(celsius).ToString();
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        if (myNumberFormat.NumberDecimalSeparator == ".")
                        {
                            _currentValue = value.Replace(",", myNumberFormat.NumberDecimalSeparator);
                        }
                        else
                        {
                            _currentValue = value.Replace(".", myNumberFormat.NumberDecimalSeparator);
                        }
                    }

                }
                else if (_indicatorDescriptor.Unit == "Windspeed.Mps")
                {
                    try
                    {
                        // Metres per second are shown as received, rounded only.
                        switch (_indicatorDescriptor.Nbdec)
                        {
                            case 0:
                                // F0 writes no decimal separator, so leaving out the format
                                // provider does not change the separator shown.
                                _currentValue = double.Parse(value, otherNumberFormat).ToString("F0");
                                break;
                            case 1:
                                _currentValue = double.Parse(value, otherNumberFormat).ToString("F1", myNumberFormat);
                                break;
                            case 2:
                                _currentValue = double.Parse(value, otherNumberFormat).ToString("F2", myNumberFormat);
                                break;
                            default:
                                _currentValue = value.ToString();
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        if (myNumberFormat.NumberDecimalSeparator == ".")
                        {
                            _currentValue = value.Replace(",", myNumberFormat.NumberDecimalSeparator);
                        }
                        else
                        {
                            _currentValue = value.Replace(".", myNumberFormat.NumberDecimalSeparator);
                        }
                    }
                }
                else if (_indicatorDescriptor.Unit == "Windspeed.Kmh")
                {
                    try
                    {
                        // Example: 5 m/s multiplied by 3.6 gives 18, shown as "18.0" with one
                        // decimal. Unlike most other units, the default case still converts,
                        // formatting with the thread's current culture.
                        double metresPerSecond = System.Convert.ToDouble(value, otherNumberFormat);
                        switch (_indicatorDescriptor.Nbdec)
                        {
                            case 0:
                                _currentValue = (metresPerSecond * 3.6).ToString("F0");
                                break;
                            case 1:
                                _currentValue = (metresPerSecond * 3.6).ToString("F1", myNumberFormat);
                                break;
                            case 2:
                                _currentValue = (metresPerSecond * 3.6).ToString("F2", myNumberFormat);
                                break;
                            default:
                                _currentValue = (metresPerSecond * 3.6).ToString();
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        if (myNumberFormat.NumberDecimalSeparator == ".")
                            _currentValue = value.Replace(",", myNumberFormat.NumberDecimalSeparator);
                        else
                            _currentValue = value.Replace(".", myNumberFormat.NumberDecimalSeparator);
                    }

                }
                else if (_indicatorDescriptor.Unit == "Windspeed.Mph")
                {
                 
                    try
                   {
                       // Example: 3.5 multiplied by 2.24 gives 7.84, shown as "7.8" with one
                       // decimal and "8" with none.
                       double metresPerSecond = System.Convert.ToDouble(value, otherNumberFormat);
                       switch (_indicatorDescriptor.Nbdec)
                       {
                           case 0:
                               _currentValue = (metresPerSecond * 2.24).ToString("F0");
                               break;
                           case 1:
                               _currentValue = (metresPerSecond * 2.24).ToString("F1", myNumberFormat);
                               break;
                           case 2:
                               _currentValue = (metresPerSecond * 2.24).ToString("F2", myNumberFormat);
                               break;
                           default:
                               _currentValue = (metresPerSecond * 2.24).ToString();
                               break;
                       }
                   }
                   catch (Exception)
                   {
                       
                        if (myNumberFormat.NumberDecimalSeparator == ".")
                            _currentValue = value.Replace(",", myNumberFormat.NumberDecimalSeparator);
                        else
                            _currentValue = value.Replace(".", myNumberFormat.NumberDecimalSeparator);
                   }
                }
                else
                {
                    try
                   {
                       // Any other unit is only rounded, with no conversion.
                       switch (_indicatorDescriptor.Nbdec)
                       {
                           case 0:
                               _currentValue = double.Parse(value, otherNumberFormat).ToString("F0");
                               break;
                           case 1:
                               _currentValue = double.Parse(value, otherNumberFormat).ToString("F1", myNumberFormat);
                               break;
                           case 2:
                               _currentValue = double.Parse(value, otherNumberFormat).ToString("F2", myNumberFormat);
                               break;
                           default:
                               _currentValue = value.ToString();
                               break;
                       }
                   }
                   catch (Exception)
                   {
                       
                       if (myNumberFormat.NumberDecimalSeparator == ".")
                            _currentValue = value.Replace(",", myNumberFormat.NumberDecimalSeparator);
                        else
                            _currentValue = value.Replace(".", myNumberFormat.NumberDecimalSeparator);
                   }
                }
            }
            else
            {
                // Without NbDecUse, Celsius only swaps ',' for the application separator without
                // parsing, so there is no failure path here.
                if (_indicatorDescriptor.Unit == "Temperature.Celsius")
                {
                    _currentValue = value.Replace(",", myNumberFormat.NumberDecimalSeparator);
                }
                else if (_indicatorDescriptor.Unit == "Temperature.Farenheit")
                {
                    try
                    {
                        // Converted without rounding; on a parse failure, the same separator swap
                        // as in the rounded branches applies.
                        float celsius = float.Parse(value, otherNumberFormat);
                        _currentValue = ConvertionHelper.CelsiusToFahrenheit(celsius);
                    }
                    catch (Exception)
                    {
                        if (myNumberFormat.NumberDecimalSeparator == ".")
                        {
                            _currentValue = value.Replace(",", myNumberFormat.NumberDecimalSeparator);
                        }
                        else
                        {
                            _currentValue = value.Replace(".", myNumberFormat.NumberDecimalSeparator);
                        }
                    }
                }
                else if (_indicatorDescriptor.Unit == "Windspeed.Mps")
                {
                    // Metres per second pass through untouched, separator included.
                    _currentValue = value;
                }
                else if (_indicatorDescriptor.Unit == "Windspeed.Kmh")
                {
                    try
                   {
                       double metresPerSecond = System.Convert.ToDouble(value, otherNumberFormat);
                       // Unrounded result formatted with the thread's current culture, so the
                       // separator follows that culture rather than
                       // KeyTouchApplication.CurrentCulture.
                       _currentValue = (metresPerSecond * 3.6).ToString();
                   }
                   catch (Exception)
                   {
                        
                       if (myNumberFormat.NumberDecimalSeparator == ".")
                            _currentValue = value.Replace(",", myNumberFormat.NumberDecimalSeparator);
                        else
                            _currentValue = value.Replace(".", myNumberFormat.NumberDecimalSeparator);
                   }

                }
                else if (_indicatorDescriptor.Unit == "Windspeed.Mph")
                {
                    try
                    {
                        double metresPerSecond = System.Convert.ToDouble(value, otherNumberFormat);
                        // Same factor of 2.24 as the rounded branch, left unrounded.
                        _currentValue = (metresPerSecond * 2.24).ToString();
                    }
                    catch (Exception)
                    {
                        if (myNumberFormat.NumberDecimalSeparator == ".")
                            _currentValue = value.Replace(",", myNumberFormat.NumberDecimalSeparator);
                        else
                            _currentValue = value.Replace(".", myNumberFormat.NumberDecimalSeparator);
                    }
                }
                else
                    _currentValue = value;
            }
        }
        #endregion

        #region StateChanged

        /// <summary>
        /// Handler for the state widget value refreshing.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event information.</param>
        public void StateChangedHandler(object sender, StateChangedEventArgs e)
        {
            // Only events whose indicator name equals this descriptor's DpName update the value;
            // all others are ignored.
            if (e.IndicatorName == _indicatorDescriptor.DpName)
            {
                CurrentValue = e.CurrentValue;
                Refresh();
            }
        }
        #endregion

        /// <summary>
        /// Dummy method.
        /// </summary>
        public void RefreshParameterValue()
        {
        }

        #region Draw

        /// <summary>
        /// Draw this widget on the screen.
        /// </summary>
        /// <param name="gx">Surface to draw control on.</param>
        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                // The descriptor's visibility flags are pushed to the label on every draw, before
                // deciding what to show.
                RaiseDescriptorChange();

                // Expanded and contracted modes are drawn only when the descriptor enables that
                // mode; otherwise nothing is drawn.
                if (IsExpanded && ExpandableDescriptor.ShowOnExpandedMode)
                {
                    // The unit text is added only for this draw and the backup is restored
                    // afterwards, so the stored label text stays number-only. Example: "21.5"
                    // followed by the translation of "Temperature.Celsius".
                    string backup = _lblText.Text;
                    string newText = backup + KeyTouchApplication.Translation.GetText(_indicatorDescriptor.Unit);
                    _lblText.Text = newText;

                    _lblText.DrawText(gx);

                    _lblText.Text = backup;
                }
                else if (!IsExpanded && ExpandableDescriptor.ShowOnContractedMode)
                {
                    // Contracted mode draws the number without the unit.
                    _lblText.DrawText(gx);
                }
            }
        }

        /// <summary>
        /// Raise the descriptor change event for child widget.
        /// </summary>
        public override void RaiseDescriptorChange()
        {
            base.RaiseDescriptorChange();
            // The label's own descriptor follows this widget's visibility flags, so its own checks
            // agree with the mode logic in Draw.
            _lblText.ExpandableDescriptor.ShowOnContractedMode = Descriptor.ShowOnContractedMode;
            _lblText.ExpandableDescriptor.ShowOnExpandedMode = Descriptor.ShowOnExpandedMode;
            _lblText.RaiseDescriptorChange();
        }
        #endregion
    }
}
