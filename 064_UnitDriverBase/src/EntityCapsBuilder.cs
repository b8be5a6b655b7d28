using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Linq;
using UnitDriverCommon;

namespace UnitDriverBase
{
    /// <summary>
    /// Builds an EntityCaps tree from a configuration chain and gives each child a guid under the
    /// chosen scheme.
    /// </summary>
    public class EntityCapsBuilder
    {
        private EntityCapsConfiguration m_configuration;
        public EntityCapsConfiguration Configuration
        {
            get { return m_configuration; }
        }

        /// <summary>
        /// Used to keep track of entities that exceed the 16 guids.
        /// That said, it is only an indication of how many 
        /// of a given type we have encountered.
        /// </summary>
        private class EntityTypeCounter
        {
            private Dictionary<EntityType, uint> m_entityTypeCounter = new Dictionary<EntityType, uint>();
            private Dictionary<CodecType, uint> m_codecTypeCounter = new Dictionary<CodecType, uint>();

            /// <summary>
            /// Numbers are 1-based and counted for each parent, since a new counter is made for
            /// every entity being built.
            /// </summary>
            public uint GetNextNumberForType(EntityType entityType)
            {
                if (!m_entityTypeCounter.ContainsKey(entityType))
                    m_entityTypeCounter.Add(entityType, 0);

                return ++m_entityTypeCounter[entityType];
            }

            public uint GetCurrentNumberForType(EntityType entityType)
            {
                if (!m_entityTypeCounter.ContainsKey(entityType))
                    m_entityTypeCounter.Add(entityType, 0);

                return m_entityTypeCounter[entityType];
            }

            public virtual uint GetNextNumberForCodec(CodecType codecType)
            {
                if (!m_codecTypeCounter.ContainsKey(codecType))
                    m_codecTypeCounter.Add(codecType, 0);

                return ++m_codecTypeCounter[codecType];
            }

            public uint GetCurrentNumberForCodec(CodecType codecType)
            {
                if (!m_codecTypeCounter.ContainsKey(codecType))
                    m_codecTypeCounter.Add(codecType, 0);

                return m_codecTypeCounter[codecType];
            }
        }

        /// <param name="config">The EntityCapsConfiguration used by this instance of EntityCapsBuilder to generate new EntityCaps.</param>
        public EntityCapsBuilder(EntityCapsConfiguration config)
        {
            m_configuration = config;
        }

        /// <param name="config">The EntityCapsConfiguration used by this instance of EntityCapsBuilder to generate new EntityCaps.</param>
        /// <param name="parentConfig">The a config of a parent entity, used to build a chain of configs for entities.</param>
        public EntityCapsBuilder(EntityCapsConfiguration config, EntityCapsConfiguration parentConfig)
        {
            // The config is combined with its parent config, and the parent acts as the fallback.
            m_configuration = new EntityCapsConfiguration(config, parentConfig);
        }

        /// <param name="config">The EntityCapsConfiguration used by this instance of EntityCapsBuilder to generate new EntityCaps.</param>
        /// <param name="parentConfigs">A list of configs of parent entities, used to build a chain of configs for entities.</param>
        public EntityCapsBuilder(EntityCapsConfiguration config, IEnumerable<EntityCapsConfiguration> parentConfigs)
        {
            EntityCapsConfiguration previousParentConfig = null;
            // Parents are chained in order, so each later entry wraps the chain built from the
            // earlier ones.
            foreach (var parent in parentConfigs)
            {
                previousParentConfig = new EntityCapsConfiguration(parent, previousParentConfig);
            }
            // With a null config, the builder uses the parent chain alone.
            m_configuration = config == null ? previousParentConfig : new EntityCapsConfiguration(config, previousParentConfig);
        }

        public enum GuidScheme
        {
            Default = 0,
            Ex = 1,
            Plus = 2,
            // Names the drivers pass, added with the next numbers. BuildEntityCaps has no case
            // for them, so they build guids with the Default scheme.
            AlwaysNewGuid = 3,
            DeviceEndpoint = 4,
            DefinedByDriver = 5,
            SingleEntityMode = 6

        }

        /// <summary>
        /// This method will generate a brand new instance of EntityCaps based on the provided EntityCapsConfiguration in the EntityCapsBuilder constructor, and the given unit guid.
        ///   
        /// </summary> 
        public EntityCaps BuildEntityCaps(Guid unitGuid, GuidScheme guidScheme = GuidScheme.Default, ConnectParams connectParams = null)
        {
            return RecursivelyBuildEntityCapFromConfiguration(m_configuration, unitGuid, true, 1, null, guidScheme, connectParams);
        }

        private static EntityCaps RecursivelyBuildEntityCapFromConfiguration(EntityCapsConfiguration conf, Guid parentGuid, bool isRoot, uint number, EntityCaps parentCaps, GuidScheme guidScheme = GuidScheme.Default, ConnectParams connectParams = null)
        {
            var cas = new EntityCaps();
            try
            {
                cas.Name = conf.Name;
                cas.Type = conf.Type;
                cas.Number = number;
                cas.ParentCaps = parentCaps;

                // Use the guid scheme requested on connect when the root entity supports it
                // no-op for all other entities besides the root one
                var deferredEntityParamChanges = new ParamValuePairContainer();
                // The requested scheme is used only if the root Unit lists it in its ';'-separated
                // SupportedGuidSchemes and its name parses as a GuidScheme. Otherwise the caller's
                // scheme is kept.
                if (cas.Type == EntityType.Unit && connectParams != null &&
                    !string.IsNullOrEmpty(connectParams.GuidScheme) &&
                    conf.InternalCapabilities != null &&
                    conf.InternalCapabilities.TryGetValue(ParameterType.SupportedGuidSchemes, out var supportedGuidSchemes) &&
                    supportedGuidSchemes.Value.Split(';').Contains(connectParams.GuidScheme) &&
                    Enum.TryParse<GuidScheme>(connectParams.GuidScheme, out var userGuidScheme))
                {
                    guidScheme = userGuidScheme;
                    deferredEntityParamChanges.UpdateOrAdd(ParameterType.SelectedGuidScheme, connectParams.GuidScheme);
                }

                if (isRoot)
                {
                    // The root keeps the guid given to it, and only descendants get derived guids.
                    cas.Guid = parentGuid;
                }
                else
                {
                    switch (guidScheme)
                    {
                        case GuidScheme.Ex:
                            cas.Guid = CommonGuidHelpers.GenerateGuidFromTypeEx(parentGuid, cas.Type, (int)cas.Number);
                            break;
                        case GuidScheme.Plus:
                            cas.Guid = CommonGuidHelpers.GenerateGuidFromTypePlus(parentGuid, cas.Type, cas.Number);
                            break;
                        case GuidScheme.Default:
                        default:
                            cas.Guid = CommonGuidHelpers.GenerateGuidFromType(parentGuid, cas.Type, (int)cas.Number);
                            break;
                    }
                }

                var counter = new EntityTypeCounter();
                if (conf.SubEntitiesCapsConfiguration != null)
                {
                    foreach (var subEntityConf in conf.SubEntitiesCapsConfiguration)
                    {
                        var numberOfInstances = 1;
                        if (subEntityConf.NumberOfInstancesSpecified)
                            numberOfInstances = subEntityConf.NumberOfInstances;
                        for (var i = 0; i < numberOfInstances; ++i)
                        {
                            // Children get no connectParams, so only the root can switch the
                            // scheme, and the choice passes down to them through guidScheme.
                            var subEntityCas = RecursivelyBuildEntityCapFromConfiguration(subEntityConf, cas.Guid, false, counter.GetNextNumberForType(subEntityConf.Type), cas, guidScheme);
                            if (subEntityCas.Type == EntityType.VideoStream)
                            {
                                var codecParam = subEntityCas.Params.GetPairOfType(ParameterType.VideoInput_Stream_Codec);
                                var codecType = CodecType.Undefined;
                                if (codecParam != null)
                                {
                                    codecType = XmlInterfaceHelpers.ConvertXmlCodecToCodecType(codecParam.Value);
                                    // Streams are also counted for each codec. StreamCapabilities
                                    // takes the stream's order among streams with the same codec,
                                    // e.g. the second H264 stream gets 2.
                                    counter.GetNextNumberForCodec(codecType);
                                    if (codecType != CodecType.Undefined)
                                    {
                                        subEntityCas.Params.UpdateOrAdd(ParameterType.StreamCapabilities, counter.GetCurrentNumberForCodec(codecType));
                                    }
                                }
                                else
                                    counter.GetNextNumberForCodec(codecType);

                                if (guidScheme == GuidScheme.Plus)
                                {
                                    // In the plus scheme a stream's guid is rebuilt from its codec
                                    // and its number within that codec, instead of its overall
                                    // stream number. Streams without a codec share the CodecVoid
                                    // counter.
                                    subEntityCas.Guid = CommonGuidHelpers.GenerateGuidFromTypePlus(cas.Guid, subEntityCas.Type, counter.GetCurrentNumberForCodec(codecType), codecType);
                                }
                            }

                            cas.SubEntities.Add(subEntityCas);
                        }
                    }
                }

                if (conf.Capabilities != null)
                {
                    cas.Params.DeepCopyFrom(conf.Capabilities);
                }

                if (conf.InternalCapabilities != null)
                {
                    cas.InternalParams.DeepCopyFrom(conf.InternalCapabilities);
                }

                // This runs after Capabilities are copied, so SelectedGuidScheme overrides any
                // configured value.
                foreach (var entityParamChange in deferredEntityParamChanges)
                {
                    cas.Params.UpdateOrAdd(entityParamChange.ParamEnum, entityParamChange.Value);
                }
            }
            catch (Exception)
            {
                // A half-built entity is not returned: the caller gets the failure.
                throw;
            }

            return cas;
        }
    }
}
