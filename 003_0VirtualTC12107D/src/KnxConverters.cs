// Static converters between .NET values and the KNX datapoint encodings (EIS / DPT) used by FormatConverter.
namespace KnxLinking
{
	using System;

	public static class KnxConverters
	{
		public enum StepCode
		{
			StepBreak = 0,
			Step1 = 1,
			Step2 = 2,
			Step3 = 3,
			Step4 = 4,
			Step5 = 5,
			Step6 = 6,
			Step7 = 7
		}

		// EIS1 - DPT 1.xxx, 1 bit
		public static byte IntToEIS1(int par_Value)
		{
			return (byte)(par_Value & 0x01);
		}

		public static int EIS1ToInt(byte par_Value)
		{
			return par_Value & 0x01;
		}

		// EIS2 - DPT 3.007, 4 bits: control (bit 3) + step code (bits 0-2)
		public static byte ValueToEIS2(int par_Control, StepCode par_Step)
		{
			return (byte)(((par_Control & 0x01) << 3) | ((int)par_Step & 0x07));
		}

		public static string EIS2ToValue(byte par_Value)
		{
			return ((par_Value >> 3) & 0x01) + "," + (par_Value & 0x07);
		}

		// EIS3 - DPT 10.001 time of day, 3 bytes: day of week (1 = Monday .. 7 = Sunday) + hour, minutes, seconds
		public static byte[] DateTimeToEIS3(DateTime par_Value)
		{
			var res = new byte[3];
			var dayOfWeek = (((int)par_Value.DayOfWeek + 6) % 7) + 1;
			res[0] = (byte)((dayOfWeek << 5) | (par_Value.Hour & 0x1F));
			res[1] = (byte)(par_Value.Minute & 0x3F);
			res[2] = (byte)(par_Value.Second & 0x3F);
			return res;
		}

		public static DateTime EIS3ToDateTime(byte[] par_Value)
		{
			return DateTime.Today.Add(new TimeSpan(par_Value[0] & 0x1F, par_Value[1] & 0x3F, par_Value[2] & 0x3F));
		}

		// EIS4 - DPT 11.001 date, 3 bytes: day, month, year (0..99, >= 90 means 19xx)
		public static byte[] DateTimeToEIS4(DateTime par_Value)
		{
			var res = new byte[3];
			res[0] = (byte)(par_Value.Day & 0x1F);
			res[1] = (byte)(par_Value.Month & 0x0F);
			res[2] = (byte)((par_Value.Year % 100) & 0x7F);
			return res;
		}

		public static DateTime EIS4ToDateTime(byte[] par_Value)
		{
			var year = par_Value[2] & 0x7F;
			year += year >= 90 ? 1900 : 2000;
			return new DateTime(year, par_Value[1] & 0x0F, par_Value[0] & 0x1F);
		}

		// EIS5 - DPT 9.xxx 2-byte float MEEEEMMM MMMMMMMM, value = 0.01 * M * 2^E
		public static byte[] ValueToEIS5(double par_Value)
		{
			var res = new byte[2];
			var exponent = 0;
			var mantissa = (int)Math.Round(par_Value * 100, MidpointRounding.AwayFromZero);
			while (mantissa > 2047 || mantissa < -2048)
			{
				exponent++;
				mantissa = (int)Math.Round(par_Value * 100 / (1 << exponent), MidpointRounding.AwayFromZero);
			}

			res[0] = (byte)((mantissa < 0 ? 0x80 : 0x00) | (exponent << 3) | ((mantissa >> 8) & 0x07));
			res[1] = (byte)(mantissa & 0xFF);
			return res;
		}

		public static double EIS5ToValue(byte[] par_Value)
		{
			var exponent = (par_Value[0] >> 3) & 0x0F;
			var mantissa = ((par_Value[0] & 0x07) << 8) | par_Value[1];
			if ((par_Value[0] & 0x80) != 0)
			{
				mantissa -= 2048;
			}

			return (double)mantissa * (1 << exponent) / 100;
		}

		// EIS6 - DPT 5.001 scaling, 0..100 % <-> 0..255
		public static byte PercentToEIS6(double par_Percent)
		{
			return (byte)Math.Round(par_Percent * 255 / 100, MidpointRounding.AwayFromZero);
		}

		public static double EIS6ToPercent(byte par_Value)
		{
			return par_Value * 100.0 / 255;
		}

		// EIS6 - DPT 18.001 scene control: learn (bit 7) + scene number 0..63 (bits 0-5)
		public static byte SceneToEIS6(byte par_Control, byte par_SceneNumber)
		{
			return (byte)(((par_Control & 0x01) << 7) | (par_SceneNumber & 0x3F));
		}

		public static string EIS6ToScene(byte par_Value)
		{
			return (par_Value & 0x3F).ToString();
		}

		// EIS6 - DPT 20.102 HVAC mode: 0 auto, 1 comfort, 2 standby, 3 economy, 4 building protection
		public static byte HVACModeToEIS6(int par_Mode)
		{
			return (byte)par_Mode;
		}

		public static string EIS6ToHVACMode(byte par_Value)
		{
			return par_Value.ToString();
		}

		// EIS8 - DPT 2.xxx priority, 2 bits: control (bit 1) + value (bit 0)
		public static byte GetPriorityEIS8FromString(string par_Value, string par_ParamValue)
		{
			return byte.Parse(par_Value);
		}

		public static byte PriorityStateToEIS8(byte par_State)
		{
			return (byte)(par_State & 0x03);
		}

		public static byte EIS8ToPriorityState(byte par_Value)
		{
			return (byte)(par_Value & 0x03);
		}

		// DPT 14.xxx - 4-byte IEEE 754 float, MSB first
		public static byte[] ValueToDatapoint14(float par_Value)
		{
			var res = BitConverter.GetBytes(par_Value);
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(res);
			}

			return res;
		}

		public static float Datapoint14ToValue(byte[] par_Value)
		{
			var bytes = new byte[4];
			Array.Copy(par_Value, bytes, 4);
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(bytes);
			}

			return BitConverter.ToSingle(bytes, 0);
		}

		// EIS10 - DPT 8.xxx 16-bit signed value, MSB first
		public static byte[] SignedValueToEIS10(short par_Value)
		{
			var res = new byte[2];
			res[0] = (byte)(par_Value >> 8);
			res[1] = (byte)par_Value;
			return res;
		}

		public static short EIS10ToValueSigned(byte[] par_Value)
		{
			return (short)((par_Value[0] << 8) | par_Value[1]);
		}

		// EIS11 - DPT 12.001 / 13.001 32-bit value, MSB first
		public static byte[] SignedValueToEIS11(int par_Value)
		{
			var res = new byte[4];
			res[0] = (byte)(par_Value >> 24);
			res[1] = (byte)(par_Value >> 16);
			res[2] = (byte)(par_Value >> 8);
			res[3] = (byte)par_Value;
			return res;
		}

		public static uint EIS11ToValueUnsigned(byte[] par_Value)
		{
			return ((uint)par_Value[0] << 24) | ((uint)par_Value[1] << 16) | ((uint)par_Value[2] << 8) | par_Value[3];
		}

		// EIS12 - DPT 15.000 access data, 4 bytes as one 32-bit number, MSB first
		public static byte[] AccessRightToEIS12(string par_Value)
		{
			var value = uint.Parse(par_Value);
			var res = new byte[4];
			res[0] = (byte)(value >> 24);
			res[1] = (byte)(value >> 16);
			res[2] = (byte)(value >> 8);
			res[3] = (byte)value;
			return res;
		}

		public static uint EIS12ToAccessRight(byte[] par_Value)
		{
			return ((uint)par_Value[0] << 24) | ((uint)par_Value[1] << 16) | ((uint)par_Value[2] << 8) | par_Value[3];
		}

		// EIS13 - DPT 4.001 / 4.002 character
		public static byte CharToEIS13(char par_Value)
		{
			return (byte)par_Value;
		}

		public static char EIS13ToChar(byte par_Value)
		{
			return (char)par_Value;
		}

		// EIS14 - DPT 5.010 8-bit counter
		public static byte BinaryCounterToEIS14(char par_Value)
		{
			return (byte)par_Value;
		}

		public static byte EIS14ToBinaryCounter(byte par_Value)
		{
			return par_Value;
		}

		// EIS15 - DPT 16.000 / 16.001 14-character string, NUL padded
		public static byte[] StringToEIS15(string par_Value)
		{
			var res = new byte[14];
			for (var i = 0; i < par_Value.Length && i < res.Length; i++)
			{
				res[i] = (byte)par_Value[i];
			}

			return res;
		}

		public static string EIS15ToString(byte[] par_Value)
		{
			var res = new System.Text.StringBuilder();
			for (var i = 0; i < par_Value.Length && par_Value[i] != 0; i++)
			{
				res.Append((char)par_Value[i]);
			}

			return res.ToString();
		}

		// EISFaulty - DPT 19.001 date time, 8 bytes: year - 1900, month, day, hour, minutes, seconds, flags, quality
		public static DateTime EISFaultyToDateTime(byte[] par_Value)
		{
			var date = new DateTime(1900 + par_Value[0], par_Value[1] & 0x0F, par_Value[2] & 0x1F);
			return date.Add(new TimeSpan(par_Value[3] & 0x1F, par_Value[4] & 0x3F, par_Value[5] & 0x3F));
		}
	}
}
