namespace Braroren.KeyTouch
{
    /// <summary>
    /// Delegate without parameter nor result (used by 001 and by the ETS plug-in 002).
    /// </summary>
    public delegate void Action();

    /// <summary>
    /// Mode of the application (KeyTouchApplication.ApplicationMode).
    /// Normal, KeyTouch and Use are older names of Runtime.
    /// </summary>
    public enum ApplicationMode
    {
        Initialization = 0,
        Runtime = 1,
        Normal = Runtime,
        KeyTouch = Runtime,
        Use = Runtime,
        Configuration = 2,
        Sleep = 3
    }

    /// <summary>
    /// Size of the panel. Value read from the catalog "layout@resolution" and
    /// from UserSettings "currentResolution": 0 = 5 inch, 1 = 8 inch.
    /// All the other names are older names of the 5 inch panel.
    /// </summary>
    public enum ApplicationResolution
    {
        Five = 0,
        Four = Five,
        Seven = Five,
        SevenPointFive = Five,
        Ten = Five,
        R10 = Five,
        Zero = Five,
        g07inch = Five,
        Resolution5 = Five,
        Eight = 1,
        Resolution8 = Eight
    }

    /// <summary>
    /// Orientation of the panel. Value read from the catalog "layout@orientation" and
    /// from UserSettings "currentOrientation": 0 = Landscape, 1 = Portrait.
    /// </summary>
    public enum ApplicationOrientation
    {
        Landscape = 0,
        Horizontal = Landscape,
        Lanscape = Landscape,
        Portrait = 1
    }

    /// <summary>
    /// Screen configuration (resolution + orientation) chosen by the StyleSheet.
    /// </summary>
    public enum ConfigurationType
    {
        FiveLandscape = 0,
        Zero = FiveLandscape,
        FivePortrait = 1,
        EightLandscape = 2
    }

    /// <summary>
    /// Origin of an initialization of the application.
    /// </summary>
    public enum InitializationMode
    {
        AppStart = 0,
        FromUSB = 1,
        FromCOM = 2,
        FromTableStatus = 3
    }

    /// <summary>
    /// Error met during the initialization of the application.
    /// </summary>
    public enum InitErrorCode
    {
        None = 0,
        CatalogError,
        CatalogArchiveError,
        DeviceError,
        DeviceErrorBin,
        DeviceErrorArchBin,
        InitBackUpContextError,
        InitBackUpContextFactoryError,
        InitRestoreBackupConf,
        HgNotFoundError
    }

    /// <summary>
    /// Display format of the date.
    /// </summary>
    public enum DateFormat
    {
        French = 0,
        English = 1,
        DDMMYY = 2
    }

    /// <summary>
    /// Display format of the time.
    /// </summary>
    public enum TimeFormat
    {
        H24 = 0,
        H12 = 1
    }

    /// <summary>
    /// Unit of the displayed temperature (parsed by name).
    /// </summary>
    public enum TempUnit
    {
        C = 0,
        F = 1
    }

    /// <summary>
    /// What the screen saver shows.
    /// </summary>
    public enum ScreenSaverMode
    {
        Black = 0,
        DateTime = 1,
        Image = 2
    }

    /// <summary>
    /// Menus that can be protected by the user password.
    /// </summary>
    public enum MenuSecure
    {
        DISPLAY = 0,
        ADVANCED = 1,
        SHUTDOWN = 2
    }
}
