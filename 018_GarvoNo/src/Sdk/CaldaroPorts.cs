/*
 * Fixed port numbers. StorageController hands StorageAccessManager to its base class.
 */
namespace GarvoNo.Sdk
{
    internal static class CaldaroPorts
    {
        public const int VideoEquipment = 4001;
        public const int StorageAccessManager = 11001;
        public const int VideoPortBase = 5000;
    }
}
