using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using System.Xml.Serialization;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Registers macros. Beyond the linked entity, a macro also saves ExecutionContext and
    /// UseExecutionContext.
    /// </summary>
    [Lantedor.Platform.Maps.Common.MapObject("57537B1D-81AA-42F9-8E27-1B9E689B37E4", Lantedor.Synergis.Common.Enumerations.EntityType.Macro, typeof(MOMacro.MacroSerializedData))]
    public class MOMacro : MOEntity
    {
        /// <summary>
        /// Every macro sits on this one fixed layer, parsed from the same constant on each read.
        /// </summary>
        public override Guid LayerId
        {
            get { return Guid.Parse("{E337F8DF-9C89-4295-950C-FDBB09E38983}"); }
        }

        public override System.Guid Type
        {
            get { return EntityTypeId.Macro; }
        }

        /// <summary>
        /// Saved and restored as a pair with UseExecutionContext. The text is kept as given and is
        /// not parsed here.
        /// </summary>
        public string ExecutionContext
        {
            get;
            set;
        }

        public bool UseExecutionContext
        {
            get;
            set;
        }

        public override IMapObjectView CreateView()
        {
            return new Macro(this);
        }

        /// <summary>
        /// Base fields are filled first. The two macro settings are copied only when the data is a
        /// MacroSerializedData; for any other data they keep their current values.
        /// </summary>
        protected override void FillWithSerializedData(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);

            if (data is MacroSerializedData serializedData)
            {
                ExecutionContext = serializedData.ExecutionContext;
                UseExecutionContext = serializedData.UseExecutionContext;
            }
        }

        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("Macro")]
        public sealed class MacroSerializedData : EntitySerializedData
        {
            /// <summary>
            /// Gets or sets the context of this macro, override the macro's context data when executed.
            /// </summary>
            [XmlElement("ExecutionContext")]
            public string ExecutionContext
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets whether we use the overriden execution context or not.
            /// </summary>
            [XmlElement("UseExecutionContext")]
            public bool UseExecutionContext
            {
                get;
                set;
            }

            /// <summary>
            /// Initializes a new instance of the MacroSerializedData class.
            /// </summary>
            public MacroSerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the MacroSerializedData class using an existing Macro item.
            /// </summary>
            /// <param name="macro">The Macro item.</param>
            public MacroSerializedData(MOMacro macro) : base(macro)
            {
                // A null ExecutionContext is left out of the XML, and loading that data leaves the
                // property null again.
                ExecutionContext = macro.ExecutionContext;
                UseExecutionContext = macro.UseExecutionContext;
            }
        }

        #endregion Serialization
    }
}
