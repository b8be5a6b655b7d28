#define TRACE
#region Directives

#region Using Directives
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest;
using OnvifServicesLatest.Event;
using OnvifServicesLatest.Media;
using UnitDriverBase;
using UnitDriverCommon;
#endregion

#endregion
namespace ONVIFUnitDriver.MediaClient
{
    /// <summary>
    /// Class Name:     <see cref="Media1Client"/> <br/>
    /// Base Class:     <see cref="IMediaClient"/>
    /// <para>
    /// Purpose:
    /// This file implements a class designed to handle all communication
    /// with an Onvif Profile G video encoding device.
    /// It provides a variety of methods to gather information about the 
    /// device as well as to configure them.
    /// </para>
    /// </summary>
    public partial class Media1Client : IMediaClient, IDisposable
    {
        #region External Delegates

        /// <summary>
        /// Delegate for CreateProfile method to feed the return value
        /// to the custom "CreateProfileReturn".
        /// </summary>
        /// <param name="profile">Newly created media profile.</param>
        protected delegate void CreateProfileReturnDelegate(Profile profile);

        /// <summary>
        /// Delegate for GetProfilesToCreate method to store the
        /// return value into the profiles to create collection.
        /// </summary>
        /// <param name="profileToCreate">The profiles to be created.</param>
        protected delegate void GetProfilesToCreateReturnDelegate(List<Profile> profileToCreate);
        #endregion
    }
}
