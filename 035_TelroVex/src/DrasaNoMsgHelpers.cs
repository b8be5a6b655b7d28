/*
 * Holds the device's URL paths, parameter names and quality limits, with static helpers that turn
 * external values into device strings. The quality, analog-setting and pin-state helpers each
 * return the device's text form. GetValidSubNetMask turns a mask string into a new mask that keeps
 * only the leading run of one bits plus the next zero bit.
 */
using System;
using UnitDriverBase;
using UnitDriverCommon;
using System.Globalization;
using System.Net;

namespace TelroVex
{
	public class DrasaNoMsgHelpers : MsgHelpers
	{
		public const string NetworkSettingsStr = "NetworkSettings";
		/// <summary>
		/// Quality is mapped into 1..99 in general and into 1..90 for the Condor model;
		/// DrasaNoParamsConverter.ConvertQuality picks between them.
		/// </summary>
		public const uint internal_param_min_quality = 1;
		public const uint internal_param_max_quality = 99;
		public const uint internal_param_condor_max_quality = 90;
		
		//cgi URL paths
		public const string http_server_urlpath = "mangoevents";
		public const string cgi_user_path = "user";
		public const string cgi_identify_board_path = "IdentifyBoard.cgi";
		/// <summary>
		/// Resolves to "user/ResetDsp.cgi".
		/// </summary>
		public const string cgi_reset_dsp_path = cgi_user_path + "/ResetDsp.cgi";

		//codec path
		public const string mjpeg_path = "mjpeg";
		public const string mpeg4_path = "mpeg4";
		public const string h264_path = "h264";

		//StreamProfile constants
		public const string muticast = "multicast";
		public const string mcast_addr = "mcast_addr";
		public const string mcast_port = "mcast_port";
		public const string cam = "cam";
		public const string imgsize = "imgsize";
		public const string framerate = "framerate";
		public const string q = "q";

		public const string rcmode = "rcmode";
		public const string const_bitrate = "const_bitrate";
		public const string ngop = "ngop";
		
		
		public const string value_cbr = "cbr";
		public const string value_pin_status_make = "make";
		public const string value_status_break = "break";
		
		public static string ConvertAnalogVideoSetting(int extValue)
		{
			int sourceMin = 0;
			int sourceMax = 100;

			// External 0..100 is passed to the base range conversion with a target of 1..100.
			return ConvertExtensionRangeToDriverRangeValue(sourceMin,
																sourceMax,
																1,
																100,
																extValue).ToString(CultureInfo.InvariantCulture);
		}
		
		public static string ConvertQuality(string percentage,
											uint min,
											uint max)
		{
			// Linear map of a 0–100 percentage onto min..max, rounded half to even. With 1..99,
			// "50" gives 98*0.5+1 = 50. With 1..90, "50" gives 45.5, which rounds to 46.
			return Math.Round((max - min) * UInt32.Parse(percentage) * 0.01 + min).ToString(CultureInfo.InvariantCulture);
		}
		
		public static string ConvertDriverPinStateToMango(string pinOutState)
		{
			// Only the exact string "close" maps to "1"; every other value, including "open", maps
			// to "0".
			if (!pinOutState.Equals("close"))
			{
				return "0";
			}
			else
			{
				return "1";
			}
		}
		
		public static string ConvertMangoPinStateToDriver(string inputPinState)
		{
			// Only "1" maps to "open"; every other value maps to "close".
			if (inputPinState.Equals("1"))
			{
				return "open";
			}
			else
			{
				return "close";
			}
		}
		
		public static string GetValidSubNetMask(string subNetMaskString)
		{
			IPAddress subNetMask = IPAddress.Parse(subNetMaskString);
			byte[] binaryMask = subNetMask.GetAddressBytes();
			// The address bytes are in network order. Reversing them lets BitConverter read the
			// mask as an integer with its first octet in the top bits on a little-endian machine.
			Array.Reverse(binaryMask);

			UInt32 bitMask = (UInt32)BitConverter.ToInt32(binaryMask, 0);
			// Bit 31 is forced on, so the scan below always starts on a one bit.
			bitMask = bitMask | (UInt32)Math.Pow(2, 31);

			int i;
			long n = 1;
			for (i = 31; ((i > 1) && (n == 1)); i--)
			{
				n = ((bitMask >> i) & 1);
			}
			bitMask = bitMask >> i;
			bitMask = bitMask << i;


			byte[] binaryArray = BitConverter.GetBytes(bitMask);
			// Switches back to network byte order before building the IPAddress.
			Array.Reverse(binaryArray);

			IPAddress ValidSubNetMask = new IPAddress(binaryArray);
			return ValidSubNetMask.ToString();
		}
	}
}
