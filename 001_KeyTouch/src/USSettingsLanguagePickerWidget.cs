/*
 * A settings page for choosing the interface language. It holds a ButtonListWidget with one button
 * per entry in KeyTouchApplication.Languages and a centered label naming the current language.
 * When Languages is null, the list stays empty and the label shows the stored key as is. Clicking
 * an item pauses the desktop and, on a new thread, queues every device for refresh, stores the new
 * language, clears the selection, unpauses and goes back through the header. Showing the page
 * rebuilds the label and updates the selection.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace Braroren.KeyTouch
{
    public class USSettingsLanguagePickerWidget : Widget
    {
        private ButtonListWidget _languageBtnList;
        private LabelWidget _currentLanguageWidget;
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // Both branches differ only in the label text. With Languages, the stored key is
                // looked up and its display value translated; without it, the key itself is shown.
                base.Visible = value;
                if (value)
                {
                    int index;
                    if (KeyTouchApplication.Languages != null)
                    {
                        this._currentLanguageWidget.Text = KeyTouchApplication.Translation.GetText("Current.Language") + KeyTouchApplication.Translation.GetText(KeyTouchApplication.Languages[KeyTouchApplication.UserSettings.Language]);
                        index = 0;
                        foreach (ButtonListWidget.BLButton button in this._languageBtnList.Items)
                        {
                            if (button.Name == KeyTouchApplication.UserSettings.Language)
                            {
                                this._languageBtnList.SelectedIndex = index;
                            }
                            else
                            {
                                button.IsSelected = false;
                                index++;
                            }
                        }
                        return;
                    }
                    this._currentLanguageWidget.Text = KeyTouchApplication.Translation.GetText("Current.Language") + KeyTouchApplication.UserSettings.Language;
                    index = 0;
                    foreach (ButtonListWidget.BLButton button in this._languageBtnList.Items)
                    {
                        if (button.Name == KeyTouchApplication.UserSettings.Language)
                        {
                            this._languageBtnList.SelectedIndex = index;
                        }
                        else
                        {
                            button.IsSelected = false;
                            index++;
                        }
                    }
                }
            }
        }
        public USSettingsLanguagePickerWidget()
        {
            this.AbsoluteBounds = StyleSheet.UserSettings.ChildrenBounds;
            this.InitializeWidgets();
        }
        public override void InitializeWidgets()
        {
            // The list is 200 wide and centered horizontally. For example, a 480-wide page puts it
            // at x 140, y 65, with three items displayed.
            this._languageBtnList = new ButtonListWidget((this.Width - 200) / 2, 65, 200, 155)
            {
                Spacing = 0,
                DrawOutline = true,
                ItemsDisplayed = 3
            };
            if (KeyTouchApplication.Languages != null)
            {
                foreach (KeyValuePair<string, string> language in KeyTouchApplication.Languages)
                {
                    // The third argument marks the entry whose key equals the stored language as
                    // selected.
                    this._languageBtnList.Add(language.Value, language.Key, language.Key == KeyTouchApplication.UserSettings.Language);
                }
            }
            this._languageBtnList.OnItemClick += new System.EventHandler<DeviceListButtonEventArgs>(this.LanguageBtnList_OnItemClick);
            LabelDescriptor labelDescriptor = LabelDescriptor.Default;
            labelDescriptor.ContractedLabelAlign = LabelAlign.center;
            labelDescriptor.ExpandedLabelAlign = LabelAlign.center;
            this._currentLanguageWidget = new LabelWidget(labelDescriptor)
            {
                Font = StyleSheet.Fonts.Arial13B
            };
            if (KeyTouchApplication.Languages != null)
            {
                // Unlike the Visible setter, this does not pass the display value through
                // translation.
                this._currentLanguageWidget.Text = KeyTouchApplication.Translation.GetText("Current.Language") + KeyTouchApplication.Languages[KeyTouchApplication.UserSettings.Language];
            }
            else
            {
                this._currentLanguageWidget.Text = KeyTouchApplication.Translation.GetText("Current.Language") + KeyTouchApplication.UserSettings.Language;
            }
            // The label sits 20 pixels down and spans the full width, so its center alignment
            // centers it on the page.
            this._currentLanguageWidget.RelativeLocation = new System.Drawing.Point(0, 20);
            this._currentLanguageWidget.Width = this.Width;
            base.Controls.Add(this._languageBtnList);
            base.Controls.Add(this._currentLanguageWidget);
        }
        private void LanguageBtnList_OnItemClick(object sender, DeviceListButtonEventArgs e)
        {
            // Pausing happens on the calling thread before the worker starts; the worker unpauses
            // only if the desktop is still paused.
            KeyTouchApplication.Desktop.Paused = true;
            new Thread(delegate()
            {
                if (KeyTouchApplication.Desktop.DevicesListWidget.Devices != null)
                {
                    // Each device is queued for refresh and has its buffers invalidated with all
                    // three flags true, before the language changes.
                    for (int i = 0; i < KeyTouchApplication.Desktop.DevicesListWidget.Devices.Count; i++)
                    {
                        KeyTouchApplication.AddDeviceToRefresh(KeyTouchApplication.Desktop.DevicesListWidget.Devices[i]);
                        KeyTouchApplication.Desktop.DevicesListWidget.Devices[i].InvalidateBuffers(true, true, true);
                    }
                }
                // The new language is stored only after every device has been queued.
                KeyTouchApplication.UserSettings.Language = e.Value;
                this._languageBtnList.DeselectAll();
                if (KeyTouchApplication.Desktop.Paused)
                {
                    KeyTouchApplication.Desktop.Paused = false;
                }
                // Leaves the page once the language is stored and the desktop unpaused.
                KeyTouchApplication.Desktop.Header.PressBack();
            }).Start();
        }
        public override void Draw(System.Drawing.Graphics gx)
        {
            // The list is drawn first and the label after it.
            if (this.CanDraw)
            {
                this._languageBtnList.DrawInternal(gx);
                this._currentLanguageWidget.DrawInternal(gx);
            }
        }
    }
}
