/*
 * Interface identifier strings kept as constants, one per interface name. Because they are const,
 * their values are compiled into every assembly that references them.
 */
namespace GarvoNo
{
    public static class IIDs
    {
        public const string Playback = "57EC283A-6141-47B2-A2EC-709871501876";
        public const string Sequence = "EE7EBA9E-9908-4167-B046-CBD735E0ACFD";
        public const string Unit = "CDF832D7-490A-473F-9A77-9C78BA8FE0A8";
        public const string UnitEvents = "27D5CBA1-65B2-4272-BE85-273F2E10DADD";
        public const string VideoFrame = "5770777D-EE79-465D-9F5D-3FA0070959D2";
    }
}
