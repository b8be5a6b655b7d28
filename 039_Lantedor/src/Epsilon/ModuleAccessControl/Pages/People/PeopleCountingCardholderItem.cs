/*
 * Wraps a cardholder entity as a people-counting list item and exposes its access status and
 * picture identifier as bindable dependency properties. The constructor and UpdateItem both hand
 * the entity to the base class first. They then copy the two cardholder fields through one private
 * routine, so a refreshed item matches a newly created one.
 */
#region using directives

using Lantedor.Epsilon.ModuleAccessControl.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.People
{
    public class PeopleCountingCardholderItem : PeopleCountingItem
    {
        #region Dependency properties

        public AccessStatus AccessStatus
        {
            get { return (AccessStatus)GetValue(AccessStatusProperty); }
            set { SetValue(AccessStatusProperty, value); }
        }

        public Guid PictureGuid
        {
            get { return (Guid)GetValue(PictureGuidProperty); }
            set { SetValue(PictureGuidProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so until the first update this holds the enum's zero value.
        /// PictureGuidProperty likewise starts as Guid.Empty.
        /// </summary>
        public static readonly DependencyProperty AccessStatusProperty =
            DependencyProperty.Register("AccessStatus", typeof(AccessStatus), typeof(PeopleCountingCardholderItem));

        public static readonly DependencyProperty PictureGuidProperty =
            DependencyProperty.Register("PictureGuid", typeof(Guid), typeof(PeopleCountingCardholderItem));

        #endregion


        #region Constructors

        internal PeopleCountingCardholderItem(IDatastoreProxy proxy, IBOEntity entity)
            : base(proxy, entity)
        {
            InternalUpdateItem(entity as IBOCardholder);
        }

        #endregion


        #region Public methods

        public override void UpdateItem(IDatastoreProxy proxy, IBOEntity entity)
        {
            base.UpdateItem(proxy, entity);
            InternalUpdateItem(entity as IBOCardholder);
        }

        #endregion


        #region Private methods

        private void InternalUpdateItem(IBOCardholder cardholder)
        {
            // The as casts in the callers turn any entity that is not a cardholder into null, and
            // that null arrives here as the argument.
            Guard.ArgumentNotNull(cardholder, "cardholder");
            AccessStatus = cardholder.AccessStatus;
            PictureGuid = cardholder.Picture;
        }

        #endregion
    }
}
