using System.Collections.ObjectModel;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>
    /// The page of an add-entity wizard where the custom fields of the new entity are filled; the
    /// wizard drops it from its steps when there are none.
    /// </summary>
    public class CustomFieldPage : WizardPageBase
    {
        private readonly ObservableCollection<TypedFieldItemValueBase> m_customFields = new ObservableCollection<TypedFieldItemValueBase>();

        public CustomFieldPage(WizardStateMachine stateMachine, EntityType entityType)
            : this(stateMachine, entityType, null, null)
        {
        }

        public CustomFieldPage(WizardStateMachine stateMachine, EntityType entityType, GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(stateMachine, TLanguage.GetString(1823), backPage, nextPage)
        {
            EntityType = entityType;
        }

        /// <summary>The type of the entity whose custom fields are shown.</summary>
        public EntityType EntityType { get; private set; }

        /// <summary>One item per custom field of the entity type, holding the value entered.</summary>
        public ObservableCollection<TypedFieldItemValueBase> CustomFields
        {
            get { return m_customFields; }
        }

        public bool HasCustomFields
        {
            get { return m_customFields.Count > 0; }
        }
    }
}
