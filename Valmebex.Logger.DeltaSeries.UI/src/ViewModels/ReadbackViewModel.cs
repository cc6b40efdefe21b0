/*
 * Backs the readback tray, where the user picks channels, a communication method and a start/end
 * window. GetReadBackOptions packs these choices into a ReadbackOptions, and RequestRemoteSetup
 * sends a TransmitSetUp command through the logger. ChangeCommsMethodOptions offers FTP and modem
 * when the logger is disconnected and only Local when it is connected, and it reruns on each
 * connection event while hooked. Choosing modem or FTP forces the readback type to UserSpecified.
 * Each readback type change rewrites the four date/time properties, saving the user's own window
 * first. Every date or time setter revalidates the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.Logger.DeltaSeries.Fields;
using Valmebex.MVVM;
using Valmebex.MVVM.Threading;
using Valmebex.UILibrary;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class ReadbackViewModel : LoggerConfigTrayModule
    {
        public static readonly DateTime MaxDate = new DateTime(2099, 12, 31, 23, 59, 59);

        private RelayCommand m_ReadbackCommand;
        public RelayCommand ReadbackCommand
        {
            get { return m_ReadbackCommand; }
            set
            {
                m_ReadbackCommand = value;
                OnPropertyChanged("ReadbackCommand");
            }
        }
        private RelayCommand m_RequestRemoteSetupCommand;
        /// <summary>
        /// Gets or sets the request remote setup command.
        /// </summary>
        /// <value>The request remote setup command.</value>
        public RelayCommand RequestRemoteSetupCommand
        {
            get { return m_RequestRemoteSetupCommand; }
            set
            {
                m_RequestRemoteSetupCommand = value;
                OnPropertyChanged(() => RequestRemoteSetupCommand);
            }
        }
        private bool m_SendToHost;

        /// <summary>
        /// Gets or sets whether to include data in the Host block.
        /// </summary>
        /// <value>The send host.</value>
        public bool SendToHost
        {
            get { return m_SendToHost; }
            set 
            { 
                m_SendToHost = value;
                OnPropertyChanged(() => SendToHost);
            }
        }

        private bool m_AllowEndTimeSelection = false;
        /// <summary>
        /// Gets or sets whether to allow end time selection.
        /// </summary>
        public bool AllowEndTimeSelection
        {
            get { return m_AllowEndTimeSelection; }
            set
            {
                m_AllowEndTimeSelection = value;
                OnPropertyChanged(() => AllowEndTimeSelection);
            }
        }

        /// <summary>
        /// Starts as StartOfLogging. The setter stores the new value before ChangeDateSelections
        /// runs, so that method reads the new type through the property.
        /// </summary>
        private ReadbackOptions.ReadbackType m_ReadbackType = ReadbackOptions.ReadbackType.StartOfLogging;
        public ReadbackOptions.ReadbackType ReadbackType
        {
            get { return m_ReadbackType; }
            set 
            {
                ReadbackOptions.ReadbackType oldValue = m_ReadbackType;
                m_ReadbackType = value;
                OnPropertyChanged("ReadbackType");
                // Runs even when the value is unchanged, so reassigning UserSpecified backs up the
                // current window and then reapplies the same values.
                ChangeDateSelections(oldValue, value);
            }
        }

        /// <summary>
        /// Stays true until UpdateStatus sets it from the logger's modem flag or its connection
        /// state.
        /// </summary>
        private bool m_AllowCommunications = true;
        public bool AllowCommunications
        {
            get { return m_AllowCommunications; }
            set { m_AllowCommunications = value; OnPropertyChanged("AllowCommunications"); }
        }

        private ContextCollection<ChannelReadbackViewModel> m_Channels;
        
        public ContextCollection<ChannelReadbackViewModel> Channels
        {
            get { return m_Channels; }
            set 
            { 
                m_Channels = value;
                OnPropertyChanged("Channels");
            }
        }
        private ContextCollection<EnumUIObject> m_CommsMethods;
        public ContextCollection<EnumUIObject> CommsMethods
        {
            get { return m_CommsMethods; }
            set 
            { 
                m_CommsMethods = value;
                OnPropertyChanged("CommsMethods");
            }
        }

        private CommunicationMethod m_SelectedCommsMethod = CommunicationMethod.ModemCall;
        public CommunicationMethod SelectedCommsMethod
        {
            get { return m_SelectedCommsMethod; }
            set 
            { 
                m_SelectedCommsMethod = value;
                OnPropertyChanged("SelectedCommsMethod");
                // The end time can be chosen for every method except ModemCall. For example,
                // selecting Local sets AllowEndTimeSelection to true and leaves ReadbackType as it
                // was.
                AllowEndTimeSelection = value != CommunicationMethod.ModemCall;
                // Setting ModemCall or FtpCall switches ReadbackType to UserSpecified, which
                // restores the last saved user window through ChangeDateSelections.
                if ((value == CommunicationMethod.ModemCall) || (value == CommunicationMethod.FtpCall))
                {
                    ReadbackType = ReadbackOptions.ReadbackType.UserSpecified;
                }
            }
        }

        #region Date/Time Properties

        /// <summary>
        /// Holds the last user-specified window. BackupUserDates saves it when leaving
        /// UserSpecified and ApplyUserDates restores it; both values start at construction time.
        /// </summary>
        private DateTime m_TempStart = DateTime.Now;
        private DateTime m_TempEnd = DateTime.Now;
        
        private DateTime m_StartDate = DateTime.Now;

        /// <summary>
        /// Only the date part of StartDate is used when the start is assembled; StartTime supplies
        /// the hour, minute and second.
        /// </summary>
        public DateTime StartDate
        {
            get { return m_StartDate; }
            set
            {
                m_StartDate = value;
                ValidateReadbackDates();
            }
        }
        private DateTime m_StartTime = DateTime.Now;
        public DateTime StartTime
        {
            get { return m_StartTime; }
            set
            {
                m_StartTime = value;
                ValidateReadbackDates();
            }
        }
        private DateTime m_EndDate = DateTime.Now;
        public DateTime EndDate
        {
            get { return m_EndDate; }
            set 
            { 
                m_EndDate = value;
                ValidateReadbackDates();
            }
        }
        private DateTime m_EndTime = DateTime.Now;
        public DateTime EndTime
        {
            get { return m_EndTime; }
            set 
            { 
                m_EndTime = value;
                ValidateReadbackDates();
            }
        }

        private FTPDetailsViewModel m_FtpDetails;

        public FTPDetailsViewModel FtpDetails
        {
            get { return m_FtpDetails; }
            set 
            { 
                m_FtpDetails = value;
                OnPropertyChanged(() => FtpDetails);
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadbackViewModel"/> class.
        /// </summary>
        public ReadbackViewModel(DeltaLogger logger, RemoteDataTray dataTray, IContext context)
            : base(logger, context)
        {
            m_Channels = new ContextCollection<ChannelReadbackViewModel>(context);
            CommsMethods = new ContextCollection<EnumUIObject>(context);
            SendToHost = true;
            ChangeCommsMethodOptions();
            DisplayName = Resources.String_TrayTitle_ProgramReadback;
            FtpDetails = new FTPDetailsViewModel(logger, dataTray);
        }

        /// <summary>
        /// Validates the readback dates.
        /// </summary>
        private void ValidateReadbackDates()
        {
            // Start and End are assembled from the separate date and time properties. For example,
            // StartTime 09:00 and EndTime 08:30 on the same date gives Start > End and adds the
            // error.
            DateTime Start = GetReadbackStartDate();
            DateTime End = GetReadbackEndDate();
            RemovePropertyErrors("StartTime");
            // With ModemCall no ordering check is made, in line with the end time not being
            // selectable for that method. Any earlier StartTime error has already been cleared
            // above.
            if (SelectedCommsMethod != CommunicationMethod.ModemCall)
            {
                if (Start > End)
                {
                    AddError("StartTime", Resources.String_Error_ReadbackDates, false);
                }
            }
            // All four are raised because a change to any one of them can add or clear the error
            // shown under StartTime.
            OnPropertyChanged("StartDate");
            OnPropertyChanged("EndDate");
            OnPropertyChanged("StartTime");
            OnPropertyChanged("EndTime");
        }

        public override void HookEvents()
        {
            // Must be paired with UnhookEvents. While hooked, each connect or disconnect rebuilds
            // the method list and resets SelectedCommsMethod.
            Logger.Connected += Logger_Connected;
            Logger.Disconnected += Logger_Disconnected;
        }
        public override void UnhookEvents()
        {
            Logger.Connected -= Logger_Connected;
            Logger.Disconnected -= Logger_Disconnected;
        }
        public override void Populate()
        {
            // The list is rebuilt from scratch, so earlier IsSelected choices are lost on each
            // Populate.
            m_Channels.Clear();
            foreach (Channel c in Logger.Config.Channels)
            {
                m_Channels.Add(new ChannelReadbackViewModel(c));
                // A shadow channel gets its own entry directly after its parent, so it can be
                // selected on its own.
                if (c.HasShadowChannel)
                {
                    m_Channels.Add(new ChannelReadbackViewModel(c.ShadowChannel));
                }
            }
            UpdateStatus();
            // Reruns method selection after the config is loaded, so the current config's
            // FTP-enabled flag decides between FtpCall and ModemCall when disconnected.
            ChangeCommsMethodOptions();
            FtpDetails.Populate();
        }
        public void UpdateStatus()
        {
            // Communications are allowed when the config reports a modem or when a live connection
            // exists.
            AllowCommunications = (Logger.Config.LoggerInformation.HasModem.Value.Value) || (Logger.IsConnected);
        }
        
        /// <summary>
        /// Gets the read back options.
        /// </summary>
        /// <returns></returns>
        public ReadbackOptions GetReadBackOptions()
        {
            ReadbackOptions options = new ReadbackOptions(ReadbackType, GetReadbackStartDate(), GetReadbackEndDate());
            options.SendSMSDataToHost = SendToHost;
            List<Channel> collection = new List<Channel>();
            foreach (ChannelReadbackViewModel c in Channels)
            {
                if (c.IsSelected)
                {
                    collection.Add(c.Channel);
                }
            }
            // When no channel is ticked, SelectedChannels keeps whatever ReadbackOptions sets by
            // default instead of receiving an empty array.
            if (collection.Count > 0)
            {
                options.SelectedChannels = collection.ToArray();
            }
            options.CommunicationMode = SelectedCommsMethod;
            // The URI is built only for FTP, but the FtpDetails credentials are attached for every
            // method.
            if (SelectedCommsMethod == CommunicationMethod.FtpCall)
            {
                options.FTPUri = FtpDetails.GetFTPUri();
            }
            options.FTPCredentials = new NetworkCredential(FtpDetails.FtpUsername, FtpDetails.FtpPassword);
            return options;
        }

        /// <summary>
        /// Gets the readback start date.
        /// </summary>
        /// <returns></returns>
        private DateTime GetReadbackStartDate()
        {
            // Takes year, month and day from StartDate and hour, minute and second from StartTime.
            // Milliseconds and any time on StartDate are dropped, so StartDate at 17:00 with
            // StartTime 08:15:30.5 gives that day at 08:15:30.
            DateTime d = StartDate;
            return new DateTime(d.Year, StartDate.Month, StartDate.Day, StartTime.Hour, StartTime.Minute, StartTime.Second);
        }
        /// <summary>
        /// Gets the readback end date.
        /// </summary>
        /// <returns></returns>
        private DateTime GetReadbackEndDate()
        {
            // Assembles the end the same way: the date parts come from EndDate and hour to second
            // from EndTime.
            DateTime d = EndDate;
            return new DateTime(d.Year, EndDate.Month, EndDate.Day, EndTime.Hour, EndTime.Minute, EndTime.Second);
        }
        private void ChangeDateSelections(ReadbackOptions.ReadbackType oldType, ReadbackOptions.ReadbackType newType)
        {
            // Saving only when leaving UserSpecified keeps the user's window from being
            // overwritten by the logger-derived dates of the other types.
            if (oldType == ReadbackOptions.ReadbackType.UserSpecified)
            {
                BackupUserDates();
            }
            switch (ReadbackType)
            {
                case ReadbackOptions.ReadbackType.LastModemCall:
                    // StartDate receives the date part and StartTime the full LastRead value, of
                    // which only the time part is used later. Each assignment revalidates, so the
                    // error state that remains is the one after the final EndTime assignment.
                    StartDate = new DateTime(Logger.Config.HostBlock.LastRead.Value.Date.Ticks);
                    StartTime = new DateTime(Logger.Config.HostBlock.LastRead.Value.Ticks);
                    EndDate = DateTime.Now;
                    EndTime = DateTime.Now;
                    break;
                case ReadbackOptions.ReadbackType.StartOfLogging:
                    // Follows the same pattern, using the start date and start time from the
                    // LoggingControl config, with the end set to now.
                    StartDate = new DateTime(Logger.Config.LoggingControl.StartDate.Value.Date.Ticks);
                    StartTime = new DateTime(Logger.Config.LoggingControl.StartTime.Value.Ticks);
                    EndDate = DateTime.Now;
                    EndTime = DateTime.Now;
                    break;
                case ReadbackOptions.ReadbackType.UserSpecified:
                    ApplyUserDates();
                    break;
            }
        }
        private void BackupUserDates()
        {
            m_TempStart = GetReadbackStartDate();
            m_TempEnd = GetReadbackEndDate();
        }
        private void ApplyUserDates()
        {
            // Splits the saved values back into a date-only value and a full value, the same shape
            // ChangeDateSelections produces.
            StartDate = new DateTime(m_TempStart.Date.Ticks);
            StartTime = new DateTime(m_TempStart.Ticks);
            EndDate = new DateTime(m_TempEnd.Date.Ticks);
            EndTime = new DateTime(m_TempEnd.Ticks);
        }
        /// <summary>
        /// Changes the comms method options.
        /// </summary>
        private void ChangeCommsMethodOptions()
        {
            // Clears the existing collection instead of replacing it, so anything bound to
            // CommsMethods keeps the same collection instance.
            m_CommsMethods.Clear();
            
            if (!Logger.IsConnected)
            {
                CommsMethods.Add(new EnumUIObject(CommunicationMethod.FtpCall, EnumLocalisation.ResourceManager, "String_Enum_CommunicationMethod_"));
                CommsMethods.Add(new EnumUIObject(CommunicationMethod.ModemCall, EnumLocalisation.ResourceManager, "String_Enum_CommunicationMethod_"));
                // When disconnected, the config's FTP-enabled flag picks the default. Either
                // choice also forces ReadbackType to UserSpecified through the SelectedCommsMethod
                // setter.
                if (Logger.Config.ModemPowerSchedule.IsFTPEnabled.Value.Value)
                {
                    SelectedCommsMethod = CommunicationMethod.FtpCall;  
                }
                else
                {
                    SelectedCommsMethod = CommunicationMethod.ModemCall;
                }
            }
            else
            {
                // When connected, Local is the only option offered, and selecting it leaves
                // ReadbackType unchanged.
                CommsMethods.Add(new EnumUIObject(CommunicationMethod.Local, EnumLocalisation.ResourceManager, "String_Enum_CommunicationMethod_"));
                SelectedCommsMethod = CommunicationMethod.Local;
            }
        }
        

        /// <summary>
		/// Validates view model data.
		/// </summary>
		/// <returns></returns>
		public override bool IsValid()
		{
            //Can only validate the FTP.
			return SelectedCommsMethod != CommunicationMethod.FtpCall ? true : m_FtpDetails.Errors.Count == 0;
		}

        /// <summary>
        /// Handles the logger disconnected event.
        /// </summary>
        /// <param name="e">The <see cref="Valmebex.Logger.DeltaSeries.ConnectionChangedEventArgs"/> instance containing the event data.</param>
        void Logger_Disconnected(ConnectionChangedEventArgs e)
        {
            // Connection state decides which methods are offered, so both handlers rebuild the
            // list.
            ChangeCommsMethodOptions();
        }
        void Logger_Connected(ConnectionChangedEventArgs e)
        {
            ChangeCommsMethodOptions();
        }

        /// <summary>
        /// Instructs the logger to transmit a command to request remote logger set up.
        /// </summary>
        public bool RequestRemoteSetup()
        {
            // Stays false when SelectedCommsMethod matches none of the cases below.
            bool result = false;
            TransmitSetUp setup = new TransmitSetUp();
            List<EventReport> notifier = new List<EventReport>();
            switch (SelectedCommsMethod)
            {
                // For modem or FTP, the command asks for that same transmit type and is sent over
                // it; the FTP URI is passed only for FtpCall.
                case CommunicationMethod.ModemCall:
                case CommunicationMethod.FtpCall:
                    setup.TransmitType = SelectedCommsMethod;
                    result = Logger.SendCommands(new [] { setup }, notifier, String.Empty, CommandFormat.Binary, SelectedCommsMethod, null,
                                                    (SelectedCommsMethod == CommunicationMethod.FtpCall ? FtpDetails.GetFTPUri() : null), new NetworkCredential 
                                                    (FtpDetails.FtpUsername, FtpDetails.FtpPassword));
                    break;
                case CommunicationMethod.Local:
                    // Over a local connection, the transmit type comes from the config's
                    // FTP-enabled flag: true asks for FtpCall and false for ModemCall. The command
                    // itself still goes over Local, so the URI argument here is null.
                    Field<bool?> PowerFTP = Logger.Config.ModemPowerSchedule.IsFTPEnabled;
                    setup.TransmitType = PowerFTP.Value.Value ? CommunicationMethod.FtpCall : CommunicationMethod.ModemCall;
                    result = Logger.SendCommands(new [] { setup }, notifier, String.Empty, CommandFormat.Binary, SelectedCommsMethod, null,
                                                    (SelectedCommsMethod == CommunicationMethod.FtpCall ? FtpDetails.GetFTPUri() : null), new NetworkCredential 
                                                    (FtpDetails.FtpUsername, FtpDetails.FtpPassword));
                    break;
            }
            return result;
        }
    }

    /// <summary>
    /// One selectable row per channel in the readback list. Shadow channels share a single resource
    /// label instead of using the channel's own text.
    /// </summary>
    public class ChannelReadbackViewModel : ViewModelBase
    {
        /// <summary>
        /// The channel given to the constructor; GetReadBackOptions collects it when IsSelected is
        /// true.
        /// </summary>
        public Channel Channel { get; private set; }

        private bool m_IsSelected;
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set { m_IsSelected = value; OnPropertyChanged("IsSelected"); }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelReadbackViewModel"/> class.
        /// </summary>
        public ChannelReadbackViewModel(Channel channel)
		{
            Channel = channel;
			if (channel.IsShadowChannel)
			{
                DisplayName = Resources.String_Readback_SecondaryData;
			}
			else
			{
				DisplayName = channel.ToString();
			}
		}
    }
}
