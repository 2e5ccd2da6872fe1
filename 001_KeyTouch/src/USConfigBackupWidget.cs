/*
 * Offers two buttons that save the device configuration to a USB drive or restore it from one.
 * Each button first checks that the USB directory exists and that the bus is available. It then
 * asks for confirmation in a Yes/No popup, or shows an alert through a shared AlertPopup when a
 * check fails. A confirmed backup runs on a worker thread that writes the group address XML,
 * replaces KeyTouch.hg with a new archive and reports success, failure or a bus disconnection. A
 * confirmed restore pauses the desktop and runs the application's restore on a worker thread.
 */
using KeyboardHook;
using Braroren.KeyTouch;
using KnxLinking;
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using log4net;

namespace Braroren.KeyTouch
{
    public class USConfigBackupWidget : Widget
    {
        #region Fields

        private ButtonWidget _backupBtn;

        private ButtonWidget _restoreBtn;

        private Point _restorePoint;

        private Point _backupPoint;

        /// <summary>
        /// One alert popup reused for every failed check; AlertPopup queues further messages while
        /// one is shown.
        /// </summary>
        private AlertPopup _alertPopup;

        /// <summary>
        /// Reused confirmation, asked when a backup file already exists on the drive.
        /// </summary>
        private YesNoPopup _overwriteBackupPopup;

        #endregion Fields

        #region Constructors

        public USConfigBackupWidget()
        {
            AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;

            InitializeWidgets();
        }

        #endregion Constructors

        #region Methods

        public override void InitializeWidgets()
        {
            //SET POINT IN FUNCTION OF RESOLUTION AND ORIENTATION
            if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
            {
                _backupPoint = new Point(110, 53);
                _restorePoint = new Point(110, 142);
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Four && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
            {
                _backupPoint = new Point(36, 103);
                _restorePoint = new Point(36, 242);
            }
            else if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight && KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape)
            {
                _backupPoint = new Point(300, 105);
                _restorePoint = new Point(300, 246);
            }

            // Resolution Eight in portrait matches none of the branches above, so both buttons
            // stay at (0,0).
            _backupBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "Bt_long.png"),
                                          0,
                                          0,
                                          "UserSettings.BackupOperation",
                                          true);
            Controls.Add(_backupBtn);
            _backupBtn.RelativeLocation = _backupPoint;
            _backupBtn.Font = StyleSheet.Fonts.Arial11B;
            _backupBtn.MouseDown += BackupBtn_MouseDown;

            _restoreBtn = new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "Bt_long.png"),
                                           0,
                                           0,
                                           "UserSettings.RestoreOperation",
                                           true);
            Controls.Add(_restoreBtn);
            _restoreBtn.Font = StyleSheet.Fonts.Arial11B;
            _restoreBtn.MouseDown += RestoreBtn_MouseDown;
            _restoreBtn.RelativeLocation = _restorePoint;

            _alertPopup = new AlertPopup();


            // Built once with translated texts; BackupBtn_MouseDown reloads its title and question
            // before each display.
            this._overwriteBackupPopup = new YesNoPopup(KeyTouchApplication.Translation.GetText("UserSettings.BackupConfig.PopupTitle"), KeyTouchApplication.Translation.GetText("UserSettings.OverwriteRestoreBackupFile"));
            this._overwriteBackupPopup.Closed += this._overwriteBackupPopup_Closed;

        }
        #region popupEventHandlers

        private void BackupBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            // Checks run in order: USB directory, then bus availability, then whether KeyTouch.hg
            // is already on the drive. Without a file, a fresh confirmation popup is built; with
            // one, the shared overwrite popup is shown instead. Both lead to BackupPopup_Closed.
            if (Directory.Exists(KeyTouchApplication.UsbDirectory))
            {
                if (TranscoderKNX.theUniqueInstance.UARTBusAvailable)
                {
                    if (!File.Exists(KeyTouchApplication.UsbDirectory + "KeyTouch.hg"))
                    {
                        YesNoPopup yesNoPopup = new YesNoPopup("UserSettings.BackupConfig.PopupTitle", "UserSettings.BackupConfig.Question");
                        yesNoPopup.Closed += BackupPopup_Closed;
                        yesNoPopup.Show();
                        Refresh();
                    }
                    else
                    {
                        this._overwriteBackupPopup.QuestionText = KeyTouchApplication.Translation.GetText("UserSettings.OverwriteRestoreBackupFile");
                        this._overwriteBackupPopup.Title = KeyTouchApplication.Translation.GetText("UserSettings.BackupConfig.PopupTitle");
                        this._overwriteBackupPopup.Show();
                        Refresh();
                    }
                }
                else
                {
                    _alertPopup.Show(KeyTouchApplication.Translation.GetText("USB.Export.Error.BusDisconnected"));
                }
            }
            else
            {
                _alertPopup.Show(KeyTouchApplication.Translation.GetText("UserSettings.RestoreBackupNoUSB"));
            }
        }

        public void _overwriteBackupPopup_Closed(object sender, PopupClosedEventArgs e)
        {
            // Forwards only the result, so the overwrite question and the plain backup question
            // both end in the same backup path.
            this.BackupPopup_Closed(null, new PopupClosedEventArgs(e.Result));
        }

        private void RestoreBtn_MouseDown(object sender, CustomMouseEventArgs e)
        {
            KeyTouchApplication.Log("Debut de la restauration");

            if (Directory.Exists(KeyTouchApplication.UsbDirectory))
            {
                if (TranscoderKNX.theUniqueInstance.UARTBusAvailable)
                {
                    // Restore needs an existing KeyTouch.hg that also passes the desktop's
                    // validity check; each failed step shows its own message.
                    if (File.Exists(KeyTouchApplication.UsbDirectory + "KeyTouch.hg"))
                    {
                        if (KeyTouchApplication.Desktop.IsKeyTouchHgValid())
                        {
                            YesNoPopup yesNoPopup = new YesNoPopup("UserSettings.RestoreConfig.PopupTitle", "UserSettings.RestoreConfig.Question");
                            yesNoPopup.Closed += RestorePopup_Closed;
                            yesNoPopup.Show();
                            Refresh();
                        }
                        else
                        {
                            _alertPopup.Show(KeyTouchApplication.Translation.GetText("Integrity.HG"));
                        }
                    }
                    else
                    {
                        _alertPopup.Show(KeyTouchApplication.Translation.GetText("UserSettings.RestoreBackupNoBackup"));
                    }
                }
                else
                {
                    _alertPopup.Show(KeyTouchApplication.Translation.GetText("USB.Export.Error.BusDisconnected"));
                }

            }
            else
            {
                _alertPopup.Show(KeyTouchApplication.Translation.GetText("UserSettings.RestoreBackupNoUSB"));
            }
        }

        private void BackupPopup_Closed(object sender, PopupClosedEventArgs e)
        {
            if (e.Result == PopupResult.Yes)
            {
                // The desktop is paused before the worker starts, and the worker unpauses it once
                // the export ends, whatever the outcome.
                KeyTouchApplication.Desktop.Paused = true;

                new Thread(() =>
                {
                    KeyTouchApplication.isSavingConfig = true;
                    bool isSucces = true;

                    // The disconnect counter is sampled before and after the export. A change,
                    // together with a last reason other than Normal, means the bus dropped during
                    // the backup.
                    uint disconnectCountBefore = KeyTouchApplication.disconnectCounter;

                    //Creation xml
                    TranscoderKNX.theUniqueInstance.AI_CreateGroupAddressXmlFileForUSBExportation();
                    KeyTouchApplication.isSavingConfig = false;

                    try
                    {
                        // An existing archive is deleted before zipping so that the new backup
                        // replaces it.
                        if (File.Exists(KeyTouchApplication.UsbDirectory + "KeyTouch.hg"))
                        {
                            File.Delete(KeyTouchApplication.UsbDirectory + "KeyTouch.hg");
                        }
                        Compression.ZipFiles(KeyTouchApplication.UsbDirectory);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // Any exception from deleting or zipping marks the backup as failed; an
                        // access denial is logged under its own message.
                        isSucces = false;
                        KeyTouchApplication.Log("UnauthorizedAccessException");
                        KeyTouchApplication.isSavingConfig = false;
                    }
                    catch (Exception)
                    {
                        isSucces = false;
                        KeyTouchApplication.Log("Exception");
                        KeyTouchApplication.isSavingConfig = false;
                    }



                    uint disconnectCountAfter = KeyTouchApplication.disconnectCounter;


                    if (KeyTouchApplication.Desktop.Paused)
                    {
                        KeyTouchApplication.Desktop.Paused = false;
                    };


                    // Messages are chosen in priority order: a bus disconnection wins over a
                    // failed write, which wins over success. Each alert repaints its own area of
                    // the desktop when closed.
                    if (disconnectCountAfter != disconnectCountBefore && KeyTouchApplication.lastDisconnectionReason != TranscoderKNX.EDisconnectionCause.Normal)
                    {
                        AlertPopup alertPopup = new AlertPopup();
                        alertPopup.Closed += (b, nothing) => KeyTouchApplication.Desktop.DesktopInvalidate(alertPopup.AbsoluteBounds, false);
                        alertPopup.Show(KeyTouchApplication.Translation.GetText("USBExport.BusDisconnected"));
                        KeyTouchApplication.Desktop.DesktopInvalidate();
                    }
                    else if (!isSucces)
                    {
                        AlertPopup alertPopup = new AlertPopup();
                        alertPopup.Closed += (b, nothing) => KeyTouchApplication.Desktop.DesktopInvalidate(alertPopup.AbsoluteBounds, false);
                        alertPopup.Show(KeyTouchApplication.Translation.GetText("UserSettings.BackupConfig.Fail"));
                    }
                    else
                    {
                        AlertPopup alertPopup = new AlertPopup();
                        alertPopup.Closed += (b, nothing) => KeyTouchApplication.Desktop.DesktopInvalidate(alertPopup.AbsoluteBounds, false);
                        alertPopup.Show(KeyTouchApplication.Translation.GetText("UserSettings.BackupConfig.Done"));
                    }
                    KeyTouchApplication.isSavingConfig = false;
                }).Start();
            }
            Refresh();
        }

        private void RestorePopup_Closed(object sender, PopupClosedEventArgs e)
        {
            if (e.Result == PopupResult.Yes)
            {
                // RestorationInProgress is set and the desktop paused before the restore thread
                // starts; this handler clears neither of them.
                KeyTouchApplication.RestorationInProgress = true;
                KeyTouchApplication.Desktop.Paused = true;
                new Thread(() => { KeyTouchApplication.RestoreUsb(); }).Start();
            }
            Refresh();
        }

        #endregion

        /// <summary>
        /// Only the two buttons are painted here; the popups are shown on their own.
        /// </summary>
        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                _backupBtn.DrawInternal(gx);
                _restoreBtn.DrawInternal(gx);
            }
        }

        #endregion Methods
    }
}
