/*
 * Base for a device driver that keeps a map of connected units keyed by GUID and answers connect,
 * capability, configuration, command and disconnect requests against it. Model capability
 * templates are read from an XML file into a model-keyed dictionary before any connect. When a
 * connect response succeeds, ProcessConnectResponse creates the unit, registers it and attaches
 * either ready-made capabilities or a per-unit builder. Command handlers are Ccr iterators that
 * yield SafeIterativeTask steps on the unit, so each step finishes before the next starts. A timer
 * started in Init removes units that received no command between two ticks, and the removal runs
 * on the dispatcher queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Ccr.Core;

using UnitDriverCommon;

namespace UnitDriverBase
{
    using UnitDriverBase.Helpers;

    /// <summary>
    /// Derived drivers supply the driver disambiguator, assembly path and unit factory, and may
    /// override key generation, capability creation and connect error handling.
    /// </summary>
    public abstract class AbstractUnitDriver : IUnitDriverImpl
    {
        // Dictionary that maps from a unit model to a capabilities configuration
        protected ThreadSafeDictionary<string, EntityCapsBuilder> m_UnitCapabilitiesConfiguration;
        /// <summary>
        /// 300000 ms. Init reads this value once for the timer's first delay and its interval, so a
        /// derived class must change it before Init to have any effect.
        /// </summary>
        protected int UnitExpiredPeriod = 5 * 60 * 1000; // 5 min.

        /// <summary>
        /// Holds every connected unit. A unit is added only by ProcessConnectResponse and removed
        /// only by RemoveUnit.
        /// </summary>
        protected ThreadSafeDictionary<Guid, AbstractUnit> m_unitMap;
        protected IUnitDriverCallbacks m_comAdapter;
        protected DispatcherQueue m_dispatcherQueue;
        /// <summary>
        /// Created in Init; stays null if Init is never called, which Dispose allows for.
        /// </summary>
        protected Timer m_unitExpiredTimer;
        private bool m_isDisposed;

        protected abstract uint GetDriverGuidDisambiguator();
        protected abstract string GetSpecificDriverAssemblyPath();
        protected abstract AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal);

        protected override void Dispose(bool disposing)
        {
            // Repeat calls do nothing, and CheckForExpiredUnits reads this flag so a tick after
            // disposal touches no units.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    // The timer is disposed only on the managed path.
                    if (m_unitExpiredTimer != null)
                    {
                        m_unitExpiredTimer.Dispose();
                    }
                }
                // No unmanaged memory to be freed
                m_isDisposed = true;
                base.Dispose(disposing);
            }
        }

        #region Create, Load, Disconnect
        public AbstractUnitDriver()
            : base()
        {
            m_unitMap = new ThreadSafeDictionary<Guid, AbstractUnit>();
            m_UnitCapabilitiesConfiguration = new ThreadSafeDictionary<string, EntityCapsBuilder>();

        }

        /// <summary>
        /// Both arguments must be set before the timer can fire, because CheckForExpiredUnits
        /// enqueues removals on this dispatcher queue.
        /// </summary>
        public override void Init(
            IUnitDriverCallbacks comAdapter,
            DispatcherQueue dispatcherQueue)
        {
            m_comAdapter = comAdapter;
            m_dispatcherQueue = dispatcherQueue;
            // First tick comes one period after Init, then one every period.
            m_unitExpiredTimer = new Timer(
                CheckForExpiredUnits,
                null,
                UnitExpiredPeriod,
                UnitExpiredPeriod);
        }


        protected bool LoadUnitsConfiguration(string xmlFileName)
        {
            return LoadUnitsConfiguration(xmlFileName, m_UnitCapabilitiesConfiguration);
        }

        /// <summary>
        /// Returns false if the file cannot be read, cannot be deserialized or is not a
        /// UnitsConfiguration. A true result can still mean some families were skipped, because
        /// LoadConfiguration drops a family that throws and carries on.
        /// </summary>
        protected bool LoadUnitsConfiguration(string xmlFileName, ThreadSafeDictionary<string, EntityCapsBuilder> dictionary)
        {
            bool fileRead = true;
            try
            {

                // Read the configuration file
                var xmlOriginal = File.ReadAllText(xmlFileName);

                UnitsConfiguration unitsConfiguration = (UnitsConfiguration)XmlInterfaceHelpers.XMLDeSerializeObject(xmlOriginal);

                LoadConfiguration(unitsConfiguration, dictionary);
            }

            catch (Exception)
            {
                fileRead = false;
            }

            return fileRead;
        }

        protected static bool LoadDriverConfiguration<T>(string xmlFileName, out T driverConfiguration) where T : new()
        {
            return LoadDriverConfigurationHelpers.LoadDriverConfiguration<T>(xmlFileName, out driverConfiguration);
        }

        /// <summary>
        /// Each family with at least one model gets a single EntityCapsBuilder, shared by all its
        /// models.
        /// </summary>
        protected void LoadConfiguration(UnitsConfiguration config, ThreadSafeDictionary<string, EntityCapsBuilder> dictionary)
        {
            // Parse the internal driver XML to create AbstractUnitCaps for the supported model

            foreach (ModelFamilyConfiguration modelFamilyConfiguration in config.ModelFamilyConfiguration)
            {
                // A failure in one family skips only that family; the remaining families still
                // load.
                try
                {
                    // Parse the model list
                    if (modelFamilyConfiguration.ModelList.Count() <= 0)
                    {
                        continue;
                    }

                    // Build a list of EntityCapabilitiesConfiguration
                    Stack<EntityCapsConfiguration> configurationStack = new Stack<EntityCapsConfiguration>();
                    ModelFamilyConfiguration currentFamilyConfiguration;
                    // Walks up the parent chain, starting at this family's parent. For family C
                    // with parent B and grandparent A, B is pushed first and then A, so the
                    // topmost ancestor ends on top of the stack.
                    for (currentFamilyConfiguration = config.FindModelFamilyConfiguration(modelFamilyConfiguration.ParentFamilyName);
                        currentFamilyConfiguration != null;
                        currentFamilyConfiguration = config.FindModelFamilyConfiguration(currentFamilyConfiguration.ParentFamilyName))
                    {
                        configurationStack.Push(currentFamilyConfiguration.UnitCapabilitiesConfiguration);
                    }

                    // Create entity caps configuration
                    EntityCapsBuilder entityCaps = new EntityCapsBuilder(
                        modelFamilyConfiguration.UnitCapabilitiesConfiguration,
                        configurationStack);

                    if (entityCaps == null) { continue; }

                    // For each model in the model family add a new Caps object to the list
                    foreach (var model in modelFamilyConfiguration.ModelList)
                    {
                        dictionary.Add(GenerateConfigurationKey(modelFamilyConfiguration.Manufacturer, model), entityCaps);
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Default key is the model name alone, so the manufacturer is ignored; two manufacturers
        /// with the same model name map to the same key.
        /// </summary>
        protected virtual string GenerateConfigurationKey(string manufacturerName, string modelName)
        {
            return modelName;
        }

        /// <summary>
        /// Used when the driver builds full capabilities itself. The template for the model is
        /// built with the unit's GUID, then the model number is stamped on the result. An unknown
        /// model becomes a ResponseMsgException, which HandleConnectException turns into an
        /// UnitModelNotSupported status.
        /// </summary>
        protected virtual void CreateUnitCapabilities(string unitModel, AbstractUnit unit)
        {
            try
            {
                EntityCaps newCaps = m_UnitCapabilitiesConfiguration[unitModel].BuildEntityCaps(unit.UnitGuid, EntityCapsBuilder.GuidScheme.Default, null);
                newCaps.Params.UpdateOrAdd(ParameterType.ModelNumber, unitModel);
                unit.Caps = newCaps;
            }
            catch (KeyNotFoundException)
            {
                throw new ResponseMsgException(StatusCode.UnitModelNotSupported, "No capabilities could be found for model: " + unitModel);
            }
        }

        /// <summary>
        /// Create a capabilities builder for the specified unit.
        /// </summary>
        /// <param name="unitModel">The unit's model</param>
        /// <param name="unit">The newly created unit</param>
        protected virtual void CreateUnitCapabilitiesBuilder(string unitModel, AbstractUnit unit)
        {
            try
            {
                EntityCapsBuilder builder;
                // If the model has no template, falls back to the first template whose internal
                // capabilities include InternalDrvCanUpdate.
                if (!m_UnitCapabilitiesConfiguration.TryGetValue(unitModel, out builder) || builder == null)
                {
                    builder = m_UnitCapabilitiesConfiguration.Values.FirstOrDefault((config) => (config != null
                                                                                                 && config.Configuration != null
                                                                                                 && config.Configuration.InternalCapabilities != null
                                                                                                 && config.Configuration.InternalCapabilities.Contains(ParameterType.InternalDrvCanUpdate)));
                }

                //  Copy builder configuration to avoid modifying any references to it.
                EntityCapsConfiguration unitCaps = new EntityCapsConfiguration(builder.Configuration);

                //  Assign the model to the capabilities.
                unitCaps.Capabilities.UpdateOrAdd(ParameterType.ModelNumber, unitModel);

                //  Assign the new caps configuration to the unt.
                unit.CapsBuilder = new EntityCapsBuilder(unitCaps);
            }
            catch (KeyNotFoundException)
            {
                throw new ResponseMsgException(StatusCode.UnitModelNotSupported, "No capabilities could be found for model: " + unitModel);
            }
        }

        /// <summary>
        /// Returns null for an unknown model instead of throwing.
        /// </summary>
        protected EntityCapsBuilder GetUnitCapabilitiesConfiguration(string unitModel)
        {
            try
            {
                return m_UnitCapabilitiesConfiguration[unitModel];
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        protected string GetCallingAssemblyPath()
        {
            // Gives the directory of the driver's own assembly, not this base assembly.
            return Path.GetDirectoryName(GetType().Assembly.Location);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Returns null both when no unit has this GUID and when the unit is of another type.
        /// </summary>
        protected TChildUnitType GetUnit<TChildUnitType>(Guid unitGuid) where TChildUnitType : AbstractUnit
        {
            return GetUnit(unitGuid) as TChildUnitType;
        }
        protected AbstractUnit GetUnit(Guid unitGuid)
        {
            AbstractUnit unit;
            m_unitMap.TryGetValue(unitGuid, out unit);

            return unit;
        }

        /// <summary>
        /// The unit is stopped, and only after Stop completes is it disposed. The GUID is removed
        /// from the map even when no unit was found, which also clears a null entry.
        /// </summary>
        protected IEnumerator<ITask> RemoveUnit(Guid unitGuid)
        {
            AbstractUnit unit;

            if (!m_unitMap.TryGetValue(unitGuid, out unit) || unit == null)
            {
                DebugTrace.Warning(DriverName, unitGuid, "Cannot find unit.");
            }
            else
            {
                yield return new SafeIterativeTask(() => unit.Stop());
                unit.Dispose();
            }
            m_unitMap.RemoveSafe(unitGuid);
        }

        /// <summary>
        /// Copies the requested MostSecureAuthScheme value into the response params; the unit and
        /// response message are not used here.
        /// </summary>
        protected void UpdateSetConfigResponseParams(AbstractUnit unit, SetConfigParams setConfigParams, OnSetConfigParams onSetConfigParams, ResponseMsg responseMsg)
        {
            ParamValuePair param;

            // Enquire the most secure authentication scheme
            if (setConfigParams.Params.TryGetValue(ParameterType.MostSecureAuthScheme, out param))
            {
                onSetConfigParams.Params.Add(new ParamValuePairResponse(param.ParamEnum, param.Value));
            }
        }

        public override void SetDriverConfig(SetConfigParams setConfigParams)
        {
        }

        /// <summary>
        /// Caller passes Guid.Empty when it does not yet know the unit; otherwise the GUID reported
        /// by the device must match it. Example: expecting unit X and the device answers Y, so the
        /// response carries X with UnitModelNotSupported and no unit is created.
        /// </summary>
        protected IEnumerator<ITask> ProcessConnectResponse(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg,
            Guid guidReceivedInResponse, string modelNameForUnit, object optionnal = null)
        {
            // The exception is stored and handled after the try, because C# does not allow yield
            // return inside a try block that has a catch clause.
            Exception exceptionToHandle = null;
            try
            {
                // Create the unit
                if (responseMsg.IsOk())
                {
                    if ((unitGuid != Guid.Empty) && (unitGuid != guidReceivedInResponse))
                    {
                        responseMsg.UnitGuid = unitGuid;
                        responseMsg.SetErrorInfo(StatusCode.UnitModelNotSupported,
                            string.Format("Trying to connected to unit known as {0}, but it responded that it was unit {1}.",
                            unitGuid, guidReceivedInResponse));
                    }
                    else
                    {
                        // Set before any step that can throw, so HandleConnectException removes
                        // the unit under this GUID.
                        responseMsg.UnitGuid = guidReceivedInResponse;

                        AbstractUnit unit = GetUnit(guidReceivedInResponse);
                        if (unit != null)
                        {
                            responseMsg.SetErrorInfo(StatusCode.UnitGuidInUse,
                                string.Format("Unit with guid {0} is already in the Unit Map.", guidReceivedInResponse.ToString("B")));
                        }
                        else
                        {
                            unit = CreateUnit(connectParams, optionnal);

                            unit.UnitGuid = guidReceivedInResponse;
                            // The unit is registered before its capabilities are built, so a
                            // capability failure still reaches a unit that RemoveUnit can find and
                            // dispose.
                            m_unitMap.Add(guidReceivedInResponse, unit);

                            // Chooses between complete capabilities built now and a per-unit
                            // builder that is filled in later.
                            if (DriverCreatesCaps)
                            {
                                CreateUnitCapabilities(modelNameForUnit, unit);
                            }
                            else
                            {
                                CreateUnitCapabilitiesBuilder(modelNameForUnit, unit);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                exceptionToHandle = e;
            }

            if (exceptionToHandle != null)
            {
                yield return new SafeIterativeTask(() => HandleConnectException(exceptionToHandle, responseMsg));
            }
        }

        /// <summary>
        /// A ResponseMsgException keeps its own status code; any other exception becomes
        /// UnitConnectionFailure with the exception message. The unit is then removed; if it was
        /// never added, RemoveUnit only logs a warning.
        /// </summary>
        protected virtual IEnumerator<ITask> HandleConnectException(Exception ex, ResponseMsg responseMsg)
        {
            ResponseMsgException responseException = ex as ResponseMsgException;
            if (responseException != null)
            {
                responseMsg.SetErrorInfo(responseException.StatusCode, responseException.Message);
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, ex.Message);
            }

            yield return new SafeIterativeTask(() => RemoveUnit(responseMsg.UnitGuid));
        }

        #endregion

        #region Commands


        public override IEnumerator<ITask> Disconnect(Guid unitGuid, ResponseMsg responseMsg)
        {
            // The response is reset to OK after removal, so a disconnect of an unknown unit still
            // succeeds.
            yield return new SafeIterativeTask(() => RemoveUnit(unitGuid));
            responseMsg.ResetToOkStatus();
        }

        public override IEnumerator<ITask> GetCapabilities(Guid unitGuid, ResponseMsg responseMsg)
        {
            AbstractUnit unit;
            // The cast assumes the caller placed an OnGetCapabilitiesParams in the response.
            OnGetCapabilitiesParams onGetCapabilitiesParams = (OnGetCapabilitiesParams)responseMsg.ResponseParams;
            if (m_unitMap.TryGetValue(unitGuid, out unit) && unit != null)
            {
                // OK is set before the unit runs, so a unit step can still overwrite it with an
                // error.
                onGetCapabilitiesParams.StatusCode = StatusCode.OK;
                yield return new SafeIterativeTask(() => unit.GetCapabilities(responseMsg));
                yield return new SafeIterativeTask(() => unit.FilterExtraEntities());
                // Read after GetCapabilities and FilterExtraEntities, so the response gets the
                // updated and filtered caps.
                onGetCapabilitiesParams.UnitCaps = unit.Caps;

                yield return new SafeIterativeTask(() => unit.DoPostGetCapabilitiesSetup(responseMsg));
            }
            else
            {
                onGetCapabilitiesParams.UnitCaps = null;
                responseMsg.SetErrorEntityNotFound(unitGuid);
            }
        }

        public override IEnumerator<ITask> SetConfig(Guid unitGuid, SetConfigParams setConfigParams, ResponseMsg responseMsg)
        {
            AbstractUnit unit;
            OnSetConfigParams onSetConfigParams = (OnSetConfigParams)responseMsg.ResponseParams;
            onSetConfigParams.EntityGuid = setConfigParams.EntityGuid;
            if (m_unitMap.TryGetValue(unitGuid, out unit) && unit != null)
            {
                // The unit applies its configuration first. The auth scheme echo and the auth
                // scheme change then run in that order against the same response.
                yield return new SafeIterativeTask(() => unit.DoSetConfig(responseMsg, setConfigParams));
                UpdateSetConfigResponseParams(unit, setConfigParams, onSetConfigParams, responseMsg);

                ParamValuePair authSchemePair;
                if (setConfigParams.Params.TryGetValue(ParameterType.InternalCurrentAuthScheme, out authSchemePair))
                {
                    yield return new SafeIterativeTask(() => unit.SetAuthScheme(responseMsg, authSchemePair));
                }
            }
            else
            {
                responseMsg.SetErrorEntityNotFound(unitGuid);
            }
        }

        /// <summary>
        /// Send a command from key value store.
        /// </summary>
        /// <param name="unitGuid">The guid of unit.</param>
        /// <param name="sendCommandParams">The commands and parameters.</param>
        public override IEnumerator<ITask> SendCommand(Guid unitGuid, Command sendCommandParams, ResponseMsg responseMsg)
        {
            AbstractUnit unit;
            OnCommand onCommand = (OnCommand)responseMsg.ResponseParams;
            onCommand.CommandType = sendCommandParams.CommandType;
            onCommand.EntityGuid = sendCommandParams.EntityGuid;
            if (m_unitMap.TryGetValue(unitGuid, out unit) && unit != null)
            {
                yield return new SafeIterativeTask(() => unit.DoSendCommand(responseMsg, sendCommandParams));
                // Query auth scheme in responseParams
                if (sendCommandParams.CommandType == CommandType.Generic && !responseMsg.BetterAuthScheme.HasValue)
                {
                    responseMsg.BetterAuthScheme = unit.GetAuthScheme();
                }
            }
            else
            {
                responseMsg.SetErrorEntityNotFound(unitGuid);
            }
        }

        /// <summary>
        /// Firmware upgrade is not supported by this base; every call reports CommunicationFailure.
        /// </summary>
        public override IEnumerator<ITask> FirmwareUpgrade(FirmwareUpgradeParams firmwareUpgradeParams, ResponseMsg responseMsg)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.CommunicationFailure;
            yield break;
        }
        #endregion

        /// <summary>
        /// This method will be called once every <see cref="UnitExpiredPeriod"/>. It checks if there are any expired units and marks them for
        /// deletion.
        /// </summary>
        /// <param name="state">not used.</param>
        protected void CheckForExpiredUnits(object state)
        {
            //poll all units
            if (!m_isDisposed && m_unitMap != null && m_dispatcherQueue != null)
            {
                try
                {
                    foreach (var unit in m_unitMap.Values)
                    {
                        if (unit != null)
                        {
                            // The flag is read and cleared on each tick, so a unit survives only
                            // if the flag is set again before the next tick. Example: a command at
                            // minute 1 keeps the unit at the minute-5 tick; with none until minute
                            // 10, the unit is removed then.
                            var expired = !unit.ReceivedCommandSinceLastCheck;
                            unit.ReceivedCommandSinceLastCheck = false;

                            if (expired)
                            {
                                //unit has expired. remove
                                m_dispatcherQueue.Enqueue(new SafeIterativeTask(() =>
                                RemoveUnit(unit.UnitGuid)));


                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugTrace.Warning(DriverName, Guid.Empty, "CheckForExpiredUnits: Unexpected exception: " + ex);
                }
            }
        }


        /// <summary>
        /// Returns the connection's refuse flag and sets UnsecureConnectionRefused on the response
        /// when it is true, so callers can stop on a true result.
        /// </summary>
        protected bool RefuseUnsecureConnection(ConnectParams connectParams, ResponseMsg responseMsg)
        {
            bool refuseUnsecureConnection = connectParams.RefuseUnsecureAuth;
            if (refuseUnsecureConnection)
            {
                responseMsg.SetErrorInfo(StatusCode.UnsecureConnectionRefused, "Refusing to connect to this unit because the connection is not secure.");
            }
            return refuseUnsecureConnection;
        }

        protected void UpgradeAuthSchemeIfNeeded(AuthenticationScheme newAuthScheme, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // Only raises the scheme, never lowers it. Example: current 1 and new 3 sets both the
            // response and the connection to 3; current 3 or higher leaves both as they are.
            if (connectParams.AuthScheme < (uint)newAuthScheme)
            {
                responseMsg.BetterAuthScheme = (uint)newAuthScheme;
                connectParams.AuthScheme = (uint)newAuthScheme;
            }
        }

    }
}
