/*
 * Wraps a remote camera-management web service in CCR tasks, so a driver can connect, keep a
 * session alive, query cameras and drive pan-tilt-zoom functions without blocking. Setup runs as
 * iterator tasks that share one CCR lock port. InitClient pins the service URI, LoadBinding loads
 * the binding for that URI once, and ConnectAndLogonService builds the long-lived client, logs in
 * with credentials encrypted under the server's public key, stores the login info and starts the
 * keep-alive cycle. Every later operation gets its own client from BuildClient, sends the stored
 * login info with its request, and hands the result to a caller-supplied delegate, while status
 * and errors travel back in the ResponseMsg. The calls thus expect that order: URI, then binding,
 * then login, then operations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using NextivaWS;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace LanteBex.Communication
{
  /// <summary>
  /// Declares no fields of its own; the URI, binding, shared client, login info, stored
  /// credentials, lock port and keep-alive timer used below are inherited from the base class.
  /// </summary>
  class NextivaClientAsync : NextivaClientBase
  {
    /// <summary>
    /// Callback types through which the operation methods deliver results; they are invoked from
    /// completion handlers, so they run only once the matching service call completes.
    /// </summary>
    public delegate void GetGetCameraListDelegate( CameraBasicInfo[] cameras );
    public delegate void GetCameraStatusCcrReturnDelegate( CameraStatus status );
    public delegate void IsCameraOnlineReturnDelegate( bool isOnline );
    public delegate void GetStreamUriDelegate( string targetUri );
    public delegate void PtzGetCapabilitiesReturnDelegate( PtzCapabilities ptzCapabilities );
    public delegate void GetPtzNumberOfSupportedPresetsReturnDelegate( int numberOfPresets );
    public delegate void PtzGetPresetInfoReturnDelegate( PtzPresetInfo[] ptzPresetInfo );
    public delegate void PtzCreateAndSavePresetInfoReturnDelegate( PtzPresetInfo ptzPresetInfo );
    public delegate void GetPtzNumberOfSupportedAuxiliariesReturnDelegate( int numberOfPresets );
    public delegate void PtzIsLockedReturnDelegate( bool isLocked );
    public delegate void GetPtzNumberOfSupportedPatternReturnDelegate( int numberOfPatterns );
    public delegate void PtzGetPatternInfoReturnDelegate( PtzPatternInfo[] ptzPatternInfo );

    /// <summary>
    /// Pins the process to one server URI. For example, with A stored, a second call with A passes
    /// silently, while a call with B leaves A in place and sets a NotImplemented error.
    /// </summary>
    public IEnumerator<ITask> InitClient( ResponseMsg responseMsg, ConnectParams connectParams )
    {
      using( CcrLock lck = new CcrLock( m_lockingPort ) )
      {
        // Suspends the iterator until the lock port grants the lock, which serializes this with
        // LoadBinding and ConnectAndLogonService.
        yield return lck.Lock();
        // A length of zero means no URI has been pinned yet, so the first caller's URI is adopted.
        if( 0 == m_nextivaServiceUri.Length )
        {
          m_nextivaServiceUri = connectParams.ServiceUri;
        }
        else
        {
          // Later callers must present a string equal to the stored one; any difference is
          // rejected rather than switching servers.
          if( connectParams.ServiceUri != m_nextivaServiceUri )
          {
            DebugTrace.Warning( "SyravexNextiva", System.Guid.Empty, "Only one Nextiva server is supported at a time. Current server: ", m_nextivaServiceUri, " added server: ", connectParams.ServiceUri );
            responseMsg.SetErrorInfo( StatusCode.NotImplemented, "Cannot add cameras from different Nextiva Systems within an Archiver" );
            // Ending the iterator here also leaves the using block, which disposes the lock
            // object.
            yield break;
          }
        }
      }
    }

    /// <summary>
    /// Loads the service binding once and reuses it. It reads the pinned URI, so InitClient must
    /// have run first for the binding to match the server.
    /// </summary>
    public IEnumerator<ITask> LoadBinding( ResponseMsg responseMsg, string bindingsPath, SyravexNextivaDriverConfiguration driverConfig )
    {
      using( CcrLock lck = new CcrLock( m_lockingPort ) )
      {
        yield return lck.Lock();
        // Short-circuit evaluation: once a binding is stored, the loader is not called again on
        // later calls. When the field is null, the loader writes straight into it through the out
        // parameter, and a false return becomes a DriverInternalError.
        if( ( null == m_nextivaServiceBinding ) && !LoadConfigurationHelper.LoadBinding( bindingsPath, driverConfig, m_nextivaServiceUri, out m_nextivaServiceBinding ) )
        {
          responseMsg.SetErrorInfo( StatusCode.DriverInternalError, "Could not load Nextiva service binding" );
          yield break;
        }
      }
    }

    /// <summary>
    /// Performs a login only while no shared client exists. Once one exists, later calls just check
    /// that the same user name and password are given, so one session serves every caller with
    /// matching credentials.
    /// </summary>
    public IEnumerator<ITask> ConnectAndLogonService( ResponseMsg responseMsg, ConnectParams connectParams )
    {
      using( CcrLock lck = new CcrLock( m_lockingPort ) )
      {
        yield return lck.Lock();
        if( null == m_svc ) //Login
        {
          DebugTrace.Info( "SyravexNextiva", System.Guid.Empty, "Connecting to the server. Server: ", NextivaServiceUri );
          // The shared client is assigned before the login attempt, so the Logout on the failure
          // path has a client to close.
          m_svc = BuildClient();

          RsaPublicKey pubKey = null;
          // The completion handler captures the server's public key. If no result arrives, pubKey
          // stays null, the login request is skipped, and the failure branch below reports it.
          yield return m_svc.GetEncryptionKeyCcr( responseMsg, null, delegate( object sender, GetEncryptionKeyCompletedEventArgs args ) { pubKey = args.Result; } );

          if( null != pubKey )
          {
            // Both credentials are encrypted with the key's modulus and exponent, so only the
            // encrypted strings are passed to LoginAsync.
            String usr = Encrypt( connectParams.UserName, pubKey.Modulus, pubKey.Exponent );
            String pwd = Encrypt( connectParams.Password, pubKey.Modulus, pubKey.Exponent );
            // The login info captured here is what every later request sends to identify the
            // session.
            yield return m_svc.LoginCcr( responseMsg, null,
                                         delegate( object sender ) { m_svc.LoginAsync( usr, pwd ); },
                                         delegate( object sender, LoginCompletedEventArgs args ) { m_loginInfo = args.Result; } );
          }
          // Check login result codes
          if( null == pubKey || // Failed to get encrpytion key
            null == m_loginInfo || // Failed to get login info
            !responseMsg.IsOk() || // Failed to login
            responseMsg.Exception != null ) // Unexpected exceptions
          {
            // The message collects every cause that applies. For example, a key that was received
            // but missing login info with status detail X gives "Login failed, could not get
            // thelogin info. Server: <uri> Status detail: X".
            StringBuilder loginErrorMessage = new StringBuilder();
            loginErrorMessage.Append( "Login failed," );

            if( null == pubKey )
            {
              loginErrorMessage.Append( " could not get the public key." );
            }
            if( null == m_loginInfo )
            {
              loginErrorMessage.Append( " could not get thelogin info." );
            }
            loginErrorMessage.Append( " Server: " ).Append( NextivaServiceUri );
            if( !String.IsNullOrEmpty( responseMsg.ResponseParams.StatusDetails ) )
            {
              loginErrorMessage.Append( " Status detail: " ).Append( responseMsg.ResponseParams.StatusDetails );
            }
            if( null != responseMsg.Exception )
            {
              loginErrorMessage.Append( " Exception: " ).Append( responseMsg.Exception.Message );
            }
            DebugTrace.Error( "SyravexNextiva", System.Guid.Empty, loginErrorMessage.ToString() );

            // Logging out on failure stops the timer and drops the shared client, so the next call
            // finds no client and attempts a full login again.
            yield return new SafeIterativeTask( delegate() { return Logout( responseMsg ); } );
          }
          else
          {
            DebugTrace.Info( "SyravexNextiva", System.Guid.Empty, "Login succeeded. Server: ", NextivaServiceUri );
            // Credentials are stored only on success and are the reference for the comparison in
            // the branch below.
            m_username = connectParams.UserName;
            m_password = connectParams.Password;
          }

          // Sends a keep-alive whose reply sets the timer interval and starts the periodic timer.
          yield return KeepAliveCcr( responseMsg );
        }
        else if( !connectParams.UserName.Equals( m_username ) || !connectParams.Password.Equals( m_password ) )
        {
          // With a session already open, mismatched credentials are rejected locally without
          // contacting the server. A fault shaped like the service's own authentication failure is
          // built, and the status becomes Unauthorized with the exception message as detail.
          // String.Equals compares ordinally, so a difference only in letter case also counts as a
          // mismatch, and the open session is left untouched.
          AuthenticationFailedFault authfailFault = new AuthenticationFailedFault();
          authfailFault.FaultType = NextivaWSFaultType.AuthenticationFailed;
          authfailFault.Message = "Login failed.";
          FaultReason reason = new FaultReason( "Invalid username or password" );
          responseMsg.Exception = new FaultException<NextivaWSFault>( authfailFault, reason );
          responseMsg.ResponseParams.StatusCode = StatusCode.Unauthorized;
          responseMsg.ResponseParams.StatusDetails = responseMsg.Exception.Message;
          DebugTrace.Error( "SyravexNextiva", System.Guid.Empty, "Login failed. Invalid username or password. Server: ", NextivaServiceUri );
        }
      }
    }

    /// <summary>
    /// Takes no lock itself; when called from ConnectAndLogonService, it runs while that method
    /// holds the lock.
    /// </summary>
    public IEnumerator<ITask> Logout( ResponseMsg responseMsg )
    {
      // The timer is stopped before teardown, so no keep-alive fires against a session being
      // closed.
      m_keepAliveTimer.Stop();
      if( null != m_svc )
      {
        // The completion handler closes the shared client and falls back to Abort if Close throws.
        // It always clears the field so a later login starts afresh. When no client exists, only
        // the timer is stopped.
        yield return m_svc.LogoutCcr( responseMsg, m_loginInfo, delegate( object sender, AsyncCompletedEventArgs args ) { try { m_svc.Close(); } catch( Exception ) { if( null != m_svc ) { m_svc.Abort(); } } finally { m_svc = null; } } );
      }
    }

    /// <summary>
    /// Returns a task rather than running it, so the caller must yield it. The timer is stopped
    /// first and restarted only inside the completion handler, with the interval recomputed each
    /// time from the time-to-live the server returns.
    /// </summary>
    public ITask KeepAliveCcr( ResponseMsg responseMsg )
    {
      m_keepAliveTimer.Stop();
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.SessionKeepAliveCcr( responseMsg, m_loginInfo,
                                           delegate( object sender, SessionKeepAliveCompletedEventArgs args )
                                           {
                                             m_keepAliveTimer.Interval = ConvertTtlToInterval( args.Result );
                                             DebugTrace.Info( "SyravexNextiva", System.Guid.Empty, "Starting keepalive timer. Interval: ", m_keepAliveTimer.Interval.ToString(), " ms" );
                                             m_keepAliveTimer.Start();
                                           } );
      }
    }

    /// <summary>
    /// Like every operation below, this builds its own client instead of using the shared one and
    /// takes no lock. It sends whatever login info is stored when the method is called, and the
    /// callback receives the result array unchanged.
    /// </summary>
    public ITask GetCameraList( ResponseMsg responseMsg, GetGetCameraListDelegate returnCameraList )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.GetCameraBasicInfoCcr( responseMsg, m_loginInfo,
                                             delegate( object sender ) { client.GetCameraBasicInfoAsync( null ); },
                                             delegate( object sender, GetCameraBasicInfoCompletedEventArgs args ) { returnCameraList( args.Result ); } );
      }
    }

    /// <summary>
    /// Requests the status of one camera and passes only the first entry of the returned array to
    /// the callback.
    /// </summary>
    public ITask GetCameraStatusCcr( ResponseMsg responseMsg, CameraBasicInfo camera, GetCameraStatusCcrReturnDelegate returnCallback )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.GetCameraStatusCcr( responseMsg, m_loginInfo,
                                          delegate( object sender ) { client.GetCameraStatusAsync( camera ); },
                                          delegate( object sender, GetCameraStatusCompletedEventArgs args ) { CameraStatus[] cameraStatuses = args.Result; returnCallback( cameraStatuses[ 0 ] ); } );
      }
    }

    /// <summary>
    /// Sends the same request as GetCameraStatusCcr but reduces the answer to a flag. A null array
    /// or a null first entry yields false, so [null] reports offline; otherwise the first entry's
    /// IsOnline is returned.
    /// </summary>
    public ITask IsCameraOnlineCcr( ResponseMsg responseMsg, CameraBasicInfo camera, IsCameraOnlineReturnDelegate returnIsCameraOnline )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.GetCameraStatusCcr( responseMsg, m_loginInfo,
                                          delegate( object sender ) { client.GetCameraStatusAsync( camera ); },
                                          delegate( object sender, GetCameraStatusCompletedEventArgs args ) { CameraStatus[] cameraStatuses = args.Result; returnIsCameraOnline( ( null != cameraStatuses ) && ( null != cameraStatuses[ 0 ] ) && cameraStatuses[ 0 ].IsOnline ); } );
      }
    }

    /// <summary>
    /// Builds the camera identifier from the string inside the start delegate and asks for a
    /// full-quality live stream. Only the first returned URL is delivered, so ["u1","u2"] gives u1,
    /// and a null or empty list means the callback is never called. An error on the completed call
    /// copies its message into the status details.
    /// </summary>
    public ITask GetStreamUri( ResponseMsg responseMsg, string camIDString, GetStreamUriDelegate returnTargetUri )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.LiveMediaQueryCcr( responseMsg, m_loginInfo,
                                         delegate( object sender ) { CameraID camID = new CameraID(); camID.ResourceID = camIDString; client.LiveMediaQueryAsync( camID, MediaStreamQuality.Full, false ); },
                                         delegate( object sender, LiveMediaQueryCompletedEventArgs args ) { string[] urls = args.Result; if( ( null != urls ) && ( 0 < urls.Length ) ) { returnTargetUri( urls[ 0 ] ); } if( null != args.Error ) { responseMsg.ResponseParams.StatusDetails = args.Error.Message; } } );
      }
    }

    /// <summary>
    /// Delivers the camera's capability record exactly as the server returns it.
    /// </summary>
    public ITask PtzGetCapabilities( ResponseMsg responseMsg, CameraBasicInfo camera, PtzGetCapabilitiesReturnDelegate returnPtzCapabilities )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzGetCapabilitiesCcr( responseMsg, m_loginInfo,
                                             delegate( object sender ) { client.PtzGetCapabilitiesAsync( camera ); },
                                             delegate( object sender, PtzGetCapabilitiesCompletedEventArgs args ) { returnPtzCapabilities( args.Result ); } );
      }
    }

    /// <summary>
    /// A fire-and-forget command: the speeds are passed through, nulls included, and the completion
    /// handler does nothing, so success or failure is visible only through responseMsg. The home,
    /// iris, focus, flip, menu, preset, auxiliary, lock and pattern commands below follow the same
    /// pattern.
    /// </summary>
    public ITask PtzControlCcr( ResponseMsg responseMsg, CameraBasicInfo camera, Int32? panSpeed, Int32? tiltSpeed, Int32? zoomSpeed )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzControlCcr( responseMsg, m_loginInfo,
                                     delegate( object sender ) { client.PtzControlAsync( camera, panSpeed, tiltSpeed, zoomSpeed ); },
                                     delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    public ITask PtzMoveToHomePosition( ResponseMsg responseMsg, CameraBasicInfo camera )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzMoveToHomePositionCcr( responseMsg, m_loginInfo,
                                                delegate( object sender ) { client.PtzMoveToHomePositionAsync( camera ); },
                                                delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    /// <summary>
    /// The iris speed is a plain integer, unlike the nullable speeds of PtzControlCcr, so a value
    /// is always sent.
    /// </summary>
    public ITask PtzIris( ResponseMsg responseMsg, CameraBasicInfo camera, Int32 irisSpeed )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzIrisCcr( responseMsg, m_loginInfo,
                                  delegate( object sender ) { client.PtzIrisAsync( camera, irisSpeed ); },
                                  delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    public ITask PtzFocus( ResponseMsg responseMsg, CameraBasicInfo camera, Int32 focusSpeed )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzFocusCcr( responseMsg, m_loginInfo,
                                   delegate( object sender ) { client.PtzFocusAsync( camera, focusSpeed ); },
                                   delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    public ITask PtzFlip180Degrees( ResponseMsg responseMsg, CameraBasicInfo camera )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzFlip180DegreesCcr( responseMsg, m_loginInfo,
                                            delegate( object sender ) { client.PtzFlip180DegreesAsync( camera ); },
                                            delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    /// <summary>
    /// The menu command is forwarded unchanged; its effect depends entirely on the server.
    /// </summary>
    public ITask PtzMenu( ResponseMsg responseMsg, CameraBasicInfo camera, PtzMenuCommand ptzMenuCommand )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzMenuCcr( responseMsg, m_loginInfo,
                                  delegate( object sender ) { client.PtzMenuAsync( camera, ptzMenuCommand ); },
                                  delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    /// <summary>
    /// Passes the count reported by the server straight to the callback, with no range check.
    /// </summary>
    public ITask PtzGetNumberOfSupportedPresets( ResponseMsg responseMsg, CameraBasicInfo camera, GetPtzNumberOfSupportedPresetsReturnDelegate returnPtzNumberOfSupportedPresets )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzGetNumberOfSupportedPresetCcr( responseMsg, m_loginInfo,
                                                        delegate( object sender ) { client.PtzGetNumberOfSupportedPresetAsync( camera ); },
                                                        delegate( object sender, PtzGetNumberOfSupportedPresetCompletedEventArgs args ) { returnPtzNumberOfSupportedPresets( args.Result ); } );
      }
    }

    /// <summary>
    /// The request carries a newly constructed, empty preset record, and the callback receives the
    /// whole array of presets the server returns.
    /// </summary>
    public ITask PtzGetPresetInfo( ResponseMsg responseMsg, CameraBasicInfo camera, PtzGetPresetInfoReturnDelegate returnPtzGetPresetInfo )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzGetPresetInfoCcr( responseMsg, m_loginInfo,
                                           delegate( object sender ) { PtzPresetInfo ptzPresetInfo = new PtzPresetInfo(); client.PtzGetPresetInfoAsync( camera, ptzPresetInfo ); },
                                           delegate( object sender, PtzGetPresetInfoCompletedEventArgs args ) { returnPtzGetPresetInfo( args.Result ); } );
      }
    }

    /// <summary>
    /// Moves to the preset described by the caller's record, sent as given.
    /// </summary>
    public ITask PtzGotoPreset( ResponseMsg responseMsg, CameraBasicInfo camera, PtzPresetInfo ptzPresetInfo )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzGotoPresetCcr( responseMsg, m_loginInfo,
                                        delegate( object sender ) { client.PtzGotoPresetAsync( camera, ptzPresetInfo ); },
                                        delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    /// <summary>
    /// The only operation here whose callback may be null. With a null callback, the create request
    /// is still sent and the returned preset record is discarded.
    /// </summary>
    public ITask PtzCreateAndSavePresetInfo( ResponseMsg responseMsg, CameraBasicInfo camera, String presetName, Int32 presetNumber, PtzCreateAndSavePresetInfoReturnDelegate returnPtzCreateAndSavePresetInfo )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzCreateAndSavePresetInfoCcr( responseMsg, m_loginInfo,
                                                     delegate( object sender ) { client.PtzCreateAndSavePresetInfoAsync( camera, presetName, presetNumber ); },
                                                     delegate( object sender, PtzCreateAndSavePresetInfoCompletedEventArgs args ) { if( null != returnPtzCreateAndSavePresetInfo ) { returnPtzCreateAndSavePresetInfo( args.Result ); } } );
      }
    }

    public ITask PtzDeletePreset( ResponseMsg responseMsg, CameraBasicInfo camera, PtzPresetInfo ptzPresetInfo )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzDeletePresetCcr( responseMsg, m_loginInfo,
                                          delegate( object sender ) { client.PtzDeletePresetAsync( camera, ptzPresetInfo ); },
                                          delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }
    /// <summary>
    /// Has the same shape as the preset count query: the server's number goes straight to the
    /// callback.
    /// </summary>
    public ITask PtzGetNumberOfSupportedAuxiliaries( ResponseMsg responseMsg, CameraBasicInfo camera, GetPtzNumberOfSupportedAuxiliariesReturnDelegate returnPtzNumberOfSupportedAuxiliaries )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzGetNumberOfSupportedAuxiliariesCcr( responseMsg, m_loginInfo,
                                                             delegate( object sender ) { client.PtzGetNumberOfSupportedAuxiliariesAsync( camera ); },
                                                             delegate( object sender, PtzGetNumberOfSupportedAuxiliariesCompletedEventArgs args ) { returnPtzNumberOfSupportedAuxiliaries( args.Result ); } );
      }
    }

    /// <summary>
    /// Set and clear take the same auxiliary number; nothing here checks it against the count from
    /// PtzGetNumberOfSupportedAuxiliaries.
    /// </summary>
    public ITask PtzSetAuxiliary( ResponseMsg responseMsg, CameraBasicInfo camera, Int32 auxiliaryNumber )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzSetAuxiliaryCcr( responseMsg, m_loginInfo,
                                          delegate( object sender ) { client.PtzSetAuxiliaryAsync( camera, auxiliaryNumber ); },
                                          delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    public ITask PtzClearAuxiliary( ResponseMsg responseMsg, CameraBasicInfo camera, Int32 auxiliaryNumber )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzClearAuxiliaryCcr( responseMsg, m_loginInfo,
                                            delegate( object sender ) { client.PtzClearAuxiliaryAsync( camera, auxiliaryNumber ); },
                                            delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    /// <summary>
    /// Delivers the server's lock flag for the camera unchanged.
    /// </summary>
    public ITask PtzIsLocked( ResponseMsg responseMsg, CameraBasicInfo camera, PtzIsLockedReturnDelegate returnPtzIsLocked )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzIsLockedCcr( responseMsg, m_loginInfo,
                                      delegate( object sender ) { client.PtzIsLockedAsync( camera ); },
                                      delegate( object sender, PtzIsLockedCompletedEventArgs args ) { returnPtzIsLocked( args.Result ); } );
      }
    }

    /// <summary>
    /// Lock and unlock return no result; their effect can be read back through PtzIsLocked.
    /// </summary>
    public ITask PtzLock( ResponseMsg responseMsg, CameraBasicInfo camera )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzLockCcr( responseMsg, m_loginInfo,
                                  delegate( object sender ) { client.PtzLockAsync( camera ); },
                                  delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    public ITask PtzUnlock( ResponseMsg responseMsg, CameraBasicInfo camera )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzUnlockCcr( responseMsg, m_loginInfo,
                                    delegate( object sender ) { client.PtzUnlockAsync( camera ); },
                                    delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    /// <summary>
    /// Delivers the number of patterns the server reports, without validation.
    /// </summary>
    public ITask PtzGetNumberOfSupportedPatterns( ResponseMsg responseMsg, CameraBasicInfo camera, GetPtzNumberOfSupportedPatternReturnDelegate returnPtzNumberOfSupportedPatterns )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzGetNumberOfSupportedPatternCcr( responseMsg, m_loginInfo,
                                                         delegate( object sender ) { client.PtzGetNumberOfSupportedPatternAsync( camera ); },
                                                         delegate( object sender, PtzGetNumberOfSupportedPatternCompletedEventArgs args ) { returnPtzNumberOfSupportedPatterns( args.Result ); } );
      }
    }

    /// <summary>
    /// Like PtzGetPresetInfo, this sends an empty pattern record and delivers the full array
    /// returned.
    /// </summary>
    public ITask PtzGetPatternInfo( ResponseMsg responseMsg, CameraBasicInfo camera, PtzGetPatternInfoReturnDelegate returnPtzGetPatternInfo )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzGetPatternInfoCcr( responseMsg, m_loginInfo,
                                            delegate( object sender ) { PtzPatternInfo ptzPatternInfo = new PtzPatternInfo(); client.PtzGetPatternInfoAsync( camera, ptzPatternInfo ); },
                                            delegate( object sender, PtzGetPatternInfoCompletedEventArgs args ) { returnPtzGetPatternInfo( args.Result ); } );
      }
    }

    /// <summary>
    /// The pattern commands act on the record the caller passes, sent unchanged.
    /// </summary>
    public ITask PtzRunPattern( ResponseMsg responseMsg, CameraBasicInfo camera, PtzPatternInfo ptzPatternInfo )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzRunPatternCcr( responseMsg, m_loginInfo,
                                        delegate( object sender ) { client.PtzRunPatternAsync( camera, ptzPatternInfo ); },
                                        delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    public ITask PtzStartRecordingPattern( ResponseMsg responseMsg, CameraBasicInfo camera, PtzPatternInfo ptzPatternInfo )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzStartRecordingPatternCcr( responseMsg, m_loginInfo,
                                                   delegate( object sender ) { client.PtzStartRecordingPatternAsync( camera, ptzPatternInfo ); },
                                                   delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    public ITask PtzStopRecordingPattern( ResponseMsg responseMsg, CameraBasicInfo camera, PtzPatternInfo ptzPatternInfo )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzStopRecordingPatternCcr( responseMsg, m_loginInfo,
                                                  delegate( object sender ) { client.PtzStopRecordingPatternAsync( camera, ptzPatternInfo ); },
                                                  delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    public ITask PtzDeletePattern( ResponseMsg responseMsg, CameraBasicInfo camera, PtzPatternInfo ptzPatternInfo )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return client.PtzDeletePatternCcr( responseMsg, m_loginInfo,
                                           delegate( object sender ) { client.PtzDeletePatternAsync( camera, ptzPatternInfo ); },
                                           delegate( object sender, AsyncCompletedEventArgs args ) { } );
      }
    }

    /// <summary>
    /// Receives a ready client and the stored login info and returns the task for any service call
    /// this class does not wrap.
    /// </summary>
    public delegate ITask CallInCcrDelegate( ServiceClientCcr client, LoginInfo login );
    /// <summary>
    /// Supplies a client from BuildClient plus the current login info, and returns whatever task
    /// the delegate builds, adding no lock, callback or error handling of its own.
    /// </summary>
    public ITask CallInCcr( CallInCcrDelegate toCall )
    {
      NextivaWS.ServiceClientCcr client = BuildClient();
      {
        return toCall( client, m_loginInfo );
      }
    }
  }
}
