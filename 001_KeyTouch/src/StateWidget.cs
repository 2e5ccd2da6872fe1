/*
 * Shows one device indicator as an icon or a translated label, chosen by matching a numeric value
 * against the descriptor's state ranges. It is drawn in an expanded or contracted form depending
 * on whether the desktop's device list is expanded. The constructor caches icon sizes in
 * InitializeWidgets, builds the label from the descriptor's font and size settings, then resolves
 * the initial value. New values arrive through StateChangedHandler, filtered by DpName, or through
 * RefreshParameterValue, read from the parent DeviceWidget. Both re-run GetCurrentIconAndText and
 * redraw.
 */
using System;
using System.Drawing;

namespace Braroren.KeyTouch
{
    public sealed class StateWidget : ExpandableWidget, IIndicatorListener, IWidgetParameter
    {
        private AlphaImage _currentIconContracted;
        private AlphaImage _currentIconExpanded;
        private readonly StateIndicatorDescriptor _indicatorDescriptor;
        /// <summary>
        /// Holds only the expanded icon size until the IconExpandedBounds getter fills in a
        /// position.
        /// </summary>
        private Rectangle _iconExpandedBounds;

        private Rectangle IconExpandedBounds
        {
            // Recomputes only while the cache equals Rectangle.Empty. Once InitializeWidgets has
            // stored a nonzero icon size, the cached rectangle is returned with X and Y still 0,
            // so the expanded icon is drawn at the widget's top-left.
            get
            {
                if (_iconExpandedBounds == Rectangle.Empty)
                {
                    _iconExpandedBounds = GetIconExpandedBounds();
                }
                return _iconExpandedBounds;
            }
        } 
        
        private Rectangle _iconContractedBounds;

        private Rectangle IconContractedBounds
        {
            // Recomputes while the cache is empty or X is 0, so the centred position replaces the
            // size-only rectangle from InitializeWidgets on first use. Example: contracted width
            // 60 and icon width 40 give X 10, which is then kept. An icon exactly as wide as the
            // bounds yields X 0 and is recomputed, with the same result, on every access.
            get
            {
                if (_iconContractedBounds == Rectangle.Empty || _iconContractedBounds.X == 0)
                {
                    _iconContractedBounds = GetIconContractedBounds();
                }
                return _iconContractedBounds;
            }
        }

        private Rectangle _expandedBounds;
        /// <summary>
        /// Assigned only when the descriptor shows the contracted mode; otherwise it stays empty
        /// and contracted centring works against a width of 0.
        /// </summary>
        private Rectangle _contractedBounds;
        /// <summary>
        /// True when the matched state has an empty icon name, so its second entry is used as a
        /// translation key instead.
        /// </summary>
        private bool _useText;
        private LabelWidget _Text;
        private bool _UseDescritorInBoundCalcul;

        public string DescriptorId
        {
            get { return _indicatorDescriptor.IndicatorID; }
        }

        public StateIndicatorDescriptor Descriptor
        {
            get { return _indicatorDescriptor; }
        }

        public override BaseDescriptor ExpandableDescriptor
        {
            get
            {
                return Descriptor;
            }
        }
        public override bool UseDescriptorInBoundCalcul
        {
            get { return _UseDescritorInBoundCalcul; }
            set { _UseDescritorInBoundCalcul = value; }
        }

        public StateWidget(StateIndicatorDescriptor indicatorDescriptor, string value)
        {
            // Assigned first because InitializeWidgets reads the descriptor.
            _indicatorDescriptor = indicatorDescriptor;

            InitializeWidgets();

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
            // Sizes are copied from the indicator descriptor while the X and Y offsets are set to
            // 0.
            ld.GraphContractX = 0;
            ld.GraphContractY = 0;
            ld.GraphExpandHeight = indicatorDescriptor.GraphExpandHeight;
            ld.GraphExpandWidth = indicatorDescriptor.GraphExpandWidth;
            ld.GraphExpandX = 0;
            ld.GraphExpandY = 0;
            ld.ShowOnContractedMode = indicatorDescriptor.ShowOnContractedMode;
            ld.ShowOnExpandedMode = indicatorDescriptor.ShowOnExpandedMode;
            _Text = new LabelWidget(ld, LabelLayout.Clip);
            _Text.UseDescriptorInBoundCalcul = true;
            Controls.Add(_Text);
            // Runs after _Text exists, because a text state writes _Text.TranslationKey.
            GetCurrentIconAndText(value);
            CalculateTextPosition();
        }

        private void GetCurrentIconAndText(string value)
        {
            // Each state key is a pair of strings [min, max], compared inclusively against the
            // parsed value, and the first matching pair ends the loop. Example: keys ["0","0"] and
            // ["1","3"] with value "2" select the second. If no pair matches, the previous icon or
            // text stays in place. Each state value holds [icon file name, translation key].
            float convertedValue = ConvertionHelper.StringToFloat(value);

            foreach (string[] stateValues in _indicatorDescriptor.States.Keys)
            {
                float min = ConvertionHelper.StringToFloat(stateValues[0]);
                float max = ConvertionHelper.StringToFloat(stateValues[1]);
                if (min <= convertedValue && convertedValue <= max)
                {
                    if (string.IsNullOrEmpty(_indicatorDescriptor.States[stateValues][0]))
                    {
                        _useText = true;
                        _Text.TranslationKey = _indicatorDescriptor.States[stateValues][1];
                        break;
                    }
                    else
                    {
                        _useText = false;
                        var currentIconContractedPath = KeyTouchApplication.IconsContractedDirectory + _indicatorDescriptor.States[stateValues][0];
                        var currentIconExpandedPath = KeyTouchApplication.IconsExpandedDirectory + _indicatorDescriptor.States[stateValues][0];
                        // Applies only at resolution Four when the raw string is exactly "-1". A
                        // parsed value equal to -1 but written differently does not trigger it.
                        if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four && value == "-1")
                        {
                            if (currentIconContractedPath.ToLower().EndsWith(@"comfortg.png")
                                || currentIconContractedPath.ToLower().EndsWith(@"ecog.png")
                                || currentIconContractedPath.ToLower().EndsWith(@"reduceg.png")
                                || currentIconContractedPath.ToLower().EndsWith(@"buidingprotectiong.png"))
                            {
                                // The whole path is lowered and "g.png" becomes ".png". Example: a
                                // path ending "ecog.png" ends "eco.png" instead.
                                currentIconContractedPath = currentIconContractedPath.ToLower().Replace("g.png", ".png");
                            }
                        }

                        if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four && value == "-1")
                        {
                            if (currentIconExpandedPath.ToLower().EndsWith(@"comfortg.png")
                                || currentIconExpandedPath.ToLower().EndsWith(@"ecog.png")
                                || currentIconExpandedPath.ToLower().EndsWith(@"reduceg.png")
                                || currentIconExpandedPath.ToLower().EndsWith(@"buidingprotectiong.png"))
                            {
                                currentIconExpandedPath = currentIconExpandedPath.ToLower().Replace("g.png", ".png");
                            }
                        }
                        _currentIconContracted = ResourceManager.GetAlphaImage(currentIconContractedPath);
                        _currentIconExpanded = ResourceManager.GetAlphaImage(currentIconExpandedPath);
                        break;
                    }
                }
            }
        }

        private Rectangle GetIconExpandedBounds()
        {
            var bounds = new Rectangle();
            bounds.Width = _iconExpandedBounds.Width;
            bounds.Height = _iconExpandedBounds.Height;
            if (!_useText)
            {
                // Centres the cached icon size in the expanded bounds. Example: bounds 100×50 and
                // icon 32×32 give (34, 9). With text the icon sits at the left edge, still centred
                // vertically.
                bounds.X = (_expandedBounds.Width - bounds.Width) / 2;
                bounds.Y = (_expandedBounds.Height - bounds.Height) / 2;
            }
            else
            {
                bounds.X = 0;

                bounds.Y = (_expandedBounds.Height - bounds.Height) / 2;
            }

            return bounds;
        }

        private Rectangle GetIconContractedBounds()
        {
            var bounds = new Rectangle();
            bounds.Width = _iconContractedBounds.Width;
            bounds.Height = _iconContractedBounds.Height;
            // Centres within the contracted bounds. With text it keeps the horizontal centring but
            // sits at the top.
            if (!_useText)
            {
                bounds.X = (_contractedBounds.Width - bounds.Width) / 2;
                bounds.Y = (_contractedBounds.Height - bounds.Height) / 2;
            }
            else
            {
                bounds.X = (_contractedBounds.Width - bounds.Width) / 2;
                bounds.Y = 0;
            }
            return bounds;
        }

        private Rectangle GetTextContractedBounds()
        {
            var bounds = new Rectangle();
            // Text alone goes 2 px in from the top-left; otherwise it starts under the contracted
            // icon rectangle. Width and height stay 0.
            if (_useText)
            {
                bounds.X = 2;
                bounds.Y = 2;
            }
            else
            {
                bounds.X = 2;
                bounds.Y = _iconContractedBounds.Y + _iconContractedBounds.Height;
            }
            return bounds;
        }

        public override void InitializeWidgets()
        {
            _expandedBounds = new Rectangle(_indicatorDescriptor.GraphExpandX, _indicatorDescriptor.GraphExpandY, _indicatorDescriptor.GraphExpandWidth, _indicatorDescriptor.GraphExpandHeight);
            if (_indicatorDescriptor.ShowOnContractedMode)
            {
                _contractedBounds = new Rectangle(_indicatorDescriptor.GraphContractX, _indicatorDescriptor.GraphContractY, _indicatorDescriptor.GraphContractWidth, _indicatorDescriptor.GraphContractHeight);
            }

            // Icon sizes come from the first state with a non-empty icon name, looked up under the
            // contracted and expanded icon folders with the same file name. Later states are
            // assumed to match, and a repeat call skips once the contracted size is set.
            foreach (var kv in _indicatorDescriptor.States)
            {
                if (string.IsNullOrEmpty(kv.Value[0]) || _iconContractedBounds != Rectangle.Empty)
                    continue;

                _iconContractedBounds = new Rectangle();
                var imageSize = ResourceManager.GetAlphaImageSize(KeyTouchApplication.IconsContractedDirectory + kv.Value[0]);
                _iconContractedBounds.Width = imageSize.Width;
                _iconContractedBounds.Height = imageSize.Height;
                imageSize = ResourceManager.GetAlphaImageSize(KeyTouchApplication.IconsExpandedDirectory + kv.Value[0]);
                _iconExpandedBounds = new Rectangle()
                    {
                        Width = imageSize.Width,
                        Height = imageSize.Height
                    };
                break;
            }
        }

        private void CalculateTextPosition()
        {
            // Only refreshes the label's text; no position is computed here.
            _Text.RefreshText();
        }

        public override void RefreshText()
        {
            base.RefreshText();
            CalculateTextPosition();
        }

        public void StateChangedHandler(object sender, StateChangedEventArgs e)
        {
            // Events for other indicators are ignored.
            if (e.IndicatorName == _indicatorDescriptor.DpName)
            {
                GetCurrentIconAndText(e.CurrentValue);
                RefreshText();
                // The parent's cached buffers are invalidated before this widget's Refresh so the
                // new state is repainted.
                if (Parent != null && Parent is DeviceWidget)
                {
                    ((DeviceWidget)Parent).InvalidateBuffers(true, false, true);
                }
                Refresh();
            }
        }

        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                // The mode follows the desktop's device list, not this widget. A mode the
                // descriptor hides draws nothing.
                if (KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded && _indicatorDescriptor.ShowOnExpandedMode)
                {
                    if (_useText)
                    {
                        _Text.DrawInternal(gx);
                    }
                    else
                    {
                        // The status-unknown icon is drawn at its own size. Every other icon is
                        // stretched to the size cached from the first icon state.
                        if (_currentIconExpanded != null && _currentIconExpanded.FileName != null && _currentIconExpanded.FileName.ToLower().EndsWith(@"\statusunknown.png"))
                        {
                            _currentIconExpanded.Draw(gx, new Rectangle(AbsoluteBounds.X + IconExpandedBounds.X, AbsoluteBounds.Y + IconExpandedBounds.Y, _currentIconExpanded.Size.Width, _currentIconExpanded.Size.Height));
                        }
                        else if (_currentIconExpanded != null)
                        {
                            _currentIconExpanded.Draw(gx, new Rectangle(AbsoluteBounds.X + IconExpandedBounds.X, AbsoluteBounds.Y + IconExpandedBounds.Y, IconExpandedBounds.Width, IconExpandedBounds.Height));
                        }
                    }
                }
                else if (!KeyTouchApplication.Desktop.DevicesListWidget.IsExpanded && _indicatorDescriptor.ShowOnContractedMode)
                {
                    if (_useText)
                    {
                        _Text.DrawInternal(gx);
                    }
                    else
                    {
                        if (_currentIconContracted != null && _currentIconContracted.FileName != null && _currentIconContracted.FileName.ToLower().EndsWith(@"\statusunknown.png"))
                        {
                            _currentIconContracted.Draw(gx, new Rectangle(AbsoluteBounds.X + IconContractedBounds.X, AbsoluteBounds.Y + IconContractedBounds.Y, _currentIconContracted.Size.Width, _currentIconContracted.Size.Height));
                        }
                        else if (_currentIconContracted != null)
                        {
                            _currentIconContracted.Draw(gx, new Rectangle(AbsoluteBounds.X + IconContractedBounds.X, AbsoluteBounds.Y + IconContractedBounds.Y, IconContractedBounds.Width, IconContractedBounds.Height));
                        }
                    }
                }
            }
        }

        public void RefreshParameterValue()
        {
            // Without a DeviceWidget parent there is no value to read, so nothing changes. Unlike
            // StateChangedHandler, this path does not invalidate the parent's buffers.
            var p = Parent as DeviceWidget;
            if (p == null)
            {
                return;
            }

            GetCurrentIconAndText(p.DeviceIndicatorValues[_indicatorDescriptor.DpName]);
            CalculateTextPosition();

            Refresh();
        }
    }
}
