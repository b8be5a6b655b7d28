/*
 * Holds serial port settings as public fields that callers may change after construction.
 */
namespace StretchSDKWrapper
{
	public class StretchSerialPortConfig
	{
		public uint baudRate;
		public byte dataBits;
		public byte stopBits;
		public byte parityEnabled;
		public byte parityEven;

		/// <summary>
		/// Defaults to 9600 baud, 8 data bits, 1 stop bit and both parity flags at zero.
		/// </summary>
		public StretchSerialPortConfig()
		{
			this.baudRate = 9600;
			this.dataBits = 8;
			this.stopBits = 1;
			this.parityEven = 0;
			this.parityEnabled = 0;
		}
	}
}
