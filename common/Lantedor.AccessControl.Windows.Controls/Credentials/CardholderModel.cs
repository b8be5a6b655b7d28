using System;
using System.Windows;
using Lantedor.Platform.Windows.Controls.Model;
using Lantedor.Synergis.Common.Enumerations;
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

        /// <summary>True when the cardholder's activation comes before its expiration (or it has none).</summary>
        public bool IsRangeValid()
        {
            return ExpirationDate == default(DateTime) || ActivationDate <= ExpirationDate;
        }
    }
}
