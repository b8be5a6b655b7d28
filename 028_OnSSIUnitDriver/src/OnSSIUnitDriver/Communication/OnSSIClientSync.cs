/*
 * Performs blocking versions of the login, channel listing and logout calls. Each method runs one
 * service call inside the base class's CallInNewClient and captures the reply in a local variable
 * from inside the callback. Login stores the session token that GetChannelList and Logout then
 * send.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using OnSSIUnitDriver.OnSSIServiceReference;
using OnSSIService;
using UnitDriverCommon;

namespace OnSSIUnitDriver.Communication
{
    public class OnSSIClientSync : OnSSIClientBase
    {
        public OnSSIClientSync(Binding onSSIbinding, Uri serviceUri) : base(onSSIbinding)
        {
            OnSSIServiceUri = serviceUri;
        }

        public void Login(ConnectParams connectParams)
        {
            LoginRequest credentials = BuildLoginRequest(connectParams);

            LoginResponse loginResponse = null;
            CallInNewClient(delegate(ChannelServiceClientCcr svc) { loginResponse = svc.Login(credentials);});
            // If loginResponse is still null here, this line throws NullReferenceException.
            SessionToken = loginResponse.SessionToken;
        }

        public List<ChannelData> GetChannelList()
        {
            GetChannelsResponse response = null;
            CallInNewClient(delegate(ChannelServiceClientCcr svc) { response = svc.GetChannels(SessionToken);});
            // The list is returned as the service sent it and may be null.
            return response.Channels;
        }
		        
        public void Logout()
        {
            CallInNewClient(delegate(ChannelServiceClientCcr svc) { svc.Logout(SessionToken); });
        }
    }
}
