using System.ComponentModel;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.Actions
{
    /// <summary>An action type as listed for choice: its display name and whether it may be chosen now.</summary>
    public class ActionTypeItem : INotifyPropertyChanged
    {
        private bool m_isActive = true;

        public ActionTypeItem(ActionType actionType)
        {
            ActionType = actionType;
            Name = GetName(actionType);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ActionType ActionType { get; private set; }

        public string Name { get; private set; }

        /// <summary>False while the type cannot follow the current source event; the entry is then greyed out.</summary>
        public bool IsActive
        {
            get { return m_isActive; }
            set
            {
                if (m_isActive != value)
                {
                    m_isActive = value;
                    var handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs("IsActive"));
                    }
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>The translated name of the type, or its name split into words when it has none.</summary>
        private static string GetName(ActionType actionType)
        {
            EnumerationAttribute attribute = actionType.GetEnumerationAttribute();
            if (attribute != null)
            {
                return TLanguage.GetString(attribute.ResourceId);
            }

            return TLanguage.GetString(actionType.ToString());
        }
    }
}
