/*
 * StreamFilter is a persisted stream-filter row whose schema pieces are built once per type from
 * attributes and handed out to the data layer. Inputs is a view over the stored InputsAsString
 * column: reading it parses and caches an XML document, and assigning it rebuilds that XML. Fill,
 * GetValues and FillDataRow move the same seven columns, with Fill and GetValues relying on the
 * position given by each Order attribute. StreamFilterDataAccess finds a filter by hashing a
 * source path and matching it against the stored SourcePathHash.
 */
using Lantedor.StreamManagement.Role.DataLayer.Helpers;
using Lantedor.Data;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using SQLDataAccessLayer=Lantedor.StreamManagement.DataLayer.Helpers;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    [DataObject]
    public class StreamFilter : IDataObject, ICloneable
    {
        #region Static Members

        /// <summary>
        /// Static, so every instance returns the same mapping, table name and DataTable objects
        /// through ColumnMapping, TableName and GetDataTable.
        /// </summary>
        private static readonly IEnumerable<SqlBulkCopyColumnMapping> s_columnMapping;
        private static readonly System.Data.DataTable s_dataTable;
        private static readonly System.Data.DataTable s_dataTableWithoutId;
        private static readonly string s_tableName;

        #endregion

        #region Constructors

        /// <summary>
        /// Runs once before first use; s_dataTableWithoutId is the table GetDataTable returns when
        /// withId is false.
        /// </summary>
        static StreamFilter()
        {
            s_dataTable = DataObjectAttribute.DataTable(typeof(StreamFilter));
            s_dataTableWithoutId = DataObjectAttribute.DataTable(typeof(StreamFilter), false);
            s_columnMapping = SQLDataAccessLayer.DataMemberAttribute.GetColumnMapping(typeof(StreamFilter));
            s_tableName = DataObjectAttribute.GetTableName(typeof(StreamFilter));
        }

        public StreamFilter()
        {
        }
        #endregion

        #region Accessors


        /// <summary>
        /// Parsed form of InputsAsString; null means not parsed yet, or cleared by assigning null
        /// to Inputs.
        /// </summary>
        Dictionary<int, string> m_inputCache;    // my cache

        public IEnumerable<SqlBulkCopyColumnMapping> ColumnMapping
        {
            get { return s_columnMapping; }
        }

        public object Identity
        {
            get { return Id; }
        }

        /// <summary>
        /// the xml document that is generated in
        /// <c>string Inputs</c> serializer.
        /// </summary>
        public Dictionary<int, string> Inputs
        {
            get
            {
                // Parses only on the first read after construction or a null assignment; later
                // reads return the same dictionary.
                if (m_inputCache == null)
                {
                    var inputs = new Dictionary<int, string>();

                    string streamInputs = InputsAsString;
                    // An empty or null string yields a new empty dictionary that is not cached, so
                    // each read returns a fresh one and changes made to it are lost.
                    if (string.IsNullOrEmpty(streamInputs))
                        return inputs;

                    var doc = new System.Xml.XmlDocument();
                    // With no resolver the parser does not fetch external resources named in the
                    // XML.
                    doc.XmlResolver = null;
                    doc.LoadXml(streamInputs);

                    // Only input elements under an inputs root are read; any other layout produces
                    // no entries.
                    var inputCollection = doc.SelectNodes("inputs/input");
                    if (inputCollection == null)
                        return inputs;

                    foreach (System.Xml.XmlNode input in inputCollection)
                    {
                        // A non-numeric id makes int.Parse throw, and a missing attribute fails on
                        // .Value; a repeated id keeps the last value read.
                        int id = int.Parse(input.Attributes["id"].Value);
                        string value = input.Attributes["value"].Value;

                        // re-create the original string
                        value = System.Web.HttpUtility.UrlDecode(value);
                        inputs[id] = value;
                    }
                    m_inputCache = inputs;
                }
                return m_inputCache;
            }
            set
            {
                if (value == null)
                {
                    m_inputCache = null;
                    InputsAsString = string.Empty;
                    return;
                }

                // The caller's dictionary itself is cached, and the XML is built only here, so
                // later edits to it show through Inputs but reach InputsAsString only when Inputs
                // is assigned again.
                m_inputCache = value;

                var doc = new System.Xml.XmlDocument();
                var rootNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "inputs", string.Empty);
                doc.AppendChild(rootNode);

                foreach (var entry in m_inputCache)
                {
                    var inputNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "input", string.Empty);
                    var idAttribute = doc.CreateAttribute("id");
                    idAttribute.Value = entry.Key.ToString();
                    inputNode.Attributes.Append(idAttribute);

                    var valueAttribute = doc.CreateAttribute("value");
                    // Values are URL-encoded here because the getter URL-decodes them.
                    valueAttribute.Value = System.Web.HttpUtility.UrlEncode(entry.Value);
                    inputNode.Attributes.Append(valueAttribute);
                    rootNode.AppendChild(inputNode);
                }
                // Example: {3: "a b"} is stored as <inputs><input id="3" value="a+b" /></inputs>,
                // and the getter decodes it back to "a b".
                InputsAsString = doc.InnerXml;
            }
        }

        /// <summary>
        /// Stored in the "Inputs" column; Order 2 matches reader index 1 in Fill and the second
        /// value in GetValues.
        /// </summary>
        [SQLDataAccessLayer.DataMember("Inputs", Order = 2)]
        private string InputsAsString { get; set; }

        [SQLDataAccessLayer.DataMember(Order = 3)]
        public string Name { get; set; }

        [SQLDataAccessLayer.DataMember(Order = 4)]
        public int OutputTransport { get; set; }

        [SQLDataAccessLayer.DataMember(Order = 5)]
        public string Sdp { get; set; }

        [SQLDataAccessLayer.DataMember(Order = 6)]
        public string SourcePath { get; set; }

        [SQLDataAccessLayer.DataMember(Order = 7)]
        public int SourcePathHash { get; set; }

        [PrivateKeyDataMember(Order = 1)]
        public long Id { get; set; }

        public string TableName
        {
            get { return s_tableName; }
        }

        public bool UsesIndex
        {
            get { return true; }
        }

        #endregion

        #region Methods

        /// <summary>
        ///  a deep copy of the entity
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Copies the serialized string rather than the cache, so the clone parses its own
            // dictionary on first read and shares none with the original.
            return new StreamFilter
            {
                Id = Id,
                InputsAsString = InputsAsString,
                Name = Name,
                OutputTransport = OutputTransport,
                Sdp = Sdp,
                SourcePath = SourcePath,
                SourcePathHash = SourcePathHash,
            };
        }

        public void Fill(IDataReader reader)
        {
            // Columns are read by position, index being Order minus one, so the attribute Order
            // values and this sequence must change together.
            Id = reader.GetInt64(0);
            InputsAsString = reader.GetString(1);
            Name = reader.GetString(2);
            OutputTransport = reader.GetInt32(3);
            Sdp = reader.GetString(4);
            SourcePath = reader.GetString(5);
            SourcePathHash = reader.GetInt32(6);
        }

        public System.Data.DataTable GetDataTable(bool withId)
        {
            return withId ? s_dataTable : s_dataTableWithoutId;
        }

        public IEnumerable<object> GetValues()
        {
            // Same order as Fill; a null InputsAsString is sent as an empty string.
            yield return Id;
            yield return InputsAsString ?? string.Empty;
            yield return Name;
            yield return OutputTransport;
            yield return Sdp;
            yield return SourcePath;
            yield return SourcePathHash;
        }

        public IEnumerable<object> GetValuesWithoutId()
        {
            yield return InputsAsString ?? string.Empty;
            yield return Name;
            yield return OutputTransport;
            yield return Sdp;
            yield return SourcePath;
            yield return SourcePathHash;
        }

        public void SetIdentity(object identity)
        {
            Id = Convert.ToInt64(identity);
        }

        public System.Data.DataRow FillDataRow(System.Data.DataRow dataRow)
        {
            // Columns are set by name, so order does not matter here, and InputsAsString is
            // written as is, even when null.
            dataRow["Id"] = Id;
            dataRow["Inputs"] = InputsAsString;
            dataRow["Name"] = Name;
            dataRow["OutputTransport"] = OutputTransport;
            dataRow["Sdp"] = Sdp;
            dataRow["SourcePath"] = SourcePath;
            dataRow["SourcePathHash"] = SourcePathHash;
            return dataRow;
        }

        public System.Data.DataRow FillDataRowWithoutId(System.Data.DataRow dataRow)
        {
            dataRow["Inputs"] = InputsAsString;
            dataRow["Name"] = Name;
            dataRow["OutputTransport"] = OutputTransport;
            dataRow["Sdp"] = Sdp;
            dataRow["SourcePath"] = SourcePath;
            dataRow["SourcePathHash"] = SourcePathHash;
            return dataRow;
        }
        #endregion
    }
    public class StreamFilterDataAccess : DataAccessObjectCached<StreamFilter, long>
    {
        #region IStreamFilterDataAccess Members

        /// <summary>
        /// Matches on the stored hash only, so the row must have been saved with
        /// sourcePath.GetHashCode() in SourcePathHash; two paths with equal hashes return whichever
        /// row comes first, and no match gives null.
        /// </summary>
        public StreamFilter Get(string sourcePath)
        {
            var hash = sourcePath.GetHashCode();
            return GetWhere(sf => sf.SourcePathHash == hash).FirstOrDefault();
        }
        #endregion

        #region Constructors

        public StreamFilterDataAccess(DataAccessContext dataAccessContext, DataAccess dataAccess)
            : base(dataAccessContext, dataAccess, null)
        {
        }
        #endregion
    }
}
