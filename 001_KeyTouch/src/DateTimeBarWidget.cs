/*
 * Draws a bar with a background image, holding a temperature widget on the left and an inline date
 * and time widget on the right. The children are laid out and added only at resolution Four. At
 * other resolutions they are created but not added, so Draw paints only the background. Showing or
 * hiding the bar starts or stops both children's refresh timers. A time-format change re-measures
 * the date widget and then re-aligns both children.
 */
using System;
using System.Drawing;
namespace Braroren.KeyTouch
{
    public class DateTimeBarWidget : Widget
    {
        #region Fields

        TemperatureRefreshableWidget _temperature;

        DateRefreshableWidget _datetime;

        readonly AlphaImage _backgroundImage;

        #endregion Fields

        #region Properties
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }

            set
            {
                base.Visible = value;
                // Ties the children's timers to the bar's visibility, so the children stop
                // refreshing while the bar is hidden.
                if (value == true)
                {
                    _temperature.StartRefreshing();
                    _datetime.StartRefreshing();
                }
                else
                {
                    _temperature.StopRefreshing();
                    _datetime.StopRefreshing();
                }
            }
        }
        #endregion Properties
        #region Constructors

        public DateTimeBarWidget()
        {
            _backgroundImage = ResourceManager.GetAlphaImage(StyleSheet.DateTimeBar.Background);
            Name = "DateTimeBarWidget";
            AbsoluteBounds = StyleSheet.DateTimeBar.Bounds;

            KeyTouchApplication.TimeFormatChange += KeyTouchApplication_TimeFormatChange;

            InitializeWidgets();
        }

        #endregion Constructors

        #region Methods

        public override void InitializeWidgets()
        {
            _temperature = new TemperatureRefreshableWidget();
            _datetime = new DateRefreshableWidget();
            // Set before PrepareDraw so that the date widget's inline width is known when it is
            // right-aligned.
            _datetime.DisplayInLine = true;

            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four)
            {
                PrepareDraw();

                Controls.Add(_temperature);
                Controls.Add(_datetime);
            }
        }

        /// <summary>
        /// Temperature sits at the left padding and the date at the right padding, both centered
        /// vertically; e.g. a bar 40 high and a child 16 high give a top of 12.
        /// </summary>
        private void PrepareDraw()
        {
            _temperature.RelativeLeft = StyleSheet.DateTimeBar.Padding.Left;
            _temperature.RelativeTop = (Height - _temperature.Height) / 2;

            _datetime.RelativeLeft = Width - StyleSheet.DateTimeBar.Padding.Right - _datetime.Width;
            _datetime.RelativeTop = (Height - _datetime.Height) / 2;
        }

        public override void Draw(Graphics gx)
        {
            if (CanDraw && KeyTouchApplication.Desktop.IsInCleaningScreen == false)
            {
                _backgroundImage.Draw(gx, AbsoluteBounds);

                Rectangle widgertRect;
                Rectangle clipArea = Rectangle.Round(gx.ClipBounds);

                foreach (Widget widget in Controls)
                {
                    // Only children overlapping the clip rectangle are repainted.
                    widgertRect = Rectangle.Intersect(clipArea, widget.AbsoluteBounds);
                    if (!widgertRect.IsEmpty)
                        widget.DrawInternal(gx);
                }
            }
        }

        private void KeyTouchApplication_TimeFormatChange(object sender, EventArgs e)
        {
            // The date widget must be re-measured first, since its new width decides where the bar
            // places it.
            _datetime.PrepareDraw();
            PrepareDraw();
        }

        public override void Dispose()
        {
            if (_backgroundImage != null)
                _backgroundImage.Dispose();

            foreach (Widget w in Controls)
                w.Dispose();

            // Unhooks from the application event so that it no longer calls into this disposed
            // widget.
            KeyTouchApplication.TimeFormatChange -= KeyTouchApplication_TimeFormatChange;

            base.Dispose();
        }

        public void RefreshTemperature()
        {
            if (_temperature != null)
            {
                _temperature.RefreshTemperatureDevice();
                _temperature.RefreshValue();
            }
        }

        #endregion Methods
    }
}
