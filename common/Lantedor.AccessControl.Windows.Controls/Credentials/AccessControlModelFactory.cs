// Written from its callers in 039 (the badge selector takes the model of a credential's cardholder from it): the
// model of an access-control entity, by its type, initialized from the entity.
using System;
using Lantedor.Platform.Windows.Controls.Model;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.Windows.Controls.Credentials
{
    public class AccessControlModelFactory
    {
        private readonly Lantedor.Workspace.IWorkspace m_workspace;

        public AccessControlModelFactory(Lantedor.Workspace.IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        /// <summary>The model of the entity; null for a type with no access-control model.</summary>
        public EntityModel GetModel(EntityType type, Guid entity)
        {
            EntityModel model;
            switch (type)
            {
                case EntityType.Cardholder:
                    model = new CardholderModel(m_workspace);
                    break;
                case EntityType.Visitor:
                    model = new VisitorModel(m_workspace);
                    break;
                case EntityType.Credential:
                    model = new CredentialModel(m_workspace);
                    break;
                default:
                    return null;
            }

            model.Initialize(entity);
            return model;
        }
    }
}
