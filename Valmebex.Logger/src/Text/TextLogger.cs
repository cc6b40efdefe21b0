using System;

namespace Valmebex.Logger.Text
{
	/// <summary>
	/// Summary description for ITextLogger.
	/// </summary>
	public class TextLogger:Logger, ILoggerComms
	{
		/// <summary>
		/// OnSleepResponseReceived
		/// </summary>
		public event SleepReceivedHandler SleepResponseReceived
		{
			// Each event stores its subscribers in the matching TextLoggerResponse entry, so the
			// constructor must have registered that flag first; otherwise GetTextResponse returns
			// null here.
			add
			{
				// The stored handler is an untyped Delegate, so it is cast back to the event's
				// type before Delegate.Combine; a handler of another delegate type stored under
				// this flag would make the cast throw.
				GetTextResponse(TextLoggerCommandFlags.Sleep).OnLoggerResponseReceivedHandler = (SleepReceivedHandler)GetTextResponse(TextLoggerCommandFlags.Sleep).OnLoggerResponseReceivedHandler + value; 
			}
			remove
			{
				GetTextResponse(TextLoggerCommandFlags.Sleep).OnLoggerResponseReceivedHandler = (SleepReceivedHandler)GetTextResponse(TextLoggerCommandFlags.Sleep).OnLoggerResponseReceivedHandler - value;
			}
		}

		/// <summary>
		/// OnSignalTestResultsReceived
		/// </summary>
		public event SignalTestResultsResponseReceivedHandler SignalTestResultsResponseReceived
		{
			add
			{
				GetTextResponse(TextLoggerCommandFlags.SignalTestResults).OnLoggerResponseReceivedHandler = (SignalTestResultsResponseReceivedHandler) GetTextResponse(TextLoggerCommandFlags.SignalTestResults).OnLoggerResponseReceivedHandler+value; 
			}
			remove
			{
				GetTextResponse(TextLoggerCommandFlags.SignalTestResults).OnLoggerResponseReceivedHandler = (SignalTestResultsResponseReceivedHandler) GetTextResponse(TextLoggerCommandFlags.SignalTestResults).OnLoggerResponseReceivedHandler-value;
			}
		}

		/// <summary>
		/// OnSignalTestResponseReceived
		/// </summary>
		public event SignalTestResponseReceivedHandler SignalTestResponseReceived
		{
			add
			{
				GetTextResponse(TextLoggerCommandFlags.SignalTest).OnLoggerResponseReceivedHandler = (SignalTestResponseReceivedHandler) GetTextResponse(TextLoggerCommandFlags.SignalTest).OnLoggerResponseReceivedHandler+value; 
			}
			remove
			{
				GetTextResponse(TextLoggerCommandFlags.SignalTest).OnLoggerResponseReceivedHandler = (SignalTestResponseReceivedHandler) GetTextResponse(TextLoggerCommandFlags.SignalTest).OnLoggerResponseReceivedHandler-value;
			}
		}

		/// <summary>
		/// OnLoggerDateTimeResponseReceived
		/// </summary>
		public event LoggerDateTimeResponseReceivedHandler LoggerDateTimeResponseReceived
		{
			add
			{
				GetTextResponse(TextLoggerCommandFlags.LoggerDateTime).OnLoggerResponseReceivedHandler = (LoggerDateTimeResponseReceivedHandler) GetTextResponse(TextLoggerCommandFlags.LoggerDateTime).OnLoggerResponseReceivedHandler+value; 
			}
			remove
			{
				GetTextResponse(TextLoggerCommandFlags.LoggerDateTime).OnLoggerResponseReceivedHandler = (LoggerDateTimeResponseReceivedHandler) GetTextResponse(TextLoggerCommandFlags.LoggerDateTime).OnLoggerResponseReceivedHandler-value;
			}
		}

		/// <summary>
		/// OnLoggerEEMemReadResponseReceived
		/// </summary>
		public event MemReadResponseReceivedHandler EEMemReadResponseReceived
		{
			add
			{
				GetTextResponse(TextLoggerCommandFlags.EERead).OnLoggerResponseReceivedHandler = (MemReadResponseReceivedHandler)GetTextResponse(TextLoggerCommandFlags.EERead).OnLoggerResponseReceivedHandler+value; 
			}
			remove
			{
				GetTextResponse(TextLoggerCommandFlags.EERead).OnLoggerResponseReceivedHandler = (MemReadResponseReceivedHandler)GetTextResponse(TextLoggerCommandFlags.EERead).OnLoggerResponseReceivedHandler-value;
			}
		}

		/// <summary>
		/// OnLoggerInformationResponseReceived
		/// </summary>
		public event LoggerInformationResponseReceivedHandler LoggerInformationResponseReceived
		{
			add
			{
				GetTextResponse(TextLoggerCommandFlags.LoggerInformation).OnLoggerResponseReceivedHandler = (LoggerInformationResponseReceivedHandler) GetTextResponse(TextLoggerCommandFlags.LoggerInformation).OnLoggerResponseReceivedHandler+value; 
			}
			remove
			{
				GetTextResponse(TextLoggerCommandFlags.LoggerInformation).OnLoggerResponseReceivedHandler = (LoggerInformationResponseReceivedHandler) GetTextResponse(TextLoggerCommandFlags.LoggerInformation).OnLoggerResponseReceivedHandler-value;
			}
		}

		/// <summary>
		/// OnLoggerRAMMemReadResponseReceived
		/// </summary>
		public event MemReadResponseReceivedHandler RAMMemReadResponseReceived
		{
			add
			{
				GetTextResponse(TextLoggerCommandFlags.RAMRead).OnLoggerResponseReceivedHandler = (MemReadResponseReceivedHandler) GetTextResponse(TextLoggerCommandFlags.RAMRead).OnLoggerResponseReceivedHandler+value; 
			}
			remove
			{
				GetTextResponse(TextLoggerCommandFlags.RAMRead).OnLoggerResponseReceivedHandler = (MemReadResponseReceivedHandler) GetTextResponse(TextLoggerCommandFlags.RAMRead).OnLoggerResponseReceivedHandler-value;
			}
		}

		/// <summary>
		/// OnCommissioningModeResponseReceived
		/// </summary>
		public event CommissioningModeResponseReceivedHandler CommissioningModeResponseReceived
		{
			add
			{
				GetTextResponse(TextLoggerCommandFlags.CommissioningMode).OnLoggerResponseReceivedHandler = (CommissioningModeResponseReceivedHandler) GetTextResponse(TextLoggerCommandFlags.CommissioningMode).OnLoggerResponseReceivedHandler+value; 
			}
			remove
			{
				GetTextResponse(TextLoggerCommandFlags.CommissioningMode).OnLoggerResponseReceivedHandler = (CommissioningModeResponseReceivedHandler) GetTextResponse(TextLoggerCommandFlags.CommissioningMode).OnLoggerResponseReceivedHandler-value;
			}
		}

		/// <summary>
		/// The last command is kept as bytes so GetNextTextLoggerResponse can resend it on a slave
		/// logger fault; an empty string means there is nothing to resend.
		/// </summary>
		string LastCommandSent
		{
			get
			{
				return ArrayToString(m_arLastCommandSent);
			}

			set
			{
				m_arLastCommandSent = StringToArray(value);
			}
		}


		/// <summary>
		/// Derived classes must also implement ITextLogger, because the response prefixes, error
		/// prefix and transmit prefix all come from it. Any failure here, including that check, is
		/// only shown in a modeless message box and the object is still created.
		/// </summary>
		public TextLogger(CommsType eCommsType) : base(eCommsType) 
		{
			try
			{
				if (!(this is ITextLogger)) throw new Exception("All text loggers must inherit from ITextLogger");

				// Each reply tag is the logger's response prefix plus a fixed suffix. With a
				// prefix of "!" the date/time reply would be matched on "!DT".
				LoggerResponse[] loggerResponses = new LoggerResponse[]
					{
						new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "LI", TextLoggerCommandFlags.LoggerInformation, "Logger Information", typeof(LoggerInformationResponseEventArgs)),
						new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "EER", TextLoggerCommandFlags.EERead, "EE Read Response", typeof(MemReadResponseEventArgs)),
						new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "RAMR", TextLoggerCommandFlags.RAMRead, "RAM Read Response", typeof(MemReadResponseEventArgs)),
						new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "DT", TextLoggerCommandFlags.LoggerDateTime, "Logger Date / Time", typeof(LoggerDateTimeResponseEventArgs)),
						new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "CM", TextLoggerCommandFlags.CommissioningMode, "Commissioning Mode", typeof(BooleanResponseEventArgs)),
						new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "SIGTST", TextLoggerCommandFlags.SignalTest, "Signal Test", typeof(SignalTestResponseEventArgs)),
						new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "SIGRES", TextLoggerCommandFlags.SignalTestResults, "Signal Test Results", typeof(SignalTestResultsResponseEventArgs)),
						new TextLoggerResponse((this as ITextLogger).LoggerResponsePrefix + "SLEEP", TextLoggerCommandFlags.Sleep, "Sleep", typeof(SleepResponseEventArgs)),
					};
				AddLoggerResponses(loggerResponses,false);

				switch (CommsType)
				{
					// Commands end with CR and replies are split on LF. A reply that never sends
					// LF is only ended by the port timeout.
					case CommsType.Serial:
						SerialPort.OutputConsoleText = true;
						SerialPort.BinaryData = false;
						SerialPort.DeviceHasDuplexResponse = false;

						SerialPort.OutgoingStringTerminator = string.Format("{0}",'\r');
						SerialPort.IncomingStringTerminator = string.Format("{0}",'\n');

						SerialPort.CharSetLookupTable = Valmebex.SerialComms.SerialPort.GSMCharSetLookupTable;
						SerialPort.DiagnosticsForm.CR2CRLF = true;

						break;
				}
			}
			catch (Exception ex)
			{
				DalleRex.CommonLib.ModelessMessageBox.Show(ex.Message);
					
			}
		}

		#region ILoggerComms Members

		bool ILoggerComms.SendLoggerWakeUp()
		{
			return SendLoggerWakeUpEx();
		}

		/// <summary>
		/// Two bare CRs end any half-sent line, then up to three "###" wake strings are sent until
		/// some reply comes back. If a reply is found, the rest of the input is flushed so later
		/// commands start on a clean buffer.
		/// </summary>
		protected virtual bool SendLoggerWakeUpEx()
		{
			//send handles and command to put logger into command/answering modes
			bool bReturn = false;

			Valmebex.SerialComms.TimeoutFlag objTimeoutFlag = new Valmebex.SerialComms.TimeoutFlag(SerialPort.TimeoutPeriod * 1000);
			try
			{
				// This makes sure that any data sent to the port without a response terminator is flushed from the buffer
				try
				{
					// A timeout on these CRs is ignored, since the unit may still be asleep.
					bReturn = SerialPort.SendChar('\r');
					bReturn = SerialPort.SendChar('\r');
				}
				catch(Valmebex.SerialComms.SCTimeoutException)
				{
				
				}

				byte[] arTest = null;
				int iTries=3;//3 tries to establish comms
				// Post-decrement lets the body run exactly 3 times (3, 2, 1).
				while (iTries-->0)
				{
					try
					{
						System.Threading.Thread.Sleep(100);

						string strCommand = String.Format("{0}{0}{0}{1}{2}",'#','\r','\n');
						bReturn = SerialPort.SendString(strCommand);

						System.Threading.Thread.Sleep(100);
						//find what response we get back
						if (bReturn)
						{
							// The reply length is the only test; any non-empty reply counts as
							// awake, whatever it holds.
							arTest = (this as ILoggerComms).GetNextResponse(null);
							if (arTest.Length > 0)
							{
								bReturn = true;
								SerialPort.FlushPort();					
								break;
							}
							else
							{
								bReturn = false;
							}
						}
					}
					catch (Valmebex.SerialComms.SCTimeoutException)
					{
						bReturn = false;
					}			
				}
			}
			catch (TextLoggerResponseException exp)
			{
				// A unit that answers the wake string with "command not supported" is awake, so
				// that error counts as success.
				if (exp.LoggerError == LoggerResponseError.CommandNotSupported)
				{
					bReturn = true;
				}
				else
				{
					throw(exp);
				}
			}
			return bReturn;
		}

		/// <summary>
		/// GetNextResponse
		/// </summary>
		/// <param name="objTimeoutFlag"></param>
		/// <returns></returns>
		byte[] ILoggerComms.GetNextResponse(Valmebex.SerialComms.TimeoutFlag objTimeoutFlag)
		{
			return GetNextTextLoggerResponse(objTimeoutFlag, true);
		}

		/// <summary>
		/// GetNextResponse
		/// </summary>
		/// <param name="objTimeoutFlag"></param>
		/// <param name="a_blnKnownResponseSize"></param>
		/// <returns></returns>
		byte[] ILoggerComms.GetNextResponse(ref Valmebex.SerialComms.TimeoutFlag objTimeoutFlag, bool a_blnKnownResponseSize)
		{
			// The caller's timeout flag is always replaced with a new one, so any flag passed in
			// is ignored.
			objTimeoutFlag = new Valmebex.SerialComms.TimeoutFlag(SerialPort.TimeoutPeriod * 1000);
			return GetNextTextLoggerResponse(objTimeoutFlag, a_blnKnownResponseSize);
		}

		/// <summary>
		/// RemoveSendCommand
		/// </summary>
		/// <param name="arResponse"></param>
		/// <returns></returns>
		bool ILoggerComms.RemoveSendCommand(ref byte[] arResponse)
		{
			//check arResponse and get rid of any non response text from the begining
			string strResponse = ArrayToString(arResponse);

			// Echoed command text and line noise before the first response prefix are dropped. If
			// no prefix is found, the buffer is left as it was and false is returned.
			int iFirstResponse = strResponse.IndexOf((this as ITextLogger).LoggerResponsePrefix);
			if (iFirstResponse>-1)
			{
				strResponse = strResponse.Remove(0,iFirstResponse);
				arResponse = StringToArray(strResponse);
				return true;
			}

			return false;
		}

		/// <summary>
		/// IsCommandResponse
		/// </summary>
		/// <param name="arResponse"></param>
		/// <returns></returns>
		bool ILoggerComms.IsCommandResponse(byte[] arResponse)
		{
			//returns true if the response received is a RecordModuleCommand response
			//or an error response
			byte[] arTestResponse = (byte[])arResponse.Clone();

			//ensure that the first byte is truncated
			if (arTestResponse.Length > 0)
				arTestResponse[0] &= 0x7F;

			// Only bit 7 of the first byte is cleared, so a prefix whose first character arrives
			// with its high bit set still matches.
			string strResponse = ArrayToString(arTestResponse);
			return strResponse.StartsWith((this as ITextLogger).LoggerResponsePrefix) || strResponse.StartsWith((this as ITextLogger).LoggerResponseErrorPrefix);
		}

		#endregion

		/// <summary>
		/// GetNextTextLoggerResponse
		/// </summary>
		/// <param name="objTimeoutFlag"></param>
		/// <returns></returns>
		private byte[] GetNextTextLoggerResponse(Valmebex.SerialComms.TimeoutFlag objTimeoutFlag, bool a_blnKnownResponseSize)
		{
			string strResponse = "";

			if (CommsType == CommsType.Serial)
			{
				// This loop rereads and resends while the reply carries the slave logger fault
				// code. It gives up with an exception once SlaveLoggerFaultRetries resends have
				// been used.
				int iRetries = SlaveLoggerFaultRetries;
				LoggerResponseError eResponseError = LoggerResponseError.OK;

				do
				{
					// Read the string
					if (a_blnKnownResponseSize)
					{
						strResponse = SerialPort.ReadString();
					}
					else
					{
						// With no known reply size the read uses the 800 argument, whose units
						// this code does not show.
						strResponse = SerialPort.ReadString(800,false);
					}

					System.Exception ex = null;
					eResponseError = (LoggerResponseError)CheckResponseForErrors(StringToArray(strResponse), out ex);

					// Resend the command if we have a slave logger fault
					if (eResponseError == LoggerResponseError.SlaveLoggerFault && LastCommandSent != "")
					{
						if (iRetries-->0)
						{
							System.Threading.Thread.Sleep(500);

							SerialPort.SendString(LastCommandSent);
							if (objTimeoutFlag != null)
							{
								objTimeoutFlag.Start(SerialPort.TimeoutPeriod * 1000);
							}
							// The response string is set to a non-empty value so the while
							// condition keeps looping after a resend.
							strResponse = (this as ITextLogger).LoggerTransmitPrefix;
						}
						else
						{
							throw new TextLoggerResponseException((this as ILogger).SiteDesc,eResponseError);
						}
					}
				}
				while (strResponse.Length>0 && eResponseError == LoggerResponseError.SlaveLoggerFault);

				// The stored command is cleared after every read, so a later fault cannot resend a
				// command that was already answered.
				LastCommandSent = "";
			}
			else
			{
				// Only serial links have a response stream to read here.
				throw new LoggerException("GetNextResponse is only available for a serial connection");
			}
			return StringToArray(strResponse);
		}

		/// <summary>
		/// CheckResponseForErrors
		/// </summary>
		/// <param name="strResp"></param>
		/// <returns></returns>
		public LoggerResponseError CheckResponseForErrors(string strResp, bool throwException)
		{
			System.Exception ex = null;
			LoggerResponseError eResponseError = (LoggerResponseError)CheckResponseForErrors(StringToArray(strResp), out ex);

			if (throwException && null != ex)
			{
				throw ex;
			}
			return eResponseError;
		}

		/// <summary>
		/// CheckResponseForErrors
		/// </summary>
		/// <param name="arResponse"></param>
		/// <returns></returns>
		protected override int CheckResponseForErrors(byte[] arResponse, out System.Exception ex)
		{
			ex = null;
			LoggerResponseError eResponseError = LoggerResponseError.OK;
			string strResponse = ArrayToString(arResponse);

			if (this is ITextLogger)
			{				
				string strResponseErrorPrefix = (this as ITextLogger).LoggerResponseErrorPrefix;

				// The error code is everything after the error prefix. For example, "<prefix>5"
				// gives error 5. Trailing text that does not parse as an integer leaves the result
				// OK with no exception.
				int iErrorPos = strResponse.IndexOf(strResponseErrorPrefix);
				if (iErrorPos != -1)
				{
					iErrorPos += strResponseErrorPrefix.Length;
					if (iErrorPos < strResponse.Length)
					{
						try
						{
							string strError = strResponse.Substring(iErrorPos);
							eResponseError = (LoggerResponseError)System.Convert.ToInt32(strError);	
							ex = new TextLoggerResponseException((this as ILogger).SiteDesc,eResponseError);
						}
						catch
						{
						}
					}
				}
			}
			return (int)eResponseError;
		}

		/// <summary>
		/// CreateResponseEventArgs
		/// </summary>
		/// <param name="arResponse"></param>
		/// <returns></returns>
		protected override LoggerResponseEventArgs CreateLoggerResponseEventArgs(string strSiteName, DalleRex.CommonLib.PhoneNumber a_objPhoneNumber, byte[] arResponse, DateTime dtReceived)
		{
			return new TextLoggerResponseEventArgs(strSiteName, a_objPhoneNumber, ArrayToString(arResponse), (this as ITextLogger).LoggerResponsePrefix, dtReceived);
		}

		/// <summary>
		/// EnglishDoubleParse, with an empty value not allowed.
		/// </summary>
		public static double EnglishDoubleParse(string strValue)
		{
			return EnglishDoubleParse(strValue, false);
		}

		/// <summary>
		/// EnglishDoubleParse
		/// </summary>
		/// <param name="strValue"></param>
		/// <returns></returns>
		public static double EnglishDoubleParse(string strValue, bool bAllowEmptyString)
		{
			// When allowed, an empty value reads as 0. Otherwise it is passed to double.Parse,
			// which throws.
			if (bAllowEmptyString && strValue=="") return 0;
			// The logger always sends "." as the decimal point, so it is swapped for the current
			// culture's separator before parsing.
			return double.Parse(strValue.Replace(".",System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
		}

		/// <summary>
		/// FromHexValue
		/// </summary>
		/// <param name="strHexValue"></param>
		/// <returns></returns>
		public static uint FromHexValue(string strHexValue)
		{
			// Digits are read right to left, each shifted 4 bits further. For example, "0x1A"
			// gives 0xA, then 0x1<<4, which is 26. A character that is not a hex digit gives
			// IndexOf -1, which Convert.ToUInt32 rejects with an exception. More than 8 digits
			// wrap, because a 32-bit shift uses only its low 5 bits.
			int baseN = 0;
			int iFromID = 0;

			strHexValue = strHexValue.ToUpper();
			if (strHexValue.StartsWith("0X")) iFromID = 2;

			uint iValue = 0;
			for (int a=strHexValue.Length-1;a>=iFromID;a--,baseN += 4)
				iValue |= Convert.ToUInt32("0123456789ABCDEF".IndexOf(strHexValue[a])) << baseN;

			return iValue;
		}

		/// <summary>
		/// GetLoggerCommandBuilder
		/// </summary>
		/// <returns></returns>
		private TextLoggerCommandBuilder GetLoggerCommandBuilder()
		{
			return m_objLoggerCommandBuilder as TextLoggerCommandBuilder;
		}

		protected override byte[] PrepareCommandForSending(byte[] arBuffer)
		{
			// Every outgoing command gets the transmit prefix. The sent bytes are therefore the
			// prefix followed by the builder's command text.
			return StringToArray((this as ITextLogger).LoggerTransmitPrefix+ArrayToString(arBuffer));
		}

		/// <summary>
		/// TestCommands
		/// </summary>
		protected override void TestCommands()
		{
			base.TestCommands ();

			GetLoggerDateTime();
			
			LoggerInformationResponseEventArgs objLIREA;
			GetLoggerInformation(out objLIREA);

			// The current commissioning mode is read first and written back afterwards, so this
			// self-test leaves the mode unchanged. The logger clock, however, is set to the PC's
			// local time.
			bool bCommissioningMode = GetCommissioningMode();
			SetLoggerDateTime(DateTime.Now);
			SetCommissioningMode(bCommissioningMode);
		}

		/// <summary>
		/// GetNumSecondsRequiredForSoftwareReset
		/// </summary>
		/// <returns></returns>
		protected virtual int GetNumSecondsRequiredForSoftwareReset()
		{
			// Derived loggers must override this, because ResetLogger calls it before sending the
			// reset.
			throw new LoggerException("This function should be overriden");
		}

		/// <summary>
		/// GetTextResponse
		/// </summary>
		/// <param name="eFlag"></param>
		/// <returns></returns>
		protected TextLoggerResponse GetTextResponse(TextLoggerCommandFlags eFlag)
		{
			// This returns null when the flag was never registered or the entry is not a
			// TextLoggerResponse.
			return m_objResponses[(LoggerCommandFlags)eFlag] as TextLoggerResponse;
		}

		/// <summary>
		/// Checks to see whether the connection type is a serial port
		/// </summary>
		public bool IsSerial
		{
			get 
			{
				bool bIsSerial = (CommsType == CommsType.Serial);
				return bIsSerial;
			}
		}

		/// <summary>
		/// SendCommand
		/// </summary>
		/// <param name="strCommand"></param>
		/// <param name="strDescription"></param>
		public virtual bool SendCommand(string strCommand, string strDescription)
		{
			return base.SendCommand(StringToArray(strCommand),strDescription);
		}

		/// <summary>
		/// SendCommand
		/// </summary>
		/// <param name="strCommand"></param>
		/// <param name="eCommandToWaitFor"></param>
		/// <returns></returns>
		public virtual bool SendCommand(string strCommand, TextLoggerCommandFlags eCommandToWaitFor)
		{
			return base.SendCommand(StringToArray(strCommand),"",(LoggerCommandFlags)eCommandToWaitFor);
		}

		/// <summary>
		/// SendCommand
		/// </summary>
		/// <param name="strCommand"></param>
		/// <param name="strDescription"></param>
		/// <param name="eCommandToWaitFor"></param>
		/// <returns></returns>
		public virtual bool SendCommand(string strCommand, string strDescription, TextLoggerCommandFlags eCommandToWaitFor)
		{
			return base.SendCommand(StringToArray(strCommand),strDescription,(LoggerCommandFlags)eCommandToWaitFor);
		}

		/// <summary>
		/// SendCommand
		/// </summary>
		/// <param name="strCommand"></param>
		/// <param name="strDescription"></param>
		/// <param name="eCommandToWaitFor"></param>
		/// <returns></returns>
		public virtual bool SendCommand(string strCommand, string strDescription, TextLoggerCommandFlags eCommandToWaitFor, bool a_blnKnownResponseSize)
		{
			return base.SendCommand(StringToArray(strCommand),strDescription,(LoggerCommandFlags)eCommandToWaitFor, a_blnKnownResponseSize);
		}

		/// <summary>
		/// SendCommand
		/// </summary>
		/// <param name="arCommand"></param>
		/// <param name="strDescription"></param>
		/// <returns></returns>
		public override bool SendCommand(byte[] arCommand, string strDescription)
		{
			return base.SendCommand(arCommand, strDescription);
		}

		/// <summary>
		/// SendCommand
		/// </summary>
		/// <param name="arCommand"></param>
		/// <param name="eCommandToWaitFor"></param>
		/// <returns></returns>
		public override bool SendCommand(byte[] arCommand, LoggerCommandFlags eCommandToWaitFor)
		{
			return base.SendCommand(arCommand, eCommandToWaitFor);
		}

		/// <summary>
		/// SendCommand
		/// </summary>
		/// <param name="arCommand"></param>
		/// <param name="strDescription"></param>
		/// <param name="eCommandToWaitFor"></param>
		/// <returns></returns>
		public override bool SendCommand(byte[] arCommand, string strDescription, LoggerCommandFlags eCommandToWaitFor)
		{
			return base.SendCommand(arCommand, strDescription, eCommandToWaitFor);
		}

		/// <summary>
		/// WaitForCommand
		/// </summary>
		/// <param name="eCommandFlag"></param>
		/// <returns></returns>
		public bool WaitForCommand(TextLoggerCommandFlags eCommandFlag)
		{
			return base.WaitForCommand((LoggerCommandFlags)eCommandFlag, true);
		}
		/// <summary>
		/// WaitForCommand
		/// </summary>
		/// <param name="eCommandFlag"></param>
		/// <param name="a_blnKnownResponseSize"></param>
		/// <returns></returns>
		public bool WaitForCommand(TextLoggerCommandFlags eCommandFlag, bool a_blnKnownResponseSize)
		{
			return base.WaitForCommand((LoggerCommandFlags)eCommandFlag, a_blnKnownResponseSize);
		}

		/// <summary>
		/// Connect
		/// </summary>
		/// <param name="iPortNo"></param>
		/// <returns></returns>
		public override bool Connect(System.Windows.Forms.IWin32Window owner, int iPortNo)
		{
			// Save the cursor
			System.Windows.Forms.Cursor curCursor = System.Windows.Forms.Cursor.Current;
			// The caller's cursor is restored in the finally block, whatever the outcome.
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			bool bConnected = base.Connect (owner, iPortNo);

			// Force this option because if we use java in a multi threaded
			// env then we inadvertantly call java recursively which causes grief
			bool bUseMultiThreadedEvents = UseMultiThreadingForResponseEvents;
			// Multi-threaded response events are turned off only while the logger is pinged, and
			// the old setting is restored in the finally block.
			UseMultiThreadingForResponseEvents = false;

			try
			{
				if (bConnected)
				{
					// Events are suppressed so the ping's LoggerInformation reply does not reach
					// subscribers.
					m_bSupressEvents = true;

					try
					{
						// "Ping" the logger to see if it is ok
						LoggerInformationResponseEventArgs objLIREA;
						// The link only counts as connected if the logger answers the information
						// query. Any exception from the query is treated as not connected.
						GetLoggerInformation(out objLIREA);
						if (objLIREA == null)
						{
							bConnected = false;
						}
					}
					catch
					{
						bConnected = false;
					}
					finally
					{
						m_bSupressEvents = false;
					}
				}
			}
			finally
			{
				// restore multi threaded setting
				UseMultiThreadingForResponseEvents = bUseMultiThreadedEvents;

				// Restore the cursor
				System.Windows.Forms.Cursor.Current = curCursor;
			}
			return bConnected;
		}

		/// <summary>
		/// Disconnect the logger
		/// </summary>
		public override void Disconnect()
		{
			// The cached information reply is cleared so a later connection cannot return the old
			// unit's details.
			base.Disconnect();
			(GetTextResponse(TextLoggerCommandFlags.LoggerInformation)).LastResponseEventArgs = null;
		}

		/// <summary>
		/// ReadMemory
		/// </summary>
		/// <param name="iAddress"></param>
		/// <param name="iDataLength"></param>
		/// <param name="iRAMPage"></param>
		protected virtual byte[] ReadMemory(uint iAddress, int iDataLength, int iRAMPage)
		{
			// A RAM page of 0 or more means RAM. A negative page means EE, in which case the
			// address is treated as a LoggerEEMemoryLocations value.
			string strDescription = string.Format("TX: Reading {0} memory{1}",iRAMPage>=0? "RAM":"EE",iRAMPage<0?string.Format(" ({0})",(this as ITextLogger).GetEEDesc((LoggerEEMemoryLocations)iAddress)):"");
			byte[] arData = null;

			if (SendCommand((iRAMPage>=0? GetLoggerCommandBuilder().QueryRAMMemoryCommand(iAddress,iDataLength, iRAMPage):GetLoggerCommandBuilder().QueryEEMemoryCommand((LoggerEEMemoryLocations)iAddress,iDataLength))
				,strDescription
				,iRAMPage>=0?TextLoggerCommandFlags.RAMRead:TextLoggerCommandFlags.EERead))
			{
				// This returns null if sending fails. The byte helpers below index into the
				// result, so they throw in that case.
				arData = (GetTextResponse(iRAMPage>=0?TextLoggerCommandFlags.RAMRead:TextLoggerCommandFlags.EERead).LastResponseEventArgs as MemReadResponseEventArgs).Buffer;
			}
			return arData;
		}

		/// <summary>
		/// WriteMemory
		/// </summary>
		/// <param name="iAddress"></param>
		/// <param name="iDataLength"></param>
		/// <param name="iRAMPage"></param>
		/// <param name="arData"></param>
		/// <returns></returns>
		protected virtual bool WriteMemory(uint iAddress, int iDataLength, int iRAMPage, byte[] arData)
		{
			string strDescription = string.Format("TX: Write to {0} memory{1}",iRAMPage>=0? "RAM":"EE",iRAMPage<0?string.Format(" ({0})",(this as ITextLogger).GetEEDesc((LoggerEEMemoryLocations)iAddress)):"");
			bool bOK = false;

			// Only -1 selects EE here, while ReadMemory treats any negative page as EE. Other
			// negative pages therefore go down the RAM path.
			if (iRAMPage == -1)
			{
				// The set command is answered with a read-back reply, so the written bytes are
				// checked by comparing hex text. A mismatch throws instead of returning false.
				if (SendCommand(GetLoggerCommandBuilder().SetEEMemoryCommand((LoggerEEMemoryLocations)iAddress,iDataLength, arData),strDescription,TextLoggerCommandFlags.EERead))
				{
					byte[] arDataBack = ((GetTextResponse(TextLoggerCommandFlags.EERead).LastResponseEventArgs as MemReadResponseEventArgs).Buffer);
					if (TextLoggerCommandBuilder.ArrayToHexString(arDataBack)!=TextLoggerCommandBuilder.ArrayToHexString(arData)) 
					{
						throw new LoggerEEReadWriteMismatchException((this as ILogger).SiteDesc);
					}
					else
					{
						bOK=true;
					}
				}
			}
			else
			{
				if (SendCommand(GetLoggerCommandBuilder().SetRAMMemoryCommand(iAddress,iDataLength, iRAMPage, arData),strDescription,TextLoggerCommandFlags.RAMRead))
				{
					byte[] arDataBack = ((GetTextResponse(TextLoggerCommandFlags.RAMRead).LastResponseEventArgs as MemReadResponseEventArgs).Buffer);
					if (TextLoggerCommandBuilder.ArrayToHexString(arDataBack)!=TextLoggerCommandBuilder.ArrayToHexString(arData)) 
					{
						throw new LoggerRAMReadWriteMismatchException((this as ILogger).SiteDesc);
					}
					else
					{
						bOK=true;
					}
				}
			}
			return bOK;
		}

		/// <summary>
		/// ReadEEString
		/// </summary>
		/// <param name="eAddress"></param>
		/// <param name="iMaxLength"></param>
		/// <returns></returns>
		protected string ReadEEString(LoggerEEMemoryLocations eAddress, int iMaxLength)
		{
			return ReadEEString(eAddress, iMaxLength, true);
		}


		/// <summary>
		/// ReadEEString
		/// </summary>
		/// <param name="eAddress"></param>
		/// <param name="iMaxLength"></param>
		/// <returns></returns>
		protected string ReadEEString(LoggerEEMemoryLocations eAddress, int iMaxLength, bool bCheckForPrintableChars)
		{
			byte[] arData = ReadMemory((uint)eAddress, iMaxLength, -1);
			string strDataString = "";
			foreach (byte b in arData)
			{
                // The string stops at the first control character, such as a NUL pad byte, when
                // that check is on.
                if (bCheckForPrintableChars && Char.IsControl((char)b))
                {
					break;
                }
				strDataString += (char)b; 
			}
			return strDataString;
		}

		/// <summary>
		/// ReadEEByte
		/// </summary>
		/// <param name="eAddress"></param>
		/// <returns></returns>
		protected byte ReadEEByte(LoggerEEMemoryLocations eAddress)
		{
			return ReadMemory((uint)eAddress,1,-1)[0];
		}

		/// <summary>
		/// ReadEEWord
		/// </summary>
		/// <param name="eAddress"></param>
		/// <returns></returns>
		protected ushort ReadEEWord(LoggerEEMemoryLocations eAddress)
		{
			// BitConverter uses the host byte order, which on Windows is little-endian, for both
			// reading and writing words.
			return System.BitConverter.ToUInt16(ReadMemory((uint)eAddress,2,-1),0);
		}

		/// <summary>
		/// ReadEEDWord
		/// </summary>
		/// <param name="eAddress"></param>
		/// <returns></returns>
		protected uint ReadEEDWord(LoggerEEMemoryLocations eAddress)
		{
			return System.BitConverter.ToUInt32(ReadMemory((uint)eAddress,4,-1),0);
		}

		/// <summary>
		/// WriteEEString
		/// </summary>
		/// <param name="eAddress"></param>
		/// <param name="iMaxLength"></param>
		/// <param name="strValue"></param>
		/// <returns></returns>
		protected bool WriteEEString(LoggerEEMemoryLocations eAddress, int iMaxLength, string strValue)
		{
			//max string length
			if (strValue.Length > iMaxLength) strValue = strValue.Substring(0,iMaxLength);

			// The buffer is always iMaxLength bytes, so a shorter string is padded with zero bytes
			// from the new array. The string is cut to iMaxLength characters first.
			byte[] arData = new byte[iMaxLength];
			byte[] arASCIIData = StringToArray(strValue);

			for (int c = 0; c<arData.Length; c++)
				arData[0] = 0;
			Array.Copy(arASCIIData,0,arData,0,arASCIIData.Length);
	
			return WriteMemory((uint)eAddress, arData.Length, -1, arData);
		}

		/// <summary>
		/// WriteEEByte
		/// </summary>
		/// <param name="eAddress"></param>
		/// <param name="bValue"></param>
		/// <returns></returns>
		protected bool WriteEEByte(LoggerEEMemoryLocations eAddress, byte bValue)
		{
			return WriteMemory((uint)eAddress, 1, -1, new byte[]{bValue});
		}

		/// <summary>
		/// WriteEEWord
		/// </summary>
		/// <param name="eAddress"></param>
		/// <param name="iValue"></param>
		/// <returns></returns>
		protected bool WriteEEWord(LoggerEEMemoryLocations eAddress, ushort iValue)
		{
			return WriteMemory((uint)eAddress, 2, -1, System.BitConverter.GetBytes(iValue));
		}

		/// <summary>
		/// WriteEEDWord
		/// </summary>
		/// <param name="eAddress"></param>
		/// <param name="iValue"></param>
		/// <returns></returns>
		protected bool WriteEEDWord(LoggerEEMemoryLocations eAddress, uint iValue)
		{
			return WriteMemory((uint)eAddress, 4, -1, System.BitConverter.GetBytes(iValue));
		}

		/// <summary>
		/// RequestSignalTestResults
		/// </summary>
		/// <returns></returns>
		public virtual int RequestSignalTestResults()
		{
			SignalTestResultsResponseEventArgs objSignalTestResults;
			int iRegisteredAverage = 0;
			
			if (SendCommand(GetLoggerCommandBuilder().GetQuerySignalTestResultsCommand(),"TX: Signal test results",TextLoggerCommandFlags.SignalTestResults))
			{
				// This returns 0 when the reply has no results arguments. If the send fails, it
				// throws instead.
				objSignalTestResults = m_objResponses[(LoggerCommandFlags)TextLoggerCommandFlags.SignalTestResults].LastResponseEventArgs as SignalTestResultsResponseEventArgs;
				if (objSignalTestResults != null)
				{
					iRegisteredAverage = objSignalTestResults.RegisteredAverage;
				}
			}
			else
			{
				throw new TextLoggerResponseException(((System.Resources.ResourceManager)Logger.ResourceManager).GetString("srFailedToSend"));
			}
			return iRegisteredAverage;
		}

		/// <summary>
		/// SignalTest
		/// </summary>
		/// <param name="tsInitialDelay"></param>
		/// <param name="tsSampleInterval"></param>
		/// <param name="iMaxSamples"></param>
		/// <param name="tsTotalTimeForTest"></param>
		/// <returns></returns>
		public virtual bool SignalTest(ref TimeSpan tsInitialDelay, ref TimeSpan tsSampleInterval, ref int iMaxSamples, ref TimeSpan tsTotalTimeForTest)
		{
			bool bFinalSuccess = false;

			string strSendCommand = GetLoggerCommandBuilder().GetSignalTestCommand(tsInitialDelay, tsSampleInterval, iMaxSamples);
			
			if (SendCommand(strSendCommand, TextLoggerCommandFlags.SignalTest))
			{
				bFinalSuccess = true;

				SignalTestResponseEventArgs objResponse = m_objResponses[(LoggerCommandFlags)TextLoggerCommandFlags.SignalTest].LastResponseEventArgs as SignalTestResponseEventArgs;
				if (objResponse != null)
				{
					if (objResponse != null)
					{
						tsInitialDelay=objResponse.InitialDelay;
						tsSampleInterval=objResponse.SampleInterval;
						iMaxSamples=objResponse.MaxSamples;

						// Calculate the timeout for the next response
						int iTotalTestTime = Convert.ToInt32(tsInitialDelay.TotalSeconds+tsSampleInterval.TotalSeconds*iMaxSamples)+1;
						tsTotalTimeForTest = new TimeSpan(0,0,iTotalTestTime);
					}
					// Set success code to the ok transmission of the command
					bFinalSuccess = true;
				}

				return bFinalSuccess;
			}
			return false;
		}

		/// <summary>
		/// GetLoggerDateTime
		/// </summary>
		/// <returns></returns>
		public virtual DateTime GetLoggerDateTime()
		{
			DateTime dtDateTime = new DateTime();
			
			// If there is no reply, this returns default(DateTime), the year 1 value, not an
			// error.
			if (SendCommand(GetLoggerCommandBuilder().QueryLoggerDateTimeCommand(),TextLoggerCommandFlags.LoggerDateTime))
			{
				if (CommandReceived((LoggerCommandFlags)TextLoggerCommandFlags.LoggerDateTime))
				{
					LoggerDateTimeResponseEventArgs objResponse = m_objResponses[(LoggerCommandFlags)TextLoggerCommandFlags.LoggerDateTime].LastResponseEventArgs as LoggerDateTimeResponseEventArgs;
					dtDateTime = objResponse.LoggerDateTime;
				}
			}

			return dtDateTime;
		}

		/// <summary>
		/// SetLoggerDateTime
		/// </summary>
		/// <param name="a_dtLoggerDateTime"></param>
		/// <returns></returns>
		public virtual bool SetLoggerDateTime(DateTime a_dtLoggerDateTime)
		{
			return SendCommand(GetLoggerCommandBuilder().SetDateCommand(a_dtLoggerDateTime), "TX: Setting logger date & time", TextLoggerCommandFlags.LoggerDateTime);
		}

		/// <summary>
		/// ReadEEMemory
		/// </summary>
		/// <param name="eAddress"></param>
		/// <param name="iDataLength"></param>
		/// <returns></returns>
		public virtual byte[] ReadEEMemory(LoggerEEMemoryLocations eAddress, int iDataLength)
		{
			return ReadMemory((uint)eAddress, iDataLength, -1);
		}

		/// <summary>
		/// WriteEEMemory
		/// </summary>
		/// <param name="eAddress"></param>
		/// <param name="bDataLength"></param>
		/// <param name="arData"></param>
		/// <returns></returns>
		public virtual bool WriteEEMemory(LoggerEEMemoryLocations eAddress, int iDataLength, byte[] arData)
		{
			return WriteMemory((uint)eAddress, iDataLength, -1, arData);
		}

		/// <summary>
		/// GetLoggerInformation
		/// </summary>
		/// <param name="objLoggerInformationResponseEventArgs"></param>
		public virtual void GetLoggerInformation(out LoggerInformationResponseEventArgs objLoggerInformationResponseEventArgs)
		{
			// The reply is cloned so the caller's copy is not changed by later replies to the same
			// flag. By SMS the command is only sent and the reply comes later through the event.
			if (SendCommand(GetLoggerCommandBuilder().QueryLoggerInformationCommand(),TextLoggerCommandFlags.LoggerInformation) && IsSerial)
				objLoggerInformationResponseEventArgs = (GetTextResponse(TextLoggerCommandFlags.LoggerInformation).LastResponseEventArgs.Clone()) as LoggerInformationResponseEventArgs;
			else
				objLoggerInformationResponseEventArgs = null;
		}

		/// <summary>
		/// ReadRAMMemory
		/// </summary>
		/// <param name="bAddress"></param>
		/// <param name="iDataLength"></param>
		/// <param name="iRAMPage"></param>
		/// <returns></returns>
		public virtual byte[] ReadRAMMemory(uint iAddress, int iDataLength, int iRAMPage)
		{
			return ReadMemory(iAddress, iDataLength, iRAMPage);
		}

		/// <summary>
		/// WriteRAMMemory
		/// </summary>
		/// <param name="iAddress"></param>
		/// <param name="bDataLength"></param>
		/// <param name="arData"></param>
		/// <param name="iRAMPage"></param>
		/// <returns></returns>
		public virtual bool WriteRAMMemory(uint iAddress, int iDataLength, byte[] arData, int iRAMPage)
		{
			return WriteMemory(iAddress, iDataLength, iRAMPage, arData);
		}

		/// <summary>
		/// GetCommissioningMode
		/// </summary>
		/// <returns></returns>
		public virtual bool GetCommissioningMode()
		{
			bool bActive = false;
			if (SendCommand(GetLoggerCommandBuilder().QueryCommissioningModeCommand(), TextLoggerCommandFlags.CommissioningMode))
			{
				bActive = (GetTextResponse(TextLoggerCommandFlags.CommissioningMode).LastResponseEventArgs as BooleanResponseEventArgs).Value;
			}
			return bActive;
		}

		/// <summary>
		/// SetCommissioningMode
		/// </summary>
		/// <param name="bActive"></param>
		/// <returns></returns>
		public virtual bool SetCommissioningMode(bool bActive)
		{
			// This starts as the opposite of the request, so the method returns false unless a
			// reply confirms the requested mode.
			bool bResult = !bActive;
        
			if (!IsSerial)
			{
				// Over non-serial links the command is sent once and success is assumed.
				SendCommand(GetLoggerCommandBuilder().SetCommissioningModeCommand(bActive),"TX: Setting commissioning mode", TextLoggerCommandFlags.CommissioningMode);
				return true;
			}

			// This has been added because this command is crucial. We keep try until we are successful
			// Set a timeout flag in case of difficulty communicating to the logger
			Valmebex.SerialComms.TimeoutFlag objTimeoutFlag = new Valmebex.SerialComms.TimeoutFlag(20000);
			
			// Sending is retried, with all exceptions ignored, for up to 20 seconds. After that
			// the logger is reported as not responding.
			while (!objTimeoutFlag.TimeoutReached)
			{
				try
				{
					if (SendCommand(GetLoggerCommandBuilder().SetCommissioningModeCommand(bActive),"TX: Setting commissioning mode", TextLoggerCommandFlags.CommissioningMode))
					{
						bResult = (GetTextResponse(TextLoggerCommandFlags.CommissioningMode).LastResponseEventArgs as BooleanResponseEventArgs).Value;
						break;
					}
				}
				catch
				{
				}
			}
			if (objTimeoutFlag.TimeoutReached)
			{
				throw new LoggerNotRespondingException((this as ILogger).SiteDesc);
			}

			return bResult==bActive;
		}

		/// <summary>
		/// If we are resetting the logger then disconnect etc since the logger can't acknowledge to you
		/// </summary>
		public virtual void ResetLogger(out int iNumSecondsRequiredForSoftwareReset)
		{
			iNumSecondsRequiredForSoftwareReset = GetNumSecondsRequiredForSoftwareReset();

			// Flag 0 means no reply is awaited, because the unit resets instead of answering.
			SendCommand(GetLoggerCommandBuilder().ResetCommand(),"TX: Resetting logger",(TextLoggerCommandFlags)0);

			if (CommsType == CommsType.Serial)
			{
				SerialPort.FlushPort();
			}

			// The last-activity time is moved back by the inactivity timeout, so the next command
			// treats the unit as asleep and wakes it again.
			m_dtLastCommsActivity = DateTime.Now-HardwareInactivityTimeout;
		}
	}
}
