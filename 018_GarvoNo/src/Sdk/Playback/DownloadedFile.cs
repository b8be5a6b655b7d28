/*
 * Record of one downloaded file: its path plus the start and end times it covers, fixed at
 * construction; ToString returns the path.
 */
using System;

namespace GarvoNo.Sdk.Playback
{
	internal sealed class DownloadedFile
	{
		#region Properties
		public DateTime EndTime { get; private set; }
		public string Name { get; private set; }
		public DateTime StartTime { get; private set; }
		#endregion

		public DownloadedFile(string name, DateTime startTime, DateTime endTime)
		{
			Name = name;
			StartTime = startTime;
			EndTime = endTime;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
