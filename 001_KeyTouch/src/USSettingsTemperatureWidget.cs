/*
 * Shows a settings page for picking the temperature source (the local reading or one device) and
 * the unit, Celsius or Fahrenheit. Clicks on the two button lists change only the pending values
 * in the _modified fields and the labels. OkButtonMouseDown then writes those values into
 * UserSettings, refreshes the header and the date/time bar, and switches the parent container back
 * to index 0. Setting Visible to true reloads the pending values and rebuilds both lists from the
 * saved settings, so an unconfirmed change is dropped when the page is shown again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Braroren.KeyTouch
{
	public sealed class USSettingsTemperatureWidget:Widget
	{
		private ButtonListWidget _btnListTemperatures;
		private ButtonListWidget _btnListUnits;
		private LabelWidget _label;
		private LabelWidget _labelvalue;
		private LabelWidget _labelunit;
		/// <summary>
		/// Pending source chosen on this page; 0 stands for the local reading, as in
		/// UserSettings.Temperature. It is applied only when OK is pressed.
		/// </summary>
		private int _modifiedTemperatureDeviceId;
		/// <summary>
		/// Pending unit, applied only when OK is pressed.
		/// </summary>
		private TempUnit _modifiedTemperatureUnit;
		
		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible=value;
				// Hiding the widget changes nothing, so pending values survive until it is shown
				// again.
				if(value==true)
				{
					_modifiedTemperatureDeviceId=KeyTouchApplication.UserSettings.Temperature;
					_modifiedTemperatureUnit=KeyTouchApplication.UserSettings.TemperatureUnit;
					// A temperature setting of 0 selects the local reading and does not match any
					// device.
					if(KeyTouchApplication.UserSettings.Temperature==0)
					{
						// At resolution Five the value goes in its own label below the caption.
						// Other resolutions join the caption and value in _label and empty
						// _labelvalue.
						if(KeyTouchApplication.UserSettings.CurrentResolution==ApplicationResolution.Five)
						{
							_label.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.Current")+" : ";
							_labelvalue.Text=KeyTouchApplication.Translation.GetText("Temperature.Local");
						}
						else
						{
							_label.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.Current")+" : "+KeyTouchApplication.Translation.GetText("Temperature.Local");
							_labelvalue.Text="";
						}
					}
					else
					{
						// If no device has the saved id, both labels keep their earlier text.
						foreach(Device d in KeyTouchApplication.UserSettings.Devices)
						{
							if(d.DeviceId==KeyTouchApplication.UserSettings.Temperature)
							{
								if(KeyTouchApplication.UserSettings.CurrentResolution==ApplicationResolution.Five)
								{
									_label.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.Current")+" : ";
									_labelvalue.Text=d.Name;
								}
								else
								{
									_label.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.Current")+" : "+d.Name;
									_labelvalue.Text="";
								}
								break;
							}
						}
					}
					_btnListTemperatures.Clear();
					// The local entry carries the name "-1" rather than "0". OnTempListItemClick
					// maps "-1" back to 0.
					_btnListTemperatures.Add(KeyTouchApplication.Translation.GetText("Temperature.Local"),"-1",(KeyTouchApplication.UserSettings.Temperature==0));
					foreach(KeyValuePair<int,string> item in KeyTouchApplication.UserSettings.GetTemperatureList())
					{
						// Each device entry is named with its id as a string, so
						// OnTempListItemClick can convert it back with Convert.ToInt32.
						_btnListTemperatures.Add(item.Value,item.Key.ToString());
					}
					int i=0;
					foreach(ButtonListWidget.BLButton b in _btnListTemperatures.Items)
					{
						// A button is selected when its name equals the saved id, or when it is
						// the first (local) entry and the saved value is 0. The counter advances
						// only on non-matching buttons.
						if(b.Name==KeyTouchApplication.UserSettings.Temperature.ToString()||(i==0&&KeyTouchApplication.UserSettings.Temperature==0))
						{
							_btnListTemperatures.SelectedIndex=i;
						}
						else
						{
							b.IsSelected=false;
							i++;
						}
					}
					_btnListUnits.Clear();
					// Button names are the enum names "C" and "F". OnUnitListItemClick shows them
					// after a degree sign and parses them back.
					_btnListUnits.Add(KeyTouchApplication.Translation.GetText("Temperature.Celsius"),TempUnit.C.ToString(),(KeyTouchApplication.UserSettings.TemperatureUnit==TempUnit.C));
					_btnListUnits.Add(KeyTouchApplication.Translation.GetText("Temperature.Farenheit"),TempUnit.F.ToString(),(KeyTouchApplication.UserSettings.TemperatureUnit==TempUnit.F));
					if(KeyTouchApplication.UserSettings.TemperatureUnit==TempUnit.C)
					{
						_labelunit.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.CurrentUnit")+" : "+KeyTouchApplication.Translation.GetText("Temperature.Celsius");
					}
					else
					{
						_labelunit.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.CurrentUnit")+" : "+KeyTouchApplication.Translation.GetText("Temperature.Farenheit");
					}
				}
			}
		}
		
		public USSettingsTemperatureWidget()
		{
			// Bounds must be set before InitializeWidgets, which places children using Width and
			// Height.
			AbsoluteBounds=StyleSheet.UserSettings.ChildrenBounds;
			InitializeWidgets();
		}
		
		public override void InitializeWidgets()
		{
			//Temperature source list
			_btnListTemperatures=new ButtonListWidget(20,80,200,200);
			_btnListTemperatures.Spacing=0;
			_btnListTemperatures.DrawOutline=true;
			_btnListTemperatures.OnItemClick+=OnTempListItemClick;
			Controls.Add(_btnListTemperatures);
			
			//Unit list
			_btnListUnits=new ButtonListWidget(Width-20-200,80,200,200);
			_btnListUnits.Spacing=0;
			_btnListUnits.DrawOutline=true;
			_btnListUnits.OnItemClick+=OnUnitListItemClick;
			Controls.Add(_btnListUnits);

			//Texte
			_label=new LabelWidget();
			_label.Font=StyleSheet.Fonts.Arial13B;
			_labelvalue=new LabelWidget();
			_labelvalue.Font=StyleSheet.Fonts.Arial13B;			
			// Unlike the Visible setter, this always splits caption and value. The Eight landscape
			// branch below joins them afterwards.
			if(KeyTouchApplication.UserSettings.Temperature==0)
			{
				_label.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.Current")+" : ";
				_labelvalue.Text=KeyTouchApplication.Translation.GetText("Temperature.Local");
			}
			else
			{
				foreach(Device d in KeyTouchApplication.UserSettings.Devices)
				{
					if(d.DeviceId==KeyTouchApplication.UserSettings.Temperature)
					{
						_label.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.Current")+" : ";
						_labelvalue.Text=d.Name;
						break;
					}
				}
			}
			_labelunit=new LabelWidget();
			_labelunit.Font=StyleSheet.Fonts.Arial13B;	
			if(KeyTouchApplication.UserSettings.TemperatureUnit==TempUnit.C)
			{
				_labelunit.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.CurrentUnit")+" : "+KeyTouchApplication.Translation.GetText("Temperature.Celsius");
			}
			else
			{
				_labelunit.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.CurrentUnit")+" : "+KeyTouchApplication.Translation.GetText("Temperature.Farenheit");
			}
			
			//Bouton OK
			ButtonWidget okButton=new ButtonWidget(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory+"config_BtSquare.png"),0,0,ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory+"config_OK.png"));
			okButton.MouseDown+=OkButtonMouseDown;

			
			// Only three resolution/orientation pairs are positioned here. Any other pair keeps
			// the list positions given to the constructors and the labels' default locations.
			if(KeyTouchApplication.UserSettings.CurrentResolution==ApplicationResolution.Five && KeyTouchApplication.UserSettings.CurrentOrientation==ApplicationOrientation.Landscape)
			{
				okButton.RelativeLocation=new Point(Width-10-okButton.Width,Height-11-okButton.Height);
				_label.RelativeLocation=new Point(20,30);
				_labelvalue.RelativeLocation=new Point(20,50);
				_labelunit.RelativeLocation=new Point(220,30);
				_btnListTemperatures.RelativeLocation=new Point(20,80);
				_btnListUnits.RelativeLocation=new Point(220,80);
			}
			else if(KeyTouchApplication.UserSettings.CurrentResolution==ApplicationResolution.Five && KeyTouchApplication.UserSettings.CurrentOrientation==ApplicationOrientation.Portrait)
			{
				okButton.RelativeLocation=new Point(Width-10-okButton.Width,Height-15-okButton.Height);
				_label.RelativeLocation=new Point(20,150);
				_labelvalue.RelativeLocation=new Point(20,170);
				_labelunit.RelativeLocation=new Point(20,20);
				_btnListTemperatures.RelativeLocation=new Point(20,200);
				_btnListUnits.RelativeLocation=new Point(20,50);
			}
			else if(KeyTouchApplication.UserSettings.CurrentResolution==ApplicationResolution.Eight && KeyTouchApplication.UserSettings.CurrentOrientation==ApplicationOrientation.Landscape)
			{
				okButton.RelativeLocation=new Point(Width-10-okButton.Width,Height-10-okButton.Height);
				// At this size the value is appended to the caption. _labelvalue keeps its text
				// and is still added below, but it is given no position.
				_label.Text=_label.Text+_labelvalue.Text;
				_label.RelativeLocation=new Point(90,30);
				_labelunit.RelativeLocation=new Point(430,30);
				_btnListTemperatures.RelativeLocation=new Point(129,80);
				_btnListUnits.RelativeLocation=new Point(479,80);
			}

			//Add them
			Controls.Add(_label);
			Controls.Add(_labelvalue);
			Controls.Add(_labelunit);
			Controls.Add(okButton);
		}
		
		private void OnUnitListItemClick(object sender,DeviceListButtonEventArgs e)
		{
			foreach(ButtonListWidget.BLButton b in _btnListUnits.Items)
			{
				// Exactly the clicked button ends up selected, because its name equals the event
				// value.
				b.IsSelected=(b.Name==e.Value);
			}
			// e.Value is the button name, so the label reads the degree sign plus "C" or "F", not
			// the translated unit name.
			_labelunit.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.CurrentUnit")+" : °"+e.Value;
			Refresh();
			// Parsing ignores case. A value that is not a TempUnit name would throw here, after
			// the label has already changed.
			_modifiedTemperatureUnit=(TempUnit)Enum.Parse(typeof(TempUnit), e.Value, true);
		}
		
		private void OkButtonMouseDown(object sender,CustomMouseEventArgs e)
		{
			// The rebuild flag is set before the settings change.
			KeyTouchApplication.Desktop.ConfigChangedRebuildBinary=true;
			KeyTouchApplication.UserSettings.Temperature=_modifiedTemperatureDeviceId;
			KeyTouchApplication.UserSettings.TemperatureUnit=_modifiedTemperatureUnit;
			// The header and the date/time bar are refreshed only after both settings are written,
			// so they read the new source and unit.
			KeyTouchApplication.Desktop.Header.RefreshTemperatureDevice();
			KeyTouchApplication.Desktop.DateTimeBar.RefreshTemperature();
			((ViewContainerWidget)Parent).SelectedWidgetIndex=0;
		}
		
		private void OnTempListItemClick(object sender,DeviceListButtonEventArgs e)
		{
			// "-1" is the local entry built in the Visible setter and is stored as 0.
			if(e.Value=="-1")
			{
				if(KeyTouchApplication.UserSettings.CurrentResolution==ApplicationResolution.Five)
				{
					_label.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.Current")+" : ";
					_labelvalue.Text=KeyTouchApplication.Translation.GetText("Temperature.Local");
				}
				else
				{
					_label.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.Current")+" : "+KeyTouchApplication.Translation.GetText("Temperature.Local");
					_labelvalue.Text="";
				}
				_modifiedTemperatureDeviceId=0;
			}
			else
			{
				if(KeyTouchApplication.UserSettings.CurrentResolution==ApplicationResolution.Five)
				{
					_label.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.Current")+" : ";
					// e.Text is the device name shown on the clicked button.
					_labelvalue.Text=e.Text;
				}
				else
				{
					_label.Text=KeyTouchApplication.Translation.GetText("UserSettings.Temperature.Current")+" : "+e.Text;
					_labelvalue.Text="";
				}
				// The button name holds the device id. A non-numeric name would make
				// Convert.ToInt32 throw FormatException.
				_modifiedTemperatureDeviceId=Convert.ToInt32(e.Value);
			}
			foreach(ButtonListWidget.BLButton b in _btnListTemperatures.Items)
			{
				b.IsSelected=(b.Name==e.Value);
			}
			Refresh();
		}
		
		public override void Draw(Graphics gx)
		{
			// The widget paints no background or frame of its own; it only asks each child to draw
			// itself, and only while CanDraw is true.
			if(CanDraw==true)
			{
				foreach(Widget w in this.Controls)
				{
					w.DrawInternal(gx);
				}
			}
		}
	}
}
