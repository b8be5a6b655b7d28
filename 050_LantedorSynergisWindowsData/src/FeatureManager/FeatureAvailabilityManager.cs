using Lantedor.Platform.Windows.Data;
using Lantedor.Platform.Windows.Data.Extensions;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.XmlBusinessObjects.SystemConfig;
using Lantedor.Synergis.Windows.Data.CommandLine;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.Windows.Data.Diagnostics;
using Lantedor.Workspace;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Windows.Data.FeatureManager
{
   /// <summary>
   /// Feature Availability is a mechanism used to know if a certain feature can be used or not.
   /// This mechanism is used to restrict members considered as advanced features
   /// </summary>
   public sealed class FeatureAvailabilityManager
   {
      #region Delegates

      /// <summary>
      /// Occurs when the availability has changed.
      /// </summary>
      public event EventHandler AvailabilityChanged;

      #endregion

      #region Private Members

      /// <summary>
      /// File name looked up next to the executing assembly; its mere presence switches loading and
      /// saving from the server store to local file mode.
      /// </summary>
      private const string ConfigurationFile = "FeaturesAvailability.xml";

      /// <summary>
      /// Static lock shared by every access to m_features, including the nested calls made by
      /// LoadFeatures and DeserializeFeatures; a C# lock is reentrant on the same thread, so those
      /// nested calls do not deadlock.
      /// </summary>
      private static readonly object s_featuresLock = new object();
      private static readonly object s_instanceLockObject = new object();
      private readonly Dictionary<Guid, FeatureItem> m_features = new Dictionary<Guid, FeatureItem>();
      private readonly FeaturesAvailabilityHelper m_featuresAvailabilityHelper = new FeaturesAvailabilityHelper();
      private readonly Dispatcher m_dispatcher;
      private readonly string m_localFile;
      /// <summary>
      /// Created lazily under s_instanceLockObject so that only one manager exists per process.
      /// </summary>
      private static FeatureAvailabilityManager s_instance;
      private bool m_staticFeaturesLoaded = false;

      #endregion

      #region Constructors

      /// <summary>
      /// Runs once per process. IsSecurityCenterCompactFlag records the application mode only,
      /// while IsSecurityCenterCompact is also false inside a process named configtool.
      /// </summary>
      static FeatureAvailabilityManager()
      {
         ApplicationMode currentApplicationMode = ApplicationMode.Legacy;
         PlatformApplication cApp = PlatformApplication.Current;
         if (cApp != null)
         {
            currentApplicationMode = cApp.Mode.Mode;
         }

         // ProcessName has no extension, so this matches configtool.exe in any letter case.
         bool isConfigTool = Process.GetCurrentProcess().ProcessName.ToLowerInvariant() == "configtool";

         IsSecurityCenterCompactFlag = currentApplicationMode == ApplicationMode.SecurityCenterCompact;
         IsSecurityCenterCompact = IsSecurityCenterCompactFlag && !isConfigTool;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="FeatureAvailabilityManager" /> class.
      /// </summary>
      private FeatureAvailabilityManager()
      {
         // Captures the dispatcher of the thread that first touches Instance; AvailabilityChanged
         // is always raised on that thread.
         m_dispatcher = Dispatcher.CurrentDispatcher;

         // CodeBase is a URI, so it goes through Uri.LocalPath to get a file system path. When no
         // directory is found m_localFile stays null, File.Exists returns false for it, and local
         // save is therefore off.
         string currentDir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);

         if (!string.IsNullOrEmpty(currentDir))
         {
            m_localFile = Path.Combine(currentDir, ConfigurationFile);
         }
         else
         {
            ApplicationDiagnostic.Trace("Unable to find current directory");
         }
      }

      #endregion

      #region Properties

      /// <summary>
      /// Gets the instance.
      /// </summary>
      public static FeatureAvailabilityManager Instance
      {
         get
         {
            lock (s_instanceLockObject)
            {
               return s_instance ?? (s_instance = new FeatureAvailabilityManager());
            }
         }
      }

      /// <summary>
      /// Gets a value indicating whether this <see cref="FeatureAvailabilityManager"/> has changed against the persisted value.
      /// </summary>
      /// <value>
      ///   <c>true</c> if this instance has changed; otherwise, <c>false</c>.
      /// </value>
      public bool HasChanged
      {
         get;
         private set;
      }

      /// <summary>
      /// Gets a value indicating whether the Feature Availability is local save.
      /// </summary>
      /// <value>
      ///   <c>true</c> if it this instance is using the local file; otherwise, <c>false</c>.
      /// </value>
      public bool IsLocalSave
      {
         // Checked on every read, so creating or deleting the file at runtime changes where the
         // next load or save goes.
         get
         {
            return File.Exists(m_localFile);
         }
      }

      /// <summary>
      /// Gets or sets the proxy.
      /// </summary>
      /// <value>The proxy.</value>
      private IDatastoreProxy Proxy
      {
         get;
         set;
      }

      /// <summary>
      /// Gets or sets the workspace.
      /// </summary>
      /// <value>The workspace.</value>
      private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace
      {
         get;
         set;
      }

      /// <summary>
      /// Gets a value indicating whether this instance.
      /// </summary>
      /// <value>
      ///   <c>true</c> if this instance is security center compact; otherwise, <c>false</c>.
      /// </value>
      public static bool IsSecurityCenterCompact
      {
         get;
         private set;
      }

      /// <summary>
      /// Gets a value indicating whether this instance.
      /// </summary>
      /// <value>
      ///   <c>true</c> if this instance is security center compact flag; otherwise, <c>false</c>.
      /// </value>
      public static bool IsSecurityCenterCompactFlag
      {
         get;
         private set;
      }

      #endregion

      #region Methods

      /// <summary>
      /// Returns if any of the product options are installed in the client.
      /// </summary>
      /// <returns>
      /// Returns true if any of the three basic product options are installed
      /// </returns>
      public bool AreManyProductsAvailable()
      {
         // True when at least one of the three product GUIDs is available, not when several are.
         return
            IsAvailable("5fda8299-48d2-413b-98da-f93c07964ddb") ||
            IsAvailable("3b68e4de-4e4e-406f-9212-41f340717a6a") ||
            IsAvailable("64436af5-fefd-42f4-a618-9d6c8c564d99");
      }

      /// <summary>
      /// Changes the availability.
      /// </summary>
      /// <param name="guid">The GUID.</param>
      /// <param name="isAvailable">if set to <c>true</c> [is available].</param>
      public void ChangeAvailability(Guid guid, bool isAvailable)
      {
         // An unknown GUID is ignored and HasChanged stays as it was.
         lock (s_featuresLock)
         {
            FeatureItem item;

            if (m_features.TryGetValue(guid, out item))
            {
               item.IsAvailable = isAvailable;
               HasChanged = true;
            }
         }
      }

      /// <summary>
      /// Changes the availability.
      /// </summary>
      /// <param name="guid">The GUID.</param>
      /// <param name="isAvailable">if set to <c>true</c> [is available].</param>
      public void ChangeAvailability(string guid, bool isAvailable)
      {
         ChangeAvailability(new Guid(guid), isAvailable);
      }

      /// <summary>
      /// Checks if a field is available.
      /// </summary>
      /// <param name="field">The field.</param>
      /// <returns>
      /// True if available
      /// </returns>
      public bool IsAvailable(Field field)
      {
         Type type = typeof(DefaultFields);
         // Only fields declared as public static members of DefaultFields can be restricted; any
         // other field name counts as available.
         FieldInfo info = type.GetField(field.Name, BindingFlags.Static | BindingFlags.Public);

         return (info == null) || IsAvailable(info);
      }

      /// <summary>
      /// Checks visibility of a Role control depending on the availability of the corresponding feature
      /// </summary>
      /// <param name="roleType">Type of the role.</param>
      /// <returns>
      /// Return true if the control should be visible
      /// </returns>
      public bool CheckRoleVisibility(Guid roleType)
      {
         // Maps each known role type to its gating feature. A role not listed here is always
         // visible.
         if (roleType == RoleGuids.LicensePlateManagement)
         {
            return IsAvailable("64436af5-fefd-42f4-a618-9d6c8c564d99");
         }
         if (roleType == RoleGuids.OmnicastFederation || roleType == RoleGuids.Archiver ||
             roleType == RoleGuids.AuxiliaryArchiver || roleType == RoleGuids.StreamManagement)
         {
            return IsAvailable("5fda8299-48d2-413b-98da-f93c07964ddb");
         }

         if (roleType == RoleGuids.AccessManager)
         {
            return IsAvailable("3b68e4de-4e4e-406f-9212-41f340717a6a");
         }

         if (roleType == RoleGuids.IntrusionDetecion)
         {
            return IsAvailable("9fa21823-d7a7-4926-960c-1e43dce203cb");
         }

         if (roleType == RoleGuids.SharingManager)
         {
            return IsAvailable("6968CAA7-8308-4756-BC0F-194DC50A32E9");
         }

         if (roleType == RoleGuids.WebSdk)
         {
            return IsAvailable("9260e773-4d06-4778-99e6-a638b2e4e6e1");
         }

         if (roleType == RoleGuids.Plugin)
         {
            return IsAvailable("530F4C04-DF40-45E1-914B-0ECC5EEC2D9F");
         }

         if (roleType == RoleGuids.ZoneManager)
         {
            return IsAvailable("1E2C278E-CFD0-4984-AA42-B4F3691D01C5");
         }

         if (roleType == RoleGuids.ActiveDirectory)
         {
            return IsAvailable("1B31B31E-A4A0-4491-AA7D-E0F0B4425D37");
         }

         if (roleType == RoleGuids.MapManagement)
         {
            return IsAvailable("68D558A3-0B14-489B-BCBD-18AE2109E344");
         }

         if (roleType == RoleGuids.IncidentManagement)
         {
            return IsAvailable("1C28DE04-AB8C-4C10-814D-CDA5F2D10345");
         }

         if (roleType == RoleGuids.HealthMonitoring)
         {
            return IsAvailable("4F06BDC4-160F-453b-AAED-195156E2A85E");
         }

         return true;
      }

      /// <summary>
      /// Initializes the specified workspace.
      /// </summary>
      /// <param name="workspace">The workspace.</param>
      public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
      {
         Workspace = workspace;
         Proxy = workspace.Proxy;

         // Features are reloaded before every logon. The handlers are added on each call, so
         // calling Initialize twice would make each event run twice.
         Proxy.BeforeLoggedOn += OnProxyBeforeLoggedOn;
         Proxy.LoggedOff += OnProxyLoggedOff;

         m_featuresAvailabilityHelper.Initialize(workspace);

         // Local file mode loads right away, without waiting for a logon.
         if (IsLocalSave)
         {
            LoadFromFile();
         }
      }

      /// <summary>
      /// Initializes the static features.
      /// </summary>
      public void InitializeFeatures()
      {
         // Idempotent until a logoff clears m_staticFeaturesLoaded. Existing entries are never
         // replaced, so values already loaded survive a re-run.
         lock (s_featuresLock)
         {
            if (!m_staticFeaturesLoaded)
            {
               // Only const fields are used; each must hold a non-empty GUID string, and
               // duplicates after the first are skipped.
               IEnumerable<FieldInfo> fields = typeof(FeaturesGuid).GetFields(BindingFlags.Static | BindingFlags.Public).Where(f => f.IsLiteral);

               foreach (FieldInfo field in fields)
               {
                  bool defaultValue = true;
                  object[] attributes =
                     field.GetCustomAttributes(typeof(DefaultValueAttribute), false).ToArray();

                  // With no DefaultValue attribute, or one whose value is not a bool, the feature
                  // defaults to available.
                  if (attributes.Count() == 1)
                  {
                     DefaultValueAttribute att = attributes[0] as DefaultValueAttribute;

                     if (att != null && att.Value is bool)
                     {
                        defaultValue = (bool)att.Value;
                     }
                  }

                  string guidString = field.GetValue(null) as string;

                  Guid id;
                  if (!string.IsNullOrEmpty(guidString) && Guid.TryParse(guidString, out id) && id != Guid.Empty && !m_features.ContainsKey(id))
                  {
                     m_features.Add(id, new FeatureItem(id, defaultValue));
                  }
               }

               LoadComponentsAsFeatures();

               m_staticFeaturesLoaded = true;
               // Set so that the next save writes the newly seeded list.
               HasChanged = true;
            }
         }
      }

      /// <summary>
      /// Determines whether the specified type is available.
      /// </summary>
      /// <param name="enum">The enum.</param>
      /// <returns>
      /// True if available
      /// </returns>
      public bool IsAvailable(Enum @enum)
      {
         return FeatureAvailabilityExtensions.IsAvailable(@enum);
      }

      /// <summary>
      /// Determines whether the specified features is available.
      /// </summary>
      /// <param name="features">The guids.</param>
      /// <returns>
      ///   <c>true</c> if the specified features is available; otherwise, <c>false</c>.
      /// </returns>
      public bool IsAvailable(params Guid[] features)
      {
         // Logical AND: an empty array returns true.
         lock (s_featuresLock)
         {
            foreach (Guid feature in features)
            {
               // Modifications in this if statement
               // should also be done  in the IsAvailable(params string[]) version
               if (!m_featuresAvailabilityHelper.CheckAvailability(feature))
               {
                  return false;
               }
            }

            return true;
         }
      }

      /// <summary>
      /// Determines whether the specified features is available.
      /// </summary>
      /// <param name="features">The guids.</param>
      /// <returns>
      ///   <c>true</c> if the specified features is available; otherwise, <c>false</c>.
      /// </returns>
      public bool IsAvailable(params string[] features)
      {
         foreach (string featureString in features)
         {
            // Throws FormatException for a string that is not a GUID.
            Guid feature = new Guid(featureString);

            // Modifications in this if statement
            // should also be done in the IsAvailable(params Guids[]) version
            if (IsAvailable(feature) == false)
            {
               return false;
            }
         }

         return true;
      }

      /// <summary>
      /// Determines whether the specified member is available based on its attributes.
      /// </summary>
      /// <param name="memberInfo">The member information.</param>
      /// <returns>
      ///   <c>true</c> if available; otherwise, <c>false</c>.
      /// </returns>
      public bool IsAvailable(MemberInfo memberInfo)
      {
         // With several FeatureAvailability attributes, any one that is fully satisfied is enough
         // (OR of ANDs). A member with no such attribute is available.
         object[] customAttributes = memberInfo.GetCustomAttributes(typeof(FeatureAvailabilityAttribute), true);

         if (customAttributes.Any())
         {
            foreach (FeatureAvailabilityAttribute attr in customAttributes)
            {
               if (IsAvailable(attr.Features))
                  return true;
            }

            return false;
         }

         return true;
      }

      /// <summary>
      /// Resets this FeatureAvailabilityManager.
      /// </summary>
      public void Reset()
      {
         LoadFeatures();
      }

      /// <summary>
      /// Forces SaveFeatures and invokes event notifying changes
      /// </summary>
      public void Save()
      {
         SaveFeatures();
         OnAvailabilityChanged();
      }

      /// <summary>
      /// Gets the feature.
      /// </summary>
      /// <param name="guid">The GUID.</param>
      /// <returns></returns>
      internal FeatureItem GetFeature(Guid guid)
      {
         // Makes sure the static features are seeded before the lookup, so XAML bindings work even
         // before the first logon.
         InitializeFeatures();

         lock (s_featuresLock)
         {
            FeatureItem feature;
            m_features.TryGetValue(guid, out feature);

            return feature;
         }
      }

      /// <summary>
      /// Gets the feature.
      /// </summary>
      /// <param name="guid">The GUID.</param>
      /// <returns></returns>
      internal FeatureItem GetFeature(string guid)
      {
         return GetFeature(new Guid(guid));
      }

      /// <summary>
      /// Loads the components as features.
      /// </summary>
      private void LoadComponentsAsFeatures()
      {
         // Every component GUID becomes a feature that is available by default; a GUID already
         // present from FeaturesGuid is left as it is.
         IEnumerable<FieldInfo> fields = typeof(Lantedor.Platform.Interfaces.Components.ComponentsGuid).GetFields(BindingFlags.Static | BindingFlags.Public).Where(f => f.IsLiteral);

         foreach (FieldInfo field in fields)
         {
            string guidString = field.GetValue(null) as string;

            Guid id;
            if (!string.IsNullOrEmpty(guidString) && Guid.TryParse(guidString, out id) && id != Guid.Empty && !m_features.ContainsKey(id))
            {
               m_features.Add(id, new FeatureItem(id, true));
            }
         }
      }

      /// <summary>
      /// Deserializes the features.
      /// </summary>
      /// <param name="stream">The stream.</param>
      private bool DeserializeFeatures(Stream stream)
      {
         lock (s_featuresLock)
         {
            bool featuresAreDefined = false;
            bool updateRequired = false;

            using (XmlTextReader reader = new XmlTextReader(stream))
            {
               // Prohibits DTDs and removes the resolver so the XML cannot pull in external
               // entities.
               reader.DtdProcessing = DtdProcessing.Prohibit;
               reader.XmlResolver = null;

               XmlSerializer ser = new XmlSerializer(typeof(FeaturesXml));
               FeaturesXml fXml = ser.Deserialize(reader) as FeaturesXml;

               if (fXml != null)
               {
                  List<FeatureItem> features = fXml.Features;

                  // Returns true only when the source lists at least one feature; callers use
                  // false to fall back to defaults.
                  if (features.Count > 0)
                  {
                     featuresAreDefined = true;
                  }

                  // A count that differs from the known set, for example after a version added
                  // features, causes the merged list to be written back.
                  if (features.Count != m_features.Count)
                  {
                     updateRequired = true;
                  }

                  foreach (FeatureItem featureItem in features)
                  {
                     FeatureItem item;
                     if (m_features.TryGetValue(featureItem.Id, out item))
                     {
                        item.IsAvailable = featureItem.IsAvailable;
                     }
                     else
                     {
                        // Features found only in the stored XML are kept as they are, so entries
                        // are never dropped.
                        m_features.Add(featureItem.Id, featureItem);
                     }
                  }
               }
            }

            if (updateRequired)
            {
               HasChanged = true;
               SaveFeatures();
            }

            // The data just loaded is treated as the persisted state, even if the save above
            // failed.
            HasChanged = false;
            return featuresAreDefined;
         }
      }

      /// <summary>
      /// Deserializes from XML.
      /// </summary>
      /// <param name="xml">The XML.</param>
      private void DeserializeFromXml(string xml)
      {
         try
         {
            byte[] bytes = Encoding.UTF8.GetBytes(xml);

            using (MemoryStream memStream = new MemoryStream(bytes))
            {
               DeserializeFeatures(memStream);
            }
         }
         catch (Exception ex)
         {
            // On malformed XML the defaults are kept. InitializeFeatures does nothing if they are
            // already loaded, and HasChanged is not set, so nothing is rewritten.
            ApplicationDiagnostic.Trace("Unable to load FeatureAvailability. Reinitializing...", ex);
            InitializeFeatures();
         }
      }

      /// <summary>
      /// Called when [availability changed].
      /// </summary>
      private void OnAvailabilityChanged()
      {
         Action action = () =>
         {
            EventHandler handler = AvailabilityChanged;
            if (handler != null)
            {
               handler(this, EventArgs.Empty);
            }
         };

         // Raised inline on the owning thread; from any other thread it is queued asynchronously,
         // so handlers may run after Save returns.
         if (m_dispatcher.CheckAccess())
         {
            action();
         }
         else
         {
            m_dispatcher.BeginInvoke(action);
         }
      }

      /// <summary>
      /// Called when [proxy before logged on].
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The <see cref="LoggedOnEventArgs"/> instance containing the event data.</param>
      private void OnProxyBeforeLoggedOn(object sender, LoggedOnEventArgs e)
      {
         LoadFeatures();
      }

      /// <summary>
      /// Called when [proxy logged off].
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="loggedOffEventArgs">The <see cref="LoggedOffEventArgs"/> instance containing the event data.</param>
      private void OnProxyLoggedOff(object sender, LoggedOffEventArgs loggedOffEventArgs)
      {
         // Only allows re-seeding at the next logon; the existing entries and their values are
         // kept.
         m_staticFeaturesLoaded = false;
      }

      /// <summary>
      /// Loads the features from the Sentinel server.
      /// </summary>
      private void LoadFeatures()
      {
         bool loaded = false;

         lock (s_featuresLock)
         {
            InitializeFeatures();

            if (IsLocalSave)
            {
               loaded = LoadFromFile();

               if (!loaded)
               {
                  // Runs again even though seeding already happened above; it has no effect unless
                  // the flag was cleared in between.
                  InitializeFeatures();

                  HasChanged = true;
                  SaveToFile();

                  loaded = true;
               }
            }

            if (!loaded)
            {
               LoadFromDatabase();
            }

            // Specific module features availability
            IBOSystemConfiguration confManager = Proxy.EntityManager.SystemConfiguration;

            if (confManager != null)
            {
               // Active Directory
               List<SystemConfigData> cData = confManager.GetSystemConfigElements(SystemConfigurationType.ActiveDirectoryExtension);
               bool applianceMode = false;

               WorkspaceApplication app = Application.Current as WorkspaceApplication;
               if (app != null)
               {
                  var args = app.Parameters as DefaultCommandLineArguments;
                  if (args != null)
                  {
                     applianceMode = args.Appliance.GetValueOrDefault();
                  }
               }

               // Appliance mode on the command line forces the feature on. Otherwise it is on only
               // when exactly one configuration element exists and that element says it is an
               // appliance.
               if (applianceMode)
               {
                  ChangeAvailability("10402F15-FA8C-4274-B81E-515B393A04FE", true);
               }
               else if (cData.Count != 1)
               {
                  ChangeAvailability("10402F15-FA8C-4274-B81E-515B393A04FE", false);
               }
               else
               {
                  var xml = InitialConfigurationXml.Deserialize(cData[0].Data);
                  ChangeAvailability("10402F15-FA8C-4274-B81E-515B393A04FE", xml.IsAppliance);
               }
            }
            else
            {
               ChangeAvailability("10402F15-FA8C-4274-B81E-515B393A04FE", false);
            }

            // Export video feature
            ChangeAvailability("6DB1DA6C-ACBD-4429-AEBE-B5E2A2E02DC8", IsSecurityCenterCompact);
            // Persists the overrides above to the active store, then notifies listeners.
            Save();
         }
      }

      /// <summary>
      /// Loads from database.
      /// </summary>
      private void LoadFromDatabase()
      {
         IBOSystemConfiguration confManager = Proxy.EntityManager.SystemConfiguration;

         if (confManager != null)
         {
            List<SystemConfigData> cData = confManager.GetSystemConfigElements(
                SystemConfigurationType.FeaturesAvailability);

            // With no stored element, the seeded defaults are marked changed so the following save
            // creates the element.
            if (cData.Count == 0)
            {
               InitializeFeatures();
               HasChanged = true;
               return;
            }

            // Only the first element is read when several exist.
            DeserializeFromXml(cData[0].Data);
         }
      }

      /// <summary>
      /// Load from a file.
      /// </summary>
      /// <returns></returns>
      private bool LoadFromFile()
      {
         bool flag = false;

         try
         {
            if (IsLocalSave)
            {
               // Load features from file
               using (FileStream fileStream = new FileStream(m_localFile, FileMode.Open,
                  FileAccess.Read))
               {
                  // A file that parses but lists no features counts as not loaded.
                  flag = DeserializeFeatures(fileStream);
               }
            }
         }
         catch (Exception ex)
         {
            ApplicationDiagnostic.Trace("Unable to load FeatureAvailability from file", ex);
            flag = false;
         }

         return flag;
      }

      /// <summary>
      /// Saves the features
      /// </summary>
      private void SaveFeatures()
      {
         if (IsLocalSave)
         {
            SaveToFile();
         }
         else
         {
            SaveToDatabase();
         }
      }

      private void SaveToDatabase()
      {
         // Saving before Initialize has set a proxy does nothing and keeps HasChanged set.
         if (Proxy == null)
         {
            return;
         }

         IBOSystemConfiguration confManager = Proxy.EntityManager.SystemConfiguration;

         if (confManager != null)
         {
            try
            {
               if (HasChanged)
               {
                  string xml = SerializeFeatures();

                  // Always written under the same fixed element GUID, so each save overwrites the
                  // single stored record.
                  confManager.AddOrUpdateSystemConfigElement(
                   SystemConfigurationType.FeaturesAvailability, new Guid("859EB7DB-2301-4FE8-991B-0FB1DB342374"),
                   Guid.Empty, xml, -1);

                  Proxy.EntityManager.SafeUpdateDS();

                  HasChanged = false;
               }
            }
            catch (Exception ex)
            {
               ApplicationDiagnostic.Trace("Unable to save FeaturesAvailability to database", ex);
            }
         }
      }

      private void SaveToFile()
      {
         try
         {
            if (HasChanged)
            {
               // HasChanged stays true if the write throws, so a later save retries.
               File.WriteAllText(m_localFile, SerializeFeatures());
               HasChanged = false;
            }
         }
         catch (Exception ex)
         {
            ApplicationDiagnostic.Trace("Unable to save FeaturesAvailability to file", ex);
         }
      }

      /// <summary>
      /// Serializes the features into XML.
      /// </summary>
      private string SerializeFeatures()
      {
         lock (s_featuresLock)
         {
            FeaturesXml fXml = new FeaturesXml();

            foreach (KeyValuePair<Guid, FeatureItem> pair in m_features)
            {
               fXml.Features.Add(pair.Value);
            }

            // Writes in dictionary enumeration order; readers match entries by Id, not by
            // position.
            return Lantedor.Serialization.XmlHelpers.Serialize(fXml, false, false);
         }
      }

      #endregion
   }
}
