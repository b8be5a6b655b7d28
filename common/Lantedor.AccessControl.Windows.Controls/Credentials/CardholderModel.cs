using System;
using System.Collections.ObjectModel;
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

        public System.Windows.Media.Imaging.BitmapSource Picture { get; set; }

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

        // Written from the cardholder creator's identity tab, badge selector and validation.
        public ExpirationMode ExpirationMode { get; set; }

        /// <summary>The days the cardholder stays active from its first use, in duration mode.</summary>
        public int ExpirationDuration { get; set; }

        public string Email { get; set; }

        /// <summary>The cardholder groups the cardholder is a member of.</summary>
        public ObservableCollection<Guid> CardholderGroups { get; set; } = new ObservableCollection<Guid>();

        /// <summary>The cardholder's credentials.</summary>
        public ObservableCollection<Guid> Credentials { get; } = new ObservableCollection<Guid>();

        /// <summary>The cardholder's security clearance.</summary>
        public int AccessPermissionLevel { get; set; }

        /// <summary>True when the clearance is the one the cardholder's groups give.</summary>
        public bool IsAccessPermissionLevelInherited { get; set; }

        /// <summary>The clearance the cardholder's groups give; null when they give none.</summary>
        public int? InheritedAccessPermissionLevel { get; set; }

        /// <summary>True when the cardholder is exempt from the antipassback rules.</summary>
        public bool BypassAntiPassbackRules { get; set; }

        /// <summary>True when the exemption is the one the cardholder's groups give.</summary>
        public bool IsAntipassbackExemptionInherit { get; set; }

        /// <summary>The exemption the cardholder's groups give; null when they give none.</summary>
        public bool? AntipassbackExemptionCurrentValue { get; set; }

        /// <summary>Loads the model from the cardholder entity; the model is then clean.</summary>
        public override void Initialize(Guid entity)
        {
            var manager = (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy?.EntityManager;
            var cardholder = manager?.GetEntity<IBOCardholder>(entity);
            if (cardholder != null)
            {
                Name = cardholder.Name;
                Firstname = cardholder.FirstName;
                Lastname = cardholder.LastName;
                Email = cardholder.EmailAddress;
                AccessStatus = cardholder.AccessStatus;
                ActivationDate = cardholder.ActivationDate;
                ExpirationDate = cardholder.ExpirationDate;
                ExpirationMode = cardholder.ExpirationMode;
                ExpirationDuration = cardholder.ExpirationDuration;
                AccessPermissionLevel = cardholder.AccessPermissionLevel;
                IsAccessPermissionLevelInherited = cardholder.InheritAccessPermissionLevelFromParentGroup;
                BypassAntiPassbackRules = cardholder.AntipassbackExemption;
                IsAntipassbackExemptionInherit = cardholder.AntipassbackExemptionIsInherited;
                CardholderGroups = new ObservableCollection<Guid>(cardholder.Parents.Where(parent => manager.GetEntity<IBOCardholderGroup>(parent) != null));
                Credentials.Clear();
                foreach (var credential in cardholder.Credentials ?? new System.Collections.Generic.List<Guid>())
                    Credentials.Add(credential);
            }
            CustomFields = new Lantedor.Platform.Windows.Controls.CustomFields.Editor.CustomFieldsModel(Workspace, entity, EntityType);
            base.Initialize(entity);
        }

        /// <summary>Writes the model's values on the cardholder entity (the caller sends them to the Directory).</summary>
        public void ApplyTo(IBOCardholder cardholder)
        {
            cardholder.Name = Name;
            cardholder.AccessStatus = AccessStatus;
            cardholder.ActivationDate = ActivationDate;
            cardholder.ExpirationDate = ExpirationDate;
            cardholder.ExpirationMode = ExpirationMode;
            cardholder.ExpirationDuration = ExpirationDuration;
            cardholder.AccessPermissionLevel = AccessPermissionLevel;
            cardholder.InheritAccessPermissionLevelFromParentGroup = IsAccessPermissionLevelInherited;
            cardholder.AntipassbackExemption = BypassAntiPassbackRules;
            cardholder.AntipassbackExemptionIsInherited = IsAntipassbackExemptionInherit;
        }
    }
}
