/*
 * Base for clients of the Nextiva web service, holding the endpoint address, binding, login state
 * and a keep-alive timer. Each service call goes through CallInNewClient, which builds a fresh
 * client from NextivaServiceBinding and NextivaServiceUri. It then runs the call inside
 * CallWithinContext, which adds the SessionKey header from m_loginInfo. On each timer tick, the
 * session is kept alive and the timer interval is reset from the returned TTL. Encrypt
 * RSA-encrypts a string with a key given as base64 modulus and exponent.
 */
using NextivaWS;
using System;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Timers;
using UnitDriverBase;

namespace LanteBex
{
	public abstract class NextivaClientBase : IDisposable
	{
		protected NextivaWS.ServiceClientCcr m_svc;

		protected ILockPort m_lockingPort;

		protected LoginInfo m_loginInfo;

		/// <summary>
		/// Starts at the 20 s default interval; each successful keep-alive replaces the interval
		/// with one derived from the server's TTL.
		/// </summary>
		protected Timer m_keepAliveTimer;

		protected string m_username;

		protected string m_password;

		protected const int m_defaultKeepAliveTimerInterval = 20000;

		protected string m_nextivaServiceUri = "";

		protected bool m_disposed;

		protected Binding m_nextivaServiceBinding;

		public Binding NextivaServiceBinding
		{
			get
			{
				return this.m_nextivaServiceBinding;
			}
			set
			{
				this.m_nextivaServiceBinding = value;
			}
		}

		public string NextivaServiceUri
		{
			get
			{
				return this.m_nextivaServiceUri;
			}
			set
			{
				this.m_nextivaServiceUri = value;
			}
		}

		public NextivaWS.ServiceClientCcr ServiceClient
		{
			get
			{
				return this.m_svc;
			}
			set
			{
				this.m_svc = value;
			}
		}

		public NextivaClientBase()
		{
			this.m_keepAliveTimer = new Timer(m_defaultKeepAliveTimerInterval);
			this.m_keepAliveTimer.Elapsed += new ElapsedEventHandler(this.keepAliveTimer_Elapsed);
			this.m_lockingPort = CcrLock.BuildLockPort();
		}

		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// With disposing false (finalizer path), only the flag is set, because the client and
		/// timer may already be finalized. Repeat calls do nothing once m_disposed is true.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (!this.m_disposed)
			{
				if (disposing)
				{
					if (this.m_svc != null)
					{
						this.m_svc.Close();
					}
					if (this.m_keepAliveTimer != null)
					{
						this.m_keepAliveTimer.Elapsed -= new ElapsedEventHandler(this.keepAliveTimer_Elapsed);
						this.m_keepAliveTimer.Dispose();
					}
				}
				this.m_disposed = true;
			}
		}

		~NextivaClientBase()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// TTL stays 0 if the service call returns nothing positive, which makes
		/// ConvertTtlToInterval fall back to the default.
		/// </summary>
		private int KeepAlive()
		{
			int TTL = 0;
			DebugTrace.Info("SyravexNextiva", Guid.Empty, new string[] { "Sending keepAlive. Server: ", this.NextivaServiceUri });
			this.CallInNewClient((ServiceClientCcr svc) => TTL = svc.SessionKeepAlive());
			return this.ConvertTtlToInterval(TTL);
		}

		/// <summary>
		/// Converts a TTL in seconds to a timer period in milliseconds, a third of the TTL, so that
		/// about three keep-alives fall within one lifetime. Example: TTL 60 gives 60 * 1000 / 3 =
		/// 20000 ms. TTL 0 or negative gives the 20000 ms default.
		/// </summary>
		protected int ConvertTtlToInterval(int TTL)
		{
			if (TTL > 0)
			{
				return TTL * 1000 / 3;
			}
			return m_defaultKeepAliveTimerInterval;
		}

		protected void keepAliveTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (this.m_disposed)
			{
				return;
			}
			try
			{
				// Stopped during the call so a slow keep-alive is not overlapped by the next tick.
				// An exception from KeepAlive restarts the timer at its current interval.
				this.m_keepAliveTimer.Stop();
				int msec = this.KeepAlive();
				if (msec > 0)
				{
					this.m_keepAliveTimer.Interval = (double)msec;
				}
				this.m_keepAliveTimer.Start();
			}
			catch (Exception)
			{
				// Dispose may have run while KeepAlive was in progress, so the timer is restarted
				// only while the object is still live.
				if (!this.m_disposed)
				{
					this.m_keepAliveTimer.Start();
				}
			}
		}

		public void CallInNewClient(NextivaClientBase.CallInContextDelegate toCall)
		{
			// Each call gets its own client, so no channel outlives one request. If toCall throws,
			// the client is aborted before Dispose runs.
			using (NextivaWS.ServiceClientCcr client = this.BuildClient())
			{
				try
				{
					this.CallWithinContext(client, () => toCall(client));
				}
				catch (Exception)
				{
					client.Abort();
					throw;
				}
				// A failed Close of an otherwise successful call is swallowed after Abort for
				// communication and timeout errors; any other exception is rethrown.
				try
				{
					client.Close();
				}
				catch (CommunicationException)
				{
					client.Abort();
				}
				catch (TimeoutException)
				{
					client.Abort();
				}
				catch (Exception)
				{
					client.Abort();
					throw;
				}
			}
		}

		/// <summary>
		/// Requires m_loginInfo to be set, because its SessionID is sent as the SessionKey header
		/// on the outgoing message. The scope makes that header apply only to calls made inside
		/// toCall.
		/// </summary>
		public void CallWithinContext(NextivaWS.ServiceClientCcr client, Action toCall)
		{
			using (OperationContextScope scope = new OperationContextScope((IContextChannel)client.InnerChannel))
			{
				MessageHeader header = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", this.m_loginInfo.SessionID);
				OperationContext.Current.OutgoingMessageHeaders.Add(header);
				toCall();
			}
		}

		/// <summary>
		/// The modulus and exponent are base64 strings. The text is encoded as UTF-16 little-endian
		/// and encrypted with PKCS#1 v1.5 padding (the false argument means no OAEP). The result is
		/// returned as base64.
		/// </summary>
		protected string Encrypt(string str, string strModulus, string strExponent)
		{
			string encrypted;
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				RSAParameters rsaParams = new RSAParameters()
				{
					Exponent = Convert.FromBase64String(strExponent),
					Modulus = Convert.FromBase64String(strModulus)
				};
				rsa.ImportParameters(rsaParams);
				byte[] clean = (new UnicodeEncoding()).GetBytes(str);
				encrypted = Convert.ToBase64String(rsa.Encrypt(clean, false));
			}
			return encrypted;
		}

		protected ServiceClientCcr BuildClient()
		{
			ServiceClientCcr client = new ServiceClientCcr(this.NextivaServiceBinding, new EndpointAddress(this.NextivaServiceUri));
			return client;
		}

		/// <summary>
		/// Parses NextivaServiceUri on every read, so with the default empty string or an invalid
		/// address this throws UriFormatException.
		/// </summary>
		public string ServerUrl
		{
			get
			{
				Uri uri = new Uri(this.NextivaServiceUri);
				return uri.DnsSafeHost;
			}
		}

		/// <summary>
		/// When the address names no port, Uri supplies the scheme's default, for example 80 for
		/// http.
		/// </summary>
		public int ServerPort
		{
			get
			{
				Uri uri = new Uri(this.NextivaServiceUri);
				return uri.Port;
			}
		}

		public delegate void CallInContextDelegate(NextivaWS.ServiceClientCcr client);
	}
}
