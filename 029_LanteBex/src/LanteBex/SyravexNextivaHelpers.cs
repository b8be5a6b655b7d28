/*
 * Derives a stable unit Guid from a camera's site resource id and resource id, so the same camera
 * always maps to the same Guid.
 */
using NextivaWS;
using System;
using System.Linq;
using System.Text;

namespace LanteBex
{
	internal class SyravexNextivaHelpers
	{
		/// <summary>
		/// Hashes the 16 Guid bytes of SiteResourceID followed by the 8 BitConverter bytes of
		/// ResourceID parsed as a long. The first four Guid fields are zero. The next two bytes
		/// hold the disambiguator, truncated to 16 bits and stored high byte first: 1 gives 00 01,
		/// and 65537 also gives 00 01. The last six bytes are the first six bytes of the MD5 hash.
		/// A non-Guid SiteResourceID or non-numeric ResourceID throws.
		/// </summary>
		public static Guid GenerateGuidFromUnitInfo(CameraBasicInfo unitInfo, uint guidDisambiguator)
		{
			Guid guid = new Guid(unitInfo.SiteResourceID);
			byte[] SiteResourceIDInBytes = guid.ToByteArray();
			byte[] ResourceIdInBytes = BitConverter.GetBytes(long.Parse(unitInfo.ResourceID));
			byte[] BytesToHash = SiteResourceIDInBytes.Concat<byte>(ResourceIdInBytes).ToArray<byte>();
			byte[] hashedBytes = System.Security.Cryptography.MD5.Create().ComputeHash(BytesToHash);
			int timeLow = 0;
			short timeMid = 0;
			short timeHigh = 0;
			byte[] trailingBytes = new byte[8];
			Buffer.BlockCopy(hashedBytes, 0, trailingBytes, 2, 6);
			byte[] disambiguatorBytes = BitConverter.GetBytes((short)guidDisambiguator);
			trailingBytes[0] = disambiguatorBytes[1];
			trailingBytes[1] = disambiguatorBytes[0];
			return new Guid(timeLow, timeMid, timeHigh, trailingBytes);
		}
	}
}
