using System;

namespace GarvoNo.Sdk
{
	public static class Converter
	{
		/// <summary>
		/// Origin of the long time representation: 01/01/1601 (UTC)
		/// </summary>
		private static readonly DateTime BaseTime = new DateTime(1601, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);


		/// <summary>
		/// Converts a long represntation of time into a <see cref="DateTime"/> representation
		/// </summary>
		/// <param name="value">long representation time value</param>
		/// <returns>The converted <see cref="DateTime"/> value</returns>
		public static DateTime LongToDateTime(long value)
		{
			// Device time counts microseconds from 1601-01-01 UTC; one microsecond is ten ticks,
			// so 1,000,000 becomes one second past the base.
			return BaseTime.AddTicks(value * 10);
		}

		/// <summary>
		/// Converts a <see cref="DateTime"/> into a long representation of time
		/// </summary>
		/// <param name="value">The <see cref="DateTime"/> value to convert</param>
		/// <returns>The corresponding long representaiton of the time value</returns>
		public static long DateTimeToLong(DateTime value)
		{
			// Integer division drops sub-microsecond ticks, so a round trip can lose up to 9
			// ticks.
			return (value - BaseTime).Ticks / 10;
		}
	}
}
