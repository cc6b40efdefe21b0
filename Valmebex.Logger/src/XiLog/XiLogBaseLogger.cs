/*
 * Base class for the XiLog logger family on top of InternetSMSLogger. The constructor registers a
 * table of expected replies that is later looked up by command flag. The query and set methods
 * send command text from the XiLogBaseLoggerCommandBuilder and read the parsed value back from
 * that flag's table entry, and the public events keep their handlers on the same entries. Incoming
 * data is recognised by a regular expression joining the "!" reply pattern with the 10-bit and
 * 11-bit report patterns. DecodeData unpacks a packed message buffer into 96 scaled values, and
 * the virtual channel-count methods return 0 unless overridden.
 */
namespace Valmebex.Logger.XiLog
{
	using System;
	using Valmebex.Logger.SMS;
	using Valmebex.Logger.SMS.Internet;
	using Valmebex.Logger.Text;
	using Valmebex.Utilities;
	using DalleRex.CommonData;

	public class XiLogBaseLogger : InternetSMSLogger
	{
		public static ResourceManagerEx XiLogBaseResourceManager = new ResourceManagerEx("Valmebex.Logger.Language");

		#region Public Properties

		public int NumDigitalChannels
		{
			get 
			{
				return this.GetDigitalChannelCount();
			}
		}

		public int NumAnalogueChannels
		{
			get 
			{
				return this.GetAnalogueChannelCount();
			}
		}

		public int NumBoards
		{
			get
			{
				// The larger of the two channel counts, floored at 0. With the base methods
				// returning 0 this gives 0, and a subclass with 8 analogue and 2 digital channels
				// reports 8.
				return Math.Max(Math.Max(NumDigitalChannels, NumAnalogueChannels), 0);
			}
		}

		#endregion

		#region Text protocol of the XiLog family (ITextLogger of the loggers built on this class)

		public string GetEEDesc(LoggerEEMemoryLocations eEEMemoryLocation)
		{
			return eEEMemoryLocation.ToString();
		}

		/// <summary>
		/// Replies are matched as the response prefix plus a keyword, e.g. "!NAME" or "!QRS", and
		/// "!ERR" is the error prefix.
		/// </summary>
		public string LoggerTransmitPrefix { get { return "#"; } }
		public string LoggerResponsePrefix { get { return "!"; } }
		public string LoggerResponseErrorPrefix { get { return "!ERR"; } }

		#endregion

		#region Constructor

		public XiLogBaseLogger(CommsType eCommsType) : this(eCommsType, true)
		{}

		public XiLogBaseLogger(CommsType eCommsType, bool a_blnConnectServer) : base(eCommsType, a_blnConnectServer)
		{
			// Each text entry pairs the reply prefix and keyword with a command flag cast into the
			// base flag type, plus the event-args type its value is parsed into. The two binary
			// entries do the same for 10-bit and 11-bit report messages. The flags are the keys
			// that the query methods and event accessors later use to reach an entry.
			LoggerResponse[] aobjResponses = new LoggerResponse[]{
				new TextLoggerResponse(((ITextLogger)this).LoggerResponsePrefix + "ECHO", (TextLoggerCommandFlags)XiLogBaseCommandFlags.ModemEchoResponses, "Modem Echo Responses", typeof(BooleanResponseEventArgs)),
				new TextLoggerResponse(((ITextLogger)this).LoggerResponsePrefix + "NAME", TextLoggerCommandFlags.InheritedCommandsStart, "Name", typeof(StringResponseEventArgs)),
				new TextLoggerResponse(((ITextLogger)this).LoggerResponsePrefix + "MRT", (TextLoggerCommandFlags)XiLogBaseCommandFlags.MessageReceiveTime, "Message Receive Time", typeof(MessageReceiveTimeResponseEventArgs)),
				new TextLoggerResponse(((ITextLogger)this).LoggerResponsePrefix + "NOTES", (TextLoggerCommandFlags)XiLogBaseCommandFlags.Notes, "Process Notes", typeof(StringResponseEventArgs)),
				new TextLoggerResponse(((ITextLogger)this).LoggerResponsePrefix + "QRS", (TextLoggerCommandFlags)XiLogBaseCommandFlags.RAMSize, "RAM Size", typeof(IntegerResponseEventArgs)),
				new TextLoggerResponse(((ITextLogger)this).LoggerResponsePrefix + "CRQ", (TextLoggerCommandFlags)XiLogBaseCommandFlags.CreditRequest, "Credit Request", typeof(StringResponseEventArgs)),
				new BinaryReportResponse(BinaryReportResponse.MessageTypeEnum._10BitreportMessage, (SMSLogger.SMSLoggerCommandFlags)XiLogBaseCommandFlags._10BitReportMessage, "10 bit report message", typeof(_10BitReportMessageResponseEventArgs)),
				new BinaryReportResponse(BinaryReportResponse.MessageTypeEnum._11BitreportMessage, (SMSLogger.SMSLoggerCommandFlags)XiLogBaseCommandFlags._11BitReportMessage, "11 bit report message", typeof(_11BitReportMessageResponseEventArgs)),
			};
			this.AddLoggerResponses(aobjResponses, false);
		}

		#endregion

		#region Derived Overrides

		protected override bool IsBinaryMessage(byte[] arMessage)
		{
			// A message counts as binary when either report check accepts it.
			return	BinaryReportResponse.Is10BitReportMessage(arMessage) ||
					BinaryReportResponse.Is11BitReportMessage(arMessage);
		}

		protected override string GetReglularExpressionFromLogger()
		{
			// The prefix pattern is a format string whose {0} is filled with "!". The result joins
			// it with the 11-bit and 10-bit report patterns as alternatives, so any one of the
			// three matches.
			string strPrefixExpression = string.Format(BinaryReportResponse.GetPrefixExpression(), ((ITextLogger)this).LoggerResponsePrefix);
			return string.Format(
				"{0}|{1}|{2}",
				strPrefixExpression,
				BinaryReportResponse.GetWmr11bitExpression(),
				BinaryReportResponse.GetWmr10bitExpression());
		}

		#endregion

		#region Constants

		public const uint RAM_PAGE_SIZE = 0x4000;//16384;

		#endregion

		#region Variables

		/// <summary>
		/// Each member is a single bit so flags combine. The values are cast into
		/// TextLoggerCommandFlags, LoggerCommandFlags and SMSLoggerCommandFlags to key the shared
		/// response table, and InheritedCommandsStart is the bit just above CreditRequest.
		/// </summary>
		[Flags]
		public enum XiLogBaseCommandFlags: ulong
		{
			Name					= 0x0100,
			Notes					= 0x0200,
			ModemEchoResponses		= 0x0400,
			MessageReceiveTime		= 0x0800,
			RAMSize					= 0x1000,
			_10BitReportMessage		= 0x2000,
			_11BitReportMessage		= 0x4000,
			CreditRequest			= 0x8000,
			InheritedCommandsStart	= 0x10000
		}

		#endregion

		#region Public Events

		/// <summary>
		/// Handlers are not stored on this object: add and remove combine them into, or take them
		/// out of, the delegate held on the ModemEchoResponses entry. Removing a handler that was
		/// never added leaves the list unchanged.
		/// </summary>
		public event ModemEchoResponseReceivedHandler ModemEchoResponsesReceived
		{
			add
			{
				TextLoggerResponse objResponse = this.GetXiLogBaseResponse(XiLogBaseCommandFlags.ModemEchoResponses);
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Combine(objResponse.OnLoggerResponseReceivedHandler, value);
			}
			remove
			{
				TextLoggerResponse objResponse = this.GetXiLogBaseResponse(XiLogBaseCommandFlags.ModemEchoResponses);
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Remove(objResponse.OnLoggerResponseReceivedHandler, value);
			}
		}

		public event MessageReceiveTimeResponseReceivedHandler MessageReceiveTimeResponseReceived
		{
			add
			{
				TextLoggerResponse objResponse = this.GetXiLogBaseResponse(XiLogBaseCommandFlags.MessageReceiveTime);
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Combine(objResponse.OnLoggerResponseReceivedHandler, value);
			}
			remove
			{
				TextLoggerResponse objResponse = this.GetXiLogBaseResponse(XiLogBaseCommandFlags.MessageReceiveTime);
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Remove(objResponse.OnLoggerResponseReceivedHandler, value);
			}
		}

		public event NameResponseReceivedHandler NameResponseReceived
		{
			add
			{
				TextLoggerResponse objResponse = this.GetXiLogBaseResponse(XiLogBaseCommandFlags.Name);
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Combine(objResponse.OnLoggerResponseReceivedHandler, value);
			}
			remove
			{
				TextLoggerResponse objResponse = this.GetXiLogBaseResponse(XiLogBaseCommandFlags.Name);
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Remove(objResponse.OnLoggerResponseReceivedHandler, value);
			}
		}

		public event NotesResponseReceivedHandler NotesResponseReceived
		{
			add
			{
				TextLoggerResponse objResponse = this.GetXiLogBaseResponse(XiLogBaseCommandFlags.Notes);
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Combine(objResponse.OnLoggerResponseReceivedHandler, value);
			}
			remove
			{
				TextLoggerResponse objResponse = this.GetXiLogBaseResponse(XiLogBaseCommandFlags.Notes);
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Remove(objResponse.OnLoggerResponseReceivedHandler, value);
			}
		}
		public event RAMSizeResponseReceivedHandler RAMSizeResponseReceived
		{
			add
			{
				TextLoggerResponse objResponse = this.GetXiLogBaseResponse(XiLogBaseCommandFlags.RAMSize);
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Combine(objResponse.OnLoggerResponseReceivedHandler, value);
			}
			remove
			{
				TextLoggerResponse objResponse = this.GetXiLogBaseResponse(XiLogBaseCommandFlags.RAMSize);
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Remove(objResponse.OnLoggerResponseReceivedHandler, value);
			}
		}

		public event _10BitReportMessageResponseReceivedHandler _10BitReportMessageResponseReceived
		{
			add
			{
				// The report entries are read straight from the table as LoggerResponse rather
				// than through GetXiLogBaseResponse, which would cast them to TextLoggerResponse.
				LoggerResponse objResponse = m_objResponses[(LoggerCommandFlags)XiLogBaseCommandFlags._10BitReportMessage];
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Combine(objResponse.OnLoggerResponseReceivedHandler, value);
			}
			remove
			{
				LoggerResponse objResponse = m_objResponses[(LoggerCommandFlags)XiLogBaseCommandFlags._10BitReportMessage];
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Remove(objResponse.OnLoggerResponseReceivedHandler, value);
			}
		}

		public event _11BitReportMessageResponseReceivedHandler _11BitReportMessageResponseReceived
		{
			add
			{
				LoggerResponse objResponse = m_objResponses[(LoggerCommandFlags)XiLogBaseCommandFlags._11BitReportMessage];
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Combine(objResponse.OnLoggerResponseReceivedHandler, value);
			}
			remove
			{
				LoggerResponse objResponse = m_objResponses[(LoggerCommandFlags)XiLogBaseCommandFlags._11BitReportMessage];
				objResponse.OnLoggerResponseReceivedHandler = Delegate.Remove(objResponse.OnLoggerResponseReceivedHandler, value);
			}
		}

		#endregion

		#region Protected Methods
		private XiLogBaseLoggerCommandBuilder GetLoggerCommandBuilder()
		{
			// The "as" cast gives null when the base's builder is another type, and every command
			// method here would then throw a NullReferenceException on the builder call.
			return m_objLoggerCommandBuilder as XiLogBaseLoggerCommandBuilder;
		}

		protected bool WaitForCommand(XiLogBaseCommandFlags eCommandFlag)
		{
			// Known response size defaults to true.
			return this.WaitForCommand((LoggerCommandFlags)eCommandFlag, true);
		}

		protected bool WaitForCommand(XiLogBaseCommandFlags eCommandFlag, bool a_blnKnownResponseSize)
		{
			return this.WaitForCommand((LoggerCommandFlags)eCommandFlag, a_blnKnownResponseSize);
		}

		protected bool SendCommand(string strCommand, string strDescription, XiLogBaseCommandFlags eCommandToWaitFor)
		{
			return this.SendCommand(strCommand, strDescription, (TextLoggerCommandFlags)eCommandToWaitFor);
		}

		protected bool SendCommand(string strCommand, XiLogBaseCommandFlags eCommandToWaitFor)
		{
			return this.SendCommand(strCommand, (TextLoggerCommandFlags)eCommandToWaitFor);
		}

		protected bool SendCommand(string strCommand, string strDescription, XiLogBaseCommandFlags eCommandToWaitFor, bool a_blnKnownResponseSize)
		{
			return this.SendCommand(strCommand, strDescription, (TextLoggerCommandFlags)eCommandToWaitFor, a_blnKnownResponseSize);
		}

		#endregion

		#region Derived Methods
		protected virtual int GetAnalogueChannelCount()
		{
			return 0;
		}

		protected virtual int GetDigitalChannelCount()
		{
			return 0;
		}

		protected override void TestCommands()
		{
			base.TestCommands ();
			// Current settings are read first and written back unchanged afterwards, so the set
			// commands are exercised without altering the logger; the reads must come before the
			// writes. A failed time query gives TimeSpan.MaxValue and false, and those are what
			// get written back. SetLoggerName throws if the name read back fails
			// Logger.IsValidSiteName.
			bool bResponseEchoOn = this.GetEchoModemResponses();
			string strName = this.GetLoggerName ();
			TimeSpan tsReceiveTime;
			bool bEnabled;
			this.GetMessageReceiveTime (out tsReceiveTime, out bEnabled);
			this.GetRAMSize();
			this.SetEchoModemResponses (bResponseEchoOn);
			this.SetLoggerName (strName);
			this.SetMessageReceiveTime (tsReceiveTime, bEnabled);
		}
		
		protected override int GetNumSecondsRequiredForSoftwareReset () 
		{
			int intNumSecondsToWait = 0;
			
			// RAM size in 16384-byte pages picks the wait: 131072 bytes is 8 pages and 15 s, and
			// 524288 bytes is 32 pages and 23 s. Integer division drops any remainder, and any
			// other page count, including 0 when the RAM query fails, waits 0 s.
			switch (this.GetRAMSize () / RAM_PAGE_SIZE) {
				case 8:
					intNumSecondsToWait = 15;
					break;
				case 16:
					intNumSecondsToWait = 19;
					break;
				case 32:
					intNumSecondsToWait = 23;
					break;
				case 64:
					intNumSecondsToWait = 27;
					break;
			}
			return intNumSecondsToWait;
		}

		/// <summary>Sends the command and waits (over the cable) for the reply of the kind; that reply, or null when remote or unanswered.</summary>
		protected T Ask<T>(string strCommand, LoggerCommandFlags eFlag) where T : LoggerResponseEventArgs
		{
			// The command is sent whatever the comms type, because IsSerial is checked only after
			// a successful send; a non-serial logger still receives the command.
			if (this.SendCommand(strCommand, "", (TextLoggerCommandFlags)eFlag) && this.IsSerial)
				return m_objResponses[eFlag].LastResponseEventArgs as T;
			return null;
		}

		/// <summary>An event's handlers are kept on the reply's entry, which raises them when a reply of the kind comes in.</summary>
		protected void AddResponseHandler(LoggerCommandFlags eFlag, Delegate objHandler)
		{
			LoggerResponse objResponse = m_objResponses[eFlag];
			objResponse.OnLoggerResponseReceivedHandler = Delegate.Combine(objResponse.OnLoggerResponseReceivedHandler, objHandler);
		}

		protected void RemoveResponseHandler(LoggerCommandFlags eFlag, Delegate objHandler)
		{
			LoggerResponse objResponse = m_objResponses[eFlag];
			objResponse.OnLoggerResponseReceivedHandler = Delegate.Remove(objResponse.OnLoggerResponseReceivedHandler, objHandler);
		}

		protected TextLoggerResponse GetXiLogBaseResponse(XiLogBaseCommandFlags eFlag)
		{
			// The "as" cast returns null for an entry that is not a TextLoggerResponse.
			return m_objResponses[(LoggerCommandFlags)eFlag] as TextLoggerResponse;
		}

		#endregion

		#region XiLinkBase Command Methods

		//---------------------------------------------------------------

		public virtual bool GetEchoModemResponses()
		{
			bool bEchoOn = false;
			// Returns false when the query fails; otherwise the value is the Boolean parsed from
			// the last echo reply.
			if (this.SendCommand(this.GetLoggerCommandBuilder().QueryModemEchoResponsesCommand(), (TextLoggerCommandFlags)XiLogBaseCommandFlags.ModemEchoResponses))
			{
				bEchoOn = ((BooleanResponseEventArgs)this.GetXiLogBaseResponse(XiLogBaseCommandFlags.ModemEchoResponses).LastResponseEventArgs).Value;
			}
			return bEchoOn;
		}

		public virtual void SetEchoModemResponses(bool bActive)
		{
			this.SendCommand(this.GetLoggerCommandBuilder().SetModemEchoResponsesCommand(bActive), "TX: Setting modem echo response", (TextLoggerCommandFlags)XiLogBaseCommandFlags.ModemEchoResponses);
		}

		//---------------------------------------------------------------
		// Name
		//---------------------------------------------------------------

		public virtual string GetLoggerName()
		{
			string strName = "";
			// The name is only read over a serial link; otherwise, or on failure, the empty string
			// is returned.
			if (this.SendCommand(this.GetLoggerCommandBuilder().QueryNameCommand(), XiLogBaseCommandFlags.Name) && this.IsSerial)
			{
				strName = ((StringResponseEventArgs)this.GetXiLogBaseResponse(XiLogBaseCommandFlags.Name).LastResponseEventArgs).Value;

			}
			return strName;
		}

		public virtual void SetLoggerName(string strLoggerName)
		{
			// An invalid name throws before anything is sent, with the localised srErrSiteName
			// text followed by the name.
			if (!Logger.IsValidSiteName(strLoggerName))
			{ 
				throw new Exception (XiLogBaseResourceManager.GetString("srErrSiteName") + strLoggerName);
			}
			this.SendCommand(this.GetLoggerCommandBuilder().SetNameCommand(strLoggerName), "TX: Setting logger name", XiLogBaseCommandFlags.Name);
		}

		//---------------------------------------------------------------
		// Message Receive Time
		//---------------------------------------------------------------
		public virtual void GetMessageReceiveTime(out TimeSpan tsReceiveTime, out bool bEnabled)
		{
			// On failure, TimeSpan.MaxValue with enabled set to false marks that no reading was
			// made.
			if (this.SendCommand(this.GetLoggerCommandBuilder().QueryMessageReceiveTimeCommand(), (TextLoggerCommandFlags)XiLogBaseCommandFlags.MessageReceiveTime))
			{
				MessageReceiveTimeResponseEventArgs objEventArgs = this.GetXiLogBaseResponse(XiLogBaseCommandFlags.MessageReceiveTime).LastResponseEventArgs as MessageReceiveTimeResponseEventArgs;
				tsReceiveTime	= objEventArgs.ReceiveTime;
				bEnabled		= objEventArgs.Enabled;
			}
			else
			{
				tsReceiveTime = TimeSpan.MaxValue;
				bEnabled = false;
			}
		}
		
		public virtual bool SetMessageReceiveTime(TimeSpan tsReceiveTime, bool bEnabled)
		{
			return this.SendCommand(this.GetLoggerCommandBuilder().SetMessageReceiveTimeCommand(tsReceiveTime, bEnabled), "TX: Setting message receive time", (TextLoggerCommandFlags)XiLogBaseCommandFlags.MessageReceiveTime);
		}

		//---------------------------------------------------------------
		// RAM Size
		//---------------------------------------------------------------
		public virtual uint GetRAMSize()
		{
			uint uiRamSize = 0;
			if (this.SendCommand(this.GetLoggerCommandBuilder().QueryRAMSizeCommand(), XiLogBaseCommandFlags.RAMSize))
			{
				// The reply's integer value is cast to uint. 0 is returned when the query fails,
				// which the reset-time lookup maps to 0 s.
				uiRamSize = (uint)((IntegerResponseEventArgs)this.GetXiLogBaseResponse(XiLogBaseCommandFlags.RAMSize).LastResponseEventArgs).Value;
			}
			return uiRamSize;
		}

		//---------------------------------------------------------------
		// Notes
		//---------------------------------------------------------------
		public string GetLoggerNotes()
		{
			string strNotes = "";
			// As with the name, notes are only read back over a serial link and default to the
			// empty string.
			if (this.SendCommand(this.GetLoggerCommandBuilder().QueryNotesCommand(), "Get Notes", XiLogBaseCommandFlags.Notes) && this.IsSerial)
			{
				strNotes = ((StringResponseEventArgs)this.GetXiLogBaseResponse(XiLogBaseCommandFlags.Notes).LastResponseEventArgs).Value;
			}
			return strNotes;
		}

		public void SetLoggerNotes(string note)
		{
			this.SendCommand(this.GetLoggerCommandBuilder().SetNotesCommand(note), XiLogBaseCommandFlags.Notes);
		}

		//---------------------------------------------------------------

		#endregion

		public static double[] DecodeData(Byte[] arMessageData)
		{
			float f_high, f_low, fTemp;

			// The range limits are two 4-byte floats at offsets 12 and 16, read in the machine's
			// byte order. They are swapped if given high-first, so f_low <= f_high afterwards. The
			// array must hold at least 140 bytes or reading throws.
			f_low = BitConverter.ToSingle( arMessageData, 12 );
			f_high = BitConverter.ToSingle( arMessageData, 16 );	

			if (f_low > f_high)
			{
				fTemp = f_low;
				f_low = f_high;
				f_high = fTemp;
			}

			// Bytes 20 to 139 are 24 groups of 5 bytes, and each 40-bit group holds four 10-bit
			// values, giving 24 * 4 = 96 outputs.
			double[] arData = new double[96];
			int i1, i2, i3, i4;
			int iData, iAnalogue;

			iData = 20;
			iAnalogue = 0;
			while (iData < 140)
			{
				// The four values are taken most significant bit first. i1 is byte 0 plus the top
				// 2 bits of byte 1, and i2 is the low 6 bits of byte 1 plus the top 4 of byte 2.
				// i3 is the low 4 bits of byte 2 plus the top 6 of byte 3, and i4 is the low 2
				// bits of byte 3 plus byte 4. For bytes FF C0, i1 = 1020 + 3 = 1023.
				i1 = (arMessageData[iData] << 2) + (arMessageData[iData + 1] >> 6);
				// 1023 marks a missing reading. Other codes scale linearly so 0 gives f_low and
				// 1022 gives f_high; with a range of 0 to 10.22, code 511 gives 5.11.
				arData[iAnalogue + 0] = ( i1 == 1023 ) ? LoggingFunction.NO_VALUE : ( f_low + ( i1 * ( f_high - f_low ) / 1022.0f ) );
	
				i2 = ((arMessageData[iData + 1] & 0x3F) << 4) + (arMessageData[iData + 2] >> 4);
				arData[iAnalogue + 1] = ( i2 == 1023 ) ? LoggingFunction.NO_VALUE : ( f_low + ( i2 * ( f_high - f_low ) / 1022.0f ) );
		            
				i3 = ((arMessageData[iData + 2] & 0x0f) << 6) + ((arMessageData[iData + 3] & 0xfc) >> 2);
				arData[iAnalogue + 2] = ( i3 == 1023 ) ? LoggingFunction.NO_VALUE : ( f_low + ( i3 * ( f_high - f_low ) / 1022.0f ) );

				i4 = ((arMessageData[iData + 3] & 0x03) << 8) + arMessageData[iData + 4];
				arData[iAnalogue + 3] = ( i4 == 1023 ) ? LoggingFunction.NO_VALUE : ( f_low + ( i4 * ( f_high - f_low ) / 1022.0f ) );

				iData += 5;
				iAnalogue += 4;
			}
			return arData;
		}
	}
}
