// Written from its users (MOShape, MOText, ShapeItem, ItemColorHelper): the colour a shape takes in
// one state of its entity, kept in the map's XML.
using System.Windows.Media;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Maps.MapObjects
{
    public class MapItemStateColor
    {
        /// <summary>The state's name: Locked, Unlocked, Open, Closed, Recording, Online, Offline.</summary>
        [XmlAttribute("State")]
        public string State { get; set; }

        [XmlIgnore]
        public Color Color { get; set; }

        [XmlAttribute("Color")]
        public string ColorText
        {
            get { return Color.ToString(); }
            set { Color = (Color)ColorConverter.ConvertFromString(value); }
        }

        /// <summary>The state an entity is in, by the states its kind has: a door's lock and sides, a camera's recording, else online.</summary>
        public static string GetState(IBOEntity entity)
        {
            var door = entity as Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBODoor;
            if (door != null)
            {
                return door.DoorOpened ? "Open" : door.IsLocked ? "Locked" : "Unlocked";
            }
            var camera = entity as IBOCamera;
            if (camera != null)
            {
                return camera.RecordingState == Lantedor.Synergis.Common.Enumerations.RecordingState.NotRecording ? "Online" : "Recording";
            }
            return entity.Deleted ? "Offline" : "Online";
        }
    }
}
