/*
 * Declares the alarm map object, which is marked with a FeatureAvailability attribute. It has its
 * own fixed layer id and the alarm entity type, builds an Alarm view, and serializes through
 * AlarmSerializedData, which carries only the inherited entity fields.
 */
using System;
using System.Xml.Serialization;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.MapObjects
{
    [FeatureAvailability("4E68DE20-CB66-40f2-BD52-90DD7A011D20")]
    [MapObject("29FC0073-8F91-4D0A-A30F-EB3CBDAC69F6", EntityType.Alarm, typeof(AlarmSerializedData))]
    public class MOAlarm : MOEntity
    {
        public override Guid LayerId
        {
            get
            {
                return new Guid("{A30D01AD-8606-496B-B9E9-2FF61AC4BB00}");
            }
        }

        public override Guid Type
        {
            get { return EntityTypeId.Alarm; }
        }

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <returns></returns>
        public override IMapObjectView CreateView()
        {
            return new Alarm(this);
        }

        /// <summary>
        /// XmlSerializer writes and expects this root element name. If it changed, stored strings
        /// would fail to parse, and Deserialize would swallow the error and leave the object
        /// unfilled.
        /// </summary>
        [XmlRoot("Alarm")]
        public sealed class AlarmSerializedData : EntitySerializedData
        {
            public AlarmSerializedData()
            {
            }

            public AlarmSerializedData(MOAlarm alarm)
                : base(alarm)
            {
            }
        }
    }
}
