/*
 * Displays the current system date and time, redrawn by the one-second timer passed to the base
 * class. PrepareDraw formats both strings from the user's date and time settings, measures them in
 * bold 10-point Arial and sizes the widget. The layout is either stacked in two lines or side by
 * side when DisplayInLine is set. Draw calls PrepareDraw again on each paint, so the text and the
 * size follow the clock and any setting change before they are painted with a gray brush.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace Braroren.KeyTouch
{
    public sealed class DateRefreshableWidget : RefreshableWidget
    {
        #region Fields

        bool _diplayInLine;

        Size dateSize;

        Size timeSize;

        string date;

        string time;

        /// <summary>
        /// Gap between date and time in inline mode. PrepareDraw sets it to 20 there, and the
        /// stacked layout does not use it.
        /// </summary>
        int spaceWidth = 3;

        #endregion Fields

        #region Properties

        public bool DisplayInLine
        {
            get { return _diplayInLine; }
            set
            {
                // The size is recomputed only when the value actually changes.
                if (_diplayInLine != value)
                {
                    _diplayInLine = value;
                    InitializeWidgets();
                }
            }
        }

        #endregion Properties

        #region Constructors

        public DateRefreshableWidget()
            : base (1000)
        {
            ForeColor = Color.White;

            _diplayInLine = false;
            InitializeWidgets();
        }

        #endregion Constructors

        #region Methods

        public override void InitializeWidgets()
        {
            PrepareDraw();
        }

        public void PrepareDraw()
        {
            // Creates a Graphics only for measuring, and disposes it once the sizes are known.
            using (Graphics gx = CreateGraphics())
            {
                PrepareDraw(gx);
            }
        }

        private void PrepareDraw(Graphics gx)
        {
            DateTime now = KeyTouchApplication.UserSettings.BSP_CurrentSystemDateTime;

            using (Font font = new Font("Arial", 10, FontStyle.Bold))
            {
                // French puts the day first (dd/MM/yyyy) and English the month first (MM/dd/yyyy).
                // The time is 12-hour with an AM/PM marker under TimeFormat.H12, otherwise
                // 24-hour. Any other DateFormat leaves the previous strings and sizes in place.
                if (KeyTouchApplication.UserSettings.DateFormat == DateFormat.French)
                {
                    date = now.ToString("dd/MM/yyyy");
                    time = KeyTouchApplication.UserSettings.TimeFormat == TimeFormat.H12 ? now.ToString("hh:mm tt", CultureInfo.GetCultureInfo("en-US"))
                                                                 : now.ToString("HH:mm", CultureInfo.GetCultureInfo("fr-FR"));

                    timeSize = gx.MeasureString(time, font).ToSize();
                    dateSize = gx.MeasureString(date, font).ToSize();
                }
                else if (KeyTouchApplication.UserSettings.DateFormat == DateFormat.English)
                {
                    date = now.ToString("MM/dd/yyyy");
                    time = KeyTouchApplication.UserSettings.TimeFormat == TimeFormat.H12 ? now.ToString("hh:mm tt", CultureInfo.GetCultureInfo("en-US"))
                                                                 : now.ToString("HH:mm", CultureInfo.GetCultureInfo("fr-FR"));

                    timeSize = gx.MeasureString(time, font).ToSize();
                    dateSize = gx.MeasureString(date, font).ToSize();
                }
            }

            // Inline: the width adds both texts and the 20-pixel gap, e.g. date 80 + time 50 + 20
            // = 150, and the height is one line. Stacked: the width is the wider of the two texts
            // and the height is twice the time height.
            if (DisplayInLine)
            {
                spaceWidth = 20;
                Width = timeSize.Width + dateSize.Width + spaceWidth;
                Height = timeSize.Height;
            }
            else
            {
                Width = timeSize.Width > dateSize.Width ? timeSize.Width : dateSize.Width;
                Height = timeSize.Height * 2;
            }
        }

        public override void Draw(Graphics gx)
        {
            if (CanDraw && KeyTouchApplication.Desktop.IsInCleaningScreen == false)
            {
                // Re-measured on every paint so that the layout matches the text about to be
                // drawn.
                PrepareDraw(gx);
                using (Brush brush = new SolidBrush(Color.FromArgb(173, 173, 173)))
                {
                    using (Font font = new Font("Arial", 10, FontStyle.Bold))
                    {
                        if (DisplayInLine)
                        {
                            gx.DrawString(date, font, brush, AbsoluteBounds.X, AbsoluteBounds.Y);
                            gx.DrawString(time, font, brush, AbsoluteBounds.X + dateSize.Width + spaceWidth, AbsoluteBounds.Y);
                        }
                        else
                        {
                            gx.DrawString(date, font, brush, AbsoluteBounds.X, AbsoluteBounds.Y);
                            // Centers the time under the date: with a date 80 wide and a time 50
                            // wide, the time starts 15 pixels right of the date's left edge.
                            gx.DrawString(time, font, brush, AbsoluteBounds.X + (dateSize.Width - timeSize.Width) / 2, AbsoluteBounds.Y + dateSize.Height);
                        }
                    }
                }
            }
        }

        #endregion Methods
    }
}
