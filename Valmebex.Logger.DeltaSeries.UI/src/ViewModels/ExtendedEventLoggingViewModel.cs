/*
 * Keeps a view of one digital channel's event-counting settings in step with its
 * ConfigureEventChannel command and, for pump run time, with the logger's config. The constructor
 * builds two helper views: one for data type and logging units, filtered by IsPump, and one for
 * calibration units. Their change events come back through handlers that write the command.
 * Populate must run after construction to load the command into the view. While it runs, the
 * IsPopulating flag stops most setters from writing intervals, units or run time. At its end the
 * flag is cleared and a missing logging interval gets a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valmebex.MVVM;
using DalleRex.CommonData;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.Logger.DeltaSeries.Commands;
using System.ComponentModel;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// Edits an event-counting setup for one digital channel; most setters write straight through
    /// to the ConfigureEventChannel command, so that command always holds the edited state.
    /// </summary>
    public class ExtendedEventLoggingViewModel : ViewModelBase, IConfigModule, IDataErrorInfo, IDisposable
    {
        #region Events
        /// <summary>
        /// Raised by the LoggingInterval setter only when not populating, and once at the end of
        /// Populate if the loaded interval was Interval_0.
        /// </summary>
        public event EventHandler LoggingIntervalChanged;
        /// <summary>
        /// Raised on every IsEnabled assignment, including the one made inside Populate, because
        /// that setter does not check IsPopulating.
        /// </summary>
        public event EventHandler EnabledChanged;
        /// <summary>
        /// Raised only for CombinePumpFlows changes made outside Populate.
        /// </summary>
        public event EventHandler CombineChanged;
        /// <summary>
        /// Raised from OnSelectedUnitChanged after the command's units and calibration have been
        /// rewritten, and never while populating.
        /// </summary>
        public event EventHandler UnitsChanged;
        #endregion

        #region Private fields.
        /// <summary>
        /// Read only by SetPumpRunningTime, to pick which run-time fields in the logger config to
        /// write from its channel number and sub-channel.
        /// </summary>
        private DigitalChannel m_Channel;
        /// <summary>
        /// The command every write-through setter and handler updates; Populate reads from it and
        /// also corrects it.
        /// </summary>
        ConfigureEventChannel m_EventCommand;

        /// <summary>
        /// Fields from here to m_PerEventUnit are local copies of values in the command; their
        /// setters write the command as well.
        /// </summary>
        bool m_IsEnabled;
        ExtendedEventSensorType m_SensorType;
        bool m_SendRemoteMessages;
        TimeInterval m_LoggingInterval;
        decimal m_CalibrationFactor;
        RateLoggingEnum m_RateOfLogging;
        Byte m_SensorIndex;
        MessageTypeCode m_SMSMessageType;
        DataUnitsEnum m_PerEventUnit;
        /// <summary>
        /// While true, setters skip side effects such as recomputing intervals, writing pump
        /// run-time and raising change events, so loading the command does not rewrite it.
        /// </summary>
        bool m_IsPopulating;
        UnitsViewModel m_UnitsView;
        CalibrationUnitsViewModel m_CalibrationUnitsView;
        IEnumerable<TimeInterval> m_AvailableLoggingIntervals;
        /// <summary>
        /// Run-time values are held only here and pushed to the logger config; nothing in this
        /// class reads them back from the config.
        /// </summary>
        int m_PumpRunningTimeMinutes;
        int m_PumpRunningTimeHours;
        RelayCommand m_EditPumpFlowRatesCommand;
        bool m_CombinePumpFlows;
        bool m_IsPump;
        DeltaLogger m_Logger;
        #endregion

        #region Properties
        /// <summary>
        /// Hours and minutes are always written to the config as a pair, so each setter reads the
        /// other property for its partner. For example, with hours at 3, setting minutes to 45
        /// calls SetPumpRunningTime(3, 45).
        /// </summary>
        public int PumpRunningTimeMinutes
        {
            get { return m_PumpRunningTimeMinutes; }
            set
            {
                m_PumpRunningTimeMinutes = value;
                if (!IsPopulating)
                    SetPumpRunningTime(Convert.ToUInt32(PumpRunningTimeHours).Min(UInt32.MaxValue), Convert.ToByte(value).Min((byte)255));

                OnPropertyChanged(() => PumpRunningTimeMinutes);
            }
        }

        public int PumpRunningTimeHours
        {
            get { return m_PumpRunningTimeHours; }
            set
            {
                m_PumpRunningTimeHours = value;
                if (!IsPopulating)
                    SetPumpRunningTime(Convert.ToUInt32(value).Min(UInt32.MaxValue), Convert.ToByte(PumpRunningTimeMinutes).Min((byte)255));
                OnPropertyChanged(() => PumpRunningTimeHours);
            }
        }

        public RelayCommand EditPumpFlowRatesCommand
        {
            get { return m_EditPumpFlowRatesCommand; }
            set { m_EditPumpFlowRatesCommand = value; OnPropertyChanged(() => EditPumpFlowRatesCommand); }
        }

        public bool CombinePumpFlows
        {
            get { return m_CombinePumpFlows; }
            set
            {
                m_CombinePumpFlows = value;
                // Runs even while populating, so the sensor type in the command is overwritten
                // from IsPump and CombinePumpFlows.
                SyncPumpOptions();
                if (!IsPopulating && CombineChanged != null)
                    CombineChanged(this, EventArgs.Empty);
                OnPropertyChanged(() => CombinePumpFlows);
            }
        }

        /// <summary>
        /// No IsPopulating check and no change event here; the units refresh and the sensor type
        /// sync run on every assignment.
        /// </summary>
        public bool IsPump
        {
            get { return m_IsPump; }
            set
            {
                m_IsPump = value;
                // Data types must be refiltered when IsPump changes, because the filter accepts
                // only PumpRunTime for pumps and only PulseWidth otherwise.
                m_UnitsView.RefreshDataTypes();
                SyncPumpOptions();
                OnPropertyChanged(() => IsPump);
            }
        }

        /// <summary>
        /// ApplyIntervals and SetPumpRunningTime read the logger through this property, so a new
        /// value redirects both.
        /// </summary>
        public DeltaLogger Logger
        {
            get { return m_Logger; }
            set
            {
                m_Logger = value;
                OnPropertyChanged(() => Logger);
            }
        }

        /// <summary>
        /// Assigned once in the constructor from the logger's DigitalLogIntervals.
        /// </summary>
        public IEnumerable<TimeInterval> AvailableLoggingIntervals
        {
            get { return m_AvailableLoggingIntervals; }
            private set
            {
                m_AvailableLoggingIntervals = value;
                OnPropertyChanged(() => AvailableLoggingIntervals);
            }
        }

        public CalibrationUnitsViewModel CalibrationUnitsView
        {
            get { return m_CalibrationUnitsView; }
            set
            {
                m_CalibrationUnitsView = value;
                OnPropertyChanged(() => CalibrationUnitsView);
            }
        }

        public UnitsViewModel UnitsView
        {
            get { return m_UnitsView; }
            set
            {
                m_UnitsView = value;
                OnPropertyChanged(() => UnitsView);
            }
        }

        public bool IsPopulating
        {
            get { return m_IsPopulating; }
            private set
            {
                m_IsPopulating = value;
                OnPropertyChanged(() => IsPopulating);
            }
        }

        /// <summary>
        /// Writes the command directly; unlike OnCalibrationUnitChanged, it does not change the
        /// calibration view's selection.
        /// </summary>
        public DataUnitsEnum PerEventUnit
        {
            get { return m_PerEventUnit; }
            set
            {
                m_PerEventUnit = value;
                m_EventCommand.PerEventUnits.Value = value;
                OnPropertyChanged(() => PerEventUnit);
            }
        }

        public MessageTypeCode SMSMessageType
        {
            get { return m_SMSMessageType; }
            set
            {
                m_SMSMessageType = value;
                m_EventCommand.SMSMessageType.Value = value;
                OnPropertyChanged(() => SMSMessageType);
            }
        }

        public Byte SensorIndex
        {
            get { return m_SensorIndex; }
            set
            {
                m_SensorIndex = value;
                m_EventCommand.SensorIndex.Value = value;
                OnPropertyChanged(() => SensorIndex);
            }
        }

        /// <summary>
        /// ApplyCalibration overwrites the command's rate with the rate of the selected calibration
        /// unit, so a value set here lasts only until calibration is next applied.
        /// </summary>
        public RateLoggingEnum RateOfLogging
        {
            get { return m_RateOfLogging; }
            set
            {
                m_RateOfLogging = value;
                m_EventCommand.RateLoggingEnumerator.RateOfLogging = value;
                OnPropertyChanged(() => RateOfLogging);
            }
        }

        /// <summary>
        /// The field keeps the factor in the selected calibration units, while the command holds it
        /// converted into the logging units.
        /// </summary>
        public decimal CalibrationFactor
        {
            get { return m_CalibrationFactor; }
            set
            {
                m_CalibrationFactor = value;
                // Called during populate too, through ReverseCalibration, which writes the
                // converted factor back to the command.
                ApplyCalibration();
                OnPropertyChanged(() => CalibrationFactor);
            }
        }

        /// <summary>
        /// While populating, only the field changes and the command keeps the interval it was
        /// loaded with. Outside Populate, the full interval set is recomputed.
        /// </summary>
        public TimeInterval LoggingInterval
        {
            get { return m_LoggingInterval; }
            set
            {
                m_LoggingInterval = value;
                if (!IsPopulating)
                {
                    ApplyIntervals(m_LoggingInterval);
                    if (LoggingIntervalChanged != null)
                        LoggingIntervalChanged(this, EventArgs.Empty);
                }
                OnPropertyChanged(() => LoggingInterval);
            }
        }

        public bool SendRemoteMessages
        {
            get { return m_SendRemoteMessages; }
            set
            {
                m_SendRemoteMessages = value;
                m_EventCommand.MessagingEnabledFlag.Value = value;
                OnPropertyChanged(() => SendRemoteMessages);
            }
        }

        /// <summary>
        /// SyncPumpOptions writes the command's sensor type directly, without going through this
        /// property, so after IsPump or CombinePumpFlows changes this property and the command can
        /// hold different values.
        /// </summary>
        public ExtendedEventSensorType SensorType
        {
            get { return m_SensorType; }
            set
            {
                m_SensorType = value;
                m_EventCommand.SensorType.Value = value;
                OnPropertyChanged(() => SensorType);
            }
        }

        public bool IsEnabled
        {
            get { return m_IsEnabled; }
            set
            {
                m_IsEnabled = value;
                m_EventCommand.Enabled.Value = value;
                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
                OnPropertyChanged(() => IsEnabled);
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        ///  Constructor for a new Configuration
        /// </summary>
        public ExtendedEventLoggingViewModel(DeltaLogger logger, DigitalChannel channel, ConfigureEventChannel eventCommand)
        {
            //
            // Store the DigitalChannel
            //
            m_Logger = logger;
            m_Channel = channel;
            m_EventCommand = eventCommand;
            // The logger is dereferenced here, so it must not be null at construction.
            this.AvailableLoggingIntervals = logger.DigitalLogIntervals;

            #region Setup UnitsView
            m_UnitsView = new UnitsViewModel();
            // The default data type is set before the filter handler is attached. The refresh that
            // follows then filters with IsPump still false, so only PulseWidth is offered.
            m_UnitsView.SelectedDataType = LoggingFunctionEnum.PulseWidth;
            m_UnitsView.FilterDataTypes += new EventHandler<FilterEventArgs<LoggingFunctionEnum>>(m_UnitsView_FilterDataTypes);
            m_UnitsView.FilterUnits += new EventHandler<FilterEventArgs<DataUnitsEnum>>(m_UnitsView_FilterUnits);

            m_UnitsView.RefreshDataTypes();
            m_UnitsView.RefreshUnits();

            // The selection handlers are attached only after the refreshes, so selection changes
            // made by those refreshes do not write to the command.
            m_UnitsView.SelectedDataTypeChanged += new EventHandler(m_UnitsView_SelectedDataTypeChanged);
            m_UnitsView.SelectedUnitChanged += new EventHandler(m_UnitsView_SelectedUnitChanged);
            #endregion

            #region Setup CalibrationUnitsView
            // Its DataType is not set here; Populate or a data type change sets it later.
            m_CalibrationUnitsView = new CalibrationUnitsViewModel();
            m_CalibrationUnitsView.Refresh();
            m_CalibrationUnitsView.UnitChanged += new EventHandler(m_CalibrationUnitsView_UnitChanged);
            #endregion
        }
        #endregion Constructors

        #region IConfigModule
        /// <summary>
        /// Both IConfigModule calls do nothing. The handlers on the helper views are attached in
        /// the constructor instead.
        /// </summary>
        public void HookEvents()
        {
        }

        public void UnhookEvents()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads the view from the command. Values the units views cannot offer are replaced in the
        /// command with the current selection, so afterwards the command only holds selectable
        /// units and types.
        /// </summary>
        public void Populate()
        {
            IsPopulating = true;

            // Enabled.Value is itself nullable, and .Value on it requires the command's enabled
            // flag to be set.
            IsEnabled = m_EventCommand.Enabled.Value.Value;
            SensorType = m_EventCommand.SensorType.Value;
            LoggingInterval = m_EventCommand.LoggingInterval.Value;

            // Gives the calibration view the data type before the per-event unit is matched, so
            // the calibration choices match the selected data type.
            m_CalibrationUnitsView.DataType = m_UnitsView.SelectedDataType;

            #region Data Type
            // Only corrects the command; when the loaded type is offered, the units view's
            // selection is left as it is rather than set from the command.
            if (!m_UnitsView.DataTypes.Contains(m_EventCommand.DataType.Value))
                m_EventCommand.DataType.Value = m_UnitsView.SelectedDataType;
            #endregion Data Type

            #region Data Logging Units
            // Because IsPopulating is true, any SelectedUnitChanged handling caused by this
            // assignment skips writing the command and applying calibration.
            if (m_UnitsView.Units.Contains(m_EventCommand.LoggingUnits.Value))
                m_UnitsView.SelectedUnits = m_EventCommand.LoggingUnits.Value;
            else
                m_EventCommand.LoggingUnits.Value = UnitsView.SelectedUnits;
            #endregion Data Logging Units

            #region Calibration
            // The per-event unit is matched by DataUnit; if none matches, the command takes the
            // currently selected calibration unit, which must then not be null.
            if (m_CalibrationUnitsView.Selection.Select(p => p.DataUnit).Contains(m_EventCommand.PerEventUnits.Value))
                m_CalibrationUnitsView.SelectedCalibrationUnit = m_CalibrationUnitsView.Selection.First(p => p.DataUnit == m_EventCommand.PerEventUnits.Value);
            else
                m_EventCommand.PerEventUnits.Value = m_CalibrationUnitsView.SelectedCalibrationUnit.DataUnit;

            // Turns the stored factor back into the selected units, the inverse of
            // ApplyCalibration.
            ReverseCalibration();
            #endregion Calibration
            #region Default Interval
            // Cleared before the default so the setter does apply intervals and raise
            // LoggingIntervalChanged; an unset interval of Interval_0 becomes Interval_15.
            IsPopulating = false;
            if (LoggingInterval == TimeInterval.Interval_0)
                LoggingInterval = TimeInterval.Interval_15;
            #endregion Default Interval
        }

        /// <summary>
        /// Has no IsPopulating check of its own; it runs only from the LoggingInterval setter,
        /// which applies the check.
        /// </summary>
        void ApplyIntervals(TimeInterval loggingInterval)
        {
            // The logging, min/max and SMS intervals are derived together from the logger, so they
            // are always written as a set.
            var intervals = DigitalChannelViewModel.GetIntervals(Logger, loggingInterval);
            m_EventCommand.MinMaxSampleInterval.Value = intervals.MinMaxInterval;
            m_EventCommand.SMSDataInterval.Value = intervals.SMSDataInterval;
            // The command receives the interval returned by GetIntervals, not the argument itself,
            // and the LoggingInterval field is not updated from it.
            m_EventCommand.LoggingInterval.Value = intervals.LoggingInterval;
        }

        /// <summary>
        /// With no calibration unit selected this does nothing, so the command keeps its previous
        /// factor and rate.
        /// </summary>
        void ApplyCalibration()
        {
            if (CalibrationUnitsView.SelectedCalibrationUnit != null)
            {
                // The command stores the factor as a float, so the decimal entered is converted
                // into the logging units and may lose precision.
                m_EventCommand.CalibrationFactor.Value = Convert.ToSingle(CalibrationUnitsView.Convert(CalibrationFactor, UnitsView.SelectedUnits));
                m_EventCommand.RateLoggingEnumerator.RateOfLogging = CalibrationUnitsView.SelectedCalibrationUnit.RateOfLogging;
            }
        }

        /// <summary>
        /// Assigning the property calls ApplyCalibration. The command's factor is therefore
        /// rewritten with the value converted from float to decimal, inverted and converted back
        /// again.
        /// </summary>
        void ReverseCalibration()
        {
            //
            // Populate CalibrationFactor
            //
            CalibrationFactor = CalibrationUnitsView.Inverse(Convert.ToDecimal(m_EventCommand.CalibrationFactor.Value), UnitsView.SelectedUnits);
        }

        /// <summary>
        /// The sensor type is chosen from three cases: not a pump gives Unknown whatever
        /// CombinePumpFlows is; a pump with combined flows gives the combined-pulse type; any other
        /// pump gives the plain run-time type.
        /// </summary>
        void SyncPumpOptions()
        {
            if (IsPump)
                m_EventCommand.SensorType.Value = CombinePumpFlows ? ExtendedEventSensorType.PumpRunTimeWithCalibration_CombinedPulse : ExtendedEventSensorType.PumpRunTimeWithCalibration;
            else
                m_EventCommand.SensorType.Value = ExtendedEventSensorType.Unknown;
        }

        /// <summary>
        /// The command's units and calibration are both updated before UnitsChanged is raised, so
        /// listeners see a consistent command.
        /// </summary>
        void OnSelectedUnitChanged()
        {
            if (!IsPopulating)
            {
                //
                // Populate the Data Logging units
                //
                m_EventCommand.LoggingUnits.Value = UnitsView.SelectedUnits;

                //
                // Sync the Calibration Units
                //
                ApplyCalibration();

                if (UnitsChanged != null)
                    UnitsChanged(this, EventArgs.Empty);
            }
        }

        void OnSelectedDataTypeChanged()
        {
            if (!IsPopulating)
            {
                //
                // Configure the Data Logging command
                //
                m_EventCommand.DataType.Value = UnitsView.SelectedDataType;
            }

            // Runs even while populating so the calibration choices always match the selected data
            // type.
            CalibrationUnitsView.DataType = UnitsView.SelectedDataType;
        }

        /// <summary>
        /// Checks the selection itself because the DataUnit read below needs a selected unit. The
        /// factor is applied before the per-event unit is written.
        /// </summary>
        void OnCalibrationUnitChanged()
        {
            if (!m_IsPopulating && m_CalibrationUnitsView.SelectedCalibrationUnit != null)
            {
                ApplyCalibration();

                //
                // Configure the Per event units.
                //
                m_EventCommand.PerEventUnits.Value = m_CalibrationUnitsView.SelectedCalibrationUnit.DataUnit;
            }
        }

        /// <summary>
        /// Only channels 1 and 2 with sub-channel A or B have run-time fields; any other channel
        /// leaves the logger config unchanged.
        /// </summary>
        private void SetPumpRunningTime(uint hours, byte minutes)
        {
            // Checks the channel number first and then the sub-channel. Neither switch has a
            // default case, so any sub-channel other than A or B writes nothing.
            if (m_Channel.Index.ChannelNumber == 1)
            {
                switch (m_Channel.Index.SubChannel)
                {
                    case SubChannel.A:
                        this.Logger.Config.PumpRunningTime.D1a_Hours.Value = hours;
                        this.Logger.Config.PumpRunningTime.D1a_Minutes.Value = minutes;
                        break;
                    case SubChannel.B:
                        this.Logger.Config.PumpRunningTime.D1b_Hours.Value = hours;
                        this.Logger.Config.PumpRunningTime.D1b_Minutes.Value = minutes;
                        break;
                }
            }
            else if (m_Channel.Index.ChannelNumber == 2)
            {
                switch (m_Channel.Index.SubChannel)
                {
                    case SubChannel.A:
                        this.Logger.Config.PumpRunningTime.D2a_Hours.Value = hours;
                        this.Logger.Config.PumpRunningTime.D2a_Minutes.Value = minutes;
                        break;
                    case SubChannel.B:
                        this.Logger.Config.PumpRunningTime.D2b_Hours.Value = hours;
                        this.Logger.Config.PumpRunningTime.D2b_Minutes.Value = minutes;
                        break;
                }
            }
        }
        #endregion Methods

        #region Event Handlers
        /// <summary>
        /// The three handlers below only forward to the matching On methods, which hold the
        /// IsPopulating checks.
        /// </summary>
        private void m_UnitsView_SelectedUnitChanged(object sender, EventArgs e)
        {
            OnSelectedUnitChanged();
        }

        private void m_UnitsView_SelectedDataTypeChanged(object sender, EventArgs e)
        {
            OnSelectedDataTypeChanged();
        }

        private void m_CalibrationUnitsView_UnitChanged(object sender, EventArgs e)
        {
            OnCalibrationUnitChanged();
        }

        /// <summary>
        /// Makes no filtering decision; each unit keeps whatever acceptance the units view gave it.
        /// </summary>
        void m_UnitsView_FilterUnits(object sender, FilterEventArgs<DataUnitsEnum> e)
        {
        }

        void m_UnitsView_FilterDataTypes(object sender, FilterEventArgs<LoggingFunctionEnum> e)
        {
            // Exactly one data type passes, so the units view always offers a single choice chosen
            // by IsPump.
            e.Accepted = e.Item == (IsPump ? LoggingFunctionEnum.PumpRunTime : LoggingFunctionEnum.PulseWidth);
        }
        #endregion
    }
}
