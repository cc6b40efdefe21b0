/*
 * View model for a text console to a connected logger. Typed lines go out through
 * CommsDevice.SendAsync and are kept in a history, newest first, that the previous and next
 * commands step through. While connected, it subscribes to the device Activity event.
 * m_HasActivityEvent keeps HookEvents and Logger_Connected from attaching the handler twice.
 * Incoming activity is formatted into a length-capped StringBuilder exposed as Output, with a
 * change notification after every edit.
 */
using System;
using Valmebex.Communications.USB;
using Valmebex.MVVM;
using Valmebex.MVVM.Threading;
using System.Collections.Generic;
using System.Text;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
	public class ConsoleTray: LoggerConfigTrayModule
	{
		#region Fields

		/// <summary>
		/// Index into m_InputHistory of the entry last recalled; 0 is the newest, and each send
		/// resets it to 0.
		/// </summary>
		private int m_InputHistoryLocation = 0;
		private RelayCommand m_SendCommand;
		private RelayCommand m_ClearCommand;
		private RelayCommand m_PreviousInputCommand;
		private RelayCommand m_NextInputCommand;
		/// <summary>
		/// Newest entry sits at index 0 because each send inserts at the front.
		/// </summary>
		private List<string> m_InputHistory = new List<string>();
		/// <summary>
		/// Starts true so the very first command output is appended without a leading newline;
		/// every appended output sets it false, so later command output starts on a new line.
		/// </summary>
		private bool m_LastOutputWasData = true;
		private StringBuilder m_Output = new StringBuilder();
		private string m_Input = string.Empty;
		private bool m_AutoScroll = true;
		private bool m_ReuseInput = true;

		#endregion //Fields

		#region Constructor
		public ConsoleTray(DeltaLogger logger, IContext context)
			: base(logger, context)
		{
			SendCommand = new RelayCommand(SendCommandExecuted, CanSendCommandExecute);
			ClearCommand = new RelayCommand(p => ClearOutput());
			PreviousInputCommand = new RelayCommand(p => PreviousInputCommandExecuted());
			NextInputCommand = new RelayCommand(p => NextInputCommandExecuted());
			AutoScroll = true;
			ReuseInput = true;
		}
		#endregion //Constructor

		#region HasActivityEvent Field

		/// <summary>
		/// True while CommsDevice_Activity is attached; both HookEvents and Logger_Connected check
		/// it before subscribing.
		/// </summary>
		private bool m_HasActivityEvent = false;

		#endregion HasActivityEvent Field

		#region Properties

		#region AutoScroll [bool]
		/// <summary>
		/// Gets or sets the AutoScroll value.
		/// </summary>
		public bool AutoScroll
		{
			get
			{
				return m_AutoScroll;
			}
			set
			{
				m_AutoScroll = value;
				OnPropertyChanged("AutoScroll");
			}
		}
		#endregion //AutoScroll [bool]

		#region ReuseInput [bool]
		/// <summary>
		/// Gets or sets the ReuseInput value.
		/// </summary>
		public bool ReuseInput
		{
			get
			{
				return m_ReuseInput;
			}
			set
			{
				m_ReuseInput = value;
				OnPropertyChanged("ReuseInput");
			}
		}
		#endregion //ReuseInput [bool]

		#region NextInputCommand [RelayCommand]
		/// <summary>
		/// Gets or sets the NextInputCommand value.
		/// </summary>
		public RelayCommand NextInputCommand
		{
			get
			{
				return m_NextInputCommand;
			}
			set
			{
				m_NextInputCommand = value;
				OnPropertyChanged("NextInputCommand");
			}
		}
		#endregion //NextInputCommand [RelayCommand]

		#region PreviousInputCommand [RelayCommand]
		/// <summary>
		/// Gets or sets the PreviousInputCommand value.
		/// </summary>
		public RelayCommand PreviousInputCommand
		{
			get
			{
				return m_PreviousInputCommand;
			}
			set
			{
				m_PreviousInputCommand = value;
				OnPropertyChanged("PreviousInputCommand");
			}
		}
		#endregion //PreviousInputCommand [RelayCommand]
		
		#region ClearCommand [RelayCommand]
		/// <summary>
		/// Gets or sets the ClearCommand value.
		/// </summary>
		public RelayCommand ClearCommand
		{
			get
			{
				return m_ClearCommand;
			}
			set
			{
				m_ClearCommand = value;
				OnPropertyChanged("ClearCommand");
			}
		}
		#endregion //ClearCommand [RelayCommand]

		#region SendCommand [RelayCommand]
		/// <summary>
		/// Gets or sets the SendCommand value.
		/// </summary>
		public RelayCommand SendCommand
		{
			get
			{
				return m_SendCommand;
			}
			set
			{
				m_SendCommand = value;
				OnPropertyChanged("SendCommand");
			}
		}
		#endregion //SendCommand [RelayCommand]

		#region Input [string]
		/// <summary>
		/// Gets or sets the Input value.
		/// </summary>
		public string Input
		{
			get
			{
				return m_Input;
			}
			set
			{
				m_Input = value;
				OnPropertyChanged("Input");
			}
		}
		#endregion //Input [string]

		#region Output [string]
		/// <summary>
		/// Gets or sets the Output value.
		/// </summary>
		public string Output
		{
			get
			{
				return m_Output.ToString();
			}
		}
		#endregion //Ouput [string]


		#endregion //Properties

		#region Methods

		#region HookEvents()
		public override void HookEvents()
		{
			// CommsDevice is only used here when already connected; otherwise Logger_Connected
			// subscribes later.
			if (Logger.IsConnected && !m_HasActivityEvent)
			{
				m_HasActivityEvent = true;
				Logger.CommsDevice.Activity += CommsDevice_Activity;
			}
			Logger.Connected += Logger_Connected;
			Logger.Disconnected += Logger_Disconnected;
		}
		#endregion //HookEvents()

		#region UnhookEvents()
		public override void UnhookEvents()
		{
			//if we have hooked into a logger device, unhook from it before moving on
			if (Logger.CommsDevice != null)
				Logger.CommsDevice.Activity -= CommsDevice_Activity;

			// Cleared so the next HookEvents or Connected event can subscribe again.
			m_HasActivityEvent = false;
			Logger.Connected -= Logger_Connected;
			Logger.Disconnected -= Logger_Disconnected;
		}
		#endregion //UnhookEvents()

		#region Populate()
		public override void Populate()
		{
		}
		#endregion //Populate()

		#region PreviousInputCommandExecuted()
		/// <summary>
		/// Moves toward older entries, for example history ["c","b","a"] at 0 goes to 1 and shows
		/// "b", stopping at Count - 1.
		/// </summary>
		private void PreviousInputCommandExecuted()
		{
			if (m_InputHistoryLocation + 1 < m_InputHistory.Count)
			{
				m_InputHistoryLocation++;
				Input = m_InputHistory[m_InputHistoryLocation];
			}
		}
		#endregion //PreviousInputCommandExecuted()

		#region NextInputCommandExecuted()
		/// <summary>
		/// Moves toward newer entries and stops at index 0; the bounds check also covers an empty
		/// history.
		/// </summary>
		private void NextInputCommandExecuted()
		{
			if (m_InputHistoryLocation - 1 >= 0 && m_InputHistoryLocation - 1 < m_InputHistory.Count)
			{
				m_InputHistoryLocation--;
				Input = m_InputHistory[m_InputHistoryLocation];
			}
		}
		#endregion //NextInputCommandExecuted()

		#region SendCommandExecuted()
		/// <summary>
		/// Null or empty input is ignored; the sent text becomes history entry 0, and Input is
		/// cleared only when ReuseInput is false.
		/// </summary>
		private void SendCommandExecuted(object args)
		{
			if (!string.IsNullOrEmpty(Input))
			{
				string input = Input;
				Logger.CommsDevice.SendAsync(input);
				m_InputHistory.Insert(0, input);
				m_InputHistoryLocation = 0;
				if (!ReuseInput)
					Input = string.Empty;
			}
		}
		#endregion //SendCommandExecuted()

		#region CanSendCommandExecute()
		/// <summary>
		/// Send is enabled only while a logger exists and reports a connection.
		/// </summary>
		private bool CanSendCommandExecute(object args)
		{
			return (Logger != null && Logger.IsConnected);
		}
		#endregion //CanSendCommandExecute()

		#region ClearOutput()
		private void ClearOutput()
		{
			// Remove(0, Length) empties the buffer but keeps the same builder.
			m_Output.Remove(0, m_Output.Length);
			OnPropertyChanged("Output");
		}
		#endregion //ClearOutput()

		#region AppendToOutput()
		/// <summary>
		/// Once Output exceeds 10000 characters, as many characters as the new data has are dropped
		/// from the front. At length 10005, appending 20 removes the first 20, keeping the length
		/// at 10005.
		/// </summary>
		private void AppendToOutput(string data)
		{
			if (IsOutputTooLong())
				m_Output.Remove(0, data.Length);
			m_Output.Append(data);
			OnPropertyChanged("Output");
		}
		#endregion //AppendToOutput()

		#region AppendLineToOutput()
		private void AppendLineToOutput(string data)
		{
			if (IsOutputTooLong())
				m_Output.Remove(0, data.Length);
			// Same trimming as AppendToOutput, but AppendLine adds a line break after the data.
			m_Output.AppendLine(data);
			OnPropertyChanged("Output");
		}
		#endregion //AppendLineToOutput()

		#region IsOutputTooLong()
		private bool IsOutputTooLong()
		{
			// Output builds a new string from the builder on each call.
			return Output.Length > 10000;
		}
		#endregion //IsOutputTooLong()

		#region Eventhandlers

		#region Logger_Connected()
		private void Logger_Connected(ConnectionChangedEventArgs e)
		{
			if (Logger.IsConnected && !m_HasActivityEvent)
			{
				m_HasActivityEvent = true;
				Logger.CommsDevice.Activity += CommsDevice_Activity;
			}
		}
		#endregion //Logger_Connected()

		#region Logger_Disconnected()
		/// <summary>
		/// Detaches and clears the flag so a later connection can resubscribe.
		/// </summary>
		private void Logger_Disconnected(ConnectionChangedEventArgs e)
		{
			Logger.CommsDevice.Activity -= CommsDevice_Activity;
			m_HasActivityEvent = false;
		}
		#endregion //Logger_Disconnected()

		#region CommsDevice_Activity()
		private void CommsDevice_Activity(USBDevice sender, InputReceivedEventArgs e)
		{
			// hh is the 12-hour clock, with four fractional-second digits, giving text such as
			// "[03:04:05.1234]".
			string timeStamp = e.TimeStamp.ToString("[hh:mm:ss.ffff]");
			// Only leading and trailing CR/LF are removed; line breaks are added by the cases
			// below.
			string data = e.Data.Trim(new char[] { '\r', '\n' });

			// Only command output, device errors and device info reach the console; every other
			// type is dropped.
			switch (e.OutputType)
			{
				case OutputType.COMMAND_INPUT:
					break;
				case OutputType.COMMAND_OUTPUT:
					// Only the first command output since construction is appended without a
					// leading newline.
					if (m_LastOutputWasData)
						AppendToOutput(data);
					else
						AppendToOutput(Environment.NewLine + data);
					m_LastOutputWasData = false;
					break;
				case OutputType.COMMAND_DEVICE_ERROR:
					// Error and info lines each start on a new line, prefixed with the timestamp.
					AppendToOutput(Environment.NewLine + string.Format("{0} {1}", timeStamp, data));
					m_LastOutputWasData = false;
					break;
				case OutputType.COMMAND_DEVICE_INFO:
					AppendToOutput(Environment.NewLine + string.Format("{0} {1}", timeStamp, data));
					m_LastOutputWasData = false;
					break;
				case OutputType.COMMAND_DEVICE_DEBUG:
					break;
				case OutputType.COMMAND_DEVICE_CONFIG:
					break;
				case OutputType.COMMAND_NON_BINARY_DATA:
					break;
				default:
					break;
			}
		}
		#endregion //CommsDevice_Activity()

		#endregion //Eventhandlers

		#endregion //Methods
	}
}
