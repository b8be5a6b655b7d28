using System;
using System.Linq;
using System.Windows;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Platform.Windows.Controls.Model;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Entities.Models;

namespace Lantedor.AccessControl.Windows.Controls.Credentials
{
    /// <summary>The model of a cardholder in the cardholder creator: names, access status and its validity period.</summary>
    public class CardholderModel : EntityModel, ICardholderModel
    {
        public static readonly DependencyProperty FirstnameProperty =
            DependencyProperty.Register(nameof(Firstname), typeof(string), typeof(CardholderModel), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty LastnameProperty =
            DependencyProperty.Register(nameof(Lastname), typeof(string), typeof(CardholderModel), new PropertyMetadata(string.Empty));

        public CardholderModel(Lantedor.Workspace.IWorkspace workspace)
            : base(workspace)
        {
        }

        public virtual EntityType EntityType => EntityType.Cardholder;

        public string Firstname
        {
            get { return (string)GetValue(FirstnameProperty); }
            set { SetValue(FirstnameProperty, value); }
        }

        public string Lastname
        {
            get { return (string)GetValue(LastnameProperty); }
            set { SetValue(LastnameProperty, value); }
        }

        public AccessStatus AccessStatus { get; set; }

        public DateTime ActivationDate { get; set; }

        public DateTime ExpirationDate { get; set; }

        public byte[] Picture { get; set; }

        /// <summary>"Area (time)" of the area the cardholder last entered, from the areas' people counts; empty when none counts the cardholder (040's cardholder status report).</summary>
        public static string GetLastAccessInformation(IDatastoreProxy proxy, IBOCardholder cardholder)
        {
            var last = proxy.EntityManager.GetEntityList(EntityType.Area)
                .Select(id => proxy.EntityManager.GetEntity<TBOArea>(id))
                .Where(area => area != null && area.PeopleCount != null)
                .SelectMany(area => area.PeopleCount.Where(record => record.Cardholder == cardholder.EntityGuid).Select(record => new { area, record }))
                .OrderByDescending(entry => entry.record.LastAccess)
                .FirstOrDefault();
            return last == null ? string.Empty : string.Format("{0} ({1})", last.area.Name, last.record.LastAccess.ToLocalTime());
        }

        /// <summary>True when the cardholder's activation comes before its expiration (or it has none).</summary>
        public bool IsRangeValid()
        {
            return ExpirationDate == default(DateTime) || ActivationDate <= ExpirationDate;
        }
    }
}
