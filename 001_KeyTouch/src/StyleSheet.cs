/*
 * Computes the shared screen layout (rectangles, positions, image paths, fonts and paddings) for
 * one of three configurations, chosen from the user's orientation and resolution. Initialize picks
 * the configuration and then runs the Initialize* steps in a fixed order, because each step reads
 * results of earlier ones: the date/time bar uses the footer size, the header sits under the
 * date/time bar, arrows use padding, header, footer and bar, middle bounds use the arrows, and the
 * user-settings and device-list bounds use the middle bounds. All results sit in static fields
 * exposed through read-only nested classes, so they stay empty or null until Initialize has run.
 */
using System.Drawing;

namespace Braroren.KeyTouch
{
    public static class StyleSheet
    {
		/// <summary>
		/// Each font is created once, when Fonts is first used, and the same instance is handed to
		/// every caller, so disposing one breaks it for all.
		/// </summary>
		public static class Fonts
		{
			public readonly static Font Arial10R = new Font("Arial", 10.0F, FontStyle.Regular);
			public readonly static Font Arial13B = new Font("Arial", 13.0F, FontStyle.Bold);
			public readonly static Font Arial15R = new Font("Arial", 15.0F, FontStyle.Regular);
			public readonly static Font Arial10B = new Font("Arial", 10.0F, FontStyle.Bold);
			public readonly static Font Arial11B = new Font("Arial", 11.0F, FontStyle.Bold);
			public readonly static Font Arial12B = new Font("Arial", 12.0F, FontStyle.Bold);
			public readonly static Font Arial16B = new Font("Arial", 16.0F, FontStyle.Bold);
			public readonly static Font Arial38B = new Font("Arial", 38.0F, FontStyle.Bold);
		}

        /// <summary>
        /// Paging-arrow icon paths, joined to IconsDirectory once when each nested class is first
        /// touched. They do not change with the configuration, unlike Desktop.Arrows.
        /// </summary>
        public static class ListWidgetArrow
        {
            public static class Down
            {
                public static string Enabled = KeyTouchApplication.IconsDirectory + "pageNextH.png";
                public static string Disabled = KeyTouchApplication.IconsDirectory + "pageNextUnableH.png";
            }

            public static class Up
            {
                public static string Enabled = KeyTouchApplication.IconsDirectory + "pagePrevH.png";
                public static string Disabled = KeyTouchApplication.IconsDirectory + "pagePrevUnableH.png";
            }

            public static class Left
            {
                public static string Enabled = KeyTouchApplication.IconsDirectory + "pagePrev.png";
                public static string Disabled = KeyTouchApplication.IconsDirectory + "pagePrevUnable.png";
            }

            public static class Right
            {
                public static string Enabled = KeyTouchApplication.IconsDirectory + "pageNext.png";
                public static string Disabled = KeyTouchApplication.IconsDirectory + "pageNextUnable.png";
            }
        }
        public static class Desktop
        {
            /// <summary>
            /// Content rectangle in screen coordinates, filled by InitializeMiddleBounds.
            /// </summary>
            public static Rectangle MiddleBounds
            {
                get { return StyleSheet._desktop_middleBounds; }
            }

            /// <summary>
            /// Same area as MiddleBounds except where InitializeMiddleBounds gives it separate
            /// values: the portrait and eight-landscape cases.
            /// </summary>
            public static Rectangle MiddleBoundsWithoutNavigationArrows
            {
                get
                {
                    return StyleSheet._desktop_middleBoundsWithoutNavigationArrows;
                }
            }

            /// <summary>
            /// Returns the same value as StyleSheet.Config.
            /// </summary>
            public static ConfigurationType Config
            {
                get { return StyleSheet.config; }
            }
            
            public static class Arrows
            {
                public static class Next
                {
                    public static string Enabled
                    {
                        get { return StyleSheet._desktop_arrows_next_enabled; }
                    }

                    public static string Disabled
                    {
                        get { return StyleSheet._desktop_arrows_next_disabled; }
                    }

                    /// <summary>
                    /// Top-left corner for drawing the next arrow image, set by InitializeArrow for
                    /// the current configuration.
                    /// </summary>
                    public static Point Location { get { return StyleSheet._desktop_arrows_next_location; } }
                }
                public static class Previous
                {
                    public static string Enabled
                    {
                        get { return StyleSheet._desktop_arrows_previous_enabled; }
                    }

                    public static string Disabled
                    {
                        get { return StyleSheet._desktop_arrows_previous_disabled; }
                    }

                    public static Point Location { get { return StyleSheet._desktop_arrows_previous_location; } }
                }
            }
        }

        /// <summary>
        /// Footer values are filled by InitializeFooter. Size is the natural size of the footer
        /// background image.
        /// </summary>
        public static class Footer
        {
            public static string Background
            {
                get { return StyleSheet._footer_background; }
            }

            public static Size Size
            {
                get { return StyleSheet._footer_size; }
            }

            public static Point Location
            {
                get { return StyleSheet._footerLocation; }
            }

            /// <summary>
            /// Relative to the footer itself, not the screen: the rectangle is built only from the
            /// footer and separator image sizes.
            /// </summary>
            public static Rectangle SeparatorBounds { get { return StyleSheet._footer_separatorBounds; } }
            public static string SeparatorImage { get { return StyleSheet._footer_separatorImage; } }
        }

        /// <summary>
        /// Immutable four-sided padding.
        /// </summary>
        public class PaddingObject
        {
            private int _padding_top;
            private int _padding_bottom;
            private int _padding_left;
            private int _padding_right;

            public int Top { get { return _padding_top; } }
            public int Bottom { get { return _padding_bottom; } }
            public int Left { get { return _padding_left; } }
            public int Right { get { return _padding_right; } }

            /// <summary>
            /// Arguments go clockwise from the top, so new PaddingObject(0, 15, 0, 15) gives Left =
            /// Right = 15 and Top = Bottom = 0.
            /// </summary>
            public PaddingObject(int top, int right, int bottom, int left)
            {
                _padding_top = top;
                _padding_right = right;
                _padding_bottom = bottom;
                _padding_left = left;
            }

            /// <summary>
            /// One value applied to all four sides.
            /// </summary>
            public PaddingObject(int padding) : this(padding, padding, padding, padding) { }
        }

        /// <summary>
        /// Header values are written only by Initialize, which InitializeHeader calls once it has
        /// worked out the header rectangle.
        /// </summary>
        public static class Header
        {
            private static string _background;
            private static Rectangle _bounds;
            private static PaddingObject _padding;

            public static string Background
            {
                get { return _background; }
            }

            public static PaddingObject Padding
            {
                get
                {
                    return _padding;
                }
            }

            public static Rectangle Bounds
            {
                get { return _bounds; }
            }

            /// <summary>
            /// Padding depends on config, so config must already be set. The three known
            /// configurations get the same 15-pixel left and right padding. For any other value
            /// _padding keeps what it held, which is null before the first call.
            /// </summary>
            public static void Initialize(string background, Rectangle bounds)
            {
                _background = background;
                _bounds = bounds;

                switch (config)
                {
                    case ConfigurationType.FiveLandscape:
                        _padding = new PaddingObject(0, 15, 0, 15);
                        break;

                    case ConfigurationType.FivePortrait:
                        _padding = new PaddingObject(0, 15, 0, 15);
                        break;

                    case ConfigurationType.EightLandscape:
                        _padding = new PaddingObject(0, 15, 0, 15);
                        break;
                }
            }
        }

        /// <summary>
        /// Filled by initialize, called from InitializeDateTimeBar.
        /// </summary>
        public static class DateTimeBar
        {
            private static string _background;
            private static Rectangle _bounds;

            /// <summary>
            /// Shares the header's padding. InitializeDateTimeBar runs before InitializeHeader, so
            /// this is null until the whole StyleSheet.Initialize sequence has finished.
            /// </summary>
            public static PaddingObject Padding
            {
                get { return Header.Padding; }
            }

            public static string Background
            {
                get { return _background; }
            }

            public static Rectangle Bounds
            {
                get { return _bounds; }
            }

            public static void initialize (string background, Rectangle bounds)
            {
                _background = background;
                _bounds = bounds;
            }

        }

        /// <summary>
        /// Filled by InitializeUserSettings, which must run after InitializeMiddleBounds.
        /// </summary>
        public static class UserSettings
        {
            public static Rectangle Bounds
            {
                get { return StyleSheet._userSettings_bounds; }
            }

            public static Rectangle ChildrenBounds
            {
                get { return StyleSheet._userSettings_childrenBounds; }
            }
        }

        public static class DevicesListView
        {
            public static Rectangle Bounds
            {
                get { return StyleSheet._devicesListView_bounds; }
            }

        }

        /// <summary>
        /// Accelerator is a fixed 2 for every configuration. HalfCursor comes from
        /// InitializeSlider.
        /// </summary>
        public static class Slider
        {
            public static int Accelerator
            {
                get { return 2; }
            }

            public static int HalfCursor
            {
                get { return StyleSheet._sliderHalfCursor; }
            }
        }

		#region private fields

		#region UserSettings | bounds

        /// <summary>
        /// Its Y is the header height, not the header's bottom edge. See InitializeUserSettings.
        /// </summary>
        private static Rectangle _userSettings_bounds;
        private static Rectangle _userSettings_childrenBounds;

		#endregion

		#region DevicesListView | bounds

		private static Rectangle _devicesListView_bounds;

		#endregion

		#region Footer

		private static string _footer_background;
        private static Size _footer_size;
        private static Rectangle _footer_separatorBounds;
        private static string _footer_separatorImage;

		#endregion

		#region Desktop | arrows | next

        private static string _desktop_arrows_next_enabled;
        private static string _desktop_arrows_next_disabled;
        private static Point  _desktop_arrows_next_location;

		#endregion

		#region Desktop | arrows | previous

        private static string _desktop_arrows_previous_enabled;
        private static string _desktop_arrows_previous_disabled;
        private static Point _desktop_arrows_previous_location;

		#endregion

		#region  Desktop | middle

        private static Rectangle _desktop_middleBounds;
        private static Rectangle _desktop_middleBoundsWithoutNavigationArrows;

		#endregion

		#region Desktop Config

		/// <summary>
		/// Written only by Initialize. Every Initialize* step switches on it.
		/// </summary>
		private static ConfigurationType config;

        /// <summary>
        /// Screen position of the footer's top-left corner.
        /// </summary>
        private static Point _footerLocation;

		#endregion

		#region Slider

        private static int _sliderHalfCursor;

		#endregion

		#region Padding

        /// <summary>
        /// General padding from InitializePadding, separate from the header padding.
        /// </summary>
        private static PaddingObject _padding;

		#endregion

		#endregion

        #region public fields

        public static ConfigurationType Config { get { return config; } }
        public static PaddingObject Padding { get { return _padding; } }

        #endregion

        /// <summary>
        /// Maps the user's orientation and resolution to a configuration. Portrait with the Eight
        /// resolution matches no branch, so config keeps whatever it held before and the following
        /// steps use that.
        /// </summary>
        public static void Initialize()
        {
            if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five)
            {
                config = ConfigurationType.FiveLandscape;
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five)
            {
                config = ConfigurationType.FivePortrait;
            }
            else if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape && KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight)
            {
                config = ConfigurationType.EightLandscape;
            }

            // Order matters. Footer comes before DateTimeBar and Header because both read
            // Footer.Size. DateTimeBar comes before Header, which is placed under the bar.
            // Padding, Header and Footer come before Arrow, Arrow before MiddleBounds, and
            // MiddleBounds before UserSettings and DevicesListView.
            InitializePadding();
            InitializeFooter();
            InitializeDateTimeBar();
            InitializeHeader();
            InitializeArrow();
            InitializeMiddleBounds();
            InitializeUserSettings();
            InitializeDevicesListView();
            InitializeSlider();
        }

        /// <summary>
        /// All three configurations give 4 pixels on each side. An unmatched config leaves _padding
        /// null, and InitializeArrow then dereferences it in the five-landscape case.
        /// </summary>
        public static void InitializePadding()
        {
            switch (config)
            {
                case ConfigurationType.FiveLandscape:
                    _padding = new PaddingObject(4);
                    break;

                case ConfigurationType.FivePortrait:
                    _padding = new PaddingObject(4);
                    break;

                case ConfigurationType.EightLandscape:
                    _padding = new PaddingObject(4);
                    break;
            }
        }

        /// <summary>
        /// Sizes the footer from rightBar.png and places it. In five-landscape it is flush with the
        /// right edge at the top, for example width 800 and footer width 80 give x 720. In the
        /// other two it is flush with the bottom, for example height 480 and footer height 60 give
        /// y 420.
        /// </summary>
        public static void InitializeFooter()
        {
            // Stays empty when config matches no case, and nothing then reads it.
            Size separatorImageSize = System.Drawing.Size.Empty; // default

            switch (config)
            {
                case ConfigurationType.FiveLandscape:
                    _footer_background = KeyTouchApplication.SkinsDirectory + "rightBar.png";
                    _footer_size = ResourceManager.GetAlphaImageSize(_footer_background);

                    _footer_separatorImage = KeyTouchApplication.SkinsDirectory + "tabSeparator.png";
                    separatorImageSize = ResourceManager.GetAlphaImageSize(_footer_separatorImage);

                    _footerLocation = new Point(KeyTouchApplication.UserSettings.CurrentWidth - _footer_size.Width, 0); 

                    // Centres the separator across the footer's width: footer 80 wide and
                    // separator 40 wide give x = (80 - 40) / 2 = 20.
                    _footer_separatorBounds = new Rectangle(
                        (_footer_size.Width - separatorImageSize.Width) / 2, 
                        0,
                        separatorImageSize.Width,
                        separatorImageSize.Height
                    );
                    break;

                case ConfigurationType.FivePortrait:
                    _footer_background = KeyTouchApplication.SkinsDirectory + "rightBar.png";
                    _footer_size = ResourceManager.GetAlphaImageSize(_footer_background);

                    _footer_separatorImage = KeyTouchApplication.SkinsDirectory + "tabSeparator.png";
                    separatorImageSize = ResourceManager.GetAlphaImageSize(_footer_separatorImage);

                    _footerLocation = new Point(0, KeyTouchApplication.UserSettings.CurrentHeight - _footer_size.Height);

                    // Centres the separator along the footer's height. Integer division drops a
                    // half pixel, so footer 61 and separator 20 give y = 20.
                    _footer_separatorBounds = new Rectangle(
                        0,
                        (_footer_size.Height - separatorImageSize.Height) / 2,
                        separatorImageSize.Width,
                        separatorImageSize.Height
                    );
                    break;

                case ConfigurationType.EightLandscape:
                    _footer_background = KeyTouchApplication.SkinsDirectory + "rightBar.png";
                    _footer_size = ResourceManager.GetAlphaImageSize(_footer_background);

                    _footer_separatorImage = KeyTouchApplication.SkinsDirectory + "tabSeparator.png";
                    separatorImageSize = ResourceManager.GetAlphaImageSize(_footer_separatorImage);

                    _footerLocation = new Point(0, KeyTouchApplication.UserSettings.CurrentHeight - _footer_size.Height);

                    _footer_separatorBounds = new Rectangle(
                        0,
                        (_footer_size.Height - separatorImageSize.Height) / 2,
                        separatorImageSize.Width,
                        separatorImageSize.Height
                    );
                    break;
            }
        }

        /// <summary>
        /// Always places the bar at the origin. In five-landscape it keeps the image height and
        /// takes the screen width minus the footer width, so the footer must be sized first. In
        /// five-portrait it keeps the image's own size. In eight-landscape the background becomes
        /// defaultImage.png and the size stays empty, so the bar is 0 by 0 and the header starts at
        /// y 0.
        /// </summary>
        public static void InitializeDateTimeBar()
        {
            string dateTimeBar_background = KeyTouchApplication.SkinsDirectory + "dateTimeBar.png";
            Size dateTimeBarSize = Size.Empty;

            switch (config)
            {
                case ConfigurationType.FiveLandscape:
                    dateTimeBarSize = ResourceManager.GetAlphaImageSize(dateTimeBar_background);

                    dateTimeBarSize.Width = KeyTouchApplication.UserSettings.CurrentWidth - _footer_size.Width;
                    dateTimeBarSize.Height = dateTimeBarSize.Height;
                    break;

                case ConfigurationType.FivePortrait:	
                    dateTimeBarSize = ResourceManager.GetAlphaImageSize(dateTimeBar_background);
		
                    dateTimeBarSize.Height = dateTimeBarSize.Height;
                    break;

                case ConfigurationType.EightLandscape:
                    dateTimeBar_background = KeyTouchApplication.SkinsDirectory + "defaultImage.png";
                    break;
            }

            Rectangle dateTimeBar_bounds = new Rectangle(0, 0, dateTimeBarSize.Width, dateTimeBarSize.Height);

            StyleSheet.DateTimeBar.initialize(
                dateTimeBar_background,
                dateTimeBar_bounds
            );
        }

        /// <summary>
        /// Puts the header directly under the date/time bar, at the bar's X and bottom edge: a bar
        /// 30 high places the header at y 30. The header uses topBar.png's size. Only
        /// five-landscape narrows its width, to leave room for the right-hand footer.
        /// </summary>
        public static void InitializeHeader()
        {
            string header_background = KeyTouchApplication.SkinsDirectory + "topBar.png";
            Size headerSize = ResourceManager.GetAlphaImageSize(header_background);
			Point headerLocation;
			Rectangle dateTimeBarBounds = StyleSheet.DateTimeBar.Bounds;
			headerLocation = new Point(dateTimeBarBounds.X, StyleSheet.DateTimeBar.Bounds.Y + StyleSheet.DateTimeBar.Bounds.Height);

            switch (config)
            {
                case ConfigurationType.FiveLandscape:
                    headerSize.Width = KeyTouchApplication.UserSettings.CurrentWidth - StyleSheet.Footer.Size.Width;
                    break;

                case ConfigurationType.FivePortrait:
                    break;

                case ConfigurationType.EightLandscape:
                    break;
            }
			
            StyleSheet.Header.Initialize(header_background, new Rectangle(headerLocation.X, headerLocation.Y, headerSize.Width, headerSize.Height));
        }

        /// <summary>
        /// Chooses arrow icon paths for the configuration and places the arrows. The five-landscape
        /// branch reads _padding, Footer.Size and DateTimeBar.Bounds, and the other branches read
        /// Header.Bounds and Footer.Location. All of these must already be set.
        /// </summary>
        public static void InitializeArrow()
        {
            Size arrows_next_enabled_size = Size.Empty;
            Size arrows_previous_enabled_size = Size.Empty;

            switch (config)
            {
                case ConfigurationType.FiveLandscape:
                    _desktop_arrows_next_enabled = KeyTouchApplication.IconsDirectory + "desktop.5.right.enabled.png";
                    _desktop_arrows_next_disabled = KeyTouchApplication.IconsDirectory + "desktop.5.right.disabled.png";

                    _desktop_arrows_previous_enabled = KeyTouchApplication.IconsDirectory + "desktop.5.left.enabled.png";
                    _desktop_arrows_previous_disabled = KeyTouchApplication.IconsDirectory + "desktop.5.left.disabled.png";

                    arrows_next_enabled_size = ResourceManager.GetAlphaImageSize(_desktop_arrows_next_enabled);
                    arrows_previous_enabled_size = ResourceManager.GetAlphaImageSize(_desktop_arrows_previous_enabled);

					// The same 33-pixel inset is subtracted from the bottom edge for both arrows
					// and from the footer side for the next arrow.
					int padding = 33;

                    // Worked example with left padding 4, screen height 480, arrow height 50 and
                    // bar height 30: x = 4 + 33 = 37 and y = 480 - 50 - 33 + 30 = 427.
                    _desktop_arrows_previous_location = new Point(
                        _padding.Left + padding,
						KeyTouchApplication.UserSettings.CurrentHeight - arrows_previous_enabled_size.Height - padding + StyleSheet.DateTimeBar.Bounds.Height
                    );

                    _desktop_arrows_next_location = new Point(
                        KeyTouchApplication.UserSettings.CurrentWidth - arrows_next_enabled_size.Width - StyleSheet.Footer.Size.Width - padding,
						KeyTouchApplication.UserSettings.CurrentHeight - arrows_next_enabled_size.Height - padding + StyleSheet.DateTimeBar.Bounds.Height
                    );

                    break;

                case ConfigurationType.FivePortrait:
                    _desktop_arrows_next_enabled = KeyTouchApplication.IconsDirectory + "desktop.5.down.enabled.png";
                    _desktop_arrows_next_disabled = KeyTouchApplication.IconsDirectory + "desktop.5.down.disabled.png";

                    _desktop_arrows_previous_enabled = KeyTouchApplication.IconsDirectory + "desktop.5.up.enabled.png";
                    _desktop_arrows_previous_disabled = KeyTouchApplication.IconsDirectory + "desktop.5.up.disabled.png";

                    arrows_next_enabled_size = ResourceManager.GetAlphaImageSize(_desktop_arrows_next_enabled);
                    arrows_previous_enabled_size = ResourceManager.GetAlphaImageSize(_desktop_arrows_previous_enabled);

                    // Previous sits at the left edge just below the header. Next's y is the
                    // footer's top minus the previous-arrow image height.
                    _desktop_arrows_previous_location = new Point(0, StyleSheet.Header.Bounds.Y + StyleSheet.Header.Bounds.Height);
                    _desktop_arrows_next_location = new Point(0, StyleSheet.Footer.Location.Y - arrows_previous_enabled_size.Height);

                    break;

                case ConfigurationType.EightLandscape:
                    _desktop_arrows_next_enabled = KeyTouchApplication.IconsDirectory + "desktop.8.right.enabled.png";
                    _desktop_arrows_next_disabled = KeyTouchApplication.IconsDirectory + "desktop.8.right.disabled.png";

                    _desktop_arrows_previous_enabled = KeyTouchApplication.IconsDirectory + "desktop.8.left.enabled.png";
                    _desktop_arrows_previous_disabled = KeyTouchApplication.IconsDirectory + "desktop.8.left.disabled.png";

                    arrows_next_enabled_size = ResourceManager.GetAlphaImageSize(_desktop_arrows_next_enabled);
                    arrows_previous_enabled_size = ResourceManager.GetAlphaImageSize(_desktop_arrows_previous_enabled);

                    // Both arrows share the header's bottom edge as their y. Previous touches the
                    // left edge, and next is flush with the right edge: width 800 and arrow width
                    // 40 give x 760.
                    _desktop_arrows_previous_location = new Point(0, StyleSheet.Header.Bounds.Y + StyleSheet.Header.Bounds.Height);
                    _desktop_arrows_next_location = new Point(
                            KeyTouchApplication.UserSettings.CurrentWidth - arrows_next_enabled_size.Width,
                            StyleSheet.Header.Bounds.Y + StyleSheet.Header.Bounds.Height
                    );
                    break;
            }
        }

        /// <summary>
        /// Works out the content area and its arrow-free variant. In five-landscape the two are
        /// identical. In five-portrait MiddleBounds runs from the bottom of the previous arrow to
        /// the top of the next arrow, while the variant runs from the header bottom to the footer
        /// top. In eight-landscape the variant is narrowed by both arrow widths.
        /// </summary>
        public static void InitializeMiddleBounds()
        {
            int middleBoundsX = 0;
            int middleBoundsY = 0;
            int middleBoundsWidth = 0;
            int middleBoundsHeight = 0;

            int middleBoundsWithoutNavigationArrowsX = 0;
            int middleBoundsWithoutNavigationArrowsY = 0;
            int middleBoundsWithoutNavigationArrowsWidth = 0;
            int middleBoundsWithoutNavigationArrowsHeight = 0;

            // Reads the arrow paths set by InitializeArrow, so this step must come after it.
            // Before that the paths are null.
            Size arrows_next_enabled_size = ResourceManager.GetAlphaImageSize(StyleSheet.Desktop.Arrows.Next.Enabled);
            Size arrows_previous_enabled_size = ResourceManager.GetAlphaImageSize(StyleSheet.Desktop.Arrows.Previous.Enabled);

            switch (config)
            {
                case ConfigurationType.FiveLandscape:
                    middleBoundsX = 0;
                    middleBoundsY = StyleSheet.Header.Bounds.Y + StyleSheet.Header.Bounds.Height;

                    middleBoundsWidth = KeyTouchApplication.UserSettings.CurrentWidth - StyleSheet.Footer.Size.Width ;
                    // Subtracts only the header height, not its Y offset, so the height does not
                    // account for the date/time bar above the header.
                    middleBoundsHeight = KeyTouchApplication.UserSettings.CurrentHeight - StyleSheet.Header.Bounds.Height;

                    middleBoundsWithoutNavigationArrowsX = middleBoundsX;
                    middleBoundsWithoutNavigationArrowsY = middleBoundsY;
                    middleBoundsWithoutNavigationArrowsWidth = middleBoundsWidth;
                    middleBoundsWithoutNavigationArrowsHeight = middleBoundsHeight;

                    break;

                case ConfigurationType.FivePortrait:
                    middleBoundsX = 0;
                    middleBoundsY = StyleSheet.Desktop.Arrows.Previous.Location.Y + arrows_previous_enabled_size.Height;

                    middleBoundsWidth = KeyTouchApplication.UserSettings.CurrentWidth;
                    middleBoundsHeight = StyleSheet.Desktop.Arrows.Next.Location.Y - middleBoundsY;

                    middleBoundsWithoutNavigationArrowsX = 0;
                    middleBoundsWithoutNavigationArrowsY = StyleSheet.Header.Bounds.Y + StyleSheet.Header.Bounds.Height;

                    middleBoundsWithoutNavigationArrowsWidth = KeyTouchApplication.UserSettings.CurrentWidth;
                    middleBoundsWithoutNavigationArrowsHeight = StyleSheet.Footer.Location.Y - middleBoundsWithoutNavigationArrowsY;
                    break;

                case ConfigurationType.EightLandscape:
                    middleBoundsX = 0;
                    middleBoundsY = StyleSheet.Header.Bounds.Y + StyleSheet.Header.Bounds.Height;
                    middleBoundsWidth = KeyTouchApplication.UserSettings.CurrentWidth;
                    middleBoundsHeight = KeyTouchApplication.UserSettings.CurrentHeight - StyleSheet.Footer.Size.Height - StyleSheet.Header.Bounds.Height;

                    // Starts after the previous arrow and narrows by both arrows: width 800 with
                    // arrows 40 wide gives x 40 and width 720.
                    middleBoundsWithoutNavigationArrowsX = arrows_previous_enabled_size.Width;
                    middleBoundsWithoutNavigationArrowsY = middleBoundsY;
                    middleBoundsWithoutNavigationArrowsWidth = middleBoundsWidth - arrows_previous_enabled_size.Width - arrows_next_enabled_size.Width;
                    middleBoundsWithoutNavigationArrowsHeight = middleBoundsHeight;
                    break;
            }

            _desktop_middleBounds = new Rectangle(middleBoundsX, middleBoundsY, middleBoundsWidth, middleBoundsHeight);
            _desktop_middleBoundsWithoutNavigationArrows = new Rectangle(middleBoundsWithoutNavigationArrowsX, middleBoundsWithoutNavigationArrowsY, middleBoundsWithoutNavigationArrowsWidth, middleBoundsWithoutNavigationArrowsHeight);
        }

        /// <summary>
        /// The outer bounds take X, width and height from MiddleBounds, with Y set to the header
        /// height. The children rectangle is at the origin, relative to the settings panel, and its
        /// height is the screen height minus the header height, also minus the footer height
        /// outside five-landscape.
        /// </summary>
        public static void InitializeUserSettings()
        {
            _userSettings_bounds = new Rectangle(
                StyleSheet.Desktop.MiddleBounds.X,
                StyleSheet.Header.Bounds.Height,
                StyleSheet.Desktop.MiddleBounds.Width,
                StyleSheet.Desktop.MiddleBounds.Height
            );

            switch (config)
            {
                case ConfigurationType.FiveLandscape:
                        _userSettings_childrenBounds = new Rectangle(0, 0, _userSettings_bounds.Width, KeyTouchApplication.UserSettings.CurrentHeight - StyleSheet.Header.Bounds.Height);
                    break;

                case ConfigurationType.FivePortrait:
                        _userSettings_childrenBounds = new Rectangle(0, 0, _userSettings_bounds.Width, KeyTouchApplication.UserSettings.CurrentHeight - StyleSheet.Header.Bounds.Height - StyleSheet.Footer.Size.Height);
                        // In five-portrait only, the outer height is trimmed to match the
                        // children's height, so the panel stops above the footer.
                        _userSettings_bounds.Height = _userSettings_childrenBounds.Height;
                    break;

                case ConfigurationType.EightLandscape:
                    _userSettings_childrenBounds = new Rectangle(0, 0, _userSettings_bounds.Width, KeyTouchApplication.UserSettings.CurrentHeight - StyleSheet.Header.Bounds.Height - StyleSheet.Footer.Size.Height);
                    break;
            }
        }

        /// <summary>
        /// Places the list at the origin of its container and sizes it from the content area for
        /// the configuration.
        /// </summary>
        public static void InitializeDevicesListView()
        {
            switch (config)
            {
                case ConfigurationType.FiveLandscape:
                    _devicesListView_bounds = new Rectangle(
                        0,
                        0,
                        StyleSheet.Desktop.MiddleBoundsWithoutNavigationArrows.Width,
						StyleSheet.Desktop.MiddleBoundsWithoutNavigationArrows.Height - StyleSheet.Header.Bounds.Y
                     );
                    break;

                case ConfigurationType.FivePortrait:
                    _devicesListView_bounds = new Rectangle(
                        0,
                        0,
                        StyleSheet.Desktop.MiddleBounds.Width,
                        StyleSheet.Desktop.MiddleBounds.Height
                    );
                    break;

                case ConfigurationType.EightLandscape:
                    _devicesListView_bounds = new Rectangle(
                        0,
                        0,
                        StyleSheet.Desktop.MiddleBoundsWithoutNavigationArrows.Width,
                        StyleSheet.Desktop.MiddleBoundsWithoutNavigationArrows.Height
                    );
                    break;
            }
        }

        /// <summary>
        /// Halves the cursor image along one dimension: width in both landscape configurations and
        /// height in portrait. For a 21 by 30 cursor that gives 10 in landscape (integer division)
        /// and 15 in portrait. An unmatched config leaves the previous value.
        /// </summary>
        public static void InitializeSlider()
        {
            string img = KeyTouchApplication.SkinsDirectory + "barGraphCursor.png";

            Size barGraphCursorSize = ResourceManager.GetAlphaImageSize(img);
            switch (config)
            {
                case ConfigurationType.FiveLandscape:
                    _sliderHalfCursor = barGraphCursorSize.Width / 2;
                    break;

                case ConfigurationType.FivePortrait:
                    _sliderHalfCursor = barGraphCursorSize.Height / 2;
                    break;

                case ConfigurationType.EightLandscape:
                    _sliderHalfCursor = barGraphCursorSize.Width / 2;
                    break;
            }
        }
    }
}
