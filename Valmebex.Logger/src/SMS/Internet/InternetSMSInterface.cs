/*
 * Polls an HTTP SMS account for received messages and posts queued outgoing ones, using two
 * background threads that Connect starts and Disconnect stops. The constructor loads the account
 * settings, which become query URLs carrying the user name and password; every request goes
 * through SendPremtextCommand, which can first bring up a dial-up link. HandleResponse turns each
 * received line into an InternetMessage and offers it to NewInternetSMS subscribers, then to
 * registered clients, then reports it to the Controller. Registering the first client connects,
 * and unregistering the last disconnects. The threads share the connected and stop flags, the
 * outgoing list and two ManualResetEvents that both pace the threads and wake them early.
 */
namespace Valmebex.Logger.SMS.Internet
{
	using System;
	using System.Resources;
	using System.Reflection;
	using System.IO;
	using System.Threading;
	using Valmebex.Utilities;
	using System.Collections;
	using System.Web;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for InternetSMSInterface.
	/// </summary>
	public class InternetSMSInterface : HTTPInterface, IDisposable
	{
		/// <summary>
		/// The return value decides routing in HandleResponse: true marks the message as handled,
		/// so registered clients are not asked. With several subscribers, only the last handler's
		/// result counts.
		/// </summary>
		public delegate bool NewSMSReceived(object sender,DalleRex.CommonData.InternetMessage message);
		public delegate void ProgressBarUpdateEventHandler(object sender, ProgressBarUpdateEventArgs e);

		/// <summary>
		/// Created at type initialization, so LoadSettings runs the first time the class is used.
		/// The constructor is public, so other instances can still be made.
		/// </summary>
		private static InternetSMSInterface	m_Instance = new InternetSMSInterface();
		/// <summary>
		/// When true, the check thread skips its automatic download on each cycle but keeps looping
		/// and waiting.
		/// </summary>
		public bool ManualDownloadProcessing
		{
			get{ return m_blnManualDownloadProcessing;}
			set{ m_blnManualDownloadProcessing = value;}
		}
		public IInternetSMSController Controller
		{
			get{ return m_Controller;}
			set{ m_Controller = value;}
		}

		private string UserName
		{
			get
			{
				return m_UserName;
			}
			set
			{
				m_UserName = value;
			}
		}
		private string Password
		{
			get
			{
				return m_Password;
			}
			set
			{
				m_Password = value;
			}
		}
		private string ReceiveURI
		{
			get
			{
				return m_ReceiveURI;
			}
			set
			{
				m_ReceiveURI = value;
			}
		}
		private string SendURI
		{
			get
			{
				return m_SendURI;
			}
			set
			{
				m_SendURI = value;
			}
		}
		private bool UseStatusReportRequests
		{
			get
			{
				return m_UseStatusReportRequests;
			}
			set
			{
				m_UseStatusReportRequests = value;
			}
		}
		private string HostID
		{
			get
			{
				return m_HostID;
			}
			set
			{
				m_HostID = value;
			}
		}
		private string TargetURL
		{
			get
			{
				return m_TargetURL;
			}
			set
			{
				m_TargetURL = value;
			}
		}
		private bool UseDialupConnection
		{
			get
			{
				return m_UseDialupConnection;
			}
			set
			{
				m_UseDialupConnection = value;
			}
		}
        public string[] PhoneNumbers
        {
            get
            {
                return m_PhoneNumbers;
            }
            set
            {
                m_PhoneNumbers = value;
            }
        }
		public static InternetSMSInterface Instance			{ get{ return m_Instance;}}

		/// <summary>
		/// Read between items in HandleResponse and between five-day windows in CheckMessages.
		/// Disconnect sets it, and CheckMessagesProc clears it before each automatic check, so
		/// setting it from outside stops only the pass in progress.
		/// </summary>
		public bool StopProcessing
		{
			get{ return m_blnStopProcessing;}
			set{ m_blnStopProcessing = value;}
		}
		private RASDisplay				m_objRAS = new RASDisplay();			
		/// <summary>
		/// Outgoing queue, oldest first. The public SendMessage appends to it and SendMessagesProc
		/// removes from it; both changes lock on the list itself.
		/// </summary>
		private ArrayList				m_SendMessages = new ArrayList();
		private bool					m_blnStopProcessing			= false;
		/// <summary>
		/// Wait between automatic checks. Setting m_evtCheckThreadProc ends the wait early.
		/// </summary>
		private TimeSpan				m_tsCheckMessagesInterval	= new TimeSpan(0,0,15,0, 0);	// 15 minutes
		private Thread					m_CheckMessagesThread		= null;
		private Thread					m_SendMessagesThread		= null;
		/// <summary>
		/// Disconnect sets these events to wake sleeping threads. Each thread resets its own event
		/// before waiting, so the initial signalled state never shortens a wait.
		/// </summary>
		private ManualResetEvent		m_evtCheckThreadProc		= new ManualResetEvent(true );	// initial state = alerted
		private ManualResetEvent		m_evtSendThreadProc			= new ManualResetEvent(true);	// initial state = alerted

		private string					m_UserName					= "";
		private string					m_Password					= "";
		private string					m_ReceiveURI				= "";
		private string					m_SendURI					= "";
		private bool					m_UseStatusReportRequests	= true;
		private string					m_HostID					= "";
		private string					m_TargetURL					=  "";
		private bool					m_UseDialupConnection		= false;
		private bool					m_Connected					= false;
		private bool					m_blnManualDownloadProcessing = false;
		private string					m_LastCommandResponse		= "";
		private string[]				m_PhoneNumbers				= null;
		/// <summary>
		/// When true, the check query adds direction=mo.
		/// </summary>
		private bool					m_IgnorePremtextAlarmMessages = true;
		private ArrayList				m_InternetClients			= new ArrayList();

		private NewSMSReceived NewSMSReceivedEvent = null;
		private IInternetSMSController m_Controller = null;


		private ProgressBarUpdateEventHandler ProgressBarUpdateEvent = null;
		private	static ResourceManager	resources = new ResourceManager("Valmebex.Logger.Language", Assembly.GetExecutingAssembly());
		/// <summary>
		/// Chooses between EventTriggerThread and direct DynamicInvoke in
		/// TriggerLoggerResponseEvent.
		/// </summary>
		private bool					m_UseMultiThreadingForResponseEvents = true;

		public InternetSMSInterface()
		{
			LoadSettings();
		}

		~InternetSMSInterface()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);

		}
		/// <summary>
		/// The finalizer and Dispose both come here. Only the first call disconnects, and later
		/// calls only set the flag again.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!m_bDisposed)
			{
				Disconnect();
			}
			m_bDisposed = true;
		}
		private bool m_bDisposed = false;
		
		/// <summary>
		/// Does not wait for the threads. Clearing m_Connected ends both loops, and setting the
		/// events cuts short any wait they are in, so they exit soon after.
		/// </summary>
		public void Disconnect()
		{
			m_Connected			= false;
			m_blnStopProcessing = true;
			m_evtCheckThreadProc.Set();
			m_evtSendThreadProc.Set();
		}
		public void Connect()
		{
			Connect(new DalleRex.CommonLib.SMSProperties());
		}
		/// <summary>
		/// Threads start only if SMS is enabled, the internet transport is chosen and no connection
		/// exists. m_Connected is set before Start so the loops do not exit at once. The
		/// parameterless overload passes a newly constructed SMSProperties, the same source
		/// LoadSettings reads.
		/// </summary>
		public void Connect( DalleRex.CommonLib.SMSProperties props )
		{
		
            if (props.EnableSMS && props.Internet && !m_Connected)
            {
                m_CheckMessagesThread = new Thread(new ThreadStart(CheckMessagesProc));
                m_CheckMessagesThread.Name = "Internet SMS Message Check";
                m_SendMessagesThread = new Thread(new ThreadStart(SendMessagesProc));
                m_SendMessagesThread.Name = "Internet SMS Send Message";

                m_Connected = true;
                m_blnStopProcessing = false;
                m_CheckMessagesThread.Start();
                m_SendMessagesThread.Start();
            }

		}
		/// <summary>
		/// Duplicates are found by reference equality and ignored. The first new client triggers
		/// Connect, which still does nothing if the settings disable internet SMS.
		/// </summary>
		internal void Register(IInternetSMSClient client)
		{
			foreach (IInternetSMSClient t in m_InternetClients)
			{
				if (client == t)
					return;
			}
			m_InternetClients.Add(client);
			if (!m_Connected)
			{
				Connect();
			}
		}
		/// <summary>
		/// Disconnects whenever the list ends up empty, even if the client was never registered.
		/// </summary>
		internal void Unregister(IInternetSMSClient client)
		{
			foreach (IInternetSMSClient t in m_InternetClients)
			{
				if (client == t)
				{
					m_InternetClients.Remove(client);
					break;
				}
			}
			if (m_InternetClients.Count == 0)
			{
				Disconnect();
			}
		}
		public event NewSMSReceived NewInternetSMS
		{
			add
			{
				NewSMSReceivedEvent += value;
			}
			remove
			{
				NewSMSReceivedEvent -= value;
			}
		}
		public event ProgressBarUpdateEventHandler ProgressBarUpdate
		{
			add
			{
				ProgressBarUpdateEvent += value;
			}
			remove
			{
				ProgressBarUpdateEvent -= value;
			}
		}
		/// <summary>
		/// Splits the range into five-day windows, one request each. A 12-day range gives max 3 and
		/// windows days 0–5, 5–10 and 10–12, with the last clamped to the end; neighbouring windows
		/// share their boundary instant. If from is not before to, no request is made and an empty
		/// array comes back.
		/// </summary>
		public string[] CheckMessages( DateTime dtFromRequest, DateTime dtToRequest )
		{
			string[] retStrings = new string[0];
			ArrayList allStrings = new ArrayList();

			int max = 0;
			DateTime dtTemp = dtFromRequest;
			while( dtTemp < dtToRequest )
			{
				dtTemp = dtTemp.AddDays(5);
				max++;
			}
			SetMax(max);

			dtTemp = dtFromRequest;
			while( dtTemp< dtToRequest )
			{
				// Stopping returns the lines gathered so far.
				if(m_blnStopProcessing)break;
				DateTime tmpTo = dtTemp.AddDays(5);
				if(tmpTo>dtToRequest)
					tmpTo = dtToRequest;

				allStrings.AddRange(CheckMessagesEx(dtTemp, tmpTo));
				dtTemp = dtTemp.AddDays(5);
				Increment();
			}
			retStrings = new string[ allStrings.Count
				];
			allStrings.CopyTo( retStrings );
			
			// Sets the progress maximum again to the line count, because HandleResponse increments
			// once per line.
			SetMax( retStrings.Length );
			
			return retStrings;
		}
		/// <summary>
		/// With no bounds, no start or end parameter is sent.
		/// </summary>
		public string[] CheckMessages()
		{
			return CheckMessagesEx( null, null );
		}
		public string[] CheckMessages( DateTime dtFrom )
		{
			return CheckMessagesEx( dtFrom, null );
		}
		/// <summary>
		/// The bounds are boxed DateTime values or null. The empty phone number means no oa filter
		/// is added.
		/// </summary>
		private string[] CheckMessagesEx( object timeFrom, object timeTo )
		{
			SetText(resources.GetString("srGettingMessages") );
			string[] retStrings = new string[0];
			ArrayList allStrings = new ArrayList();
		
			allStrings.AddRange( CheckMessagesUsingPhoneNumber( "", timeFrom, timeTo ) );

			retStrings = new string[ allStrings.Count];
			allStrings.CopyTo( retStrings );

			return retStrings;

		}
		/// <summary>
		/// Builds the receive query from the account URL plus optional filters and returns the
		/// response split into lines. GetAccountURL throws when no user name is set, and the
		/// exception reaches the caller. Controller must be assigned first, because it is called
		/// without a null check. If SendPremtextCommand returns null, as after a failed dial-up,
		/// the result is an empty array.
		/// </summary>
		private string[] CheckMessagesUsingPhoneNumber( string phoneNumber, object timeFrom, object timeTo )
		{
			string[] retStrings = new string[0];

			string strMessage = resources.GetString("srCheckMessage") +": ";
			string url = GetAccountURL( false );

			if( url != null )
			{
				if( timeFrom != null )
				{
					DateTime t = (DateTime)timeFrom;
					// The stamp is 14 digits: year first, then month, day, and hour on a 24-hour
					// clock, minutes and seconds.
					url += string.Format("&start={0}", t.ToString("yyyyMMddHHmmss"));
					strMessage += " " + resources.GetString("srFrom");
					strMessage += " " + t.ToString();
				}
				if( timeTo != null )
				{
					DateTime t = (DateTime)timeTo;
					url += string.Format("&end={0}", t.ToString("yyyyMMddHHmmss"));
					strMessage += " " + resources.GetString("srTo");
					strMessage += " " + t.ToString();
				}
				if( phoneNumber.Length > 0 )
				{
					url += "&oa="+DalleRex.CommonData.InternetMessage.GetPremtextPhoneNumber(phoneNumber);
					strMessage += " "+phoneNumber;
				}

				url += "&child=1";	// include child messages
				if( m_IgnorePremtextAlarmMessages )
				{
					url += "&direction=mo";		// include only 'Mobile Originating' messages
				}

				m_Controller.Message(strMessage);
				HTTPResponseEx httpResp = SendPremtextCommand(url);
				if(httpResp!=null)
				{
					retStrings = CalculateMessages( httpResp );
					if(retStrings!=null)
					{
						return retStrings;
					}
					
					m_Controller.Error( resources.GetString("srCheckMessageFailed") );

				}
			}

			// Returns an empty array once disconnected.
			if( !m_Connected )
				return new string[0];
			return retStrings;
		}
		/// <summary>
		/// Only queues the message and always returns true. The send thread does the actual HTTP
		/// request, and this starts the threads if they are not running.
		/// </summary>
		public bool SendMessage(string strPhoneNumber, string strMessage)
		{
			DalleRex.CommonData.InternetMessage message = new DalleRex.CommonData.InternetMessage( strPhoneNumber, strMessage  );
			lock( m_SendMessages )
			{
				m_SendMessages.Add(message);
			}

			if(!m_Connected)
			{
				Connect();
			}

			return true;
		}
		/// <summary>
		/// Adds the destination number and the text to the send URL, both URL-encoded, and adds srr
		/// when status reports are wanted. True means only that a response arrived; its content
		/// goes to message.Response for ProcessResponseForErrors to judge.
		/// </summary>
		private bool SendMessage( DalleRex.CommonData.InternetMessage message)
		{
			string url = GetAccountURL( true );		
			if(url==null)
			{
				return false;
			}
			url += "&da="+HttpUtility.UrlEncode(DalleRex.CommonData.InternetMessage.GetPremtextPhoneNumber(message.PhoneNumber.OriginalNumber));
			url += "&message="+ HttpUtility.UrlEncode(message.Message);
			if( UseStatusReportRequests )
			{
				url += "&srr=not-retries";
			}
			HTTPResponseEx httpResp = SendPremtextCommand(url);
			if(httpResp!=null)
			{
				message.Response = httpResp.m_strContent;
				return true;
			}
			return false;
		}
		private void DisconnectDialUp( )
		{
			m_objRAS.Disconnect();
		}

		/// <summary>
		/// Copies the stored settings into this instance, including the base class's proxy and
		/// authentication fields.
		/// </summary>
		public void LoadSettings()
		{
			DalleRex.CommonLib.SMSProperties props = new DalleRex.CommonLib.SMSProperties();

			this.UserName					= props.UserName;
			this.Password					= props.Password;
			this.ReceiveURI					= props.ReceiveURI;
			this.SendURI					= props.SendURI;
			this.UseStatusReportRequests	= props.UseStatusReportRequests;
			this.HostID						= props.HostName;
			this.TargetURL					= props.TargetURL;
			this.UseDialupConnection		= props.UseDialupConnection;
			this.UseStatusReportRequests	= props.SRR;

			this.ProxyUserName				= props.ProxyUserName;
			this.ProxyPassword				= props.ProxyPassword;

			this.ByPassProxy				= props.BypassProxy;
			this.ClosedProxy				= props.ClosedProxy;

			this.UseAuthentication			= props.UseAuthentication;
			
			string svr="";
			// GetEntryAssembly can return null, for example when called from unmanaged code. The
			// exception is swallowed and svr stays empty, so the agent string then ends in a bare
			// "v".
			try
			{
				Object[] attr=null;
				attr = System.Reflection.Assembly.GetEntryAssembly().GetCustomAttributes( typeof(System.Reflection.AssemblyProductAttribute), false);
				if(attr!=null&&attr.Length>0)
				{
					System.Reflection.AssemblyProductAttribute aca = attr[0] as System.Reflection.AssemblyProductAttribute;
					if(aca!=null)
					{
						string nm = aca.Product;
					}
				}

				svr = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
			}
			catch{

			}

			// The user agent carries the host ID, the Windows user name and the entry assembly's
			// version.
			this.UserAgent					= string.Format("Web Enquirer - {0} {1} {2} v{3}", 
				this.HostID, 
				SystemInformation.UserName, 
				"DalleRex",
				svr);
		}

		/// <summary>
		/// These helpers raise ProgressBarUpdate synchronously on the calling thread, often a
		/// worker thread, so UI handlers must marshal themselves.
		/// </summary>
		private void Increment()
		{
			if (ProgressBarUpdateEvent != null) ProgressBarUpdateEvent(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_PERFORMSTEP, "1"));
		}
		private void SetMax(int intMax)
		{
			if (ProgressBarUpdateEvent != null) ProgressBarUpdateEvent(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETMAX, intMax.ToString()));
		}

		private void SetText(string strTitle)
		{
			if (ProgressBarUpdateEvent != null) ProgressBarUpdateEvent(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETTEXT, strTitle));
		}
		/// <summary>
		/// Returns TargetURL, then SendURI or ReceiveURI, then a query with the encoded user name
		/// and password; callers append more parameters with "&amp;". It throws rather than
		/// returning null when no user name is set.
		/// </summary>
		private string GetAccountURL( bool bSending )
		{
			if(UserName.Length == 0)
			{
				throw new Exception("No User name has been entered");
			}
            string url = string.Format("{0}{1}?username={2}&password={3}",TargetURL,	bSending?SendURI:ReceiveURI,	HttpUtility.UrlEncode(UserName),	HttpUtility.UrlEncode(Password));
			return url;
		}
		private void ShowError(string strError)
		{
			try
			{
				m_Controller.Error(strError);
			}
			catch
			{
				
			}
		}
		/// <summary>
		/// With dial-up enabled and no link up, this dials and continues only if the link is then
		/// up; otherwise it returns null. The HTTP work is done by ResolveURL from the base class.
		/// </summary>
		private HTTPInterface.HTTPResponseEx SendPremtextCommand(string url)
		{


			bool bConnected = true;

			if( this.UseDialupConnection )
			{
				if( !m_objRAS.IsConnected )
					{
					m_objRAS.Connect();
					bConnected = m_objRAS.IsConnected;
				}
			}

			this.m_LastCommandResponse = "";

			if( bConnected )
			{
				HTTPInterface.HTTPResponseEx httpResp = this.ResolveURL( url );
				
				return httpResp;
			}
			return null;
		}
		/// <summary>
		/// Accepts digits and the letters A to F in either case.
		/// </summary>
		public static bool IsHexChar( char ch )
		{
			if( char.IsDigit( ch ) || ( ( char.ToUpper(ch) >= 'A' )&&( char.ToUpper(ch) <= 'F' ) ) )
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the nibble value 0 to 15. Any other character throws "Corrupt response", which
		/// HandleResponse catches for that line only.
		/// </summary>
		public static byte HexChar( char ch )
		{
			byte bResult = 0xff;
			ch = char.ToUpper( ch );
			if ( InternetSMSInterface.IsHexChar( ch ) )
			{
				switch ( ch )
				{
					case '0' :		bResult = 0;			break;
					case '1' :		bResult = 1;			break;
					case '2' :		bResult = 2;			break;
					case '3' :		bResult = 3;			break;
					case '4' :		bResult = 4;			break;
					case '5' :		bResult = 5;			break;
					case '6' :		bResult = 6;			break;
					case '7' :		bResult = 7;			break;
					case '8' :		bResult = 8;			break;
					case '9' :		bResult = 9;			break;
					case 'A' :		bResult = 10;			break;
					case 'B' :		bResult = 11;			break;
					case 'C' :		bResult = 12;			break;
					case 'D' :		bResult = 13;			break;
					case 'E' :		bResult = 14;			break;
					case 'F' :		bResult = 15;			break;
				}
			}
			else
			{
				throw new Exception("Corrupt response");				
			}
			return bResult;
		}
		/// <summary>
		/// An odd-length input is padded with '0'. "A1F" becomes "A1F0", which gives {0xA1, 0xF0}:
		/// an even index sets the high nibble and an odd index ORs in the low nibble, then stores
		/// the byte.
		/// </summary>
		public static byte[] ConvertHexMessageToBytes( string strBuffer )
		{
			if( ( strBuffer.Length & 1 ) == 1 )
			{
				strBuffer+="0";
			}
			byte[] retValue = new byte[ strBuffer.Length / 2 ];
			byte bByte = 0;
			int nIndex = 0;
			for( int i = 0 ; i < strBuffer.Length ; i ++ )
			{
				if ( ( ( i & 1 ) == 1 )  )
				{
					bByte |= InternetSMSInterface.HexChar( strBuffer[i] );
					retValue[nIndex ++] = bByte;
				}
				else
				{
					bByte = (byte)( InternetSMSInterface.HexChar( strBuffer[i] ) << 4);
				}
			}
			return retValue;
		}
		/// <summary>
		/// Scans the lines and reports "&lt;html&gt;" lines and known error results through
		/// ShowError. The first other line counts as success. A line containing sm_invoke_result is
		/// replaced by the next line, which is also stored as the last response. Empty content
		/// splits into one empty line, which counts as success.
		/// </summary>
		private bool CheckResponse(HTTPResponseEx httpResp)
		{
			bool bSuccess = false;

			string strLine = httpResp.m_strContent;
			string[] lines = strLine.Split('\n');

			for( int i = 0 ; i < lines.Length ; i ++ )
			{
				string s = lines[i];
				if ( s == ( "<html>" ) )
				{
					ShowError("Unrecognised response\n"+httpResp.m_strContent);
					continue;
				}
				if ( s.IndexOf("sm_invoke_result")>=0 && i+1<lines.Length)
				{
					m_LastCommandResponse = lines[i+1];
					s = m_LastCommandResponse;
				}

				if ( s.IndexOf("=db-failure")>=0 )
				{
					ShowError("Nothing read from server");
					continue;
				}
				if ( s.IndexOf("=invalid-user")>=0 )
				{
					ShowError("Invalid user");
					continue;
				}
				if ( s.IndexOf("=invalid-data")>=0 )
				{
					ShowError("Corrupt response");
					continue;
				}
				bSuccess = true;
				break;
			}

			return bSuccess;
		}
		/// <summary>
		/// Splits only on '\n'. A trailing newline leaves an empty last line, which HandleResponse
		/// skips.
		/// </summary>
		private string[] CalculateMessages(HTTPResponseEx httpResp)
		{
			string content = httpResp.m_strContent;
			return content.Split('\n');
		}
		/// <summary>
		/// Each line is expected as "number,type,timestamp,hexpayload"; extra fields are ignored,
		/// and lines with fewer than four fields are skipped. Returns the number of deliveries, or
		/// -1 on a line equal to "RESULT=invalid-user". An exception on one line is shown and
		/// processing goes on with the next.
		/// </summary>
		public int HandleResponse(string[] strItems)
		{
			int index = 0;
			int handlecount = 0;

			foreach (string stringMessage in strItems)
			{
				if(m_blnStopProcessing)break;
				try
				{
					if (stringMessage == "RESULT=invalid-user")
					{
						m_Controller.Error( stringMessage );
						return -1;
					}

					if (stringMessage.Length > 0)
					{

						string[] subStrings = stringMessage.Split(',');
						if (subStrings.Length >= 4)
						{
							string strPhoneNumber = subStrings[0];
							if(strPhoneNumber.Length == 0)
							{
								throw new Exception("Corrupt response");
							}

							string strMessageType = subStrings[1];

							string strDateTime = subStrings[2];
							if(strDateTime.Length == 0)
							{
								throw new Exception("Corrupt response");
							}

							// The first eight characters are required, and hour, minute and second
							// are read only if the stamp is long enough. A 12-character stamp
							// gives hour and minute with second 0. A shorter stamp makes Substring
							// throw, which is caught below.
							int year = int.Parse( strDateTime.Substring(0,4 ) );
							int month = int.Parse( strDateTime.Substring(4,2 ) );
							int day = int.Parse( strDateTime.Substring(6,2 ) );

							int hour=0;
							int minute=0;
							int second=0;
							if( strDateTime.Length >= 10)
							{
								hour = int.Parse( strDateTime.Substring(8,2 ) );
								if( strDateTime.Length >= 12)
								{
									minute = int.Parse( strDateTime.Substring(10,2 ) );
									if( strDateTime.Length >= 14)
									{
										second = int.Parse( strDateTime.Substring(12,2 ) );
									}
								}
							}

							DateTime time = new DateTime(year,month,day,hour,minute,second);
							SetText(string.Format("{0} {1} {2} {3}\n{4}",
								resources.GetString("srProcessing"),
								index+1, resources.GetString("srOf"),
								strItems.Length, string.Format(resources.GetString("srPhoneDateFormat"), strPhoneNumber,"\n",time.ToShortDateString()) ));

							byte[] receivedBytes = InternetSMSInterface.ConvertHexMessageToBytes( subStrings[3] );				
							string strMessage = this.ConvertToString( receivedBytes );

							// A '+' is put in front of the sender number.
							DalleRex.CommonData.InternetMessage ism = new DalleRex.CommonData.InternetMessage( time, string.Format("+{0}", strPhoneNumber), strMessage );
							ism.ReceiveRawMessage = receivedBytes;

							bool bIncomingEventProcessed = false;
							bool bBinarySMSMessageProcessed = false;
							bool isBinaryMessage = false;

							// Copy the Message Data. This ensures that Message class modifications would not cause problems
							byte[] rcvMessageData = (byte[])ism.ReceiveRawMessage.Clone();

							if(m_blnStopProcessing)return handlecount;
							// Counted once if anyone subscribes, whatever the handler returns.
							if (NewSMSReceivedEvent != null)
							{
								// Ask whether the incoming SMS message should not be processed further.
								bIncomingEventProcessed = NewSMSReceivedEvent(this,ism) ;
								handlecount ++;
							}

							// Clients are asked in two passes: command responses first, then
							// binary messages. Either match also needs IsOwnNumber. The first
							// matching client in registration order gets the message, so at most
							// one client receives it.
							if (!bIncomingEventProcessed)	// Ask any logger client if to be used
							{
								foreach (IInternetSMSClient x in m_InternetClients)
								{
									if(m_blnStopProcessing)return handlecount;
									if( x.IsCommandResponse( rcvMessageData ) && x.IsOwnNumber( ism.PhoneNumber.InternationalNumber ) )
									{
										handlecount ++;
										x.MessageReceived(ism);
										bIncomingEventProcessed = true;
										bBinarySMSMessageProcessed = true;
										break;
									}
								}
								if (!bBinarySMSMessageProcessed)
								{
									foreach (IInternetSMSClient x in m_InternetClients)
									{
										if(m_blnStopProcessing)return handlecount;
										if ( x.IsMessageBinary( rcvMessageData ) && x.IsOwnNumber( ism.PhoneNumber.InternationalNumber ) )
										{
											handlecount ++;
											x.MessageReceived(ism);
											bIncomingEventProcessed = true;
											isBinaryMessage = true;
											break;
										}
									}
								}
							}
							// The Controller is always told. For binary messages it gets the raw
							// hex field instead of the converted text; command responses still
							// pass the text.
							if (!isBinaryMessage)
							{
								m_Controller.ReceivedMessage(ism.Time,ism.PhoneNumber.InternationalNumber,ism.Message);
							}
							else
							{
								m_Controller.ReceivedMessage(ism.Time,ism.PhoneNumber.InternationalNumber,subStrings[3]);
							}
						}
					}
				}
				catch(Exception ex)
				{
					ShowError(ex.Message);
				}
				// Runs for every line, including skipped or failed ones, but not on the early
				// returns.
				index ++;
				Increment();
			}

			return handlecount;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_strSource"></param>
		/// <returns>byte array equivalent to the string</returns>
		public static byte[] StringToByteArray(string a_strSource)
		{
			char[] source = a_strSource.ToCharArray();
			byte[] dest = new byte[ source.Length + 1];

			int i=0;
			for( i = 0 ; i < source.Length ; i ++ )
			{
				dest[i] = Convert.ToByte( source[i] );
			}
			dest[i] = Convert.ToByte('\0');
			return dest;
		}

		/// <summary>
		/// Passes a locally built message straight to every registered client, with no filtering
		/// and no Controller report.
		/// </summary>
		public void SendToHost(string phoneNumber, string message)
		{
			DalleRex.CommonData.InternetMessage ism = new DalleRex.CommonData.InternetMessage( DateTime.Now, phoneNumber,  message  );
			// Copy the binary message
			ism.ReceiveRawMessage =  StringToByteArray(message);

			foreach (IInternetSMSClient client in m_InternetClients)
			{
				client.MessageReceived(ism);
			}
		}
		/// <summary>
		/// Reads a single line; a non-empty line without "=success" is reported as a failed send.
		/// </summary>
		private void HandleSendMessageResponse(StreamReader objReader)
		{
			m_LastCommandResponse = objReader.ReadLine();
					if (m_LastCommandResponse.Length > 0 )
					{
						if(m_LastCommandResponse.IndexOf("=success")<0)
						{
							ShowError("Send unsuccessful");
						}
					}
		}
		/// <summary>
		/// Either hands the delegate to EventTriggerThread or calls it synchronously with (sender,
		/// e) when it is not null.
		/// </summary>
		protected void TriggerLoggerResponseEvent(Delegate objDelegate, object sender, System.EventArgs e)
		{
			if( m_UseMultiThreadingForResponseEvents )
			{
				EventTriggerThread.Trigger( objDelegate, sender, e );
			}
			else
			{
				if(objDelegate != null)
				{
					objDelegate.DynamicInvoke(new object[]{sender, e});
				}
			}
		}

		/// <summary>
		/// Waits up to 30 seconds before the first check, or less if Disconnect sets the event.
		/// Each cycle then fetches and handles messages unless manual mode is on, and waits the
		/// interval or until woken. Exceptions are shown, and the loop goes on.
		/// </summary>
		private void CheckMessagesProc()
		{
			m_evtCheckThreadProc.Reset();	// to non-alerted state
			m_evtCheckThreadProc.WaitOne(30000, false);	// wait for 30 secs before starting thread
			while (m_Connected)
			{
				try
				{
					if(!m_blnManualDownloadProcessing)
					{
						m_blnStopProcessing = false;
						m_evtCheckThreadProc.Reset();	// to non-alerted state
							HandleResponse(CheckMessages());
						}
				}
				catch(Exception ex)
				{
					this.ShowError(ex.Message);
				}
				finally
				{
					m_evtCheckThreadProc.WaitOne(m_tsCheckMessagesInterval, false);
				}
			}
		}
		/// <summary>
		/// Each pass sends the oldest queued message, then polls again after 500 ms or when woken.
		/// The message is removed after the attempt whether or not it succeeded, so nothing is
		/// retried. The try surrounds the whole loop, so an exception is reported and ends this
		/// thread.
		/// </summary>
		private void SendMessagesProc()
		{
			try
			{
				while (m_Connected)
				{
					m_evtSendThreadProc.Reset();	// to non-alerted state

					if (!m_Connected)
						break;
					if (m_SendMessages.Count > 0)
					{
						DalleRex.CommonData.InternetMessage message = (DalleRex.CommonData.InternetMessage)m_SendMessages[0];
						if( SendMessage(message) )
						{
							// ProcessResponseForErrors returns true when the response holds an
							// error.
							if( !ProcessResponseForErrors(message.Response) )
							{
								m_Controller.SentMessage(message.Time,message.PhoneNumber.InternationalNumber,message.Message);
							}
							else
							{
								m_Controller.Error(message.Response);
							}
						}
						else
						{
							string strError = resources.GetString("srErrSendingRequest")+message.Message;
							ShowError(strError);
						}
						lock( m_SendMessages )
						{
							m_SendMessages.RemoveAt(0);
						}
					}
					m_evtSendThreadProc.WaitOne(500, false);
				}
			}
			catch( Exception ex )
			{
				this.ShowError( ex.Message );
			}
		}

		/// <summary>
		/// Process Response html for failure message - Web Communicator only
		/// </summary>
		private bool ProcessResponseForErrors( string response )
		{
			// No error only if some piece containing RESULT, in any case, is followed by a piece
			// equal to SUCCESS, in any case. "RESULT=success" splits into ["RESULT","success"] and
			// gives false. An empty response has no RESULT and gives true.
			string[] strings = response.Split('=');
			for( int i = 0 ; i < strings.Length ; i ++ )
			{
				int index = strings[i].ToUpper().LastIndexOf("RESULT");
				if( index != -1 )
				{
					if( i+1<strings.Length )
					{
						if( strings[i+1].ToUpper()=="SUCCESS")	
						{
							return false;
						}
					}
				}
			}
			return true;
		}
	}
}
