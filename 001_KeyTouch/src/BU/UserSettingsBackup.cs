/*
 * Provides default copies of the user settings, Tebis catalog and translation data embedded in the
 * assembly, plus a binary settings block kept inline as base64 text. Every property reads or
 * decodes its data again on each access, and nothing is cached. Resource names are built by
 * joining the namespace root and the file name with a dot.
 */
using System;
using System.IO;
using System.Reflection;

namespace Braroren.KeyTouch.BU
{
    public static class UserSettingsBackup
    {
        static string _tebisCatalog = "TebisCatalog.xml";
        static string _userSettings = "UserSettings.xml";
        static string _userSettingsBin = "djAwMUQAAQABAAACRU4FBRMBAAAwAAAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMBRQYWdlIDEgICAgICAgICAgICAgIBQxICAgICAgICAgICAgICAgICAgIBRQYWdlIDIgICAgICAgICAgICAgIBQyICAgICAgICAgICAgICAgICAgIBRQYWdlIDMgICAgICAgICAgICAgIBQzICAgICAgICAgICAgICAgICAgIBRQYWdlIDQgICAgICAgICAgICAgIBQ0ICAgICAgICAgICAgICAgICAgIBRQYWdlIDUgICAgICAgICAgICAgIBQ1ICAgICAgICAgICAgICAgICAgIAA=";
        static string _language = "Translation.xml";

        static string _resourcesRoot = "Braroren.KeyTouch.Resources";

        /// <summary>
        /// Renvoi le texte contenu dans un fichier ressource
        /// </summary>
        /// <param name="resourceName">nom du fichier ressource</param>
        /// <returns>le texte contenu dans le fichier ressource</returns>
        static string GetFileContentFromResources(string resourceName)
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            // Builds a name such as "Braroren.KeyTouch.Resources.UserSettings.xml" from the root
            // and the file name.
            Stream myStream = myAssembly.GetManifestResourceStream(_resourcesRoot + "." + resourceName);
            string fileContent;
            // The whole stream is read to the end before being closed.
            using (StreamReader myStreamReader = new StreamReader(myStream))
            {
                fileContent = myStreamReader.ReadToEnd();
            }
            myStream.Close();

            return fileContent;
        }

        public static string Language
        {
            get
            {
                return GetFileContentFromResources(_language);
            }
        }

        public static string TebisCatalog
        {
            get
            {
                return GetFileContentFromResources(_tebisCatalog);
            }
        }
        public static string UserSettings
        {
            get
            {
                return GetFileContentFromResources(_userSettings);
            }
        }

        public static byte[] UserSettingsBin
        {
            get
            {
                // The base64 text is decoded on every access, so each caller gets a new array.
                return Convert.FromBase64String(_userSettingsBin);
            }
        }
    }
}
