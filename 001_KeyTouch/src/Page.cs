/*
 * Holds one page's id, title and short title, and writes title changes back into the user settings
 * XML file. Setting either title to a different value calls SavePageConfiguration. That method
 * copies the settings file to a working file, edits the matching page entry there and copies the
 * result back over the original. The title getter replaces a placeholder title with translated
 * text, and the short title getter truncates to the application's maximum length.
 * PageTitleShortChanged is raised before the save, and Dispose only clears its handlers.
 */
using System;
using System.IO;
using System.Xml;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Class de type page 
    /// </summary>
    public class Page:IDisposable
    {
        #region private members
        private int _pageId;
        private string _pageTitle;
        private string _pageTitleShort;
        #endregion

        #region public members
        public Page ()
        {
        }

        /// <summary>
        /// Stores the values without saving. Only the property setters write to the file.
        /// </summary>
        public Page(int pageId, string pageTitle, string pageTitleShort)
		{
			this._pageId = pageId;
            this._pageTitle = pageTitle;
            this._pageTitleShort = pageTitleShort;
		}
        public int PageId
        {
            set
            {
                if (value != _pageId)
                {
                    _pageId = value;
                }
            }
            get
            {
                return _pageId;
            }
        }



        public string PageTitle
        {
            set
            {
                // The new value is compared with the getter's result, so for a placeholder title
                // it is compared with the translated text rather than the stored one.
                if (value != PageTitle)
                {
                    _pageTitle = value;
                    SavePageConfiguration();
                }
            }
            get
            {
                if (_pageTitle == null)
                {
                    return null;
                }
                // A title that equals the placeholder after trimming is shown as the text for
                // "UserSettings.page." plus the id, for example "UserSettings.page.3" for page 3.
                if (_pageTitle.Trim().Equals("$UserSettings.page$"))
                {
                    return KeyTouchApplication.Translation.GetText("UserSettings.page." + _pageId);
                }
                else
                {
                    return _pageTitle;
                }
            }
        }

        public string PageTitleShort
        {
            set
            {
                if (value != _pageTitleShort)
                {
                    _pageTitleShort = value;
                    if (PageTitleShortChanged != null)
                    {
                        PageTitleShortChanged(this, new EventArgs());
                    }
                    SavePageConfiguration();
                }
            }
            get
            {
                // With a maximum of 5, "Kitchen" reads as "Kitch". The full value stays stored,
                // and the full value is what gets saved.
                if (_pageTitleShort == null || _pageTitleShort.Length <= KeyTouchApplication.MaxLengthPageShortName)
                {
                    return _pageTitleShort;
                }
                return _pageTitleShort.Substring(
                    0,
                    KeyTouchApplication.MaxLengthPageShortName);
            }
        }

        /// <summary>
        /// Save the UserSettings title configuration file
        /// </summary>
        /// <returns>return true if file saved
        /// return false if it is not the case</returns>
        public bool SavePageConfiguration()
        {
            // Returns false if the settings file is missing, true after a completed save, and
            // false after logging any exception.
            try
            {
                XmlDocument dom = new XmlDocument();

                // Delete WorkingFile if exists
                File.Delete(KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsWorkingFileName);

                // check if the file exists
                if (!File.Exists(KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileName))
                {
                    return false;
                }

                // check if the file exists
                if (!File.Exists(KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileName))
                {
                    return false;
                }

                //copy the file to the Working File
                File.Copy(
                    KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileName,
                    KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsWorkingFileName);


                // All edits are made on the working copy, so the original file is replaced only
                // after the edited XML has loaded and saved.
                dom.Load(KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsWorkingFileName);

                XmlNode listNode = dom.DocumentElement;
                if (listNode != null)
                {
                    foreach (XmlNode parentNode in listNode.ChildNodes)
                    {
                        if (parentNode.Name == "PageConfiguration")
                        {
                            // Only the first PageConfiguration element is searched. Both stored
                            // titles are written, untruncated, to the first child whose pageNumber
                            // equals the id.
                            foreach (XmlNode node in parentNode.ChildNodes)
                            {
                                // get pageNumber attribut
                                if ((node.Attributes != null) && (node.Attributes["pageNumber"].Value == _pageId.ToString()))
                                {
                                    //save modification
                                    node.Attributes["pageTitle"].Value = _pageTitle;
                                    node.Attributes["shortTitle"].Value = _pageTitleShort;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }

                // The edited working file is saved and then copied over the settings file,
                // overwriting it.
                dom.Save(KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsWorkingFileName);

                //copy the Working File to the file
                File.Copy(
                    KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsWorkingFileName,
                    KeyTouchApplication.SetupFilesDirectory + KeyTouchApplication.UserSettings.UserSettingsFileName,
                    true);

                return true;
            }
            catch (Exception e)
            {
                KeyTouchApplication.Log("Exception in Page.SavePageConfiguration", e);
                return false;
            }
        }
        #endregion

        #region events
        public event EventHandler PageTitleShortChanged;
        #endregion

		#region

		public void Dispose()
		{
			// Removes every subscriber, so the page no longer holds references to them.
			PageTitleShortChanged = null;
		}

		#endregion
	}
}
