/*
 * Holds a credential search criterion as a card identifier builder and turns it into a card-number
 * pattern for queries. Only the builder's serialized string goes to XML; the builder object and
 * the wildcard field list are not serialized. QueryString walks the builder's Wiegand fields,
 * skips any marked as wildcards, and passes the fixed values with the format's total length to
 * CardFormatFieldFilter.BuildSqlLikePattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.WPFUtilities;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Synergis.Reporting.AccessControl.Filters
{
    /// <summary>
    /// Represents the credential criteria.
    /// </summary>
    [XmlRoot]
    public class CredentialCriteria : Criteria
    {
        /// <summary>
        /// Names of card fields that QueryString leaves unconstrained; a null value is replaced by
        /// an empty list the first time QueryString is read.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<string> WildcardFieldNames { get; set; }

        [XmlIgnore]
        public CardIdentifierBuilder Builder { get; set; }

        /// <summary>
        /// This is added to workaround the legacy method of storing card identifier
        /// during rewrite. Cards used to be stored as strings
        /// </summary>
        [XmlElement]
        public string CardIdentifier
        {
            // With no builder the getter gives null, so no card identifier value is written.
            get { return Builder?.Serialize(); }
            set
            {
                // A null or empty string clears the builder; otherwise the deserialized builder is
                // cloned and the clone is kept.
                if (String.IsNullOrEmpty(value))
                {
                    Builder = null;
                }
                else
                {
                    var buildTemp = CardIdentifierBuilder.Deserialize(value);
                    Builder = (CardIdentifierBuilder)buildTemp.Clone();
                }
            }
        }

        [XmlIgnore]
        public string QueryString
        {
            get
            {
                // Without a builder there is no pattern, and null is returned before the wildcard
                // list is touched.
                if (Builder == null)
                {
                    return null;
                }

                if (WildcardFieldNames == null)
                {
                    WildcardFieldNames = new List<string>();
                }

                var constraints = new List<CardFormatFieldFilter.Constraint>();
                foreach (var field in Builder.Definition.Fields.OfType<WiegandFieldDefinition>())
                {
                    // A field is constrained only when the builder holds a value for it and it is
                    // not a wildcard; e.g. with fields A and B set and B marked wildcard, only A's
                    // value is passed on.
                    if (Builder.Values.ContainsKey(field.Name) == true && !this.WildcardFieldNames.Contains(field.Name))
                    {
                        var constraint = new CardFormatFieldFilter.Constraint();
                        constraint.Field = field;
                        constraint.Value = Builder.Values[field.Name];
                        constraints.Add(constraint);
                    }
                }
                
                return CardFormatFieldFilter.BuildSqlLikePattern(
                    Builder.Definition.Length,
                    constraints);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialCriteria"/> class.
        /// </summary>
        public CredentialCriteria()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialCriteria"/> class.
        /// </summary>
        public CredentialCriteria(CredentialCriteria clone)
        {
            if (clone == null) return;

            // ToList copies the wildcard names, so later changes to the source's list do not reach
            // this instance.
            WildcardFieldNames = clone.WildcardFieldNames?.ToList();

            if (clone.Builder == null) return;

            // A new builder is made from the source's definition and values instead of sharing the
            // source's builder object.
            Builder = new CardIdentifierBuilder(clone.Builder.Definition, clone.Builder.Values);
        }
    }
}
