using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;

using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace SanyoUnitDriver
{
    /// <summary>
    /// Driver for the "Sanyo" camera family. Each connection logs in for a session cookie, then
    /// uses it to read the hardware address that gives the unit its identity.
    /// </summary>
    public class SanyoUnitDriver : AbstractUnitDriver
    {
        private SanyoHttpPageRetriever m_httpPageRetriever;
        const string m_unitDriverName = "Sanyo";

        public override string DriverName
        {
            get
            {
                return m_unitDriverName;
            }
        }

        public SanyoUnitDriver()
            : base()
        {
            // The unit configuration file is looked up in the folder given by
            // GetSpecificDriverAssemblyPath.
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "SanyoUnitConfiguration.xml"));

            m_httpPageRetriever = new SanyoHttpPageRetriever();
            // This changes a process-wide framework setting, so every HttpWebRequest in the host
            // is affected, not just this driver's. The result is ignored: if the lookup fails,
            // headers stay strictly validated.
            SetAllowUnsafeHeaderParsing();
        }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            Cookie cookie = new Cookie();

            // The login must finish first because the cookie it fills in is sent with the hardware
            // address request.
            yield return new SafeIterativeTask(() => m_httpPageRetriever.GetCookie(responseMsg, connectParams, cookie));

            if (cookie != null)
            {
                GuidWrapper guidWrapper = new GuidWrapper();
                // The disambiguator goes into the identity lookup, so changing it would change the
                // identities of units that were already known.
                yield return new SafeIterativeTask(() => m_httpPageRetriever.GetMacAddress(responseMsg, connectParams, cookie, GetDriverGuidDisambiguator(), guidWrapper));

                // The unit is created only when the login and address steps both left the response
                // OK. Otherwise the error stays in responseMsg.
                if (responseMsg.IsOk())
                {
                    // The cookie passes through as the optional argument and reaches CreateUnit.
                    yield return new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, guidWrapper.Guid, connectParams.ModelName, cookie));
                }
            }
        }

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            // The optional argument must be a Cookie or null. Any other type makes the cast throw.
            return new SanyoUnit(connectParams, m_comAdapter, m_dispatcherQueue, (Cookie)optionnal);
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            return 61;
        }

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        /// <summary>
        /// Uses reflection to reach framework internals. It returns false without changing anything
        /// if any type, property or field is not found, so it depends on the framework's internal
        /// names.
        /// </summary>
        internal static bool SetAllowUnsafeHeaderParsing()
        {
            //Get the assembly that contains the internal class
            Assembly aNetAssembly = Assembly.GetAssembly(typeof(System.Net.Configuration.SettingsSection));
            if (aNetAssembly != null)
            {
                //Use the assembly in order to get the internal type for the internal class
                Type aSettingsType = aNetAssembly.GetType("System.Net.Configuration.SettingsSectionInternal");
                if (aSettingsType != null)
                {
                    //Use the internal static property to get an instance of the internal settings class.
                    //If the static instance isn't created allready the property will create it for us.
                    object anInstance = aSettingsType.InvokeMember("Section",
                      BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.NonPublic, null, null, new object[] { }
                                                                   );

                    if (anInstance != null)
                    {
                        //Locate the private field that contains the value we whant to change
                        FieldInfo aUseUnsafeHeaderParsing = aSettingsType.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (aUseUnsafeHeaderParsing != null)
                        {
                            //Set the value to true for our instance of the settings class, hence forbidding the framework to validate http headers when doing a HttpWebRequest
                            aUseUnsafeHeaderParsing.SetValue(anInstance, true);
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }

    [ComVisible(true)]
    [Guid("2e5168b8-031b-4fe0-81d5-40718229184A")]
    [ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriver))]
    [ComSourceInterfaces(typeof(UnitDriversInterfaces.IUnitDriverEvents))]
    [global::System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = true, ApplyToMembers = true)]
    public class SanyoUnitDriverComAdapter : UnitDriverBase.UnitDriverComAdapter
    {
        /// <summary>
        /// The driver is built here, and Init must run before the host calls it.
        /// </summary>
        public SanyoUnitDriverComAdapter()
            : base(new SanyoUnitDriver())
        {
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
