/*
 * Base class for talking to a logging device over a serial link, sending commands and collecting
 * replies. The constructor requires the concrete subclass to implement ILogger and ILoggerComms,
 * then takes its command builder and its response table. SendCommand clears the awaited flags,
 * wakes the device if it has been idle, writes the bytes and calls WaitForCommand. WaitForCommand
 * pulls replies through ILoggerComms and passes each to ProcessCommand, which matches it against
 * LoggerResponses, sets its flag, parses it and raises the handler. The received-flags field and
 * the last-activity time are the state these calls share.
 */
namespace Valmebex.Logger
{
	#region Using Directives

	using System;
	using System.Globalization;
	using System.Threading;
	using System.Windows.Forms;
	using Valmebex.SerialComms;

	#endregion Using Directives

	#region Logger

	/// <summary>
	/// A Generic Logger Class. 
	/// </summary>
	public class Logger : MarshalByRefObject, System.IDisposable
	{
		#region Private Class Data

		/// <summary>
		/// Bit set of response flags matched so far. ProcessCommand ORs each matched flag in, and
		/// the awaited bits are cleared before every wait, so only a reply that arrives after the
		/// send can satisfy it.
		/// </summary>
		private LoggerCommandFlags m_eReceivedCommandFlags = LoggerCommandFlags.None;

		/// <summary>
		/// Ordered table that ProcessCommand scans. The first entry that matches wins, so the order
		/// that AddLoggerResponses builds decides priority.
		/// </summary>
		private LoggerResponse[]			LoggerResponses		= new LoggerResponse[] {};
		protected bool						m_bDisposed			= false;

		#endregion Private Class Data

		#region Protected Class Data
		/// <summary>
		/// Starts at tick zero, so with a positive inactivity timeout the first serial command
		/// always finds the device idle and sends a wake-up.
		/// </summary>
		protected DateTime					m_dtLastCommsActivity	= new DateTime(0);
		protected byte[]					m_arLastCommandSent		= new byte[]{};
		protected ResponseDictionary		m_objResponses			= new ResponseDictionary();
		/// <summary>
		/// Only created in the constructor, for the Serial comms type and only when a command
		/// builder was returned; otherwise it stays null.
		/// </summary>
		public readonly SerialPort			SerialPort;
		public CommsType					CommsType { get; protected set; }
		protected LoggerCommandBuilder		m_objLoggerCommandBuilder;

		/// <summary>
		/// When true, ProcessCommand still parses replies and sets flags but does not raise the
		/// response handlers.
		/// </summary>
		protected bool						m_bSupressEvents		= false;
		#endregion Protected Class Data

		#region Public Properties

		private bool m_bCheckAwake = true;

		/// <summary>
		/// When false, SendCommand skips the wake-up check for serial links.
		/// </summary>
		public bool CheckAwake
		{
			get { return m_bCheckAwake; }
			set { m_bCheckAwake = value; }
		}


		#endregion Public Properties

		#region Public Class Data
		/// <summary>
		/// Specifies the number of retry attempts on a slave faulting.
		/// </summary>
		public int		SlaveLoggerFaultRetries					= 3;
		public bool		UseMultiThreadingForResponseEvents		= true;
		/// <summary>
		/// A zero or negative value, including this default of -1 s, turns the wake-up check off.
		/// With 60 s, a command sent 45 s after the last activity goes straight out, while one sent
		/// after 65 s is preceded by a wake-up.
		/// </summary>
		public TimeSpan HardwareInactivityTimeout				= TimeSpan.FromSeconds(-1);
		#endregion Public Class Data

		#region Constructors

		/// <summary>
		/// The Logger Contructor
		/// </summary>
		public Logger(CommsType eCommsType)
		{
			// Any failure here, including a missing interface, is shown in a modeless message box
			// and swallowed, so the object still exists with the builder, table or port possibly
			// unset.
			try
			{
				// The rest of the class casts this to both interfaces, so a subclass must
				// implement them.
				if(!(this is ILogger))
					throw new Exception("All loggers must inherit from ILogger");
				if(!(this is ILoggerComms))
					throw new Exception("All loggers must inherit from ILoggerComms");
			
				this.m_objLoggerCommandBuilder =  (this as ILogger).CreateCommandBuilder();
				this.CommsType = eCommsType;

				if(this.m_objLoggerCommandBuilder != null)
				{
					// Uses the overriding form, so the subclass's entries replace any with the
					// same flag.
					this.AddLoggerResponses((this as ILogger).LoggerResponses);
					switch (this.CommsType)
					{
						case CommsType.Serial:
							SerialPort = new SerialPort();
							break;
					}
				}
			}
			catch(Exception ex)
			{
				DalleRex.CommonLib.ModelessMessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Passes false, but Dispose(bool) does the same work either way.
		/// </summary>
		~Logger()
		{
			this.Dispose(false);
		}

		#endregion Contructors

		#region Protected Functions

		/// <summary>
		/// Checks a response received from the logger for errors.
		/// </summary>
		/// <returns></returns>
		protected virtual int CheckResponseForErrors(byte[] arResponse, out Exception ex)
		{
			// The default reports no error. If an override sets ex, ProcessCommand throws it, and
			// it is rewrapped as a LoggerException.
			ex = null;
			return 0;
		}

		#region CreateLoggerResponseEventArgs
		protected virtual LoggerResponseEventArgs CreateLoggerResponseEventArgs(string strSiteDesc, DalleRex.CommonLib.PhoneNumber a_objPhoneNumber, byte[] arResponse, DateTime dtReceived)
		{
			return new LoggerResponseEventArgs(strSiteDesc, a_objPhoneNumber, arResponse, dtReceived);
		}
		#endregion CreateLoggerResponseEventArgs
		#endregion Protected Functions

		#region Dispose Implementation

		public void Dispose()
		{
			Dispose(true);

			// Tell the garbage cleaner not to call our Dispose method later
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The guard stops the port from being disposed twice when Dispose is called again or the
		/// finalizer runs later.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(!m_bDisposed)
			{
				this.LoggerResponses			= null;
				this.m_arLastCommandSent	= null;

				if(SerialPort != null)
				{
					SerialPort.Dispose();
				}
			}
			m_bDisposed = true;
		}
		#endregion Dispose Implementation

		#region Protected Functions

		protected void AddLoggerResponses(LoggerResponse[] arLoggerResponses)
		{
			AddLoggerResponses(arLoggerResponses, true);
		}

		/// <summary>
		/// Merges the new responses into the dictionary keyed by CommandFlag and into the ordered
		/// array. With overriding, an existing A plus new [A', B] gives a dictionary holding A' and
		/// B and an array [A', B, A], so A' is tried before A. Without overriding, the dictionary
		/// keeps A and the new entries are appended after the old ones.
		/// </summary>
		protected void AddLoggerResponses(LoggerResponse[] arLoggerResponses, bool bOverriveExistingResponses)
		{
			bool bCommandFlagExists;
			foreach(LoggerResponse loggerResponse in arLoggerResponses)
			{
				bCommandFlagExists = this.m_objResponses.ContainsKey(loggerResponse.CommandFlag);
				if(bCommandFlagExists && bOverriveExistingResponses)
				{
					this.m_objResponses.Remove(loggerResponse.CommandFlag);
					bCommandFlagExists = false;
				}
				
				if(!bCommandFlagExists)
					this.m_objResponses.Add(loggerResponse);
			}

			LoggerResponse[] ar = new LoggerResponse[arLoggerResponses.Length + LoggerResponses.Length];

			if(bOverriveExistingResponses)
			{
				Array.Copy(arLoggerResponses,	0, ar, 0, arLoggerResponses.Length);
				Array.Copy(LoggerResponses,		0, ar, arLoggerResponses.Length, LoggerResponses.Length);
			}
			else
			{
				Array.Copy(LoggerResponses,		0, ar, 0, LoggerResponses.Length);
				Array.Copy(arLoggerResponses,	0, ar, LoggerResponses.Length, arLoggerResponses.Length); 
			}

			this.LoggerResponses = ar;
		}

		/// <summary>
		/// Returns true at once for links other than serial. For serial it counts as awake while
		/// the timeout is off or not yet expired. Otherwise it sends a wake-up and, only if that
		/// succeeds, restarts the activity clock.
		/// </summary>
		protected bool CheckLoggerIsAwake()
		{
			bool bRes = (this.CommsType != CommsType.Serial);
			if(!bRes)
			{
				bRes = this.HardwareInactivityTimeout.TotalSeconds <= 0 || System.DateTime.Now < this.m_dtLastCommsActivity.AddSeconds(this.HardwareInactivityTimeout.TotalSeconds);
				if(!bRes)
				{
					this.OutputDiagnostics("TX: Waking up logger", CommsEventType.CommandSeparator);
					bRes = (this as ILoggerComms).SendLoggerWakeUp();
					if(bRes) this.m_dtLastCommsActivity = System.DateTime.Now;
				}
			}
			return bRes;
		}

		/// <summary>
		/// Raises the handler stored on the matched response, if one is set.
		/// </summary>
		protected void TriggerLoggerResponseEvent(System.Delegate ResponseReceived, Object sender, LoggerResponseEventArgs e)
		{
			// With UseMultiThreadingForResponseEvents the handlers run on a pool thread, after the
			// command that got the reply has returned; otherwise DynamicInvoke runs them on the
			// calling thread and wraps handler exceptions in TargetInvocationException.
			if (ResponseReceived != null)
			{
				if (UseMultiThreadingForResponseEvents)
					Valmebex.Utilities.EventTriggerThread.Trigger(ResponseReceived, sender, e);
				else
					ResponseReceived.DynamicInvoke(sender, e);
			}
		}

		/// <summary>
		/// Prepares a command before it is sent to the logger.
		/// </summary>
		/// <param name="arBuffer"></param>
		protected virtual byte[] PrepareCommandForSending(byte[] arBuffer)
		{
			return arBuffer;
		}

		/// <summary>
		/// Displays the test commands dialog
		/// </summary>
		protected virtual void TestCommands()
		{
			((Control)SerialPort.DiagnosticsForm).Show();
		}

		#endregion Protected Functions

		#region Public Functions
		/// <summary>
		/// Maps each byte to the char with the same code (0 to 255), which is how diagnostics text
		/// and raw frames are turned into each other.
		/// </summary>
		public static string ArrayToString(byte[] arBuffer)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			foreach( byte bData in arBuffer )
			{
				sb.Append((char)bData);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Keeps only the low 8 bits of each char, so characters above U+00FF do not round-trip
		/// through ArrayToString.
		/// </summary>
		public static byte[] StringToArray(string strBuffer)
		{
			byte[] brRes = new byte[strBuffer.Length];
			for(int i = 0; i < brRes.Length; i++)
			{
				brRes[i] = (byte)strBuffer[i];
			}
			return brRes;
		}

		protected bool CommandReceived(LoggerCommandFlags eCommandFlag)
		{
			// True only when every bit of the given flag has been received.
			return (this.m_eReceivedCommandFlags & eCommandFlag) == eCommandFlag;
		}

		/// <summary>
		/// Send a command to the logger
		/// </summary>
		/// <returns></returns>
		public virtual bool SendCommand(byte[] arCommand, string strDescription)
		{
			return this.SendCommand(arCommand, strDescription, LoggerCommandFlags.None);
		}

		/// <summary>
		/// Send a command to the logger
		/// </summary>
		/// <returns></returns>
		public virtual bool SendCommand(byte[] arCommand, LoggerCommandFlags eCommandToWaitFor)
		{
			return this.SendCommand(arCommand, "", eCommandToWaitFor);
		}


		/// <summary>
		/// Send a command to the logger
		/// </summary>
		/// <returns></returns>
		public virtual bool SendCommand(byte[] arCommand, string strDescription, LoggerCommandFlags eCommandToWaitFor)
		{
			return this.SendCommand(arCommand, strDescription, eCommandToWaitFor, true);
		}

		/// <summary>
		/// Send a command to the logger
		/// </summary>
		/// <returns></returns>
		public virtual bool SendCommand(byte[] arCommand, string strDescription, LoggerCommandFlags eCommandToWaitFor, bool a_blnKnownResponseSize)
		{
			// The wait cursor is shown for the whole exchange and restored at the end.
			bool bRes = true;
			Cursor currentCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			// Clears only the awaited bits; other received flags keep their state.
			this.m_eReceivedCommandFlags = (LoggerCommandFlags)(((Int64)this.m_eReceivedCommandFlags) & ~((Int64)eCommandToWaitFor));
			if(this.CommsType == CommsType.Serial && this.CheckAwake)
				bRes = this.CheckLoggerIsAwake();

			if(bRes == true)
			{
				// With no description given and a specific flag awaited, the text is built from
				// that flag's registered response description.
				if((strDescription == "") && (eCommandToWaitFor != LoggerCommandFlags.None &&
					eCommandToWaitFor != LoggerCommandFlags.Any &&
					eCommandToWaitFor != LoggerCommandFlags.AnyResponse))
					strDescription = "TX: Requesting " + m_objResponses[eCommandToWaitFor].ResponseDescription;
			
				if(strDescription != "") this.OutputDiagnostics(strDescription, CommsEventType.CommandSeparator);
				

				// Subclasses can reframe the bytes here, and the prepared form is what gets stored
				// as the last command sent.
				arCommand = PrepareCommandForSending(arCommand);
		
				bRes = SendBytes(arCommand);
				if(bRes)
				{
					m_arLastCommandSent = arCommand;
					try
					{
						// The receive delay is applied only when a reply is expected.
						if ((this.CommsType == CommsType.Serial) && (eCommandToWaitFor != LoggerCommandFlags.None))
						{
							Thread.Sleep(this.SerialPort.ReceiveDelay);
						}

						bRes = WaitForCommand(eCommandToWaitFor, a_blnKnownResponseSize);
					}
					catch(SCTimeoutException)
					{
						bRes = false;
						SerialPort.FlushPort();
					}
				}
			}

			// The cursor is restored and the activity time stamped even when the wake-up or the
			// send failed.
			Cursor.Current = currentCursor;
			m_dtLastCommsActivity = DateTime.Now;
			return bRes;
		}


	/// <summary>
	/// Function to send x bytes to whatever connection the logger is using.
	/// </summary>
	/// <param name="arBuffer"></param>
	/// <returns></returns>
	protected virtual bool SendBytes(byte[] arBuffer)
	{
		// Only the serial case is handled here; any other comms type returns false unless a
		// subclass overrides this method.
		bool bRes = false;
		switch(this.CommsType)
		{
			case CommsType.Serial:
				bRes = SerialPort.Send( arBuffer );
				break;
		}
		return bRes;
	}
			
		/// <summary>
		/// Determines what to do with the response received from the logger
		/// </summary>
		/// <returns></returns>
		public virtual bool ProcessCommand(string strSiteDesc, DalleRex.CommonLib.PhoneNumber a_objPhoneNumber, byte[] arCommand, DateTime dtReceived)
		{
			// An empty buffer returns false without matching. Otherwise the first matching
			// response gets its flag set, and a typed argument object is built through a
			// ResponseArgsType constructor taking LoggerResponseEventArgs. That object is cleared
			// and parsed, and its handler is raised. Any exception, including one from parsing or
			// from a handler run synchronously, is rethrown as a LoggerException carrying the raw
			// bytes as text plus the message.
			bool bRes = false;
			// Temp store the culture for the thread
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;

			try
			{
				if(arCommand.Length > 0)
				{
					this.CheckResponseForErrors(arCommand, out Exception ex);
					if(ex != null) throw ex;
					
					LoggerResponseEventArgs loggerResponseEventArgs = this.CreateLoggerResponseEventArgs(strSiteDesc, a_objPhoneNumber, arCommand, dtReceived);

					// Loop through the loggers possible LoggerReponses 
					foreach(LoggerResponse logResponse in this.LoggerResponses)
					{
						if(logResponse.Match(loggerResponseEventArgs.Response))
						{
							this.m_eReceivedCommandFlags |= logResponse.CommandFlag;

							this.OutputDiagnostics("RX: Received " + logResponse.ResponseDescription + " Response", CommsEventType.CommandSeparator);
							logResponse.LastResponseEventArgs = Activator.CreateInstance(logResponse.ResponseArgsType, new object[] {loggerResponseEventArgs}) as LoggerResponseEventArgs;

							// Parsing runs under en-GB so number and date formats do not depend on
							// the machine's culture; the finally block restores the caller's
							// culture.
							Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
							(logResponse.LastResponseEventArgs as ILoggerResponseEventArgs).Clear();
							bRes = (logResponse.LastResponseEventArgs as ILoggerResponseEventArgs).ParseResponse(loggerResponseEventArgs, this);
							if(!m_bSupressEvents)
								TriggerLoggerResponseEvent(logResponse.OnLoggerResponseReceivedHandler, this, logResponse.LastResponseEventArgs);

							// Only the first matching response is processed for each buffer.
							break;
						}
					}
				}
			}
			catch(Exception ex)
			{
				string strCommandStringSent = ArrayToString(arCommand);
				strCommandStringSent += " " + ex.Message;
				throw new LoggerException(strSiteDesc, strCommandStringSent, arCommand);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
			return bRes;
		}

		/// <summary>
		/// Returns true at once for links other than serial. For serial it reads and processes
		/// replies until the wait is satisfied, the port is cancelled, or the timeout
		/// (TimeoutPeriod scaled by 1000) runs out. Timeouts on single reads are swallowed inside
		/// the loop. Only an expired overall timeout without success throws SCTimeoutException; a
		/// cancel simply returns false.
		/// </summary>
		public virtual bool WaitForCommand(LoggerCommandFlags eCommandFlag, bool a_blnKnownResponseSize)
		{
			bool bRes = false;

			if(this.CommsType == CommsType.Serial)
			{
				this.m_eReceivedCommandFlags = (LoggerCommandFlags)(((Int64)this.m_eReceivedCommandFlags) & ~((Int64)eCommandFlag));
				byte[] arReceivedData;
				

				TimeoutFlag objTimeout = new TimeoutFlag(this.SerialPort.TimeoutPeriod * 1000);

				while(!objTimeout.TimeoutReached && !bRes && !this.SerialPort.Cancelled)
				{
					try
					{
						// The unknown-size path uses the ref overload, which lets the read change
						// the timeout object the loop checks.
						if (a_blnKnownResponseSize)
						{
							arReceivedData = (this as ILoggerComms).GetNextResponse(objTimeout);
						}
						else
						{
							arReceivedData = (this as ILoggerComms).GetNextResponse(ref objTimeout, a_blnKnownResponseSize);
						}

						this.ProcessCommand((this as ILogger).SiteDesc, null, arReceivedData, DateTime.Now);
						
						// AnyResponse succeeds on anything IsCommandResponse accepts, Any succeeds
						// on any non-empty read, and other flags need all their bits received.
						bRes =  eCommandFlag == LoggerCommandFlags.AnyResponse && (this as ILoggerComms).IsCommandResponse(arReceivedData) 
							|| eCommandFlag == LoggerCommandFlags.Any && arReceivedData.Length>0
							|| (this.m_eReceivedCommandFlags & eCommandFlag) == eCommandFlag;

						// When the read fails the test, RemoveSendCommand may strip part of the
						// buffer, and the remainder is processed and tested once more.
						if( ! bRes && arReceivedData.Length > 0 && (this as ILoggerComms).RemoveSendCommand(ref arReceivedData))
						{
							this.ProcessCommand((this as ILogger).SiteDesc, null, arReceivedData, DateTime.Now);
							bRes =  eCommandFlag == LoggerCommandFlags.AnyResponse && (this as ILoggerComms).IsCommandResponse(arReceivedData) 
								|| eCommandFlag == LoggerCommandFlags.Any && arReceivedData.Length>0
								|| (this.m_eReceivedCommandFlags & eCommandFlag) == eCommandFlag;
						}
					}
					catch(SCTimeoutException)
					{
					}
				}

				if(objTimeout.TimeoutReached && !bRes)
				{
					throw new SCTimeoutException();
				}
			}
			else
			{
				bRes = true;
			}
			return bRes;
		}
		#region OutputDiagnostics
		public void OutputDiagnostics(string strValue, CommsEventType eCommsEventType)
		{
			this.OutputDiagnostics(StringToArray(strValue), eCommsEventType);
		}
				
		public void OutputDiagnostics(byte[] arValue, CommsEventType eCommsEventType)
		{
			// Separator text is framed, so "TX: Waking up logger" becomes "*** TX: Waking up
			// logger ***\r"; text already starting with "***" is passed through unchanged.
			if(eCommsEventType == CommsEventType.CommandSeparator)
			{
				string strText = ArrayToString(arValue);
				if(!strText.StartsWith("***"))
				{
					strText = "*** " + strText + " ***\r";
				}
				arValue = StringToArray(strText);
			}
			// Diagnostics go out only on serial links; other types drop them.
			if(this.CommsType == CommsType.Serial)
				this.SerialPort.OutputDiagnostics(arValue, eCommsEventType);
		}
		#endregion OutputDiagnostics

		/// <summary>
		/// Establish a serial COM connection to the logger
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="iPortNo"></param>
		/// <returns></returns>
		public virtual bool Connect(IWin32Window owner, int iPortNo)
		{
			// Any exception from connecting or flushing disconnects the port before it is
			// rethrown, and the finally block restores the cursor either way.
			bool bOK	= false;
			if(this.CommsType == CommsType.Serial)
			{
				Cursor currentCursor = Cursor.Current;
				Cursor.Current		= Cursors.WaitCursor;
				try
				{
					bOK = this.SerialPort.Connect(owner, iPortNo);
					this.SerialPort.FlushPort();
				}
				catch(Exception ex)
				{
					this.SerialPort.Disconnect();
					throw ex;
				}
				finally
				{
					Cursor.Current = currentCursor;
				}
			}
			else
			{
				// Links other than serial cannot connect through this method.
				throw new LoggerException("Connect is only available for a serial connection");
			}
			
			return bOK;
		}

		/// <summary>
		/// Disconnect from the logger (clean up the serial port)
		/// </summary>
		public virtual void Disconnect()
		{
			if(this.SerialPort != null && this.CommsType == CommsType.Serial)
			{
				this.SerialPort.Disconnect();
			}
		}
		#endregion Public Functions

		#region Static Methods

		/// <summary>
		/// Empty names are rejected. Letters are checked after ToUpper, so either case passes,
		/// along with digits, space, hyphen and underscore: "Site-1_A b" is valid, while "Site.1"
		/// is not.
		/// </summary>
		public static bool IsValidSiteName(string strName)
		{
			if(strName.Length == 0)
				return false;
			
			string strUpper = strName.ToUpper();
			for(int i = 0; i < strUpper.Length; i++)
			{
				// Only allow valid characters for a name
				if((strUpper[i] < 'A' || strUpper[i] > 'Z') &&
					(strUpper[i] < '0' || strUpper[i] > '9') &&
					(strUpper[i] != ' ')  &&
					(strUpper[i] != '-') &&
					(strUpper[i] != '_')  )
					return false;
				
			}
			return true;
		}
		#endregion Static Methods

		#region ResourceManager
		/// <summary>
		/// The ResourceManager object for this class.
		/// </summary>
		public static Valmebex.Utilities.ResourceManagerEx ResourceManager = new Valmebex.Utilities.ResourceManagerEx("Valmebex.Logger.Language");
		#endregion ResourceManager


   };
   #endregion Logger

}
