/*
 * Reads a device catalog XML file from the setup directory into an in-memory list of device
 * descriptors, then answers lookups by category and type. LoadDeviceCatalog makes one forward pass
 * with a pull reader. Start tags fill reusable working descriptors, and the matching end tags
 * attach them to the device being built and replace them with fresh instances. Attributes and
 * layouts that depend on resolution or orientation are picked from the current user settings at
 * load time, so the Get methods see nothing until a load has succeeded. GetDeviceDescriptor
 * returns the stored instance for devices without parameters and a deep copy made by an XML
 * serialization round trip otherwise, with one cached serializer per type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Braroren.KeyTouch
{
	/// <summary>
	/// Owns the parsed catalog; every load clears and refills the same list in place, so holders of
	/// DeviceDescriptors see the reload.
	/// </summary>
	public class DeviceCatalog
	{
		#region Attributes

		/// <summary>
		/// Devices appear here in the order their type end tags are read, which is the order
		/// GetDeviceDescriptorIndex and GetCategories depend on.
		/// </summary>
		private readonly List<DeviceDescriptor> _deviceDescriptors;
		/// <summary>
		/// Set only when a categories start tag is read, so a missing file or an early failure
		/// leaves whatever an earlier load stored, or null before any load.
		/// </summary>
		private string _deviceCatalogFileVersion;
		#endregion

		#region Constructor
		public DeviceCatalog()
		{
			_deviceDescriptors = new List<DeviceDescriptor>();
		}
		#endregion

		#region Methods

		//Load the XML updated catalog
		public bool LoadDeviceCatalog()
		{
			// Stays unassigned until either the try block finishes or the catch runs; both paths
			// set it before the single return.
			bool ret;

            // The path is built by plain concatenation, so SetupFilesDirectory must already end
            // with a directory separator. A missing file yields an empty catalog and false.
            if (!File.Exists(KeyTouchApplication.SetupFilesDirectory + CatalogDeviceFileName))
			{
				_deviceDescriptors.Clear();
				return false;
			}
            XmlTextReader reader = new XmlTextReader(KeyTouchApplication.SetupFilesDirectory + CatalogDeviceFileName);
			// With no resolver, external resources referenced from the file (DTDs, entities) are
			// not fetched during reading.
			reader.XmlResolver = null;

			// Each working descriptor collects data from its own start tag and from nested
			// command, layout or value elements. It is moved into currentDevice at its end tag and
			// replaced with a new instance, so later elements never write into an object already
			// stored.
			DeviceDescriptor currentDevice = new DeviceDescriptor();
			ButtonActionDescriptor buttonDescriptor = new ButtonActionDescriptor();
			PulseActionDescriptor pulseDescriptor = new PulseActionDescriptor();
			SliderActionDescriptor sliderDescriptor = new SliderActionDescriptor();
			ValueIndicatorDescriptor valueIndicatorDescriptor = new ValueIndicatorDescriptor();
			StateIndicatorDescriptor stateIndicatorDescriptor = new StateIndicatorDescriptor();
			ListParameterDescriptor listDescriptor = new ListParameterDescriptor();
			ListParameterKNXDescriptor listKNXDescriptor = new ListParameterKNXDescriptor();
			FieldParameterDescriptor fieldDescriptor = new FieldParameterDescriptor();
			LabelDescriptor labelDescriptor = new LabelDescriptor();
			TrivialDescriptor trivialDescriptor = new TrivialDescriptor();
			ImageDescriptor imageDescriptor = new ImageDescriptor();
			IconHeaderDescriptor iconDescriptor = new IconHeaderDescriptor();
			// Category name and label persist from the last category start tag and are stamped
			// onto every type read after it, until the next category element changes them.
			String categoryName = "";
			String categoryLabel = "";
			// Routes nested command and layout elements to the descriptor that owns them. End tags
			// of button, slidebar, pulse, label and image reset it to empty; the indicator end
			// tags leave it unchanged.
			String currentElement = "";
			String currentStatesType = "";
			// Numbers the parameters of one device in document order. For example, a field, then a
			// list, then a parameterlist under one type get Index "0", "1" and "2".
			int indexparam = 0;

			// Cleared before parsing so that a reload replaces the catalog instead of appending to
			// it.
			_deviceDescriptors.Clear();
			try
			{
				// Only Element and EndElement nodes are dispatched; text nodes are consumed
				// explicitly in the parametervalue case.
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							switch (reader.Name)
							{
                                case "categories":
									_deviceCatalogFileVersion = reader.GetAttribute("version");
									break;

								case "category":
									categoryName = reader.GetAttribute("name");
									categoryLabel = reader.GetAttribute("label");
									break;

								case "type":

									// The type start tag only fills currentDevice; the device
									// joins _deviceDescriptors at the type end tag, after all its
									// children have been attached.
									currentDevice.CategoryName = categoryName;
									currentDevice.CategoryLabel = categoryLabel;
									currentDevice.TypeName = reader.GetAttribute("name");
									currentDevice.TypeLabel = reader.GetAttribute("label");
									currentDevice.DefaultName = reader.GetAttribute("defaultName");
									currentDevice.Icon = reader.GetAttribute("icon");
									currentDevice.Image = reader.GetAttribute("image");

                                    // Resolution Five reads the 5p attribute set, and every other
                                    // resolution reads the 8p set. Boolean.Parse throws on a
                                    // missing attribute, which sends the whole load into the catch
                                    // and empties the catalog.
                                    if (KeyTouchApplication.UserSettings.CurrentResolution == ApplicationResolution.Five)
									{
										currentDevice.BkgndContracted = reader.GetAttribute("bkgndcontracted5p");
										currentDevice.BkgndExpanded = reader.GetAttribute("bkgndexpanded5p");
										currentDevice.ShowImageContracted = Boolean.Parse(reader.GetAttribute("showimgcontracted5p"));
										currentDevice.ShowImageExpanded = Boolean.Parse(reader.GetAttribute("showimgexpanded5p"));
									}
									else
									{
										currentDevice.BkgndContracted = reader.GetAttribute("bkgndcontracted8p");
										currentDevice.BkgndExpanded = reader.GetAttribute("bkgndexpanded8p");
										currentDevice.ShowImageContracted = Boolean.Parse(reader.GetAttribute("showimgcontracted8p"));
										currentDevice.ShowImageExpanded = Boolean.Parse(reader.GetAttribute("showimgexpanded8p"));
									}

									// Restarts parameter numbering for each device, so Index
									// values are unique only within one type.
									indexparam = 0;
									break;

								case "button":
									currentElement = "button";
									buttonDescriptor.Icon = reader.GetAttribute("icon");
									buttonDescriptor.Label = reader.GetAttribute("label");
									buttonDescriptor.ActionId = reader.GetAttribute("id");
									break;

								case "slidebar":
									currentElement = "slidebar";
									sliderDescriptor.LowButtonIcon = reader.GetAttribute("lowButtonIcon");
									sliderDescriptor.HighButtonIcon = reader.GetAttribute("highButtonIcon");
									// The integer is cast straight to SendSliderValue without a
									// range check. int.Parse throws when the attribute is absent,
									// whereas Convert.ToInt32 turns a missing min, max or
									// increment into 0.
									sliderDescriptor.SendSliderValueOn = (SendSliderValue)int.Parse(reader.GetAttribute("sendSliderValueOn"));
									sliderDescriptor.MinValue = Convert.ToInt32(reader.GetAttribute("minValue"));
									sliderDescriptor.MaxValue = Convert.ToInt32(reader.GetAttribute("maxValue"));
									sliderDescriptor.Increment = Convert.ToInt32(reader.GetAttribute("increment"));
									sliderDescriptor.DpName = reader.GetAttribute("dpName");
									sliderDescriptor.ActionId = reader.GetAttribute("id");

									// sendComplement is optional; when the attribute is absent it
									// defaults to false.
									if (reader.GetAttribute("sendComplement") != null)
										sliderDescriptor.SendComplement = Boolean.Parse(reader.GetAttribute("sendComplement"));
									else
										sliderDescriptor.SendComplement = false;
									break;

								case "pulse":
									currentElement = "pulse";
									pulseDescriptor.Icon = reader.GetAttribute("icon");
									pulseDescriptor.Label = reader.GetAttribute("label");
									pulseDescriptor.ActionId = reader.GetAttribute("id");
									// period is optional; when it is absent Period keeps the
									// default of the freshly created PulseActionDescriptor.
									String period = reader.GetAttribute("period");
									if (period != null)
										pulseDescriptor.Period = ConvertionHelper.StringToFloat(period);
									break;

								case "command":
									// A command is added to whichever action is currently open, as
									// named by currentElement. A command found outside a button,
									// slidebar or pulse is not stored.
									switch (currentElement)
									{
										case "button":
											buttonDescriptor.Commands.Add(new CommandDescriptor((reader.GetAttribute("dpName")),
																			 (reader.GetAttribute("dpType")),
																			 (reader.GetAttribute("name")),
																			 (reader.GetAttribute("value"))));
											break;

										case "slidebar":
											sliderDescriptor.Commands.Add(new CommandDescriptor((reader.GetAttribute("dpName")),
																			 (reader.GetAttribute("dpType")),
																			 (reader.GetAttribute("name")),
																			 (reader.GetAttribute("value"))));
											break;

										case "pulse":
											pulseDescriptor.Commands.Add(new CommandDescriptor((reader.GetAttribute("dpName")),
																			 (reader.GetAttribute("dpType")),
																			 (reader.GetAttribute("name")),
																			 (reader.GetAttribute("value"))));
											break;
									}
									break;

								case "stateindicator":
									currentElement = "stateindicator";
									stateIndicatorDescriptor.IndicatorID = reader.GetAttribute("id");
									stateIndicatorDescriptor.DpName = reader.GetAttribute("dpName");
									stateIndicatorDescriptor.DpType = reader.GetAttribute("dpType");
									stateIndicatorDescriptor.DefaultValue = reader.GetAttribute("defaultKNXValue");
									break;

								case "valueindicator":
									currentElement = "valueindicator";
									valueIndicatorDescriptor.IndicatorID = reader.GetAttribute("id");
									valueIndicatorDescriptor.DpName = reader.GetAttribute("dpName");
									valueIndicatorDescriptor.DpType = reader.GetAttribute("dpType");
									valueIndicatorDescriptor.Unit = reader.GetAttribute("unit");
									valueIndicatorDescriptor.DefaultValue = reader.GetAttribute("defaultKNXValue");
									// nbdec and nbdecuse are required here; int.Parse and
									// bool.Parse throw when either is missing and fail the whole
									// load.
									valueIndicatorDescriptor.Nbdec = int.Parse(reader.GetAttribute("nbdec"));
									valueIndicatorDescriptor.NbDecUse = bool.Parse(reader.GetAttribute("nbdecuse"));
									break;

								case "label":
									currentElement = "label";
									labelDescriptor.LabelID = reader.GetAttribute("id");
									labelDescriptor.Label = reader.GetAttribute("label");
									break;

								// trivialcommand does not set currentElement, so any layout nested
								// in it is applied to whatever element currentElement still names.
								case "trivialcommand":
									trivialDescriptor.ActionId = reader.GetAttribute("actionID");
									trivialDescriptor.ActionCommand = reader.GetAttribute("actioncommand");
									trivialDescriptor.ActionIdStop = reader.GetAttribute("actionIDStop");
									trivialDescriptor.ActionCommandStop = reader.GetAttribute("actioncommandStop");
									trivialDescriptor.IndicatorId = reader.GetAttribute("indicatorId");
									trivialDescriptor.Label = reader.GetAttribute("label");
									break;

								case "image":
									currentElement = "image";
									imageDescriptor.ImageID = reader.GetAttribute("id");
									imageDescriptor.ImageNameExpanded = reader.GetAttribute("name");
									// One name attribute feeds both the expanded and the
									// contracted image name.
									imageDescriptor.ImageNameContracted = reader.GetAttribute("name");
									imageDescriptor.ImageFolder = reader.GetAttribute("folder");
									break;

								case "iconheader":
									iconDescriptor.Id = reader.GetAttribute("iconId");
									iconDescriptor.DpName = reader.GetAttribute("dpName");
									iconDescriptor.Icon = reader.GetAttribute("icon");
									iconDescriptor.Value = reader.GetAttribute("value");
									break;

								case "parameterfield":
									// The post-increment stores the current count and then
									// advances it; the two following cases and list share the same
									// counter.
									fieldDescriptor.Index = (indexparam++).ToString();
									fieldDescriptor.Id = reader.GetAttribute("id");
									fieldDescriptor.Name = reader.GetAttribute("name");
									fieldDescriptor.ForElementId = reader.GetAttribute("forElementID");
									fieldDescriptor.DefaultValue = reader.GetAttribute("DefaultValue");
									fieldDescriptor.Attribute = reader.GetAttribute("attribute");
									break;

								case "parameterlist":
									listDescriptor.Index = (indexparam++).ToString();
									listDescriptor.Id = reader.GetAttribute("id");
									listDescriptor.Name = reader.GetAttribute("name");
									listDescriptor.ForElementId = reader.GetAttribute("forElementID");
									listDescriptor.DefaultValue = reader.GetAttribute("DefaultValue");
									listDescriptor.Attribute = reader.GetAttribute("attribute");
									break;

								case "list":
									listKNXDescriptor.Index = (indexparam++).ToString();
									listKNXDescriptor.Id = reader.GetAttribute("id");
									// The name attribute goes into KNXName, while the label
									// attribute goes into Name.
									listKNXDescriptor.KNXName = reader.GetAttribute("name");
									listKNXDescriptor.Name = reader.GetAttribute("label");
									listKNXDescriptor.ForElementId = reader.GetAttribute("forElementID");
									listKNXDescriptor.ObjectLinked = reader.GetAttribute("ObjectLinked");
									listKNXDescriptor.DefaultValue = reader.GetAttribute("DefaultValue");
									listKNXDescriptor.Attribute = reader.GetAttribute("attribute");
									// A self-closing list produces no EndElement node, so it has
									// to be committed and replaced here. A list with children is
									// committed by its end tag instead.
									if (reader.IsEmptyElement)
									{
										currentDevice.Parameters.Add(listKNXDescriptor);
										listKNXDescriptor = new ListParameterKNXDescriptor();
									}
									break;

								case "parametervalue":
									// Steps onto the node after the start tag and stores its
									// Value, so each parametervalue is expected to hold its text
									// directly as its only content.
									reader.Read();
									// Values always go to listDescriptor, the parameterlist
									// currently open.
									listDescriptor.Values.Add(reader.Value);
									break;

								case "parameterKNXvalue":
									// Each entry pairs the value attribute with its label
									// attribute and goes into the list element currently open.
									listKNXDescriptor.Values.Add(reader.GetAttribute("value"), reader.GetAttribute("label"));
									break;

								case "states":
									// The states type persists until the next states element and
									// decides how each following state is stored.
									currentStatesType = reader.GetAttribute("type");
									break;

								case "state":
									// State info is always ordered image, label, id, whichever
									// states type applies.
									String[] stateInfo = {reader.GetAttribute("image"), reader.GetAttribute("label"), reader.GetAttribute("id")};

									switch (currentStatesType)
									{
										case "unique":
											// The difference is computed only to reject reversed
											// bounds: min 10 and max 5 give -5 and the state is
											// skipped, while min 3 and max 3 give 0 and it is
											// kept. Int32.Parse throws if either bound is missing.
											int range = (Int32.Parse(reader.GetAttribute("maxValue"))) - (Int32.Parse(reader.GetAttribute("minValue")));
											String[] uniqueBounds = { reader.GetAttribute("minValue"), reader.GetAttribute("maxValue") }; 

											if (range < 0)
											{
												// This break leaves only the inner switch, skipping
												// the Add; the outer case still ends normally.
												break;
											}									
											stateIndicatorDescriptor.States.Add(uniqueBounds, stateInfo);
										break;

										case "range":
											// The range type applies the same reversed-bounds
											// check. Any states type other than unique or range
											// adds nothing.
											int rangemax = (Int32.Parse(reader.GetAttribute("maxValue"))) - (Int32.Parse(reader.GetAttribute("minValue")));
											String[] rangeBounds = { reader.GetAttribute("minValue"), reader.GetAttribute("maxValue") };
											if (rangemax < 0)
											{
												break;
											}
											stateIndicatorDescriptor.States.Add(rangeBounds, stateInfo);
											break;
									}

									break;

								case "layout":
									// A layout applies only when both its resolution and
									// orientation attributes equal the current settings compared
									// as integers. Other layouts are skipped, and if several match
									// for the same mode, the last one read wins.
									if (((int)KeyTouchApplication.UserSettings.CurrentResolution != Int32.Parse(reader.GetAttribute("resolution"))) ||
										((int)KeyTouchApplication.UserSettings.CurrentOrientation != Int32.Parse(reader.GetAttribute("orientation"))))
										break;

									//CONTRACTED
									if (reader.GetAttribute("mode") == "Contracted")
									{
										// The position has the form x,y,width,height; for example
										// "10,20,100,40" gives X 10, Y 20, width 100 and height
										// 40. Fewer than four parts throws and fails the load.
										String posContracted = reader.GetAttribute("position");
										String[] pos = posContracted.Split(',');


										switch (currentElement)
										{
											case "button":
												buttonDescriptor.GraphContractX = Int32.Parse(pos[0]);
												buttonDescriptor.GraphContractY = Int32.Parse(pos[1]);
												buttonDescriptor.GraphContractWidth = Int32.Parse(pos[2]);
												buttonDescriptor.GraphContractHeight = Int32.Parse(pos[3]);
												// Button and pulse layouts also read a background
												// and a showlabel flag; slidebar and image layouts
												// read only the show flag besides the position.
												buttonDescriptor.BackgroundContracted = reader.GetAttribute("bkgnd");
												buttonDescriptor.ShowOnContractedMode = bool.Parse(reader.GetAttribute("show"));
												buttonDescriptor.ShowLabelContracted = bool.Parse(reader.GetAttribute("showlabel"));
												break;

											case "pulse":
												pulseDescriptor.GraphContractX = Int32.Parse(pos[0]);
												pulseDescriptor.GraphContractY = Int32.Parse(pos[1]);
												pulseDescriptor.GraphContractWidth = Int32.Parse(pos[2]);
												pulseDescriptor.GraphContractHeight = Int32.Parse(pos[3]);
												pulseDescriptor.BackgroundContracted = reader.GetAttribute("bkgnd");
												pulseDescriptor.ShowOnContractedMode = bool.Parse(reader.GetAttribute("show"));
												pulseDescriptor.ShowLabelContracted = bool.Parse(reader.GetAttribute("showlabel"));
												break;

											case "slidebar":
												sliderDescriptor.GraphContractX = Int32.Parse(pos[0]);
												sliderDescriptor.GraphContractY = Int32.Parse(pos[1]);
												sliderDescriptor.GraphContractWidth = Int32.Parse(pos[2]);
												sliderDescriptor.GraphContractHeight = Int32.Parse(pos[3]);
												sliderDescriptor.ShowOnContractedMode = bool.Parse(reader.GetAttribute("show"));
												break;

											case "stateindicator":
												stateIndicatorDescriptor.GraphContractX = Int32.Parse(pos[0]);
												stateIndicatorDescriptor.GraphContractY = Int32.Parse(pos[1]);
												stateIndicatorDescriptor.GraphContractWidth = Int32.Parse(pos[2]);
												stateIndicatorDescriptor.GraphContractHeight = Int32.Parse(pos[3]);

												// fontColor is a red,green,blue triple such as
												// "255,128,0", parsed into three unsigned
												// components.
												String[] colorcontractedstate = reader.GetAttribute("fontColor").Split(',');
												stateIndicatorDescriptor.ContractedFontSize = Int32.Parse(reader.GetAttribute("fontSize"));
												stateIndicatorDescriptor.ContractedFontColorR = UInt32.Parse(colorcontractedstate[0]);
												stateIndicatorDescriptor.ContractedFontColorG = UInt32.Parse(colorcontractedstate[1]);
												stateIndicatorDescriptor.ContractedFontColorB = UInt32.Parse(colorcontractedstate[2]);
												stateIndicatorDescriptor.ContractedFontIsBold = Boolean.Parse(reader.GetAttribute("fontIsBold"));

												colorcontractedstate = reader.GetAttribute("fontColor").Split(',');
												stateIndicatorDescriptor.ContractedFontSize = Int32.Parse(reader.GetAttribute("fontSize"));
												stateIndicatorDescriptor.ContractedFontColorR = UInt32.Parse(colorcontractedstate[0]);
												stateIndicatorDescriptor.ContractedFontColorG = UInt32.Parse(colorcontractedstate[1]);
												stateIndicatorDescriptor.ContractedFontColorB = UInt32.Parse(colorcontractedstate[2]);
												stateIndicatorDescriptor.ContractedFontIsBold = Boolean.Parse(reader.GetAttribute("fontIsBold"));
												// Enum.Parse with ignoreCase matches the align
												// attribute against the LabelAlign member names
												// regardless of letter case.
												stateIndicatorDescriptor.ContractedLabelAlign = (LabelAlign)Enum.Parse(typeof(LabelAlign), reader.GetAttribute("align"), true);

												stateIndicatorDescriptor.ShowOnContractedMode = Boolean.Parse(reader.GetAttribute("show"));
												break;

											case "valueindicator":
												valueIndicatorDescriptor.GraphContractX = Int32.Parse(pos[0]);
												valueIndicatorDescriptor.GraphContractY = Int32.Parse(pos[1]);
												valueIndicatorDescriptor.GraphContractWidth = Int32.Parse(pos[2]);
												valueIndicatorDescriptor.GraphContractHeight = Int32.Parse(pos[3]);
												String[] colorvaluecontractedstate = reader.GetAttribute("fontColor").Split(',');
												valueIndicatorDescriptor.ContractedFontSize = Int32.Parse(reader.GetAttribute("fontSize"));
												valueIndicatorDescriptor.ContractedFontColorR = UInt32.Parse(colorvaluecontractedstate[0]);
												valueIndicatorDescriptor.ContractedFontColorG = UInt32.Parse(colorvaluecontractedstate[1]);
												valueIndicatorDescriptor.ContractedFontColorB = UInt32.Parse(colorvaluecontractedstate[2]);
												valueIndicatorDescriptor.ContractedFontIsBold = Boolean.Parse(reader.GetAttribute("fontIsBold"));
												valueIndicatorDescriptor.ContractedLabelAlign = (LabelAlign)Enum.Parse(typeof(LabelAlign), reader.GetAttribute("align"), true);

												valueIndicatorDescriptor.ShowOnContractedMode = Boolean.Parse(reader.GetAttribute("show"));
												break;

											case "label":
												labelDescriptor.GraphContractX = Int32.Parse(pos[0]);
												labelDescriptor.GraphContractY = Int32.Parse(pos[1]);
												labelDescriptor.GraphContractWidth = Int32.Parse(pos[2]);
												labelDescriptor.GraphContractHeight = Int32.Parse(pos[3]);
												String[] colorcontractedlabel = reader.GetAttribute("fontColor").Split(',');
												labelDescriptor.ContractedFontSize = Int32.Parse(reader.GetAttribute("fontSize"));
												labelDescriptor.ContractedFontColorR = UInt32.Parse(colorcontractedlabel[0]);
												labelDescriptor.ContractedFontColorG = UInt32.Parse(colorcontractedlabel[1]);
												labelDescriptor.ContractedFontColorB = UInt32.Parse(colorcontractedlabel[2]);
												labelDescriptor.ContractedFontIsBold = Boolean.Parse(reader.GetAttribute("fontIsBold"));
												labelDescriptor.ContractedLabelAlign = (LabelAlign)Enum.Parse(typeof(LabelAlign), reader.GetAttribute("align"), true);
												labelDescriptor.ShowOnContractedMode = Boolean.Parse(reader.GetAttribute("show"));
												break;

											case "image":
												imageDescriptor.GraphContractX = Int32.Parse(pos[0]);
												imageDescriptor.GraphContractY = Int32.Parse(pos[1]);
												imageDescriptor.GraphContractWidth = Int32.Parse(pos[2]);
												imageDescriptor.GraphContractHeight = Int32.Parse(pos[3]);
												imageDescriptor.ShowOnContractedMode = Boolean.Parse(reader.GetAttribute("show"));
												break;
										}
									}

									//EXPANDED
									if (reader.GetAttribute("mode") == "Expanded")
									{
										// The Expanded check is a separate if, so a mode attribute
										// that is neither Contracted nor Expanded leaves every
										// descriptor unchanged.
										String posExpanded = reader.GetAttribute("position");
                                        String[] position = posExpanded.Split(',');

										switch (currentElement)
										{
											case "button":
												buttonDescriptor.GraphExpandX = Int32.Parse(position[0]);
												buttonDescriptor.GraphExpandY = Int32.Parse(position[1]);
												buttonDescriptor.GraphExpandWidth = Int32.Parse(position[2]);
												buttonDescriptor.GraphExpandHeight = Int32.Parse(position[3]);
												buttonDescriptor.BackgroundExpand = reader.GetAttribute("bkgnd");
												buttonDescriptor.ShowOnExpandedMode = bool.Parse(reader.GetAttribute("show"));
												buttonDescriptor.ShowLabelExpand = bool.Parse(reader.GetAttribute("showlabel"));
												break;

											case "pulse":
												pulseDescriptor.GraphExpandX = Int32.Parse(position[0]);
												pulseDescriptor.GraphExpandY = Int32.Parse(position[1]);
												pulseDescriptor.GraphExpandWidth = Int32.Parse(position[2]);
												pulseDescriptor.GraphExpandHeight = Int32.Parse(position[3]);
												pulseDescriptor.BackgroundExpand = reader.GetAttribute("bkgnd");
												pulseDescriptor.ShowOnExpandedMode = bool.Parse(reader.GetAttribute("show"));
												pulseDescriptor.ShowLabelExpand = bool.Parse(reader.GetAttribute("showlabel"));
												break;

											case "slidebar":
												sliderDescriptor.GraphExpandX = Int32.Parse(position[0]);
												sliderDescriptor.GraphExpandY = Int32.Parse(position[1]);
												sliderDescriptor.GraphExpandWidth = Int32.Parse(position[2]);
												sliderDescriptor.GraphExpandHeight = Int32.Parse(position[3]);
												sliderDescriptor.ShowOnExpandedMode = bool.Parse(reader.GetAttribute("show"));
												break;

											case "stateindicator":
												stateIndicatorDescriptor.GraphExpandX = Int32.Parse(position[0]);
												stateIndicatorDescriptor.GraphExpandY = Int32.Parse(position[1]);
												stateIndicatorDescriptor.GraphExpandWidth = Int32.Parse(position[2]);
												stateIndicatorDescriptor.GraphExpandHeight = Int32.Parse(position[3]);
                                                String[] colorexpandedstate = reader.GetAttribute("fontColor").Split(',');
												stateIndicatorDescriptor.ExpandedFontSize = Int32.Parse(reader.GetAttribute("fontSize"));
												stateIndicatorDescriptor.ExpandedFontColorR = UInt32.Parse(colorexpandedstate[0]);
												stateIndicatorDescriptor.ExpandedFontColorG = UInt32.Parse(colorexpandedstate[1]);
												stateIndicatorDescriptor.ExpandedFontColorB = UInt32.Parse(colorexpandedstate[2]);
												stateIndicatorDescriptor.ExpandedFontIsBold = Boolean.Parse(reader.GetAttribute("fontIsBold"));
												// The expanded layout fills its own size, color,
												// bold and alignment fields, independent of the
												// contracted ones.
												stateIndicatorDescriptor.ExpandedLabelAlign = (LabelAlign)Enum.Parse(typeof(LabelAlign), reader.GetAttribute("align"), true);
												stateIndicatorDescriptor.ShowOnExpandedMode = Boolean.Parse(reader.GetAttribute("show"));
												break;

											case "valueindicator":
												valueIndicatorDescriptor.GraphExpandX = Int32.Parse(position[0]);
												valueIndicatorDescriptor.GraphExpandY = Int32.Parse(position[1]);
												valueIndicatorDescriptor.GraphExpandWidth = Int32.Parse(position[2]);
												valueIndicatorDescriptor.GraphExpandHeight = Int32.Parse(position[3]);
                                                String[] colorexpandedvalue = reader.GetAttribute("fontColor").Split(',');
												valueIndicatorDescriptor.ExpandedFontSize = Int32.Parse(reader.GetAttribute("fontSize"));
												valueIndicatorDescriptor.ExpandedFontColorR = UInt32.Parse(colorexpandedvalue[0]);
												valueIndicatorDescriptor.ExpandedFontColorG = UInt32.Parse(colorexpandedvalue[1]);
												valueIndicatorDescriptor.ExpandedFontColorB = UInt32.Parse(colorexpandedvalue[2]);
												valueIndicatorDescriptor.ExpandedFontIsBold = Boolean.Parse(reader.GetAttribute("fontIsBold"));
												valueIndicatorDescriptor.ExpandedLabelAlign = (LabelAlign)Enum.Parse(typeof(LabelAlign), reader.GetAttribute("align"), true);
												valueIndicatorDescriptor.ShowOnExpandedMode = Boolean.Parse(reader.GetAttribute("show"));
												break;

											case "label":
												labelDescriptor.GraphExpandX = Int32.Parse(position[0]);
												labelDescriptor.GraphExpandY = Int32.Parse(position[1]);
												labelDescriptor.GraphExpandWidth = Int32.Parse(position[2]);
												labelDescriptor.GraphExpandHeight = Int32.Parse(position[3]);
                                                String[] colorexpandedlabel = reader.GetAttribute("fontColor").Split(',');
												labelDescriptor.ExpandedFontSize = int.Parse(reader.GetAttribute("fontSize"));
												labelDescriptor.ExpandedFontColorR = uint.Parse(colorexpandedlabel[0]);
												labelDescriptor.ExpandedFontColorG = uint.Parse(colorexpandedlabel[1]);
												labelDescriptor.ExpandedFontColorB = uint.Parse(colorexpandedlabel[2]);
												labelDescriptor.ExpandedFontIsBold = bool.Parse(reader.GetAttribute("fontIsBold"));
												labelDescriptor.ExpandedLabelAlign = (LabelAlign)Enum.Parse(typeof(LabelAlign), reader.GetAttribute("align"), true);
												labelDescriptor.ShowOnExpandedMode = bool.Parse(reader.GetAttribute("show"));
												break;

											case "image":
												imageDescriptor.GraphExpandX = Int32.Parse(position[0]);
												imageDescriptor.GraphExpandY = Int32.Parse(position[1]);
												imageDescriptor.GraphExpandWidth = Int32.Parse(position[2]);
												imageDescriptor.GraphExpandHeight = Int32.Parse(position[3]);
												imageDescriptor.ShowOnExpandedMode = Boolean.Parse(reader.GetAttribute("show"));
												break;
										}
									}
									break;
							}
							break;

						// End tags are where completed descriptors are moved into the current
						// device, so an element's data is only kept once its closing tag has been
						// read.
						case XmlNodeType.EndElement:
							switch (reader.Name)
							{
								case "label":
									currentElement = "";
									currentDevice.Labels.Add(labelDescriptor);
									labelDescriptor = new LabelDescriptor();
									break;

								case "trivialcommand":
									currentDevice.TrivialCommands.Add(trivialDescriptor);
									trivialDescriptor = new TrivialDescriptor();
									break;

								case "image":
									currentElement = "";
									currentDevice.Images.Add(imageDescriptor);
									imageDescriptor = new ImageDescriptor();
									break;

								case "iconheader":
									currentDevice.Iconsheader.Add(iconDescriptor);
									iconDescriptor = new IconHeaderDescriptor();
									break;

								case "button":
									currentElement = "";
									currentDevice.Actions.Add(buttonDescriptor);
									buttonDescriptor = new ButtonActionDescriptor();
									break;

								case "slidebar":
									currentElement = "";
									currentDevice.Actions.Add(sliderDescriptor);
									sliderDescriptor = new SliderActionDescriptor();
									break;

								case "pulse":
									currentElement = "";
									currentDevice.Actions.Add(pulseDescriptor);
									pulseDescriptor = new PulseActionDescriptor();
									break;

								case "type":
									// Devices are appended in file order, so the list position of
									// a device matches its position in the catalog file.
									_deviceDescriptors.Add(currentDevice);
									currentDevice = new DeviceDescriptor();
									break;

								// Both indicator kinds go into the same Indicators collection, in
								// file order.
								case "valueindicator":
									currentDevice.Indicators.Add(valueIndicatorDescriptor);
									valueIndicatorDescriptor = new ValueIndicatorDescriptor();
									break;

								case "stateindicator":
									currentDevice.Indicators.Add(stateIndicatorDescriptor);
									stateIndicatorDescriptor = new StateIndicatorDescriptor();
									break;

								// Parameters of all three kinds share one collection, in the same
								// order as their Index numbers.
								case "parameterfield":
									currentDevice.Parameters.Add(fieldDescriptor);
									fieldDescriptor = new FieldParameterDescriptor();
									break;

								case "parameterlist":
									currentDevice.Parameters.Add(listDescriptor);
									listDescriptor = new ListParameterDescriptor();
									break;

								case "list":
									currentDevice.Parameters.Add(listKNXDescriptor);
									listKNXDescriptor = new ListParameterKNXDescriptor();
									break;
							}
							break;
					}
				}
                // Reached only after the whole file has been read without an exception.
                reader.Close();
				ret = true;
			}

			catch (Exception e)
			{
				// Closes the reader only if it is still open, so that the file handle is released
				// on failure as well.
				if (reader.ReadState != ReadState.Closed)
				{
					reader.Close();
				}

                KeyTouchApplication.Log("Exception in UserSettings.LoadDisplayConfiguration", e);

				// Any exception drops every device parsed so far, so the catalog is either fully
				// loaded or empty.
				_deviceDescriptors.Clear();
				ret = false;
			}
			return ret;
		}
		
		
		/// <summary>
		/// Get the categories list
		/// </summary>
		/// <returns> categorie name and categorie label </returns>
		public Dictionary<String, String> GetCategories()
		{
			// Skips a category only when it repeats the previous device's category, which relies
			// on devices of one category being adjacent, as the parser produces for each category
			// element. A name that recurs after a different one makes Add throw.
			Dictionary<String, String> categories = new Dictionary<String, String>();
			String category = "";
			foreach (DeviceDescriptor d in _deviceDescriptors)
			{
				// Skips a null category name, which comes from a category element that has no name
				// attribute.
				if (category != d.CategoryName && d.CategoryName!=null)
				{
					categories.Add(d.CategoryName, d.CategoryLabel);
					category = d.CategoryName;
				}
			}
			return categories;
		}

		
		/// <summary>
		/// Get the categories types by categorie
		/// </summary>
		/// <param name="category"> selected categorie </param>
		/// <returns> type name and type label </returns>
		public Dictionary<String, String> GetTypeByCategory(String category)
		{
			// Type names must be unique within a category, since Dictionary.Add throws on a
			// repeated key.
			Dictionary<String, String> categories_types = new Dictionary<String, String>();
			foreach (DeviceDescriptor d in _deviceDescriptors)
			{
				if (d.CategoryName == category)
				{
					categories_types.Add(d.TypeName, d.TypeLabel);
				}
			}
			return categories_types;
		}
		
		
		/// <summary>
		/// Get the index of the selected device in the arraylist of Device descriptors
		/// </summary>
		/// <param name="category"> category type </param>
		/// <param name="type"> type </param>
		/// <returns> char value </returns>
		public char GetDeviceDescriptorIndex(String category, String type)
		{
			// Linear scan over the whole list; the first device that matches both category and
			// type wins.
			for (int i = 0; i < _deviceDescriptors.Count; i++)
			{
				if (_deviceDescriptors[i].CategoryName == category && _deviceDescriptors[i].TypeName == type)
				{
					return Convert.ToChar(i);
				}
			}
			// When no device matches, character code 255 is returned.
			return Convert.ToChar(255);
		}
		
		
		/// <summary>
		/// Return Device descriptor matching with the category
		/// </summary>
		/// <param name="category"> selected category </param>
		/// <returns> device descriptor </returns>
        public List<DeviceDescriptor> GetDeviceDescriptors(String category)
		{
            // Returns a new list, so the caller can change its membership without touching the
            // catalog, although the descriptors in it are the stored instances.
            List<DeviceDescriptor> deviceDescriptorArrayList = new List<DeviceDescriptor>();
			foreach (DeviceDescriptor d in _deviceDescriptors)
			{
				if (d.CategoryName == category)
				{
					deviceDescriptorArrayList.Add(d);
				}
			}
			return deviceDescriptorArrayList;
		}

		
		/// <summary>
		/// Return Device descriptor matching with the category and the type
		/// </summary>
		/// <param name="category"> selected category </param>
		/// <param name="type"> type of device descriptor </param>
		/// <returns> device descriptor </returns>
        public DeviceDescriptor GetDeviceDescriptor(String category, String type)
		{
			// With no match, the caller gets a new empty descriptor rather than null.
			DeviceDescriptor ret = new DeviceDescriptor();

			foreach (DeviceDescriptor d in _deviceDescriptors)
			{
				if (d.CategoryName == category && d.TypeName == type)
				{
					// Devices without parameters are returned as the stored instance, shared with
					// the catalog. Devices with parameters are deep-copied, so changes to the
					// copy's parameters leave the catalog entry untouched.
					if (d.Parameters.Count == 0)
					{
						ret = d;
						break;
					}
					else
					{
						ret = CopyObject(d);
						break;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Makes a deep copy by serializing to memory and deserializing back. Only members that
		/// XmlSerializer can write and read survive the copy.
		/// </summary>
		private static DeviceDescriptor CopyObject(DeviceDescriptor oObject)
		{
			XmlSerializer oXmlSerializer;

			// Only create an XmlSerializer for this given type if we haven't created one already
			if (!m_descriptorSerializers.TryGetValue(oObject.GetType(), out oXmlSerializer))
			{
				// The extra types let the serializer handle derived descriptor objects held in
				// lists typed by their base classes.
				oXmlSerializer = new XmlSerializer(oObject.GetType(), m_serializableTypes);
				m_descriptorSerializers.Add(oObject.GetType(), oXmlSerializer);
			}

			using (MemoryStream ms = new MemoryStream())
			{
				oXmlSerializer.Serialize(ms, oObject);
				// Rewinds the stream so that deserialization reads from the start of what was just
				// written.
				ms.Position = 0;

				return (DeviceDescriptor)oXmlSerializer.Deserialize(ms);
			}
		}

		#endregion

		#region Properties
		/// <summary>
		/// Exposes the live list itself, so callers see later reloads and can modify the catalog
		/// directly.
		/// </summary>
		public List<DeviceDescriptor> DeviceDescriptors
		{
			get { return _deviceDescriptors; }
		}

		public String CatalogDeviceFileName
		{
			// Combined with KeyTouchApplication.SetupFilesDirectory to locate the file that
			// LoadDeviceCatalog reads.
			get { return "TebisCatalog.xml"; }
		}

        public String CatalogDeviceArchiveFileName
        {
            get { return "TebisCatalogArchive.xml"; }
        }

		public String DeviceCatalogFileVersion
		{
			get { return _deviceCatalogFileVersion; }
		}

		#endregion

		/// <summary>
		/// Passed as extra types to every serializer created in CopyObject; a derived type missing
		/// from this array cannot be serialized inside a device.
		/// </summary>
		private static Type[] m_serializableTypes = new Type[]{typeof(ActionDescriptor),typeof(CommandDescriptor),typeof(PulseActionDescriptor),typeof(ButtonActionDescriptor),typeof(SendSliderValue)    		                                                       	
			,typeof(IndicatorDescriptor),typeof(StateIndicatorDescriptor),typeof(ValueIndicatorDescriptor),typeof(ParameterDescriptor),typeof(ListParameterDescriptor),
			typeof(ListParameterKNXDescriptor),typeof(FieldParameterDescriptor),typeof(LabelDescriptor),typeof(ImageDescriptor),typeof(TrivialDescriptor)};

        /// <summary>
        /// Static, so it is shared by all catalog instances; one serializer is built per runtime
        /// type on first copy and reused afterwards.
        /// </summary>
        private static Dictionary<Type, XmlSerializer> m_descriptorSerializers = new Dictionary<Type, XmlSerializer>();
	}
}
