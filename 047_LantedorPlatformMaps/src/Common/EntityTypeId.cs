using System;

namespace Lantedor.Platform.Maps.Common
{
    /// <summary>
    /// Holds the different entity types GUIDs used in the maps.
    /// </summary>
    public static class EntityTypeId
    {
        #region Fields

        /// <summary>
        /// GUID of an Area (Id as string).
        /// </summary>
        public const string AreaString = "5361E622-411B-4101-8A07-9AF19279EADD";

        /// <summary>
        /// GUID of a Camera (Id as string).
        /// </summary>
        public const string CameraString = "DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE1E6";

        /// <summary>
        /// GUID of a Door (Id as string).
        /// </summary>
        public const string DoorString = "DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE1E9";

        /// <summary>
        /// GUID of a Monitored alarm (Id as string).
        /// </summary>
        public const string AlarmString = "29FC0073-8F91-4D0A-A30F-EB3CBDAC69F6";

        /// <summary>
        /// GUID of a Device (Id as string) from a directory point of view.
        /// </summary>
        public const string DeviceString = "DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE113";

        /// <summary>
        /// GUID of a Intrusion Area (Id as string).
        /// </summary>
        public const string IntrusionAreaString = "DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE112";

        /// <summary>
        /// GUID of a zone (Id as string).
        /// </summary>
        public const string ZoneString = "DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE111";

        /// <summary>
        /// GUID of a LPR Unit (Id as string).
        /// </summary>
        public const string LPRUnitString = "DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE114";

        /// <summary>
        /// GUID of a LPR Device (Id as string).
        /// </summary>
        public const string LPRDeviceString = "38DA933C-2B98-4B99-ADA4-A7DD2EF87CD2";

        /// <summary>
        /// GUID of a Ellipse (Id as string).
        /// </summary>
        public const string EllipseString = "79112DA3-3D3F-443E-8109-F2EA29D85035";

        /// <summary>
        /// GUID of a Rectangle (Id as string).
        /// </summary>
        public const string RectangleString = "DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE119";

        /// <summary>
        /// GUID of a Line (Id as string).
        /// </summary>
        public const string LineString = "DC2D9DD8-4C27-4E9B-B62F-63D04CFC1019";

        /// <summary>
        /// GUID of an Image (Id as string).
        /// </summary>
        public const string ImageString = "0907310E-CA60-40AD-98C1-C4B6E5D1359C";

        /// <summary>
        /// GUID of a Macro (Id as string).
        /// </summary>
        public const string MacroString = "57537B1D-81AA-42F9-8E27-1B9E689B37E4";

        /// <summary>
        /// GUID of a map layer (Id as string).
        /// </summary>
        public const string MapString = "B23BD887-1EFF-41AA-8152-9EF204A365C5";

        /// <summary>
        /// GUID of a sequence (Id as string).
        /// </summary>
        public const string SequenceString = "DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE1E7";

        /// <summary>
        /// GUID of a text (Id as string).
        /// </summary>
        public const string TextString = "DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE118";

        /// <summary>
        /// GUID of a tile plugin (Id as string).
        /// </summary>
        public const string TilePluginString = "4C127AAB-04CC-4C7C-9898-2808708DDF58";

        /// <summary>
        /// GUID of a CustomEntity (Id as string).
        /// </summary>
        public const string CustomEntityString = "B815E823-F5A1-4D87-8045-9DF2FB07BCF7";

        /// <summary>
        /// GUID of a polygon (Id as string).
        /// </summary>
        public const string PolygonString = "DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE120";

        /// <summary>
        /// GUID of a cluster (Id as string).
        /// </summary>
        public const string ClusterString = "DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE121";

        /// <summary>
        /// GUID of an access control unit (Id as string).
        /// </summary>
        public const string AccessControlUnitString = "8F9D6059-AA93-435C-8438-2D1355AF336D";

        /// <summary>
        /// GUID of a parking zone (Id as string).
        /// </summary>
        public const string ParkingZoneString = "F6BA1729-595B-4B13-A5A2-492430BADB6B";

        /// <summary>
        /// GUID of an area (Id).
        /// </summary>
        public static Guid Area = new Guid(AreaString);

        /// <summary>
        /// GUID of a camera (Id).
        /// </summary>
        public static Guid Camera = new Guid(CameraString);

        /// <summary>
        /// GUID of a door (Id).
        /// </summary>
        public static Guid Door = new Guid(DoorString);

        /// <summary>
        /// GUID of a monitored alarm (Id).
        /// </summary>
        public static Guid Alarm = new Guid(AlarmString);

        /// <summary>
        /// GUID of a device (Id) from a directory point of view.
        /// </summary>
        public static Guid Device = new Guid(DeviceString);

        /// <summary>
        /// GUID of a intrusion area (Id).
        /// </summary>
        public static Guid IntrusionArea = new Guid(IntrusionAreaString);

        /// <summary>
        /// GUID of a zone (Id).
        /// </summary>
        public static Guid Zone = new Guid(ZoneString);

        /// <summary>
        /// GUID of a LPR Unit (Id).
        /// </summary>
        public static Guid LPRUnit = new Guid(LPRUnitString);

        /// <summary>
        /// GUID of a LPR Device (Id).
        /// </summary>
        public static Guid LPRDevice = new Guid(LPRDeviceString);

        /// <summary>
        /// GUID of an Ellipse (Id).
        /// </summary>
        public static Guid Ellipse = new Guid(EllipseString);

        /// <summary>
        /// GUID of a Rectangle (Id).
        /// </summary>
        public static Guid Rectangle = new Guid(RectangleString);

        /// <summary>
        /// GUID of a Line (Id).
        /// </summary>
        public static Guid Line = new Guid(LineString);

        /// <summary>
        /// GUID of an Image (Id).
        /// </summary>
        public static Guid Image = new Guid(ImageString);

        /// <summary>
        /// GUID of a Macro (Id).
        /// </summary>
        public static Guid Macro = new Guid(MacroString);

        /// <summary>
        /// GUID of a map layer (Id).
        /// </summary>
        public static Guid Map = new Guid(MapString);
        
        /// <summary>
        /// GUID of a sequence (Id).
        /// </summary>
        public static Guid Sequence = new Guid(SequenceString);

        /// <summary>
        /// GUID of a text (Id).
        /// </summary>
        public static Guid Text = new Guid(TextString);

        /// <summary>
        /// GUID of a tile plugin (Id).
        /// </summary>
        public static Guid TilePlugin = new Guid(TilePluginString);

        /// <summary>
        /// GUID of a custom entity (Id).
        /// </summary>
        public static Guid CustomEntity = new Guid(CustomEntityString);

        /// <summary>
        /// GUID of a polygon (Id).
        /// </summary>
        public static Guid Polygon = new Guid(PolygonString);

        /// <summary>
        /// GUID of a cluster (Id).
        /// </summary>
        public static Guid Cluster = new Guid(ClusterString);

        /// <summary>
        /// GUID of a Access control unit (Id).
        /// </summary>
        public static Guid AccessControlUnit = new Guid(AccessControlUnitString);

        /// <summary>
        /// GUID of a Parking zone (Id).
        /// </summary>
        public static Guid ParkingZone = new Guid(ParkingZoneString);

        /// <summary>
        /// All entity types that may exist on a user's map
        /// </summary>
        public static Guid[] EntityTypes = { Camera, Door, Alarm, Device, IntrusionArea, Zone, LPRUnit, Image, Macro, Map, Sequence, Text, Polygon, Cluster, AccessControlUnit, ParkingZone };

        #endregion
    }
}
