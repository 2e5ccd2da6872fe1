namespace Braroren.KeyTouch
{
    /// <summary>
    /// Checks the user password (stored as a salted hash in UserSettings.UserPassword)
    /// and the menus protected by it.
    /// </summary>
    public static class SecurityService
    {
        /// <summary>
        /// Tells whether a user password has been created.
        /// </summary>
        public static bool IsUserPasswordCreated()
        {
            return KeyTouchApplication.UserSettings != null
                && !string.IsNullOrEmpty(KeyTouchApplication.UserSettings.UserPassword);
        }

        /// <summary>
        /// Tells whether the given password opens the protected menus.
        /// Without a user password, every menu is open.
        /// </summary>
        public static bool IsUserAuthorized(string password)
        {
            if (!IsUserPasswordCreated())
                return true;

            return password != null && MD5Cryptage.VerifySaltedHash(password, KeyTouchApplication.UserSettings.UserPassword);
        }

        /// <summary>
        /// Tells whether the given password opens the service screens.
        /// A user password must exist and be given.
        /// </summary>
        public static bool IsAdmin(string password)
        {
            return IsUserPasswordCreated() && IsUserAuthorized(password);
        }

        /// <summary>
        /// Tells whether the given menu is protected by the user password.
        /// </summary>
        public static bool IsSecure(MenuSecure menu)
        {
            if (!IsUserPasswordCreated())
                return false;

            switch (menu)
            {
                case MenuSecure.DISPLAY:
                    return KeyTouchApplication.UserSettings.DisplayParamSecurityValue;

                case MenuSecure.ADVANCED:
                    return KeyTouchApplication.UserSettings.ParamSecurityValue;

                case MenuSecure.SHUTDOWN:
                    return KeyTouchApplication.UserSettings.ShutdownSecurityValue;
            }
            return false;
        }
    }
}
