/*
 * Loads the key and text table for one language from Translation.xml in the setup directory and
 * returns translated strings. It also applies that language's culture to the user settings and the
 * application. Setting Language re-reads the file through Initialize and then raises
 * LanguageChanged, so subscribers such as labels can fetch their text again. GetText falls back to
 * the key itself, and when no table is loaded it switches to EN. Static and instance helpers list
 * the file's languages and map culture names to language codes; ConvertionHelper holds separate
 * numeric conversions.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Cette classe gère la traduction des noms de composants et d'interface.
    /// </summary>
    public class TranslationManager
    {

        /// <summary>
        /// Map from culture name to language code, shared by all instances and built on first use.
        /// </summary>
        private static Dictionary<string, string> _cultureInfoToLang;

        /// <summary>
        /// Map from key to translated text for the current language; it is emptied at the start of
        /// each Initialize.
        /// </summary>
        private Dictionary<string, string> _translations;
        private string _language;
        private int _langIndex;
        private string _icon;
        /// <summary>
        /// Caches the version of the last translation file readed.
        /// </summary>
        string _translationFileVersion;

        /// <summary>
        /// Declare un evenement.
        /// </summary>
        public event EventHandler LanguageChanged;

        public static Dictionary<string, string> CultureInfoToLang
        {
            get
            {
                // Built once. If the file is missing, the first call returns null; the empty map
                // is already stored, so later calls return it empty. A repeated CultureInfo
                // attribute makes Add throw.
                if (_cultureInfoToLang == null)
                {
                    _cultureInfoToLang = new Dictionary<string, string>();
                    if (!File.Exists(KeyTouchApplication.SetupFilesDirectory + TranslationFileNameStatic))
                        return null;

                    using (XmlTextReader _reader = new XmlTextReader(KeyTouchApplication.SetupFilesDirectory + TranslationFileNameStatic))
                    {
                        _reader.XmlResolver = null;
                        while (_reader.Read())
                        {
                            if (_reader.NodeType == XmlNodeType.Element && _reader.Name == "Language")
                            {
                                _cultureInfoToLang.Add(_reader.GetAttribute("CultureInfo"), _reader.GetAttribute("Lang"));
                            }
                        }
                    }
                }
                return _cultureInfoToLang;
            }
        }

        /// <summary>
        /// Accè à la langue.
        /// </summary>
        public string Language
        {
            get { return _language; }

            set
            {
                // Reloads before raising LanguageChanged so that handlers read the new table;
                // assigning the same code does nothing.
                if (value != _language)
                {
                    _language = value;
                    Initialize();
                    OnLanguageChanged();
                }
            }
        }

        /// <summary>
        /// Icone correspondant à la langue du gestionnaire.
        /// </summary>
        public string Icon
        {
            get { return _icon; }
        }

        /// <summary>
        /// Indexe du gestionnaire.
        /// </summary>
		public int LangIndex
        {
            get { return _langIndex; }
        }

        /// <summary>
        /// Nom du fichier de traduction.
        /// </summary>
        public string TranslationFileName
        {
            get
            {
                return "Translation.xml";
            }
        }

        public static string  TranslationFileNameStatic
        {
            get
            {
                return "Translation.xml";
            }
        }
        public string TranslationFileVersion
        {
            get
            {
                return _translationFileVersion;
            }
        }

        public string KtouchCultureInfo { get; private set; }

        public TranslationManager(bool isLoadedByPlugin)
        {
            // An instance loaded by a plugin loads nothing here; its first GetText finds no table
            // and sets Language to EN, which loads it.
            if (!isLoadedByPlugin)
            {
                _translations = new Dictionary<string, string>();

                Initialize();
            }
        }

        /// <summary>
        /// Initialisation du gestionnaire de traduction.
        /// </summary>
        private bool Initialize()
        {
            

            try
            {


                // Keeps a language that is already chosen; only the first load reads it from the
                // user settings.
                _translations = _translations ?? new Dictionary<string, string>();
                _language = _language ?? KeyTouchApplication.UserSettings.Language;
                _langIndex = 0;
                _translations.Clear();


                // With no file, the culture falls back to en-US, the table stays empty and false
                // is returned.
                if (!File.Exists(KeyTouchApplication.SetupFilesDirectory + TranslationFileName))
                {
                    this.KtouchCultureInfo = "en-US";
                    try
                    {
                        KeyTouchApplication.UserSettings.BSP_Language = CultureInfo.GetCultureInfo(this.KtouchCultureInfo);
                    }
                    catch (Exception)
                    {
                        
                    }
                    return false;
                }

                // Recherche de l'indexe correspondant à la langue à charger .
                using (XmlTextReader _reader = new XmlTextReader(KeyTouchApplication.SetupFilesDirectory + TranslationFileName))
                {
                    _reader.XmlResolver = null;
                    // Reads the whole file: the Languages element supplies the version, and the
                    // first Language element whose Lang matches supplies the icon, the culture and
                    // every Item up to its end tag, after which scanning stops.
                    while (_reader.Read())
                    {
                        if (_reader.NodeType == XmlNodeType.Element && _reader.Name == "Languages")
                        {
                            _translationFileVersion = _reader.GetAttribute("version");
                        }
                        else if (_reader.NodeType == XmlNodeType.Element && _reader.Name == "Language" && _reader.GetAttribute("Lang") == _language)
                        {
                            string lang = _reader.GetAttribute("Lang");
                            if (lang == _language)
                            {
                                _icon = _reader.GetAttribute("Icon");
                                this.KtouchCultureInfo = _reader.GetAttribute("CultureInfo");
                                while (_reader.Read())
                                {
                                    if (_reader.NodeType == XmlNodeType.Element && _reader.Name == "Item")
                                    {
                                        // A repeated Key makes Add throw; the outer catch then
                                        // clears the table and returns false.
                                        _translations.Add(_reader.GetAttribute("Key"), _reader.GetAttribute("Value"));
                                    }
                                    else if (_reader.NodeType == XmlNodeType.EndElement && _reader.Name == "Language")
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                            else
                                _langIndex++;
                        }
                    }

                    _reader.Close();
                }

                // When no Language element matched, KtouchCultureInfo keeps its previous value; a
                // missing or unknown culture name is only logged.
                CultureInfo ci;
                try
                {
                    ci = CultureInfo.GetCultureInfo(this.KtouchCultureInfo);
                    KeyTouchApplication.UserSettings.BSP_Language = ci;
                    KeyTouchApplication.CurrentCulture = ci;
                }
                catch (Exception ex)
                {
                    KeyTouchApplication.Log("Erreur de traduction");
                    KeyTouchApplication.Log(ex.StackTrace);
                }

                return true;
            }
            catch (Exception ex)
            {
                KeyTouchApplication.Log("Exception in TranslationManager.Initialize", ex);
                _translations.Clear();
                return false;
            }
        }

        /// <summary>
        /// Déclenche l'evenement.
        /// </summary>
        private void OnLanguageChanged()
        {
            if (LanguageChanged != null)
                LanguageChanged(this, new EventArgs());
        }

        /// <summary>
        /// Renvoi le texte correspondant à la clé saisie.
        /// </summary>
        /// <param name="key">clé de recherche</param>
        /// <returns>texte correspondant</returns>
        public string GetText(string key)
        {
            // A missing or empty table switches to EN, which reloads if the language was
            // different, and this call still returns the key untranslated.
            if (_translations == null || _translations.Count == 0)
            {
                Language = "EN";
                return key;
            }

            // Unknown keys come back unchanged, so callers always receive a string they can
            // display.
            string text = (_translations.ContainsKey(key)) ? _translations[key] : key;
            return text;
        }

        /// <summary>
        /// Renvoi la liste des langues disponibles.
        /// </summary>
        /// <returns>Liste des langues</returns>
        public Dictionary<string, string> GetAvailableLanguages()
        {

            // Returns null when there is no file; otherwise maps each Lang code to its Name, and a
            // repeated code makes Add throw.
            if (!File.Exists(KeyTouchApplication.SetupFilesDirectory + TranslationFileName))
                return null;

            Dictionary<string, string> availableLanguages = new Dictionary<string, string>();

            using (XmlTextReader _reader = new XmlTextReader(KeyTouchApplication.SetupFilesDirectory + TranslationFileName))
            {
                _reader.XmlResolver = null;
                while (_reader.Read())
                {
                    if (_reader.NodeType == XmlNodeType.Element && _reader.Name == "Language")
                    {
                        availableLanguages.Add(_reader.GetAttribute("Lang"), _reader.GetAttribute("Name"));
                    }
                }
            }
            return availableLanguages;
        }
        /// <summary>
        /// Counts every child node of the root in document order, including any comment nodes, and
        /// returns an empty string when the index is past the end.
        /// </summary>
        public string GetLanguageByIndex(int languageIndex)
        {
            string lang = "";
            int i = 0;

            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(KeyTouchApplication.SetupFilesDirectory + TranslationFileName);
            XmlNode root = xDoc.DocumentElement;

            foreach (XmlNode languageNode in root.ChildNodes)
            {
                if (i == languageIndex)
                {
                    lang = languageNode.Attributes["Lang"].Value;
                    break;
                }
                else
                    i++;
            }

            return lang;
        }

    }

    public static class ConvertionHelper
    {
        public static string CelsiusToFahrenheit(float celsius)
        {
            // Uses the current culture and one decimal place: 25 gives 25 × 1.8 + 32 = 77,
            // formatted as "77.0".
            return (celsius * 1.8 + 32).ToString("F1");
        }

        public static string CelsiusToFahrenheit(float celsius, IFormatProvider format)
        {
            return (celsius * 1.8 + 32).ToString("F1", format);
        }

        public static float StringToFloat(string value)
        {
            // Both comma and dot become the current culture's decimal separator, so "3,5" and
            // "3.5" both give 3.5.
            return Convert.ToSingle(value.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                .Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
        }

    }

}
