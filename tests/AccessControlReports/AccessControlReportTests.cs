using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Lantedor.Directory.StandIn;
using Lantedor.Security.PasswordStrengthEstimation;
using Lantedor.Sentinel.Credentials;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Reporting.AccessControl;
using Lantedor.Synergis.Reporting.AccessControl.Filters;
using Lantedor.Synergis.Windows.Data.Fields;
using Xunit;

namespace Tests.AccessControlReports
{
    // 040's report tasks: the columns its merge methods add to a report's rows, and the credential part of the report
    // queries its filters build. The reports themselves are WPF classes (Mono cannot load them); these rules are not.
    public class AccessControlReportTests
    {
        private static readonly Guid UnitId = new Guid("2f0c61a4-8b7e-4d59-a3c2-7e1f9b0d4a11");

        // The report whose rows are merged: only the fields it shows matter here (Field itself holds WPF templates).
        private sealed class ShownFields : IReport
        {
            private sealed class Shown : IField
            {
                public string Name { get; set; }
                public string Title => Name;
                public Type Type => typeof(object);
                public bool IsDisplayable => true;
                public bool IsVisible { get; set; }
                public FieldSecurity Security => FieldSecurity.None;
            }

            public ShownFields(params string[] names)
            {
                foreach (var name in names) Fields.Add(new Shown { Name = name });
            }

            IFieldCollection IReport.Fields => Fields;
            public FieldCollection Fields { get; } = new FieldCollection();
        }

        private static DirectoryProxy Connect()
        {
            var path = Path.Combine(Path.GetTempPath(), "t40-units-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<Directory><Server Id=\"4a9cd00c-b47c-4a8c-bf47-ab9ab37df061\" Name=\"Main server\" />" +
                "<Unit Id=\"" + UnitId + "\" Name=\"Lobby controller\" Manufacturer=\"HID\" Model=\"V1000\" IPAddress=\"127.0.0.1\"" +
                " FirmwareVersion=\"3.7\" SerialNumber=\"00:06:8E:01:02:03\" ExtensionType=\"3\" Username=\"root\" Password=\"pass\"" +
                " SpecificExtensionXml=\"&lt;VertXDescriptor&gt;&lt;WebAdminPassword&gt;Pa55word!x&lt;/WebAdminPassword&gt;" +
                "&lt;Unit&gt;&lt;SecureMode&gt;true&lt;/SecureMode&gt;&lt;/Unit&gt;&lt;/VertXDescriptor&gt;\" />" +
                "</Directory>");
            try { return DirectoryServer.Load(path).Connect(ApplicationType.SecurityDesk); }
            finally { File.Delete(path); }
        }

        private static DataTable UnitRows(params object[] units)
        {
            var table = new DataTable();
            table.Columns.Add("UnitGuid", typeof(Guid));
            foreach (var unit in units) table.Rows.Add(unit);
            return table;
        }

        [Fact]
        public void Loading_the_report_tasks_adds_the_unit_columns_of_each_unit_row()
        {
            var proxy = Connect();
            ReportInitializer.Load();
            var table = UnitRows(UnitId, Guid.NewGuid());

            Assert.True(ReportMergingMethods.Merge(proxy, new ShownFields("Password"), table, table.Columns["UnitGuid"]));

            var row = table.Rows[0];
            Assert.Equal("Lobby controller", row["UnitName"]);
            Assert.Equal("V1000", row["UnitModel"]);
            Assert.Equal("127.0.0.1", row["UnitIpAddress"]);
            Assert.Equal("00-06-8E-01-02-03", row["UnitPhysicalAddress"]);
            Assert.Equal(true, row["UnitSecureMode"]);
            Assert.Equal("root", row["UserName"]);
            // Only the password's strength is kept, never its text; a unit in secure mode is rated by the web admin
            // password its extension holds, not by the weak one the entity keeps.
            Assert.Equal(PasswordStrength.Strong, (PasswordStrength)Convert.ToInt32(row["Password"]));
            // A unit the Directory does not know keeps empty columns.
            Assert.Equal(DBNull.Value, table.Rows[1]["UnitName"]);
        }

        [Fact]
        public void A_unit_password_is_rated_only_when_the_report_shows_the_password_field()
        {
            var proxy = Connect();
            ReportInitializer.Load();
            var table = UnitRows(UnitId);

            ReportMergingMethods.Merge(proxy, new ShownFields("UnitName"), table, table.Columns["UnitGuid"]);

            Assert.Equal("Lobby controller", table.Rows[0]["UnitName"]);
            Assert.Equal(DBNull.Value, table.Rows[0]["Password"]);
        }

        private static CardFormatDefinition Standard26Bits()
        {
            return new CardFormatDefinition(Guid.NewGuid(), "26 bits", 26, new FormatFieldDefinition[]
            {
                new WiegandFieldDefinition { Name = "Facility", Mask = "2-9", Representation = FormatFieldValue.ValueRepresentation.Decimal },
                new WiegandFieldDefinition { Name = "Card", Mask = "10-25", Representation = FormatFieldValue.ValueRepresentation.Decimal },
            });
        }

        private static Dictionary<string, FormatFieldValue> Values(string facility, string card)
        {
            var values = new Dictionary<string, FormatFieldValue>();
            if (facility != null) values["Facility"] = new FormatFieldValue(FormatFieldValue.ValueRepresentation.Decimal, facility);
            if (card != null) values["Card"] = new FormatFieldValue(FormatFieldValue.ValueRepresentation.Decimal, card);
            return values;
        }

        [Fact]
        public void A_card_filter_queries_the_bits_of_the_fields_it_gives_and_leaves_the_others_open()
        {
            var criteria = new CredentialCriteria { Builder = new CardIdentifierBuilder(Standard26Bits(), Values("7", "1234")) };
            // Parity bits 1 and 26 are never constrained; facility 7 in bits 2-9, card 1234 in bits 10-25.
            Assert.Equal("_" + "00000111" + "0000010011010010" + "_", criteria.QueryString);

            // A field left empty in the filter control is a wildcard: only the facility is matched.
            criteria.WildcardFieldNames = new[] { "Card" };
            Assert.Equal("_" + "00000111" + new string('_', 17), criteria.QueryString);

            // No card format chosen: no card constraint at all.
            Assert.Null(new CredentialCriteria().QueryString);
        }

        [Fact]
        public void A_field_value_wider_than_its_bits_is_refused()
        {
            var criteria = new CredentialCriteria { Builder = new CardIdentifierBuilder(Standard26Bits(), Values("256", null)) };
            Assert.Throws<ArgumentOutOfRangeException>(() => criteria.QueryString);
        }

        [Fact]
        public void A_saved_card_filter_reads_back_the_same_query_and_a_pin_filter_stays_a_pin_filter()
        {
            var saved = new CredentialCriteria { Builder = new CardIdentifierBuilder(Standard26Bits(), Values("7", "1234")) };
            var read = new CredentialCriteria { CardIdentifier = saved.CardIdentifier };
            Assert.Equal(saved.QueryString, read.QueryString);
            Assert.Equal(saved.Builder.Definition.FormatID, read.Builder.Definition.FormatID);

            // The credential reports match PIN credentials by comparing the format with the PIN definition itself.
            var pin = new CredentialCriteria { Builder = new CardIdentifierBuilder(CardIdentifierBuilder.PinCardFormatDefinition, null) };
            Assert.Same(CardIdentifierBuilder.PinCardFormatDefinition, new CredentialCriteria { CardIdentifier = pin.CardIdentifier }.Builder.Definition);
            Assert.Null(new CredentialCriteria { CardIdentifier = "" }.Builder);
        }
    }
}
