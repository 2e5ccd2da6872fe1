/*
 * Runs a three-step add-device flow in the middle area of the desktop. A click on a category fills
 * the button list with that category's types, and a click on a type creates the device on a
 * background thread. The current step is kept in _currentNavigation, and the chosen category and
 * type in _currentCategory and _currentType. UpdateButtonList reads these to repopulate the list,
 * and Reset clears them once an attempt ends. While the widget is shown, the header's
 * user-settings access and the navigation arrows are off.
 */
using System;
using System.Threading;
using System.Drawing;

namespace Braroren.KeyTouch
{
  public class AddDeviceViewWidget : Widget
  {
    #region Fields

    protected string _selectedValue;

    protected ButtonListWidget _listBtn;

    private AddDeviceViewNavigation _currentNavigation;

    protected string _currentCategory;

    protected string _currentType;

    #endregion

    #region Constructors and Destructors

    public AddDeviceViewWidget()
    {
      this.RelativeTop = 0;
      this.RelativeLeft = 0;
      this.Width = KeyTouchApplication.Desktop.MiddleBounds.Width;
      this.Height = KeyTouchApplication.Desktop.MiddleBounds.Height;

      this.InitializeWidgets();
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Every change, show or hide, sets header user-settings access and the arrows to the opposite
    /// of value, empties the footer, repositions the devices list and invalidates the desktop. Only
    /// showing repopulates the list for the current step, enables Back and clears the
    /// system-settings flag.
    /// </summary>
    public override bool Visible
    {
      get
      {
        return base.Visible;
      }

      set
      {
        base.Visible = value;

        KeyTouchApplication.Desktop.Header.IsUserSettingsEnabled = !value;
        KeyTouchApplication.Desktop.SetNavigationArrowsVisible(!value);
        KeyTouchApplication.Desktop.Footer.SwitchToFullEmpty();

        if (value)
        {
          this.UpdateButtonList();
          KeyTouchApplication.Desktop.Header.IsBackEnabled = value;
          USSettingsSystemWidget._inUSSettingsSystem = false;
        }

        KeyTouchApplication.Desktop.DevicesListWidget.ManagePosition();
        KeyTouchApplication.Desktop.DesktopInvalidate();
      }
    }

    public AddDeviceViewNavigation CurrentNavigation
    {
      get
      {
        return _currentNavigation;
      }

      set
      {
        _currentNavigation = value;
        // Each of the three steps gets its own header title key, and the list is then repopulated
        // for the new step.
        switch (value)
        {
          case AddDeviceViewNavigation.Categories:
            KeyTouchApplication.Desktop.Header.TitleTranslationKey = "Popup.AddDevice.Title.Categories";
            break;
          case AddDeviceViewNavigation.Types:
            KeyTouchApplication.Desktop.Header.TitleTranslationKey = "Popup.AddDevice.Title.Types";
            break;

          case AddDeviceViewNavigation.Devices:
            KeyTouchApplication.Desktop.Header.TitleTranslationKey = "Popup.AddDevice.Title.Devices";
            break;
        }

        this.UpdateButtonList();
      }
    }
    #endregion

    #region Public Methods

    public override void InitializeWidgets()
    {
      short numberOfLines;

      const int listWidth = 170;
      int height = this.Height;
      // Visible rows depend on layout: 4 for Five landscape, 5 for Five portrait and 7 for Eight
      // landscape. Any other combination keeps 0.
      numberOfLines = 0;

      if ((KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five) &&
          (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape))
      {
        numberOfLines = 4;
      }
      if ((KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five) &&
          (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait))
      {
        numberOfLines = 5;
      }
      if ((KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Eight) &&
          (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Landscape))
      {
        numberOfLines = 7;
      }

      _listBtn = new ButtonListWidget(0, 0, listWidth, 150, numberOfLines);
      _listBtn.Spacing = 10;

      // Centres the 170-pixel-wide list. With a width of 480, x = (480 - 170) / 2 = 155. y uses
      // the list's own Height after construction.
      _listBtn.RelativeLocation = new System.Drawing.Point((this.Width - listWidth) / 2, (height - _listBtn.Height) / 2);
      _listBtn.OnItemClick += this.ListBtn_OnItemClick;
      this.Controls.Add(_listBtn);

      // Written to the field, not the property, so construction neither changes the header title
      // nor fills the list.
      this._currentNavigation = AddDeviceViewNavigation.Categories;
    }
    #endregion

    #region Methods

    private void ManageCategories(DeviceListButtonEventArgs e)
    {
      this._currentCategory = e.Value;
      this._currentNavigation = AddDeviceViewNavigation.Types;
      KeyTouchApplication.Desktop.Header.TitleTranslationKey = "Popup.AddDevice.Title.Types";
      this.UpdateButtonList();
    }

    private void ManageTypes(DeviceListButtonEventArgs e)
    {
      this._currentType = e.Value;
      this._currentNavigation = AddDeviceViewNavigation.Devices;

      // The desktop is paused while the device is created, and the thread clears Paused at its
      // end. The invalidate below runs on the calling thread without waiting for the thread.
      KeyTouchApplication.Desktop.Paused = true;
      new Thread(
        () =>
        {
          // The new ID is one more than the device count: 3 devices give ID 4.
          int newDeviceID = KeyTouchApplication.UserSettings.Devices.Count + 1;

          Braroren.KeyTouch.AlertPopup popup = new Braroren.KeyTouch.AlertPopup();
          popup.Closed += new System.EventHandler<PopupClosedEventArgs>((senderpop, e2) =>
          {
            this.Refresh();
          });

          Device newDevice = null;
          // If this category and type cannot be created, an alert is shown and newDevice stays
          // null, which selects the else branch further down.
          if (!KeyTouchApplication.Com_CouldCreateDevice(this._currentCategory, this._currentType))
          {
            popup.Show("Popup.AddDevice.TooMuchObjects");
            this.Refresh();
          }
          else
            newDevice = KeyTouchApplication.UserSettings.AddDevice(
              newDeviceID, this._currentCategory, this._currentType);

          if (newDevice != null)
          {
            KeyTouchApplication.Desktop.DevicesListWidget.AddNewDevice(newDevice);
          }
          // Reset runs on both outcomes and returns the flow to Categories. After it, the parent
          // container switches to its first view.
          this.Reset();

          (this.Parent as ViewContainerWidget).SelectedWidgetIndex = 0;

          if (newDevice != null)
          {
            // In Configuration mode the title is the selected device's ID and name, so ID 4 named
            // Lamp gives "4 Lamp". Otherwise it is just the name.
            KeyTouchApplication.Desktop.Header.TitleText =
              (KeyTouchApplication.ApplicationMode == ApplicationMode.Configuration
                 ? KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceID.ToString() + " "
                 : string.Empty) + KeyTouchApplication.Desktop.DevicesListWidget.SelectedDevice.DeviceName;

            KeyTouchApplication.Desktop.BackwardButton.Visible = false;
            KeyTouchApplication.Desktop.ForwardButton.Visible = false;
          }

          else
          {
            KeyTouchApplication.Desktop.DevicesListWidget.ShowContracted();
            KeyTouchApplication.Desktop.Header.IsBackEnabled = false;

            KeyTouchApplication.Desktop.BackwardButton.Visible = true;
            KeyTouchApplication.Desktop.ForwardButton.Visible = true;
          }

          if (KeyTouchApplication.Desktop.Paused)
          {
            KeyTouchApplication.Desktop.Paused = false;
          }
        }).Start();

      KeyTouchApplication.Desktop.DesktopInvalidate(KeyTouchApplication.Desktop.Bounds, true);
    }

    private void ListBtn_OnItemClick(object sender, DeviceListButtonEventArgs e)
    {
      // The click is marked used and this widget is registered as consumer before dispatch. A
      // click during the Devices step does nothing more.
      e.IsUsed = true;
      KeyTouchApplication.Desktop.RegisterConsumer(this);
      switch (this._currentNavigation)
      {
        case AddDeviceViewNavigation.Categories:
          {
            this.ManageCategories(e);
            // A category whose text is Category.Empty has no type step. The event is rewritten to
            // type value Empty and passed straight to ManageTypes, so the device gets the category
            // stored just before and the type Empty.
            if (e.Text == "Category.Empty")
            {
              e.Value = "Empty";
              e.Text = "Type.Empty";

              e.IsUsed = true;
              this.ManageTypes(e);
            }
          }

          break;
        case AddDeviceViewNavigation.Types:
          this.ManageTypes(e);
          break;
      }
    }

    private void Reset()
    {
      this._currentNavigation = AddDeviceViewNavigation.Categories;
      this._currentCategory = string.Empty;
      this._currentType = string.Empty;
      this.UpdateButtonList();
    }

    private void UpdateButtonList()
    {

      // Only the Categories and Types steps repopulate. In the Devices step the list keeps its
      // content, but the widget is still refreshed.
      switch (this._currentNavigation)
      {
        case AddDeviceViewNavigation.Categories:
          _listBtn.Tag = 0;
          _listBtn.PopulateList(KeyTouchApplication.DeviceCatalog.GetCategories());
          break;
        case AddDeviceViewNavigation.Types:
          _listBtn.PopulateList(KeyTouchApplication.DeviceCatalog.GetTypeByCategory(_currentCategory));
          break;
      }
      this.Refresh();
    }
    #endregion

    #region Public Methods and Operators

    public override void Draw(Graphics gx)
    {
      if (!this.CanDraw)
      {
        return;
      }

      this._listBtn.DrawInternal(gx);
    }
    #endregion
  }
}
