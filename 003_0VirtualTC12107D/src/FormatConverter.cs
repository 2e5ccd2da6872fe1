namespace KnxLinking
{
	using System;

	/// <summary>
	/// This class is used to convert KNX object value between XML, KNX and string.
	/// </summary>
	public class FormatConverter
	{
		/// <summary>
		/// Convert a KBsettings object type to a KNX one.
		/// </summary>
		/// <param name="par_Type">Object type in String format</param>
		/// <returns>Object type in EObjectType format</returns>
		public EObjectType ObjectTypeToKnx(string par_Type)
		{
			var res = EObjectType.DPT_1BIT_TYPE;
			switch (par_Type)
			{
				case "DPT_1BIT_TYPE":
					res = EObjectType.DPT_1BIT_TYPE;
					break;

				case "DPT_2BITS_TYPE":
					res = EObjectType.DPT_2BITS_TYPE;
					break;

				case "DPT_3BITS_TYPE":
					res = EObjectType.DPT_3BITS_TYPE;
					break;

				case "DPT_4BITS_TYPE":
					res = EObjectType.DPT_4BITS_TYPE;
					break;

				case "DPT_5BITS_TYPE":
					res = EObjectType.DPT_5BITS_TYPE;
					break;

				case "DPT_6BITS_TYPE":
					res = EObjectType.DPT_6BITS_TYPE;
					break;

				case "DPT_7BITS_TYPE":
					res = EObjectType.DPT_7BITS_TYPE;
					break;

				case "DPT_1BYTE_TYPE":
					res = EObjectType.DPT_1BYTE_TYPE;
					break;

				case "DPT_2BYTES_TYPE":
					res = EObjectType.DPT_2BYTES_TYPE;
					break;

				case "DPT_3BYTES_TYPE":
					res = EObjectType.DPT_3BYTES_TYPE;
					break;

				case "DPT_4BYTES_TYPE":
					res = EObjectType.DPT_4BYTES_TYPE;
					break;

				case "DPT_8BYTES_TYPE":
					res = EObjectType.DPT_8BYTES_TYPE;
					break;

				case "DPT_10BYTES_TYPE":
					res = EObjectType.DPT_10BYTES_TYPE;
					break;

				case "DPT_14BYTES_TYPE":
					res = EObjectType.DPT_14BYTES_TYPE;
					break;

				default:
					break;
			}

			return res;
		}

		/// <summary>
		/// Convert a KNX object type to a KBsettings one.
		/// </summary>
		/// <param name="par_TypeKnxFormat">Object type in EObjectType format</param>
		/// <returns>Object type in string format</returns>
		public string ObjectTypeToString(EObjectType par_TypeKnxFormat)
		{
			var res = "ERROR";
			switch (par_TypeKnxFormat)
			{
				case EObjectType.DPT_1BIT_TYPE:
					res = "DPT_1BIT_TYPE";
					break;

				case EObjectType.DPT_2BITS_TYPE:
					res = "DPT_2BITS_TYPE";
					break;

				case EObjectType.DPT_3BITS_TYPE:
					res = "DPT_3BITS_TYPE";
					break;

				case EObjectType.DPT_4BITS_TYPE:
					res = "DPT_4BITS_TYPE";
					break;

				case EObjectType.DPT_5BITS_TYPE:
					res = "DPT_5BITS_TYPE";
					break;

				case EObjectType.DPT_6BITS_TYPE:
					res = "DPT_6BITS_TYPE";
					break;

				case EObjectType.DPT_7BITS_TYPE:
					res = "DPT_7BITS_TYPE";
					break;

				case EObjectType.DPT_1BYTE_TYPE:
					res = "DPT_1BYTE_TYPE";
					break;

				case EObjectType.DPT_2BYTES_TYPE:
					res = "DPT_2BYTES_TYPE";
					break;

				case EObjectType.DPT_3BYTES_TYPE:
					res = "DPT_3BYTES_TYPE";
					break;

				case EObjectType.DPT_4BYTES_TYPE:
					res = "DPT_4BYTES_TYPE";
					break;

				case EObjectType.DPT_8BYTES_TYPE:
					res = "DPT_8BYTES_TYPE";
					break;

				case EObjectType.DPT_10BYTES_TYPE:
					res = "DPT_10BYTES_TYPE";
					break;

				case EObjectType.DPT_14BYTES_TYPE:
					res = "DPT_14BYTES_TYPE";
					break;

				default:
					break;
			}

			return res;
		}

		/// <summary>
		/// Convert a KBsettings value to a KNX one.
		/// </summary>
		/// <param name="par_eisType">Kind of object in KBsettings</param>
		/// <param name="par_ObjectTypeName">Type of the object in KNX</param>
		/// <param name="par_Value">Value in KBsettings format</param>
		/// <param name="par_ParamValue">Optional parameter used with some objects</param>
		/// <returns>Value in KNX format</returns>
		public byte[] ObjectValueToKnx(string par_eisType, string par_ObjectTypeName, string par_Value, string par_ParamValue)
		{
			byte[] res;
			var culture = new System.Globalization.CultureInfo("fr-FR"); // Used with double
			string[] temp;

			switch (par_eisType)
			{
				case "EIS1": // BOOLEAN
					res = new byte[1];
					if (par_ObjectTypeName == "DPT_BOOL")
					{
						if (par_ParamValue != null && int.Parse(par_ParamValue) == 1)
						{
							if (par_Value == "1")
							{
								par_Value = "0";
							}
							else
							{
								par_Value = "1";
							}
						}
					}

					res[0] = KnxConverters.IntToEIS1(int.Parse(par_Value));
					break;

				case "EIS2": // 3-BIT CONTROLLED
					res = new byte[1];
					temp = new string[2]; // 0=Control / 1=StepWise
					temp = par_Value.Split(',');
					res[0] = KnxConverters.ValueToEIS2(int.Parse(temp[0]), this.GetStepCodeForEIS2(temp[1]));
					break;

				case "EIS3": // TIME
					res = new byte[3];
					res = KnxConverters.DateTimeToEIS3(DateTime.Parse(par_Value));
					break;

				case "EIS4": // DATE
					res = new byte[3];
					res = KnxConverters.DateTimeToEIS4(DateTime.Parse(par_Value));
					break;

				case "EIS5": // FLOAT
					res = new byte[2];
					try
					{
						res = KnxConverters.ValueToEIS5(double.Parse(par_Value, culture));
					}
					catch (Exception)
					{
						culture = new System.Globalization.CultureInfo("en-US");
						res = KnxConverters.ValueToEIS5(double.Parse(par_Value, culture));
					}

					break;

				case "EIS6": // 8-BIT UNSIGNED VALUE (%)
					res = new byte[1];
					if (par_ObjectTypeName == "DPT_ROTATION_ANGLE")
					{
						try
						{
							res[0] = KnxConverters.PercentToEIS6(double.Parse(par_Value, culture));
						}
						catch (Exception)
						{
							culture = new System.Globalization.CultureInfo("en-US");
							res[0] = KnxConverters.PercentToEIS6(double.Parse(par_Value, culture));
						}
					}
					else if (par_ObjectTypeName == "DPT_SCALING")
					{
						try
						{
							res[0] = KnxConverters.PercentToEIS6(double.Parse(par_Value, culture));
						}
						catch (Exception)
						{
							culture = new System.Globalization.CultureInfo("en-US");
							res[0] = KnxConverters.PercentToEIS6(double.Parse(par_Value, culture));
						}
					}
					else if (par_ObjectTypeName == "DPT_SCENE_CONTROL")
					{
						res[0] = KnxConverters.SceneToEIS6(byte.Parse(par_Value), byte.Parse(par_ParamValue));
					}
					else if (par_ObjectTypeName == "DPT_HVAC_MODE")
					{
						res[0] = KnxConverters.HVACModeToEIS6(int.Parse(par_Value));
					}
					else
					{
						try
						{
							res[0] = KnxConverters.PercentToEIS6(double.Parse(par_Value, culture));
						}
						catch (Exception)
						{
							culture = new System.Globalization.CultureInfo("en-US");
							res[0] = KnxConverters.PercentToEIS6(double.Parse(par_Value, culture));
						}
					}

					break;

				case "EIS7": // SIGNED VALUE
					res = new byte[1];
					res[0] = KnxConverters.IntToEIS1(int.Parse(par_Value));
					break;

				case "EIS8": // PRIORITY
					res = new byte[1];
					var prioState = KnxConverters.GetPriorityEIS8FromString(par_Value, par_ParamValue);
					res[0] = KnxConverters.PriorityStateToEIS8(prioState);
					break;

				case "EIS9": // 4-OCTET FLOAT VALUE
					res = new byte[4];
					res = KnxConverters.ValueToDatapoint14(float.Parse(par_Value));
					break;

				case "EIS10": // 16-BIT SIGNED VALUE
					res = new byte[2];
					res = KnxConverters.SignedValueToEIS10(short.Parse(par_Value));
					break;

				case "EIS11": // 32-BIT SIGNED VALUE
					res = new byte[4];
					res = KnxConverters.SignedValueToEIS11(int.Parse(par_Value));
					break;

				case "EIS12": // ACCESS CONTROL
					res = new byte[4];
					res = KnxConverters.AccessRightToEIS12(par_Value);
					break;

				case "EIS13": // ASCII CHARACTER
					res = new byte[1];
					res[0] = KnxConverters.CharToEIS13(par_Value[0]);
					break;

				case "EIS14": // 8-BIT UNSIGNED VALUE
					res = new byte[1];
					res[0] = KnxConverters.BinaryCounterToEIS14((char)int.Parse(par_Value));
					break;

				case "EIS15":
					res = new byte[112];
					res = KnxConverters.StringToEIS15(par_Value);
					break;

				default:
					res = new byte[1];
					break;
			}

			return res;
		}

		/// <summary>
		/// Convert a KNX value to a KBsettings one.
		/// </summary>
		/// <param name="par_ObjectTypeName">Type of the object in KBsettings</param>
		/// <param name="par_eisType">Kind of object in KBsettings</param>
		/// <param name="par_ValueKnxFormat">Value in KNX format</param>
		/// <param name="par_ParamValue">Optional parameter used with some objects</param>
		/// <returns>Value in KBsettings format</returns>
		public string ObjectValueToString(string par_ObjectTypeName, string par_eisType, byte[] par_ValueKnxFormat, string par_ParamValue)
		{
			var res = "ERROR";
			var culture = new System.Globalization.CultureInfo("fr-FR");

			switch (par_eisType)
			{
				case "EIS1": // BOOLEAN
					if (par_ObjectTypeName == "DPT_BOOL")
					{
						if (par_ParamValue != null && int.Parse(par_ParamValue) == 1)
						{
							par_ValueKnxFormat = (byte[])par_ValueKnxFormat.Clone(); // invert the read value, not the object's KNX value
							if (par_ValueKnxFormat[0] == 1)
							{
								par_ValueKnxFormat[0] = 0;
							}
							else
							{
								par_ValueKnxFormat[0] = 1;
							}
						}
					}

					res = KnxConverters.EIS1ToInt(par_ValueKnxFormat[0]).ToString();
					break;

				case "EIS2": // 3-BIT CONTROLLED
					res = KnxConverters.EIS2ToValue(par_ValueKnxFormat[0]).ToString();
					break;

				case "EIS3": // TIME
					res = Convert.ToString(KnxConverters.EIS3ToDateTime(par_ValueKnxFormat));
					break;

				case "EIS4": // DATE
					res = Convert.ToString(KnxConverters.EIS4ToDateTime(par_ValueKnxFormat));
					break;

				case "EIS5": // FLOAT
					res = Convert.ToString(KnxConverters.EIS5ToValue(par_ValueKnxFormat), culture);
					break;

				case "EIS6": // 8-BIT UNSIGNED VALUE (%)
					if (par_ObjectTypeName == "DPT_ROTATION_ANGLE")
					{
						var rotAngle = Math.Round(KnxConverters.EIS6ToPercent(par_ValueKnxFormat[0]));
						res = rotAngle.ToString("0", culture);
					}
					else if (par_ObjectTypeName == "DPT_SCALING")
					{
						var scaling = Math.Round(KnxConverters.EIS6ToPercent(par_ValueKnxFormat[0]));
						res = scaling.ToString("0", culture);
					}
					else if (par_ObjectTypeName == "DPT_SCENE_CONTROL")
					{
						res = KnxConverters.EIS6ToScene(par_ValueKnxFormat[0]);
					}
					else if (par_ObjectTypeName == "DPT_HVAC_MODE")
					{
						res = KnxConverters.EIS6ToHVACMode(par_ValueKnxFormat[0]);
					}
					else
					{
						res = "ERROR";
					}

					break;

				case "EIS7": // SIGNED VALUE
					res = KnxConverters.EIS1ToInt(par_ValueKnxFormat[0]).ToString();
					break;

				case "EIS8": // PRIORITY
					res = KnxConverters.EIS8ToPriorityState(par_ValueKnxFormat[0]).ToString();
					break;

				case "EIS9": // 4-OCTET FLOAT VALUE
					res = KnxConverters.Datapoint14ToValue(par_ValueKnxFormat).ToString();
					break;

				case "EIS10": // 16-BIT SIGNED VALUE
					res = KnxConverters.EIS10ToValueSigned(par_ValueKnxFormat).ToString();
					break;

				case "EIS11": // 32-BIT SIGNED VALUE
					res = unchecked((int)KnxConverters.EIS11ToValueUnsigned(par_ValueKnxFormat)).ToString();
					break;

				case "EIS12": // ACCESS CONTROL
					res = KnxConverters.EIS12ToAccessRight(par_ValueKnxFormat).ToString();
					break;

				case "EIS13": // ASCII CHARACTER
					res = KnxConverters.EIS13ToChar(par_ValueKnxFormat[0]).ToString();
					break;

				case "EIS14": // 8-BIT UNSIGNED VALUE
					res = KnxConverters.EIS14ToBinaryCounter(par_ValueKnxFormat[0]).ToString();
					break;

				case "EIS15":
					res = KnxConverters.EIS15ToString(par_ValueKnxFormat).ToString();
					break;

				case "EISFaulty":
					res = Convert.ToString(KnxConverters.EISFaultyToDateTime(par_ValueKnxFormat));
					break;

				default:
					break;
			}

			return res;
		}

		/// <summary>
		/// Check if the size of the received data is ok.
		/// </summary>
		/// <param name="par_EisType">Type of the KNX object</param>
		/// <param name="par_Size">Size of the received data</param>
		/// <param name="par_ObjectTypeKnxFormat">Type of the KNX object</param>
		/// <returns>True if it is ok</returns>
		public bool ObjectValueSizeIsOk(string par_EisType, int par_Size, EObjectType par_ObjectTypeKnxFormat)
		{
			bool res = false;

			switch (par_EisType)
			{
				case "EIS1":
				case "EIS7":
					if (par_Size == 1 && par_ObjectTypeKnxFormat == EObjectType.DPT_1BIT_TYPE)
					{
						res = true;
					}

					break;

				case "EIS8":
					if (par_Size == 1 && par_ObjectTypeKnxFormat == EObjectType.DPT_2BITS_TYPE)
					{
						res = true;
					}

					break;

				case "EIS2":
					if (par_Size == 1 && par_ObjectTypeKnxFormat == EObjectType.DPT_4BITS_TYPE)
					{
						res = true;
					}

					break;

				case "EIS6":
				case "EIS13":
				case "EIS14":
					if (par_Size == 1 && par_ObjectTypeKnxFormat == EObjectType.DPT_1BYTE_TYPE)
					{
						res = true;
					}

					break;

				case "EIS5":
				case "EIS10":
					if (par_Size == 2 && par_ObjectTypeKnxFormat == EObjectType.DPT_2BYTES_TYPE)
					{
						res = true;
					}

					break;

				case "EIS3":
				case "EIS4":
					if (par_Size == 3 && par_ObjectTypeKnxFormat == EObjectType.DPT_3BYTES_TYPE)
					{
						res = true;
					}

					break;

				case "EIS9":
				case "EIS11":
				case "EIS12":
					if (par_Size == 4 && par_ObjectTypeKnxFormat == EObjectType.DPT_4BYTES_TYPE)
					{
						res = true;
					}

					break;

				case "EIS15":
					if (par_Size == 14 && par_ObjectTypeKnxFormat == EObjectType.DPT_14BYTES_TYPE)
					{
						res = true;
					}

					break;

				case "EISFaulty":
					if (par_Size == 8 && par_ObjectTypeKnxFormat == EObjectType.DPT_8BYTES_TYPE)
					{
						res = true;
					}

					break;

				default:
					break;
			}

			return res;
		}

		/// <summary>
		/// Function used by Status EIP frame to check if a string object value is ok.
		/// </summary>
		/// <param name="par_EisType">Type of the KNX object based on EIS format (string)</param>
		/// <param name="par_ObjectTypeName">Type of the KNX object (string)</param>
		/// <param name="par_StringValue">Value of the KNX object (string)</param>
		/// <param name="par_ObjectTypeKnxFormat">Type of the KNX object (int)</param>
		/// <returns>ok or not</returns>
		public bool StringObjectValueIsOk(string par_EisType, string par_ObjectTypeName, string par_StringValue, EObjectType par_ObjectTypeKnxFormat)
		{
			bool res = false;
			try
			{
				string[] temp;

				switch (par_EisType)
				{
					case "EIS1":
						if (byte.Parse(par_StringValue) < 2 && byte.Parse(par_StringValue) >= 0 && par_ObjectTypeKnxFormat == EObjectType.DPT_1BIT_TYPE)
						{
							res = true;
						}

						break;

					case "EIS2":
						temp = new string[2]; // 0=Control / 1=StepWise
						temp = par_StringValue.Split(',');
						if (temp.Length == 2 && byte.Parse(temp[0]) < 2 && byte.Parse(temp[0]) >= 0)
						{
							var stepCode = this.GetStepCodeForEIS2(temp[1]);
							if (par_ObjectTypeKnxFormat == EObjectType.DPT_4BITS_TYPE)
							{
								res = true;
							}
						}

						break;

					case "EIS8":
						if (byte.Parse(par_StringValue) < 4 && byte.Parse(par_StringValue) >= 0 && par_ObjectTypeKnxFormat == EObjectType.DPT_2BITS_TYPE)
						{
							res = true;
						}

						break;

					case "EIS6":
						if (par_ObjectTypeName == "DPT_ROTATION_ANGLE")
						{
							if (double.Parse(par_StringValue) <= 100 && double.Parse(par_StringValue) >= 0 && par_ObjectTypeKnxFormat == EObjectType.DPT_1BYTE_TYPE)
							{
								res = true;
							}
						}
						else if (par_ObjectTypeName == "DPT_SCALING")
						{
							if (byte.Parse(par_StringValue) <= 100 && byte.Parse(par_StringValue) >= 0 && par_ObjectTypeKnxFormat == EObjectType.DPT_1BYTE_TYPE)
							{
								res = true;
							}
						}
						else if (par_ObjectTypeName == "DPT_SCENE_CONTROL")
						{
							temp = new string[2]; // 0=Control / 1=Scene number
							temp = par_StringValue.Split(',');
							if (byte.Parse(temp[0]) < 2 && byte.Parse(temp[0]) >= 0 && byte.Parse(temp[0]) >= 0 && byte.Parse(temp[0]) <= 63 && par_ObjectTypeKnxFormat == EObjectType.DPT_1BYTE_TYPE)
							{
								res = true;
							}
						}
						else if (par_ObjectTypeName == "DPT_HVAC_MODE")
						{
							if (byte.Parse(par_StringValue) < 5 && byte.Parse(par_StringValue) >= 0 && par_ObjectTypeKnxFormat == EObjectType.DPT_1BYTE_TYPE)
							{
								res = true;
							}
						}
						else
						{
							res = false;
						}

						break;

					case "EIS5":
						float.Parse(par_StringValue);
						if (par_ObjectTypeKnxFormat == EObjectType.DPT_2BYTES_TYPE)
						{
							res = true;
						}

						break;

					case "EIS3":
					case "EIS4":
						DateTime.Parse(par_StringValue);
						if (par_ObjectTypeKnxFormat == EObjectType.DPT_3BYTES_TYPE)
						{
							res = true;
						}

						break;

					case "EISFaulty":
						DateTime.Parse(par_StringValue);
						if (par_ObjectTypeKnxFormat == EObjectType.DPT_8BYTES_TYPE)
						{
							res = true;
						}

						break;

					default:
						break;
				}
			}
			catch (Exception)
			{
			}

			return res;
		}

		private KnxConverters.StepCode GetStepCodeForEIS2(string par_StepCode)
		{
			switch (int.Parse(par_StepCode))
			{
				case 1:
					return KnxConverters.StepCode.Step1;
				case 2:
					return KnxConverters.StepCode.Step2;
				case 3:
					return KnxConverters.StepCode.Step3;
				case 4:
					return KnxConverters.StepCode.Step4;
				case 5:
					return KnxConverters.StepCode.Step5;
				case 6:
					return KnxConverters.StepCode.Step6;
				case 7:
					return KnxConverters.StepCode.Step7;
				case 0:
				default:
					return KnxConverters.StepCode.StepBreak;
			}
		}
	}
}
