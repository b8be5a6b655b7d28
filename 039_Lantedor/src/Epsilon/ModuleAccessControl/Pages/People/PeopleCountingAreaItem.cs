/*
 * Wraps an area entity as a people-counting list item and exposes two bindable dependency
 * properties: whether counting is enabled, and how many people the area holds. The constructor and
 * UpdateItem both let the base class process the entity first. They then re-read the area fields
 * through the same private routine, so a created item and a refreshed item get the same values.
 */
#region using directives

using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System.Linq;
using System.Windows;

#endregion

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.People
{
    public class PeopleCountingAreaItem : PeopleCountingItem
    {

        #region Dependency properties

        public int Count
        {
            get { return (int)GetValue(CountPropertyKey.DependencyProperty); }
            private set { SetValue(CountPropertyKey, value); }
        }

        public bool HasCountingEnabled
        {
            get { return (bool)GetValue(HasCountingEnabledProperty); }
            set { SetValue(HasCountingEnabledProperty, value); }
        }

        /// <summary>
        /// Registered read-only with a default of 0, so only the private setter can change the
        /// count through this key and bindings can only observe it.
        /// </summary>
        private static readonly DependencyPropertyKey CountPropertyKey =
            DependencyProperty.RegisterReadOnly("Count", typeof(int), typeof(PeopleCountingAreaItem), new PropertyMetadata(0));

        private static readonly DependencyProperty HasCountingEnabledProperty =
            DependencyProperty.Register("HasCountingEnabled", typeof(bool), typeof(PeopleCountingAreaItem), new PropertyMetadata(false));

        #endregion


        #region Constructors

        internal PeopleCountingAreaItem(IDatastoreProxy proxy, IBOEntity entity)
            : base(proxy, entity)
        {
            InternalUpdateItem(entity as IBOArea);
        }

        #endregion


        #region Public methods

        public override void UpdateItem(IDatastoreProxy proxy, IBOEntity entity)
        {
            base.UpdateItem(proxy, entity);
            InternalUpdateItem(entity as IBOArea);
        }

        #endregion


        #region Private methods

        private void InternalUpdateItem(IBOArea area)
        {
            // The as casts in the callers turn any entity that is not an IBOArea into null, and
            // that null reaches this guard.
            Guard.ArgumentNotNull(area, "area");
            HasCountingEnabled = area.PeopleCountEnabled;
            // Counts the entries of PeopleCount, so three entries give 3. When counting is
            // disabled the value is forced to 0 whatever the sequence holds.
            Count = HasCountingEnabled ? area.PeopleCount.Count() : 0;
        }

        #endregion
    }
}
