using System;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.People
{
    /// <summary>An entity listed by the people counting page (an area, a cardholder in it): its guid and name, kept up to date.</summary>
    public abstract class PeopleCountingItem : DependencyObject
    {
        private static readonly DependencyPropertyKey NamePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Name), typeof(string), typeof(PeopleCountingItem), new PropertyMetadata(string.Empty));

        protected PeopleCountingItem(IDatastoreProxy proxy, IBOEntity entity)
        {
            Proxy = proxy;
            Show(entity);
        }

        public IDatastoreProxy Proxy { get; private set; }

        public Guid EntityGuid { get; private set; }

        public string Name
        {
            get { return (string)GetValue(NamePropertyKey.DependencyProperty); }
            private set { SetValue(NamePropertyKey, value); }
        }

        /// <summary>Shows the entity as the directory now holds it.</summary>
        public virtual void UpdateItem(IDatastoreProxy proxy, IBOEntity entity)
        {
            Proxy = proxy;
            Show(entity);
        }

        private void Show(IBOEntity entity)
        {
            if (entity == null)
                return;
            EntityGuid = entity.EntityGuid;
            Name = entity.Name;
        }
    }
}
