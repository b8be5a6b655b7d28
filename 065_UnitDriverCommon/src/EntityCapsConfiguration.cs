using System;
using System.Collections.Generic;
using System.Linq;

namespace UnitDriverCommon
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    public class EntityCapsConfiguration
    {
        public EntityCapsConfiguration() { }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name
        {
            get => nameField;
            set => nameField = value;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EntityType Type
        {
            get => typeField;
            set => typeField = value;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SubEntitiesCapsConfiguration", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<EntityCapsConfiguration> SubEntitiesCapsConfiguration
        {
            get => subEntitiesCapsConfigurationField;
            set => subEntitiesCapsConfigurationField = value;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Capabilities", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ParamValuePairContainer Capabilities
        {
            get => capabilitiesField;
            set => capabilitiesField = value;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("InternalCapabilities", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ParamValuePairContainer InternalCapabilities
        {
            get => internalCapabilitiesField;
            set => internalCapabilitiesField = value;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int NumberOfInstances
        {
            get => numberOfInstancesField;
            set => numberOfInstancesField = value;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NumberOfInstancesSpecified
        {
            get => numberOfInstancesFieldSpecified;
            set => numberOfInstancesFieldSpecified = value;
        }

        // Field for Name XML element
        private string nameField;

        // Field for Type XML element
        private EntityType typeField;

        // Field for NumberOfInstances XML attribute
        private int numberOfInstancesField;

        // Whether NumberOfInstances was specified
        private bool numberOfInstancesFieldSpecified;

        // Instances of an entity, which will be used when we need to create
        // a collection of N elements which share common parameters.
        private List<EntityCapsConfiguration> subEntitiesCapsConfigurationField = new List<EntityCapsConfiguration>();

        // Field for Capabilities XML element. Contains non-default parameters for data validation purposes
        private ParamValuePairContainer capabilitiesField = new ParamValuePairContainer();

        // Field for InternalCapabilities XML element. Contains non-default parameters that
        // are expected to be child (or more deeply nested children) of non-default parameters
        // found in the capabilitiesField
        private ParamValuePairContainer internalCapabilitiesField = new ParamValuePairContainer();

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="source">source from which to copy</param>
        public EntityCapsConfiguration(EntityCapsConfiguration source)
        {
            Name = source.Name;
            Type = source.Type;

            if(source.SubEntitiesCapsConfiguration != null)
            {
                foreach(EntityCapsConfiguration opt in source.SubEntitiesCapsConfiguration)
                {
                    SubEntitiesCapsConfiguration.Add(new EntityCapsConfiguration(opt));
                }
            }

            if(source.Capabilities != null)
            {
                Capabilities.DeepCopyFrom(source.Capabilities);
            }

            if (source.InternalCapabilities != null)
            {
                InternalCapabilities.DeepCopyFrom(source.InternalCapabilities);
            }

            NumberOfInstances = source.NumberOfInstances;
            NumberOfInstancesSpecified = source.NumberOfInstancesSpecified;
        }

        /// <summary>
        /// Copy constructor, where some values are copied from a parent source.
        /// </summary>
        /// <param name="source">source from which to copy</param>
        /// <param name="parentSource">parent source from which to copy. Common subsections of Capabilities
        /// can and should be specified at a higher level to avoid being redundantly specified in this source.
        /// </param>
        public EntityCapsConfiguration(EntityCapsConfiguration source, EntityCapsConfiguration parentSource) : this(source)
        {
            if(null != parentSource)
            {
                MergeWithParent(parentSource);
            }
        }

        /// <summary>
        /// Merges this EntityCapsConfiguration with parent configuration
        /// </summary>
        /// <param name="parentSource"></param>
        private void MergeWithParent(EntityCapsConfiguration parentSource)
        {
            MergeSubEntities(CreateSubEntitiesTempDict(), parentSource.CreateSubEntitiesTempDict());

            if (null != parentSource.Capabilities)
            {
                foreach (ParamValuePair parentParameter in parentSource.Capabilities)
                {
                    //Add parent's pair only if there is no match
                    if (!Capabilities.ContainsSameEnumAndNumber(parentParameter))
                    {
                        Capabilities.Add(new ParamValuePair(parentParameter));
                    }
                }
            }

            if (null != parentSource.InternalCapabilities)
            {
                foreach (ParamValuePair parentParameter in parentSource.InternalCapabilities)
                {
                    //Add parent's pair only if there is no match
                    if (!InternalCapabilities.ContainsSameEnumAndNumber(parentParameter))
                    {
                        InternalCapabilities.Add(new ParamValuePair(parentParameter));
                    }
                }
            }
        }

        /// <summary>
        /// Merges EntityCapsConfiguration in SubEntitiesCapsConfiguration collection. Entities are merged only
        /// if parent entity is of same type of sub-entity. Otherwise, sub-entities are added directly from parent.
        /// </summary>
        /// <param name="subConfigs">Dictionary of sub-entities sorted by EntityType</param>
        /// <param name="parentSubConfigs">Dictionary of parent's sub-entities sorted by EntityType</param>
        private void MergeSubEntities(Dictionary<EntityType, List<EntityCapsConfiguration>> subConfigs,
            Dictionary<EntityType, List<EntityCapsConfiguration>> parentSubConfigs)
        {
            foreach (KeyValuePair<EntityType, List<EntityCapsConfiguration>> typeConfigs in parentSubConfigs)
            {
                EntityType parentType = typeConfigs.Key;
                List<EntityCapsConfiguration> parentConfigurations = typeConfigs.Value;
                if (subConfigs.Keys.Contains(parentType))
                {
                    List<EntityCapsConfiguration> configurationsList = subConfigs[parentType];
                    for (int i = 0; i < parentConfigurations.Count(); i++)
                    {
                        if (i < configurationsList.Count)
                        {
                            configurationsList[i].MergeWithParent(parentConfigurations[i]);
                        }
                        else
                        {
                            //Add remaining parent's sub-entities directly
                            SubEntitiesCapsConfiguration.Add(new EntityCapsConfiguration(parentConfigurations[i]));
                        }
                    }
                }
                else
                {
                    //If sub-types don't match, add sub-entities directly from parent
                    SubEntitiesCapsConfiguration.AddRange(parentConfigurations.Select(c => new EntityCapsConfiguration(c)));
                }
            }
        }

        /// <summary>
        /// Creates a Dictionary of arrays of EntityCapsConfiguration, sorted by entity type
        /// </summary>
        /// <returns></returns>
        private Dictionary<EntityType, List<EntityCapsConfiguration>> CreateSubEntitiesTempDict()
        {
            Dictionary<EntityType, List<EntityCapsConfiguration>> subConfigs =
                new Dictionary<EntityType, List<EntityCapsConfiguration>>();
            if (SubEntitiesCapsConfiguration != null)
            {
                foreach (EntityCapsConfiguration config in SubEntitiesCapsConfiguration)
                {
                    if (!subConfigs.Keys.Contains(config.Type))
                    {
                        subConfigs[config.Type] = new List<EntityCapsConfiguration>();
                    }
                    subConfigs[config.Type].Add(config);
                }
            }
            return subConfigs;
        }

        /// <summary>
        /// Retrieves the FIRST sub entity caps configuration matching the requested type.
        /// </summary>
        /// <param name="entityType">the requested type of entity.
        /// </param>
        /// <returns>the Caps configuration object associated with the requested entity, or null 
        /// if no matching entity is present. 
        /// </returns>
        public EntityCapsConfiguration GetSubEntityCapsConfiguration(EntityType entityType)
        {
            foreach (EntityCapsConfiguration sub in SubEntitiesCapsConfiguration)
            {
                if (sub.Type == entityType)
                {
                    return sub;
                }
            }
            return null;
        }

        /// <summary>
        /// Retrieves a List of sub entity caps configuration matching the requested type.
        /// </summary>
        /// <param name="entityType">the requested type of entity.
        /// </param>
        /// <returns>List of the Caps configuration object associated with the requested entity, or an empty enumerable if no
        /// matching entity is present. 
        /// </returns>
        public IEnumerable<EntityCapsConfiguration> GetSubEntityCapsConfigurationList(EntityType entityType)
        {
            return from entityCaps in SubEntitiesCapsConfiguration
                        where entityCaps.Type == entityType
                        select entityCaps;
        }

        /// <summary>
        /// This is an implementation of an optionality "Or" condition.
        /// fSupports becomes false if it was already false or if the current capability has an override value of false.
        /// The resulting value is then stored in the capabilities.
        /// </summary>
        /// <param name="parameter">the Parameter being checked</param>
        /// <param name="fSupports">the value to update (set to false if the existing override is false)</param>
        /// <param name="isInternalCaps">whether the internal capabilities are used instead of the capabilities</param>
        public void UpdateNegativeSupportCheck(ParameterType parameter, ref bool fSupports, bool isInternalCaps = false)
        {
            bool fOverride = false; 
            ParamValuePairContainer Capabilities = isInternalCaps ? InternalCapabilities : this.Capabilities;

            ParamValuePair paramValuePair;
            if(Capabilities.TryGetValue(parameter, out paramValuePair) &&
                paramValuePair.TryGetBoolValue(ref fOverride))
            {
                fSupports = fSupports && fOverride;
            }

            Capabilities.UpdateOrAdd(parameter, fSupports);
        }
    }
}
