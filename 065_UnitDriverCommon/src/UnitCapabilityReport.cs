namespace UnitDriverCommon
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Serialization;

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/GenericPlusUnitDriver")]
	public class UnitCapabilityReport
	{
		private string dateField;
		private string softwareVersionField;
		private string notesField;
		private string xmlSerializationVersion;
		private EntityCaps capsField;

		public UnitCapabilityReport() {
			this.dateField = "";
			this.softwareVersionField = "";
			this.notesField = "";
			this.xmlSerializationVersion = "";
			this.capsField = new EntityCaps();
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Date {
			get {
				return this.dateField;
			}
			set {
				this.dateField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SoftwareVersion {
			get {
				return this.softwareVersionField;
			}
			set {
				this.softwareVersionField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string XmlSerializationVersion
		{
			get
			{
				return this.xmlSerializationVersion;
			}
			set
			{
				this.xmlSerializationVersion = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Notes {
			get {
				return this.notesField;
			}
			set {
				this.notesField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Capabilities", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public EntityCaps Caps {
			get {
				return this.capsField;
			}
			set {
				this.capsField = value;
			}
		}

	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/GenericPlusUnitDriver")]
	public class EntityCaps {
		
		private System.Guid guidField;
		
		private EntityType typeField;
		
		private uint numberField;
		
		private string nameField;
		
		private ParamValuePairContainer paramsField;

		private List<EntityCaps> subEntitiesField;

		//Cannot be seen by serializer
		private EntityCaps m_ParentCaps;
		//Cannot be seen by serializer
		private ParamValuePairContainer m_InternalParams = new ParamValuePairContainer();

		public EntityCaps()
		{
			typeField = EntityType.Unknown;
			numberField = 1; //Base-1
			nameField = "";
			paramsField = new ParamValuePairContainer();
			subEntitiesField = new List<EntityCaps>();
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public System.Guid Guid {
			get {
				return this.guidField;
			}
			set {
				this.guidField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public EntityType Type {
			get {
				return this.typeField;
			}
			set {
				this.typeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public uint Number {
			get {
				return this.numberField;
			}
			set {
				this.numberField = value;
			}
		}

		public uint NumberZeroBased
		{
			get
			{
				return this.numberField - 1;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string Name {
			get {
				return this.nameField;
			}
			set {
				this.nameField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Params", Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public ParamValuePairContainer Params
		{
			get
			{
				return this.paramsField;
			}
			set
			{
				this.paramsField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("SubEntities", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<EntityCaps> SubEntities
		{
			get
			{
				return this.subEntitiesField;
			}
			set
			{
				this.subEntitiesField = value;
			}
		}

		//Ignore and get around potential schema name conflicts with params containing "parentCaps" or internalParams"
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public EntityCaps ParentCaps
		{
			get
			{
				return this.m_ParentCaps;
			}
			set
			{
				this.m_ParentCaps = value;
			}
		}

		//Ignore and get around potential schema name conflicts with params containing "parentCaps" or internalParams"
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public ParamValuePairContainer InternalParams
		{
			get
			{
				return this.m_InternalParams;
			}
			set
			{
				this.m_InternalParams = value;
			}
		}

		public EntityCaps GetSubEntityCapsFromGuid(Guid subEntityGuid)
		{
			foreach (EntityCaps subentity in SubEntities)
			{
				if (subentity.Guid == subEntityGuid)
				{
					return subentity;
				}
				EntityCaps recursiveEntity = subentity.GetSubEntityCapsFromGuid(subEntityGuid);
				if (recursiveEntity != null)
				{ return recursiveEntity; }
			}

			return null;
		}

		public List<EntityCaps> GetSubEntityCapsList(EntityType entityType)
		{
			return SubEntities.Where(entityCaps => entityCaps.Type == entityType).ToList();
		}

		public EntityCaps GetSubEntityCaps(EntityType entityType, int niemeOccurence)
		{

			return SubEntities.FirstOrDefault(entityCaps => entityCaps.Type == entityType && entityCaps.Number == niemeOccurence);

		}

	}
}
