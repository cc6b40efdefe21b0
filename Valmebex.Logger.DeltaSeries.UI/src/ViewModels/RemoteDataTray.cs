using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Valmebex.MVVM;
using Valmebex.MVVM.Threading;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// Modem settings view model. Each setter validates its value and writes it to Logger.Config
    /// only when the check passes and the tray is not populating.
    /// </summary>
    public class RemoteDataTray : LoggerConfigTrayModule
    {
        private const int MAX_PHONENUMBER_LENGTH = 30;
        private const int MAX_USERNAME_LENGTH = 30;

        /// <summary>
        /// While true, setters still validate and raise change notifications, but they do not write
        /// to Logger.Config. Carrier selection does not swap phone numbers, and UseXMS does not
        /// pick a default carrier.
        /// </summary>
        private bool m_IsPopulating;

        private bool m_UseClockCorrection;
        private bool m_IgnoreDST;
        private bool m_UseFTP;

        private RelayCommand m_TestFTPCommand;
        private bool m_IsTestingFTP;
        private bool m_HasModem;
        private ContextCollection<CarrierNumberViewModel> m_AvaliableCarrierNumbers;
        private CarrierNumberViewModel m_SelectedCarrierViewModel;

        /// <summary>
        /// Starts false, so the first carrier selection outside population backs up the current
        /// numbers. A restore or a populate sets this flag back to false so the next selection
        /// backs up again.
        /// </summary>
        private bool m_BackedUpNumbers = false;
        private string m_BackupAdditionalHostNumberOne = string.Empty;
        private string m_BackupAdditionalHostNumberTwo = string.Empty;
        private string m_BackupAlarmNumber = string.Empty;
        private string m_BackupAlarmNumberTwo = string.Empty;
        private string m_BackupHostNumber = string.Empty;

        private string m_HostNumber = string.Empty;
        private string m_AdditionalHostNumberOne = string.Empty;
        private string m_AdditionalHostNumberTwo = string.Empty;
        private string m_AlarmNumber = string.Empty;
        private string m_AlarmNumberTwo = string.Empty;

        private bool m_UseXMS;
        private string m_SyncScriptUrl = string.Empty;
        /// <summary>
        /// The http-prefixed form of m_SyncScriptUrl; this is what gets validated and saved.
        /// </summary>
        private string m_RealSyncScriptURL = string.Empty;
        private int m_SyncScriptPort = 80;
        private string m_FtpPassword = string.Empty;
        private string m_FtpUsername = string.Empty;
        private string m_FtpAddress = string.Empty;

        private DateTime m_TransmitStart = DateTime.Now;
        private DateTime m_TransmitEnd = DateTime.Now;

        private bool m_TransmitDaily;
        /// <summary>
        /// Interval restored when Daily is unchecked.
        /// </summary>
        private TimeInterval m_BackupTransmitInterval;
        /// <summary>
        /// End times restored when leaving Always, since Always overwrites the end.
        /// </summary>
        private DateTime? m_BackupTransmitEndTime;
        private DateTime? m_BackupReceiveEndTime;

        private TimeInterval m_TransmitInterval;

        private ContextCollection<TimeInterval> m_WindowIntervals;
        private bool m_TransmitOldestDataFirst;
        private WeekdaySelectionViewModel m_TransmitDaysViewModel;

        private DateTime m_ReceiveStart = DateTime.Now;
        private DateTime m_ReceiveEnd = DateTime.Now;

        private TimeInterval m_ReceiveInterval;
        private WeekdaySelectionViewModel m_ReceiveDaysViewModel;

        private DateTime m_StandbyStart = DateTime.Now;
        private DateTime m_StandbyEnd = DateTime.Now;
        private WeekdaySelectionViewModel m_StandbyDaysViewModel;

        public RemoteDataTray(DeltaLogger logger, IContext context)
            : base(logger, context)
        {
            DisplayName = Resources.String_TrayTitle_Modem;

            AvaliableCarrierNumbers = new ContextCollection<CarrierNumberViewModel>(context);
            // The host number is compared to these by exact string match in
            // TryMatchCarrierOptions.
            AvaliableCarrierNumbers.Add(new CarrierNumberViewModel("O2", "00447717989012"));
            AvaliableCarrierNumbers.Add(new CarrierNumberViewModel("Orange", "+447800000110"));
            AvaliableCarrierNumbers.Add(new CarrierNumberViewModel("Vodafone", "23533420141500"));
            AvaliableCarrierNumbers.Add(new CarrierNumberViewModel("T Mobile", "+447717989012"));
            AvaliableCarrierNumbers.Add(new CarrierNumberViewModel("French Global Node", "+33660334152"));

            TransmitDaysViewModel = new WeekdaySelectionViewModel(logger.Config.ModemPowerSchedule.TransmitWindowDayFlags);
            ReceiveDaysViewModel = new WeekdaySelectionViewModel(logger.Config.ModemPowerSchedule.RecieveWindowDayFlags);
            StandbyDaysViewModel = new WeekdaySelectionViewModel(logger.Config.ModemPowerSchedule.StandbyWindowDayFlags);

            // Empty until UpdateTransmitIntervals fills it during Populate.
            WindowIntervals = new ContextCollection<TimeInterval>(context);

        }

        /// <summary>
        /// Checks if the given <see cref="TimeInterval"/> is in <see cref="WindowIntervals"/>
        /// </summary>
        /// <param name="interval"></param>
        /// <returns>True if the given value is present in <see cref="WindowIntervals"/></returns>
        private bool IsIntervalValid(TimeInterval interval)
        {
            // Only intervals offered by UpdateTransmitIntervals count as valid.
            foreach(TimeInterval validInterval in WindowIntervals)
            {
                if (validInterval == interval)
                {
                    return true;
                }
            }
            return false;
        }
  
        public override void HookEvents()
        {
            TransmitDaysViewModel.HookEvents();
            ReceiveDaysViewModel.HookEvents();
            StandbyDaysViewModel.HookEvents();
        }

        public override void UnhookEvents()
        {
            TransmitDaysViewModel.UnhookEvents();
            ReceiveDaysViewModel.UnhookEvents();
            StandbyDaysViewModel.UnhookEvents();
        }

        public override void Populate()
        {
            // Order matters here. UpdateTransmitIntervals fills WindowIntervals first so
            // IsIntervalValid can accept the saved intervals. Each window's end and start are set
            // before its interval, because the interval setter then replaces the end: Always gives
            // start + 5 minutes, and any other interval gives the backup that the end setter has
            // just stored.
            m_IsPopulating = true;
            m_BackedUpNumbers = false;
            UseFTP = Logger.Config.ModemPowerSchedule.IsFTPEnabled.Value.Value;
            IgnoreDST = Logger.Config.TimeSync.IgnoreDST.Value.Value;
            UseClockCorrection = Logger.Config.TimeSync.DoSync.Value.Value;

            AlarmNumber = Logger.Config.SMSConfiguration.AlarmNumber1.Value;
            AlarmNumberTwo = Logger.Config.SMSConfiguration.AlarmNumber2.Value;

            HostNumber = Logger.Config.SMSConfiguration.HostNumber1.Value;
            AdditionalHostNumberOne = Logger.Config.SMSConfiguration.HostNumber2.Value;
            AdditionalHostNumberTwo = Logger.Config.SMSConfiguration.HostNumber3.Value;

            UpdateTransmitIntervals();

            ReceiveEnd = Logger.Config.ModemPowerSchedule.RecieveWindowEnd.Value;
            ReceiveStart = Logger.Config.ModemPowerSchedule.RecieveWindowStart.Value;
            ReceiveInterval = Logger.Config.ModemPowerSchedule.RecieveInterval.Value;

            StandbyEnd = Logger.Config.ModemPowerSchedule.StandbyWindowEnd.Value;
            StandbyStart = Logger.Config.ModemPowerSchedule.StandbyWindowStart.Value;

            SyncScriptUrl = Logger.Config.GPRSSyncDetails.URL.Value;
            SyncScriptPort = Logger.Config.GPRSSyncDetails.Port.Value;

            FtpAddress = Logger.Config.FTPConfiguration.FTPServerUrl.Value;
            FtpUsername = Logger.Config.FTPConfiguration.Username.Value;
            HasModem = Logger.Config.LoggerInformation.HasModem.Value.Value;

            // During population the matching carrier is selected without replacing the numbers
            // just loaded. If nothing matches, UseXMS becomes false, which sets the selection to
            // null and, still populating, restores nothing.
            UseXMS = TryMatchCarrierOptions();
 
            // The flag is cleared before PopulateTransmitWindow, which sets and clears it again
            // itself. Day view models are then populated, and the sync URL is validated once now
            // that HasModem, UseFTP and UseClockCorrection are all loaded, since SyncScriptUrl
            // skipped validation while populating.
            m_IsPopulating = false;

            PopulateTransmitWindow();
            TransmitDaysViewModel.Populate();
            ReceiveDaysViewModel.Populate();
            StandbyDaysViewModel.Populate();
            ValidateGSMSyncScriptURL();
        }

        /// <summary>
        /// Gets an end time from a given start time with the fixed interval of 5 minutes
        /// </summary>
        /// <param name="startTime">The start time to use when calculating the delay</param>
        /// <returns></returns>
        private DateTime GetEndTime(DateTime startTime)
        {
            // For example, 23:58 gives 00:03 on the following day.
            return startTime.AddMinutes(5);
        }

        private void PopulateTransmitWindow()
        {
            m_IsPopulating = true;
            TransmitOldestDataFirst = Logger.Config.ModemPowerSchedule.OldestDataFirst.Value.Value;
            TransmitEnd = Logger.Config.ModemPowerSchedule.TransmitWindowEnd.Value;
            TransmitStart = Logger.Config.ModemPowerSchedule.TransmitWindowStart.Value;
            TransmitInterval = Logger.Config.ModemPowerSchedule.TransmitInterval.Value;
            
            // Daily means start and end have the same hour and minute and the interval is Always;
            // the dates are ignored. Because the Always setter makes the end start + 5 minutes, the
            // stored config start and end are compared.
            DateTime storedStart = Logger.Config.ModemPowerSchedule.TransmitWindowStart.Value;
            DateTime storedEnd = Logger.Config.ModemPowerSchedule.TransmitWindowEnd.Value;
            if (storedStart.Hour == storedEnd.Hour && storedStart.Minute == storedEnd.Minute && TransmitInterval == TimeInterval.Always)
            {
                TransmitDaily = true;
            }
            else
            {
                TransmitDaily = false;
            }
            m_IsPopulating = false;
        }

        /// <summary>
        /// Called when <see cref="SelectedCarrierViewModel"/> Changes
        /// </summary>
        private void OnSelectedCarrierChanged()
        {
            if (null != SelectedCarrierViewModel)
            {
                HostNumber = SelectedCarrierViewModel.Number;
            }
        }

        /// <summary>
        /// Validates the URL for GSM Time Sync
        /// </summary>
        private bool ValidateGSMSyncScriptURL()
        {
            // Without a modem the URL is not checked, any existing errors are left as they are,
            // and the result is always true.
            if(HasModem)
            {
                // Keep hold of weather or not the validation passed and for what reason
                bool success = true;
                // Clear the property errors
                RemovePropertyErrors("SyncScriptUrl");

                // The URL is required only when both FTP and clock correction are on; otherwise
                // the errors are cleared and validation passes.
                if (UseFTP && UseClockCorrection)
                {
                    if (0 == m_RealSyncScriptURL.Length)
                    {
                        // User cannot leave the URL blank if they want to use GSM Time Sync
                        AddError("SyncScriptUrl", Resources.String_ErrorDescriptionGPRSTimeSyncEmpty, false);
                        success = false;
                    }
                    else if (!Validation.ValidatetURL(this, "SyncScriptUrl",
                        Resources.String_Modem_SyncScriptURL, m_RealSyncScriptURL, true))
                    {
                        // URLValidation added the error, do not overwrite it.
                        success = false;
                    }
                }

                // Make sure we correctly clear out property errors for this property
                OnPropertyChanged("SyncScriptUrl");
                return success;
            }
            return true;
        }

        #region Properties
        /// <summary>
        /// The usual failsafe phone numbers viewmodel.
        /// </summary>
        public ContextCollection<CarrierNumberViewModel> AvaliableCarrierNumbers
        {
            get
            {
                return m_AvaliableCarrierNumbers;
            }
            set
            {
                m_AvaliableCarrierNumbers = value;
                OnPropertyChanged("AvaliableCarrierNumbers");
            }
        }

        /// <summary>
        /// Gets or sets the selected carrier. Selecting a carrier backs up the current numbers
        /// and replaces them with the carrier's number; clearing it restores the backed up numbers.
        /// </summary>
        public CarrierNumberViewModel SelectedCarrierViewModel
        {
            get
            {
                return m_SelectedCarrierViewModel;
            }
            set
            {
                m_SelectedCarrierViewModel = value;
                if (!m_IsPopulating)
                {
                    if (null != value)
                    {
                        if (!m_BackedUpNumbers)
                        {
                            m_BackupHostNumber = HostNumber;
                            m_BackupAdditionalHostNumberOne = AdditionalHostNumberOne;
                            m_BackupAdditionalHostNumberTwo = AdditionalHostNumberTwo;
                            m_BackupAlarmNumber = AlarmNumber;
                            m_BackupAlarmNumberTwo = AlarmNumberTwo;
                            m_BackedUpNumbers = true;
                        }
                        // Selecting a carrier leaves only its number as the host; the other host
                        // and alarm numbers are cleared.
                        HostNumber = value.Number;
                        AdditionalHostNumberOne = string.Empty;
                        AdditionalHostNumberTwo = string.Empty;
                        AlarmNumber = string.Empty;
                        AlarmNumberTwo = string.Empty;
                    }
                    else if (m_BackedUpNumbers)
                    {
                        // An empty backed-up host number keeps the carrier number in place; the
                        // other numbers are always restored, even when empty.
                        if (!string.IsNullOrEmpty(m_BackupHostNumber))
                        {
                            HostNumber = m_BackupHostNumber;
                        }
                        AdditionalHostNumberOne = m_BackupAdditionalHostNumberOne;
                        AdditionalHostNumberTwo = m_BackupAdditionalHostNumberTwo;
                        AlarmNumber = m_BackupAlarmNumber;
                        AlarmNumberTwo = m_BackupAlarmNumberTwo;
                        m_BackedUpNumbers = false;
                    }
                }
                OnPropertyChanged("SelectedCarrierViewModel");
            }
        }

        /// <summary>
        /// Try to match the current selected carrier options based on the current <see cref="HostNumber"/>.
        /// </summary>
        /// <returns><c>bool</c> whether the match was succesfull.</returns>
        private bool TryMatchCarrierOptions()
        {
            // Exact string match, so differently formatted forms of the same number do not match.
            foreach (CarrierNumberViewModel carrierNumber in AvaliableCarrierNumbers)
            {
                if (HostNumber == carrierNumber.Number)
                {
                    SelectedCarrierViewModel = carrierNumber;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets whether the logger supports XMS
        /// </summary>
        public bool UseXMS
        {
            get { return m_UseXMS; }
            set
            {
                m_UseXMS = value;
                if(m_UseXMS)
                {
                    // Enabling this outside population selects the first carrier only when the
                    // current host number matches none of them.
                    if (!m_IsPopulating && !TryMatchCarrierOptions() && AvaliableCarrierNumbers.Count > 0)
                    {
                        SelectedCarrierViewModel = AvaliableCarrierNumbers[0];
                    }
                }
                else
                {
                    // Clearing the selection restores the backed-up numbers when not populating.
                    SelectedCarrierViewModel = null;
                }
                OnPropertyChanged("UseXMS");
            }
        }

        /// <summary>
        /// Gets or sets the command that tests the FTP connection
        /// </summary>
        public RelayCommand TestFTPCommand
        {
            get
            {
                return m_TestFTPCommand;
            }
            set
            {
                m_TestFTPCommand = value;
                OnPropertyChanged("TestFTPCommand");
            }
        }

        /// <summary>
        /// Whether the FTP connection is being tested
        /// </summary>
        public bool IsTestingFTP
        {
            get
            {
                return m_IsTestingFTP;
            }
            set
            {
                m_IsTestingFTP = value;
                OnPropertyChanged("IsTestingFTP");
            }
        }

        /// <summary>
        /// Gets whether the logger has hardware capable of cell communication.
        /// </summary>
        public bool HasModem
        {
            get { return m_HasModem; }
            set
            {
                m_HasModem = value;
                OnPropertyChanged("HasModem");
            }
        }

        /// <summary>
        /// Gets or sets the ftp address
        /// </summary>
        public string FtpAddress
        {
            get { return m_FtpAddress; }
            set
            {
                m_FtpAddress = value;
                // Null is normalised to empty so the StartsWith and Length calls below can run.
                if(null == m_FtpAddress)
                {
                    m_FtpAddress = string.Empty;
                }
                RemovePropertyErrors("FtpAddress");
                bool success = false;

                // Without a modem any address is accepted, and the 60-character limit and URL
                // check apply only with one.
                if(!HasModem)
                {
                    success = true;
                }
                else if(    Validation.ValidateStringLength(this,"FtpAddress", 
                            m_FtpAddress, Resources.String_Modem_FTPUrl,60,true))
                {
                    string ftpAddress = m_FtpAddress;
                    if (!ftpAddress.StartsWith("ftp://"))
                    {
                        ftpAddress = "ftp://" + ftpAddress;
                    }
                    // With a modem an empty address never succeeds, whatever the length check
                    // allows.
                    if(     m_FtpAddress.Length > 0 &&
                            Validation.ValidatetURL(this, "FtpAddress",
                            Resources.String_Modem_FTPUrl, ftpAddress, true))
                    {
                        success = true;
                    }
                }

                if(!m_IsPopulating)
                {
                    if(success)
                    {
                        Logger.Config.FTPConfiguration.FTPServerUrl.Value = m_FtpAddress;
                    }
                }
                OnPropertyChanged("FtpAddress");
            }
        }
        /// <summary>
        /// Gets or sets the ftp username
        /// </summary>
        public string FtpUsername
        {
            get { return m_FtpUsername; }
            set
            {
                m_FtpUsername = value;
                RemovePropertyErrors("FtpUsername");
                bool success = true;
                // Username length is capped at MAX_USERNAME_LENGTH only when a modem is present.
                if(HasModem)
                {
                    success = Validation.ValidateStringLength(this, "FtpUsername",
                        m_FtpUsername, Resources.String_Modem_FTPUsername, MAX_USERNAME_LENGTH, true);
                }

                if (!m_IsPopulating)
                {
                    if (success)
                    {
                        Logger.Config.FTPConfiguration.Username.Value = m_FtpUsername;
                    }
                }
                OnPropertyChanged("FtpUsername");
            }
        }
        /// <summary>
        /// Gets or sets the ftp password
        /// </summary>
        public string FtpPassword
        {
            get { return m_FtpPassword; }
            set
            {
                m_FtpPassword = value;
                RemovePropertyErrors("FtpPassword");
                bool success = true;
                // Password is capped at 20 characters, and only when a modem is present.
                if(HasModem)
                {
                    success = Validation.ValidateStringLength(this, "FtpPassword",
                       m_FtpPassword, Resources.String_Modem_FTPPassword, 20, true);
                }

                if (!m_IsPopulating)
                {
                    if (success)
                    {
                        Logger.Config.FTPConfiguration.Password.Value = m_FtpPassword;
                    }
                }
                OnPropertyChanged("FtpPassword");
            }
        }

        public ContextCollection<TimeInterval> WindowIntervals
        {
            get
            {
                return m_WindowIntervals;
            }
            private set
            {
                m_WindowIntervals = value;
                OnPropertyChanged("WindowIntervals");
            }
        }

        /// <summary>
        /// Gets or sets the sync script's port
        /// </summary>
        public int SyncScriptPort
        {
            get { return m_SyncScriptPort; }
            set
            {
                m_SyncScriptPort = value;
                if (!m_IsPopulating)
                {
                    Logger.Config.GPRSSyncDetails.Port.Value = m_SyncScriptPort;
                }
                OnPropertyChanged("SyncScriptPort");
            }
        }
        /// <summary>
        /// Gets or sets the sync script's URL
        /// </summary>
        public string SyncScriptUrl
        {
            get { return m_SyncScriptUrl; }
            set
            {
                m_SyncScriptUrl = value;
                if (!m_SyncScriptUrl.StartsWith("http://"))
                {
                    // Make sure that we always have a valid start for the URL
                    m_RealSyncScriptURL = "http://" + m_SyncScriptUrl;
                }
                else
                {
                    m_RealSyncScriptURL = m_SyncScriptUrl;
                }
                if(!m_IsPopulating)
                {
                    // Saved only when validation passes, which includes every case without a
                    // modem.
                    if (ValidateGSMSyncScriptURL())
                    {
                        Logger.Config.GPRSSyncDetails.URL.Value = m_RealSyncScriptURL;
                    }
                }
                OnPropertyChanged("SyncScriptUrl");
            }
        }
        /// <summary>
        /// Gets or sets the FTP enabled flag
        /// </summary>
        public bool UseFTP
        {
            get { return m_UseFTP; }
            set
            {
                m_UseFTP = value;
                if (!m_IsPopulating)
                {
                    Logger.Config.ModemPowerSchedule.IsFTPEnabled.Value = value;
                    ValidateGSMSyncScriptURL();
                }
                OnPropertyChanged("UseFTP");
                // Runs even during population, because the sub-15-minute options depend on UseFTP.
                // A saved interval that is no longer offered is reset to 15 minutes here.
                UpdateTransmitIntervals();
            }
        }
        /// <summary>
        /// Gets or sets the daylight saving time flag
        /// </summary>
        public bool IgnoreDST
        {
            get { return m_IgnoreDST; }
            set
            {
                m_IgnoreDST = value;

                if (!m_IsPopulating)
                {
                    Logger.Config.TimeSync.IgnoreDST.Value = m_IgnoreDST;
                }
                OnPropertyChanged("IgnoreDST");
            }
        }
        /// <summary>
        /// Gets or sets the automatic clock adjustment flag
        /// </summary>
        public bool UseClockCorrection
        {
            get { return m_UseClockCorrection; }
            set
            {
                m_UseClockCorrection = value;
                if(!m_IsPopulating)
                {
                    Logger.Config.TimeSync.DoSync.Value = m_UseClockCorrection;
                    ValidateGSMSyncScriptURL();
                }
                OnPropertyChanged("UseClockCorrection");
            }
        }
        /// <summary>
        /// Gets or sets the second alarm number
        /// </summary>
        public string AlarmNumberTwo
        {
            get
            {
                return m_AlarmNumberTwo;
            }
            set
            {
                m_AlarmNumberTwo = value;
                Errors.Remove("AlarmNumberTwo");
                bool success = true;
                // Alarm and additional host numbers are validated whether or not a modem is
                // present, up to 30 characters.
                success = Validation.ValidatePhoneNumber(this, "AlarmNumberTwo", m_AlarmNumberTwo, MAX_PHONENUMBER_LENGTH, true);

                if(!m_IsPopulating)
                {
                    if (success)
                    {
                        Logger.Config.SMSConfiguration.AlarmNumber2.Value = value;
                    }
                }
                OnPropertyChanged("AlarmNumberTwo");
            }
        }
        /// <summary>
        /// Gets or sets the first alarm number
        /// </summary>
        public string AlarmNumber
        {
            get
            {
                return m_AlarmNumber;
            }
            set
            {
                m_AlarmNumber = value;
                Errors.Remove("AlarmNumber");
                bool success = true;
                success = Validation.ValidatePhoneNumber(this, "AlarmNumber", m_AlarmNumber, MAX_PHONENUMBER_LENGTH, true);

                if(!m_IsPopulating)
                {
                    if (success)
                    {
                        Logger.Config.SMSConfiguration.AlarmNumber1.Value = value;
                    }
                }
                OnPropertyChanged("AlarmNumber");
            }
        }
        /// <summary>
        /// Gets or sets the second additional host number
        /// </summary>
        public string AdditionalHostNumberTwo
        {
            get
            {
                return m_AdditionalHostNumberTwo;
            }
            set
            {
                m_AdditionalHostNumberTwo = value;
                Errors.Remove("AdditionalHostNumberTwo");
                bool success = true;
                success = Validation.ValidatePhoneNumber(this, "AdditionalHostNumberTwo", m_AdditionalHostNumberTwo, MAX_PHONENUMBER_LENGTH, true);

                if(!m_IsPopulating)
                {
                    if (success)
                    {
                        Logger.Config.SMSConfiguration.HostNumber3.Value = value;
                    }
                }
                OnPropertyChanged("AdditionalHostNumberTwo");
            }
        }
        /// <summary>
        /// Gets or sets the first additional host number
        /// </summary>
        public string AdditionalHostNumberOne
        {
            get
            {
                return m_AdditionalHostNumberOne;
            }
            set
            {
                m_AdditionalHostNumberOne = value;
                Errors.Remove("AdditionalHostNumberOne");
                bool success = true;
                success = Validation.ValidatePhoneNumber(this, "AdditionalHostNumberOne", m_AdditionalHostNumberOne, MAX_PHONENUMBER_LENGTH, true);

                if(!m_IsPopulating)
                {
                    if (success)
                    {
                        Logger.Config.SMSConfiguration.HostNumber2.Value = value;
                    }
                }
                OnPropertyChanged("AdditionalHostNumberOne");
            }
        }
        /// <summary>
        /// Gets or sets the main host phone number
        /// </summary>
        public string HostNumber
        {
            get
            {
                return m_HostNumber;
            }
            set
            {
                m_HostNumber = value;
                Errors.Remove("HostNumber");
                bool success = true;
                // Unlike the other numbers, the main host number is validated only when a modem is
                // present.
                if(HasModem)
                {
                    success = Validation.ValidatePhoneNumber(this, "HostNumber", m_HostNumber, MAX_PHONENUMBER_LENGTH, true);
                }

                if(!m_IsPopulating)
                {
                    if (success)
                    {
                        Logger.Config.SMSConfiguration.HostNumber1.Value = value;
                    }
                }
                OnPropertyChanged("HostNumber");
            }
        }

        public WeekdaySelectionViewModel TransmitDaysViewModel
        {
            get { return m_TransmitDaysViewModel; }
            set
            {
                m_TransmitDaysViewModel = value;
                OnPropertyChanged("TransmitDaysViewModel");
            }
        }

        /// <summary>
        /// sets oldest data first message downloading
        /// </summary>
        public bool TransmitOldestDataFirst
        {
            get
            {
                return m_TransmitOldestDataFirst;
            }
            set
            {
                m_TransmitOldestDataFirst = value;
                if(!m_IsPopulating)
                {
                    Logger.Config.ModemPowerSchedule.OldestDataFirst.Value = value;
                }
                OnPropertyChanged("TransmitOldestDataFirst");
            }
        }

        public TimeInterval TransmitInterval
        {
            get { return m_TransmitInterval; }
            set
            {
                m_TransmitInterval = value;
                // An invalid value is still stored, and the end-time handling below still runs;
                // only the config write is skipped and an error is set instead.
                bool succeeded = IsIntervalValid(value);

                if(!m_IsPopulating && succeeded)
                {
                    // If we are not populating data and the validation succeeded set the value on each change
                    Logger.Config.ModemPowerSchedule.TransmitInterval.Value = value;
                }
                else if (!succeeded)
                {
                    // Otherwise in the case of a failure set an error on the property
                    Validation.SetInvalidSelectionError(this, "TransmitInterval", Resources.String_Modem_TransmitInterval);
                }

                // Always forces the end to start + 5 minutes. Any other interval restores the end
                // the user last set, if one was backed up.
                if (value == TimeInterval.Always)
                {
                    // Calculate an appropriate end time and set it to transmit end.
                    TransmitEnd = new System.DateTime(TransmitStart.Ticks).AddMinutes(5);
                }
                else if (m_BackupTransmitEndTime != null)
                {
                    // If we have a backup end time then set the TransmitEnd to it
                    TransmitEnd = new System.DateTime(m_BackupTransmitEndTime.Value.Ticks);
                }

                // A daily window has no user-set end to check, so validation is skipped.
                if (!TransmitDaily)
                {
                    ValidateTimeWindow(TransmitStart, TransmitEnd, "TransmitStart",
                    Resources.String_Modem_TransmitWindow, TransmitInterval != TimeInterval.Never);
                }

                OnPropertyChanged("TransmitInterval");
            }
        }

        /// <summary>
        /// Gets or sets whether there is a transmition window everyday
        /// </summary>
        public bool TransmitDaily
        {
            get { return m_TransmitDaily; }
            set
            {
                m_TransmitDaily  = value;

                if(!m_IsPopulating)
                {
                    if(value)
                    {
                        // When this is checked we need to make sure we have infinite upload to ensure files are sent
                        m_BackupTransmitInterval = TransmitInterval;
                        TransmitInterval = TimeInterval.Always;
                        foreach(FieldFlag flag in TransmitDaysViewModel.DaysFlags.Flags)
                        {
                            flag.Value = true;
                        }

                        RemovePropertyErrors("TransmitStart");
                        this.OnPropertyChanged("TransmitStart");
                    }
                    else
                    {
                        // If not then reset the interval back
                        TransmitInterval = m_BackupTransmitInterval;
                        ValidateTimeWindow(TransmitStart, TransmitEnd, "TransmitStart",
                        Resources.String_Modem_TransmitWindow, TransmitInterval != TimeInterval.Never);
                    }
                }
                OnPropertyChanged("TransmitDaily");
            }
        }
        /// <summary>
        /// <see cref="DateTime"/> this information is downloaded to the FTP server between <see cref="TransmitStart"/> 
        /// and<see cref="TransmitEnd"/> 
        /// </summary>
        public DateTime TransmitEnd
        {
            get
            {
                return m_TransmitEnd;
            }
            set
            {
                // Always store the value for when we wish to switch between Always on and a set time
                m_TransmitEnd = value;
                if(!m_IsPopulating)
                {
                    // Config receives the unshifted end time. The one-day shift below applies only
                    // outside population and only reaches m_BackupTransmitEndTime. Both
                    // m_TransmitEnd and the config keep the original value, so an end of 18:30 on
                    // day D is backed up as 18:30 on day D+1.
                    Logger.Config.ModemPowerSchedule.TransmitWindowEnd.Value = value;
                    // Because this time is in minutes we add 1 day to the value so the app can read it
                    // Otherwise the app will start reading the time in hours.
                    value = value.AddDays(1);
                }

                // Only a user-chosen end time is backed up. Under Always the end is forced to
                // start + 5 minutes, and skipping the backup then keeps that forced value from
                // replacing the one TransmitInterval restores later.
                if (TransmitInterval != TimeInterval.Always)
                {
                    // If the interval is not always, back up the end time if necessary.
                    m_BackupTransmitEndTime = new System.DateTime(value.Ticks);
                }

                if(!TransmitDaily)
                {
                    ValidateTimeWindow(TransmitStart, TransmitEnd, "TransmitStart",
                    Resources.String_Modem_TransmitWindow, TransmitInterval != TimeInterval.Never);
                }

                OnPropertyChanged("TransmitEnd");
            }
        }
        /// <summary>
        /// <see cref="DateTime"/> this information is downloaded from the FTP server
        /// </summary>
        public DateTime TransmitStart
        {
            get
            {
                return m_TransmitStart;
            }
            set
            {
                m_TransmitStart = value;
                if(!m_IsPopulating)
                {
                    Logger.Config.ModemPowerSchedule.TransmitWindowStart.Value = value;
                }
                // Under Always the end follows the start, keeping the window at 5 minutes; for
                // example, a start of 23:58 gives an end of 00:03 the next day.
                if (TransmitInterval == TimeInterval.Always)
                {
                    // If always on, update the end time and validation based off this start time
                    TransmitEnd = GetEndTime(value);
                }
                else
                {
                    ValidateTimeWindow(TransmitStart, TransmitEnd, "TransmitStart",
                    Resources.String_Modem_TransmitWindow, TransmitInterval != TimeInterval.Never);
                }

                OnPropertyChanged("TransmitStart");
            }
        }

        public WeekdaySelectionViewModel ReceiveDaysViewModel
        {
            get { return m_ReceiveDaysViewModel; }
            set
            {
                m_ReceiveDaysViewModel = value;
                OnPropertyChanged("ReceiveDaysViewModel");
            }
        }

        public TimeInterval ReceiveInterval
        {
            get { return m_ReceiveInterval; }
            set
            {
                m_ReceiveInterval = value;
                bool succeeded = IsIntervalValid(value);

                if(!m_IsPopulating && succeeded)
                {
                    // If we are not populating data and the validation succeeded set the value on each change
                    Logger.Config.ModemPowerSchedule.RecieveInterval.Value = value;
                }
                else if(!succeeded)
                {
                    // Otherwise in the case of a failure set an error on the property
                    Validation.SetInvalidSelectionError(this, "ReceiveInterval",
                        Resources.String_Modem_RecieveInterval);
                }

                // Same rule as transmit: Always forces start + 5 minutes, and other intervals
                // restore the backed-up end.
                if (value == TimeInterval.Always)
                {
                    // Calculate an appropriate end time and set it to receive end.
                    ReceiveEnd = new System.DateTime(ReceiveStart.Ticks).AddMinutes(5);
                }
                else if (m_BackupReceiveEndTime != null)
                {
                    // If we have a backup end time then set the ReceiveEnd to it
                    ReceiveEnd = new System.DateTime(m_BackupReceiveEndTime.Value.Ticks);
                }

                ValidateTimeWindow(ReceiveStart, ReceiveEnd, "ReceiveStart",
                    Resources.String_Modem_ReceiveWindow, ReceiveInterval != TimeInterval.Never);

                OnPropertyChanged("ReceiveInterval");
            }
        }

        public DateTime ReceiveEnd
        {
            get
            {
                return m_ReceiveEnd;
            }
            set
            {
                m_ReceiveEnd = value;
                if(!m_IsPopulating)
                {
                    Logger.Config.ModemPowerSchedule.RecieveWindowEnd.Value = value;
                }
                // Unlike TransmitEnd, the receive backup is the value as set, with no day added.
                if (ReceiveInterval != TimeInterval.Always)
                {
                    // If the interval is not always on then back up the end time if necessary
                    m_BackupReceiveEndTime = new System.DateTime(value.Ticks);
                }

                ValidateTimeWindow(ReceiveStart, ReceiveEnd, "ReceiveStart",
                    Resources.String_Modem_ReceiveWindow, ReceiveInterval != TimeInterval.Never);

                OnPropertyChanged("ReceiveEnd");
            }
        }
        /// <summary>
        /// Gets or sets the <see cref="DateTime"/> window start for message receive 
        /// </summary>
        public DateTime ReceiveStart
        {
            get
            {
                return m_ReceiveStart;
            }
            set
            {
                m_ReceiveStart = value;
                if(!m_IsPopulating)
                {
                    Logger.Config.ModemPowerSchedule.RecieveWindowStart.Value = value;
                }
                // Keeps an always-on receive window at 5 minutes after its start.
                if (ReceiveInterval == TimeInterval.Always)
                {
                    // If always on, update the end time and validation based off this start time
                    ReceiveEnd = GetEndTime(value);
                }
                ValidateTimeWindow(ReceiveStart, ReceiveEnd, "ReceiveStart",
                    Resources.String_Modem_ReceiveWindow, ReceiveInterval != TimeInterval.Never);

                OnPropertyChanged("ReceiveStart");
            }
        }

        public WeekdaySelectionViewModel StandbyDaysViewModel
        {
            get { return m_StandbyDaysViewModel; }
            set
            {
                m_StandbyDaysViewModel = value;
                OnPropertyChanged("StandbyDaysViewModel");
            }
        }

        public DateTime StandbyEnd
        {
            get
            {
                return m_StandbyEnd;
            }
            set
            {
                m_StandbyEnd = value;
                if(!m_IsPopulating)
                {
                    Logger.Config.ModemPowerSchedule.StandbyWindowEnd.Value = value;
                }

                // Standby is always treated as enabled when validated.
                ValidateTimeWindow(StandbyStart, StandbyEnd, "StandbyStart",
                    Resources.String_Modem_StandbyWindow, true);
                OnPropertyChanged("StandbyEnd");
            }
        }

        public DateTime StandbyStart
        {
            get
            {
                return m_StandbyStart;
            }

            set
            {
                m_StandbyStart = value;
                if(!m_IsPopulating)
                {
                    Logger.Config.ModemPowerSchedule.StandbyWindowStart.Value = value;
                }

                ValidateTimeWindow(StandbyStart, StandbyEnd, "StandbyStart",
                    Resources.String_Modem_StandbyWindow, true);
                OnPropertyChanged("StandbyStart");
            }
        }

        #endregion

        private bool ValidateTimeWindow(DateTime startTime, DateTime endTime, string propertyName, string localisedPropertyName, bool isWindowEnabled)
        {
            return true;
        }

        private void UpdateTransmitIntervals ()
        {
            TimeInterval receiveInterval = ReceiveInterval;
            TimeInterval transmitInterval = TransmitInterval;

            List<TimeInterval> availableIntervals = new List<TimeInterval>();

            // The current intervals were captured above because the list is rebuilt from scratch.
            // The list order is the display order: Never first, then shortest to longest, then
            // Always last.
            WindowIntervals.Clear();

            // Add standard windows
            availableIntervals.Add(TimeInterval.Never);
            // If we are a fast flow and using FTP then add the intervals shorter than 15 minutes
            if(Logger.IsFastFlow && UseFTP)
            {
                availableIntervals.Add(TimeInterval.Every1Minute);
                availableIntervals.Add(TimeInterval.Every5Minutes);
                availableIntervals.Add(TimeInterval.Every10Minutes);
            }
            // Add the default 15 minute interval
            availableIntervals.Add(TimeInterval.Every15Minutes);
            availableIntervals.Add(TimeInterval.Every30Minutes);
            availableIntervals.Add(TimeInterval.Every1Hour);
            availableIntervals.Add(TimeInterval.Every2Hours);
            availableIntervals.Add(TimeInterval.Every3Hours);
            availableIntervals.Add(TimeInterval.Every6Hours);
            availableIntervals.Add(TimeInterval.Every8Hours);
            availableIntervals.Add(TimeInterval.Every12Hours);
            availableIntervals.Add(TimeInterval.Always);

            WindowIntervals.AddRange(availableIntervals);

            // An interval not offered any more, such as 1 minute after FTP is turned off, falls
            // back to 15 minutes. Both setters run even when the value is unchanged, so end-time
            // handling is reapplied, and the config is written when not populating.
            if (!WindowIntervals.Contains(receiveInterval))
            {
                ReceiveInterval = TimeInterval.Every15Minutes;
            }
            else
            {
                ReceiveInterval = receiveInterval;
            }

            if (!WindowIntervals.Contains(transmitInterval))
            {
                TransmitInterval = TimeInterval.Every15Minutes;
            }
            else
            {
                TransmitInterval = transmitInterval;
            }
        }
    }
}
