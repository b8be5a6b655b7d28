/*
 * Connects Dahua units for this driver. Connect logs in with a new DahuaNetSdkClient, reads the
 * device's network config, derives the unit guid from its MAC address and registers the client
 * under that guid. It then always hands over to ProcessConnectResponse, passing the same guid as
 * the optional value that later reaches CreateUnit. CreateUnit uses that guid to fetch the
 * registered client and wraps it in a DahuaUnit. Each SDK call runs through AsyncAction.Execute on
 * responseMsg, and each later step checks responseMsg together with the call's own result.
 */
namespace DahuaUnitDriver
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;

    using DahuaPacketizer;

    using global::DahuaUnitDriver.DahuaSdk;

    using Microsoft.Ccr.Core;

    using UnitDriverBase;
    using UnitDriverCommon;

    public class DahuaUnitDriver : AbstractUnitDriver
    {
        public const string UnitDriverName = "Dahua Driver";

        public DahuaUnitDriver()
        {
            // Per-model settings are loaded from DahuaUnitConfiguration.xml in the folder given by
            // GetSpecificDriverAssemblyPath, which here is the calling assembly's path.
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "DahuaUnitConfiguration.xml"));
        }

        public override string DriverName { get { return UnitDriverName; } }

        public override bool DriverCreatesCaps { get { return false; } }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // This keeps its initial value unless the network config is read, yet it is still
            // passed to ProcessConnectResponse on every path.
            var generatedGuid = Guid.Empty;

            var sdkClient = new DahuaNetSdkClient(connectParams);

            // Written inside the async action, so it is read only after the yield has resumed this
            // iterator.
            var result = LoginResult.Success;

            yield return new SafeIterativeTask(
                () =>
                    {
                        return AsyncAction.Execute(
                            responseMsg,
                            () =>
                                {
                                    result = sdkClient.Login();
                                });
                    });

            if (responseMsg.IsOk() && result == LoginResult.Success)
            {
                //If necessary, update the authentication scheme
                UpgradeAuthSchemeIfNeeded(AuthenticationScheme.ThirdParty, connectParams, responseMsg);

                var success = false;
                DahuaNetworkConfig networkConfig = null;

                //Attempt to retrieve the network config for the device
                yield return new SafeIterativeTask(
                    () =>
                    {
                        return AsyncAction.Execute(
                            responseMsg,
                            () =>
                            {
                                success = sdkClient.TryGetNetworkConfig(out networkConfig);
                            });
                    });

                if (responseMsg.IsOk() && success)
                {
                    // The disambiguator matches GetDriverGuidDisambiguator, so the same MAC
                    // address yields the same unit guid on every connection.
                    generatedGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(101u, networkConfig.MacAddress);
                    sdkClient.UnitGuid = generatedGuid;

                    // CreateUnit looks up the client by this guid, so it must be registered before
                    // ProcessConnectResponse runs.
                    DahuaNetSdkClient.SetClient(generatedGuid, sdkClient);
                }
                else
                {
                    // The client is logged in but will not be registered, so its session is closed
                    // here.
                    yield return new SafeIterativeTask(() => { return AsyncAction.Execute(responseMsg, sdkClient.Logout); });

                    // The config error is recorded only if logout left responseMsg OK, so an error
                    // set during logout is not overwritten.
                    if (responseMsg.IsOk())
                    {
                        responseMsg.SetErrorInfo(StatusCode.UnknownError, "Couldn't retrieve the network config of the device.");
                    }
                }
            }
            else
            {
                StatusCode status;
                // Credential and account failures such as AccountLocked map to Unauthorized,
                // LoginTimeout maps to RequestTimeout, and any other value maps to UnknownError.
                switch (result)
                {
                    case LoginResult.WrongPassword:
                    case LoginResult.WrongUsername:
                    case LoginResult.AccountAlreadyLoggedIn:
                    case LoginResult.AccountLocked:
                    case LoginResult.AccountBlacklisted:
                        status = StatusCode.Unauthorized;
                        break;
                    case LoginResult.LoginTimeout:
                        status = StatusCode.RequestTimeout;
                        break;
                    default:
                        status = StatusCode.UnknownError;
                        break;
                }

                responseMsg.SetErrorInfo(status, string.Format("Couldn't log in. LoginResult: {0}", result));
            }

            ////Finalize the connection
            yield return new SafeIterativeTask(
                () =>
                {
                    // The guid is passed twice: once as the unit's generated guid and once as the
                    // optional object that CreateUnit unboxes.
                    return ProcessConnectResponse(
                            unitGuid,
                            connectParams,
                            responseMsg,
                            generatedGuid,
                            GenerateConfigurationKey(connectParams.Manufacturer, connectParams.ModelName),
                            generatedGuid);
                });
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            return 101u;
        }

        protected override string GetSpecificDriverAssemblyPath() { return GetCallingAssemblyPath(); }

        /// <summary>
        /// For example, manufacturer "Dahua" and model "ModelA" give the key "Dahua_ModelA".
        /// </summary>
        protected override string GenerateConfigurationKey(string manufacturerName, string modelName) { return manufacturerName + "_" + modelName; }

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            // Unboxing a null optional value to Guid throws NullReferenceException, and a non-Guid
            // object throws InvalidCastException.
            var sdkClient = DahuaNetSdkClient.GetClient((Guid)optionnal);
            return new DahuaUnit(
                connectParams,
                m_comAdapter,
                m_dispatcherQueue,
                sdkClient);
        }
    }
}
