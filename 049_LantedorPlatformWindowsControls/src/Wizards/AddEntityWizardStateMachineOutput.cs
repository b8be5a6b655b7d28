/*
 * Carries what an add-entity wizard produced back to its caller: the created entities with their
 * types, whether to jump to their configuration, and whether to rename them right after creation.
 * Helper properties derive the list of ids and the single shared type from that list.
 * EntityCreationInfo is a small immutable pair of an entity id and a type.
 */
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.Wizards
{
    public class AddEntityWizardStateMachineOutput
    {
        private List<EntityCreationInfo> m_oCreatedEntities = new List<EntityCreationInfo>();
        private bool m_fJumpToConfiguration;

        public List<EntityCreationInfo> CreatedEntities
        {
            get { return m_oCreatedEntities; }
        }

        /// <summary>
        /// Builds a new list on every read, so changes to it do not reach CreatedEntities.
        /// </summary>
        public List<Guid> CreatedEntityGuids
        {
            get
            {
                List<Guid> oGuids = new List<Guid>();
                foreach(EntityCreationInfo oEntityCreationInfo in CreatedEntities)
                {
                    oGuids.Add(oEntityCreationInfo.EntityGuid);
                }
                return oGuids;
            }
        }

        /// <summary>
        /// Gives the type shared by all created entities, or EntityType.Null when the list is empty
        /// or mixed. For example, two entries of one type return that type, while a second entry of
        /// another type stops the loop and returns Null.
        /// </summary>
        public EntityType CreatedEntityType
        {
            get
            {
                if (m_oCreatedEntities.Count == 0)
                {
                    return EntityType.Null;
                }

                EntityType eResult = m_oCreatedEntities[0].EntityType;
                for (int nIndex = 1; nIndex < m_oCreatedEntities.Count; nIndex++)
                {
                    if (m_oCreatedEntities[nIndex].EntityType != eResult)
                    {
                        eResult = EntityType.Null;
                        break;
                    }
                }

                return eResult;
            }
        }

        /// <summary>
        /// Reads true only when a jump was requested and at least one entity exists, so an empty
        /// result never jumps.
        /// </summary>
        public bool JumpToConfiguration
        {
            get { return m_fJumpToConfiguration && m_oCreatedEntities.Count > 0; }
            set { m_fJumpToConfiguration = value; }
        }

        public bool RenameEntityAfterCreation { get; private set; }

        public AddEntityWizardStateMachineOutput(bool fJump,
            List<EntityCreationInfo> oCreatedEntities,
            bool renameEntityAfterCreation)
        {
            m_fJumpToConfiguration = fJump;
            // Keeps the caller's list by reference in place of the initial empty list, so later
            // changes made by the caller show through here.
            m_oCreatedEntities = oCreatedEntities;
            RenameEntityAfterCreation = renameEntityAfterCreation;
        }

        public struct EntityCreationInfo
        {
            private Guid m_guidEntity;
            private EntityType m_eEntityType;

            public Guid EntityGuid
            {
                get { return m_guidEntity; }
            }

            public EntityType EntityType
            {
                get { return m_eEntityType; }
            }

            public EntityCreationInfo(Guid guidEntity, EntityType eEntityType)
            {
                m_eEntityType = eEntityType;
                m_guidEntity = guidEntity;
            }
        }
    }
}
