using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.MVVM;
using Valmebex.MVVM.Threading;
using Valmebex.Logger.DeltaSeries.UI.ViewModels;
using DalleRex.CommonData;
using System.ComponentModel;
using Valmebex.Logger.DeltaSeries.Fields;
using System.Runtime.CompilerServices;
using Valmebex.Logger.DeltaSeries.Commands;
using System.Windows;
using System.Linq.Expressions;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// Base class for a logger channel.  Provides abstract methods that subclasses must implement to meet the requirements of specific channel types,  e.g. thermocouple, relay etc.
    /// </summary>
    public abstract class ChannelViewModel : ViewModelBase, IConfigModule, IDataErrorInfo, IDisposable
    {
        #region Properties

        /// <summary>
        /// Optional reference to a this channel's secondary logging channel, e.g. a channels 'high-rate' logging partner.
        /// </summary>
        public ChannelViewModel SecondaryLoggingChannel
        {
            get
            {
                return _SecondaryLoggingChannel;
            }
            set
            {
                _SecondaryLoggingChannel = value;
                OnPropertyChanged("SecondaryLoggingChannel");
            }
        }

        /// <summary>
        /// Starts true so that setters hit before the first Populate do not copy the CustomName
        /// value to Channel.
        /// </summary>
        private bool _IsPopulating = true;

        /// <summary>
        /// Flag indicating if the channel has completed at least one populate cycle.
        /// </summary>
        protected bool HasPopulated;

        /// <summary>
        ///  A flag used to suppress processing of change events, distinguishing between them initiated from within and outwith the class.
        /// </summary>
        private bool m_IsInitialising = true;
        public bool IsInitialising
        {
            get
            {
                return m_IsInitialising;
            }
            set
            {
                m_IsInitialising = value;
                OnPropertyChanged(() => IsInitialising);
            }
        }

        /// <summary>
        /// Flag that indicates if the custom name is to be displayed in the user interface.  Not all channels support custom names, which are user defined text labels.
        /// </summary>
        private bool m_DisplayCustomName;
        public bool DisplayCustomName
        {
            get
            {
                return m_DisplayCustomName;
            }
            set
            {
                m_DisplayCustomName = value;
                OnPropertyChanged(() => DisplayCustomName);
            }
        }

        /// <summary>
        /// <see cref="UnitsViewModel"/> instance that exposes data types and units.
        /// </summary>
        private UnitsViewModel m_UnitsView;
        public UnitsViewModel UnitsView
        {
            get
            {
                return m_UnitsView;
            }
            set
            {
                m_UnitsView = value;
                OnPropertyChanged(() => UnitsView);
            }
        }

        /// <summary>
        /// Gets and sets a custom text label.  Setting the property will update the underlying channel object.  Not all channels support this optional functionality.
        /// </summary>
        private string m_CustomName = string.Empty; 
        public string CustomName
        {
            get
            {
                return m_CustomName;
            }
            set
            {
                m_CustomName = value;
                // During Populate the name came from the channel, so writing it back is skipped.
                if (!_IsPopulating)
                {
                    Channel.CustomName = m_CustomName;
                }
                OnPropertyChanged("CustomName");
            }
        }

        /// <summary>
        /// Gets the context
        /// </summary>
        public IContext Context
        {
            get
            {
                return _Context;
            }
        }

        /// <summary>
        /// Flag indicating if this object is currently undergoing a populate cycle.
        /// </summary>
        public bool IsPopulating
        {
            get
            {
                return _IsPopulating;
            }
            private set
            {
                _IsPopulating = value;
                OnPropertyChanged("IsPopulating");
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="DeltaLogger"/> object this channel is associated with.
        /// </summary>
        public DeltaLogger Logger
        {
            get
            {
                return _Logger;
            }
            set
            {
                _Logger = value;
                OnPropertyChanged("Logger");
            }
        }

        /// <summary>
        /// Flag indicating if the 'B' set of alarm values are to be displayed in the UI.
        /// </summary>
        public bool DisplayAlarmB
        {
            get
            {
                return _DisplayAlarmB;
            }
            set
            {
                _DisplayAlarmB = value;
                OnPropertyChanged("DisplayAlarmB");
            }
        }

        /// <summary>
        /// Flag indicating if the 'A' set of alarm values are to be displayed in the UI.
        /// </summary>
        public bool DisplayAlarmA
        {
            get
            {
                return _DisplayAlarmA;
            }
            set
            {
                _DisplayAlarmA = value;
                OnPropertyChanged("DisplayAlarmA");
            }
        }

        /// <summary>
        /// Gets or sets the underlying channel object this model represents.
        /// </summary>
        public Channel Channel
        {
            get
            {
                return _Channel;
            }
            set
            {
                _Channel = value;
            }
        }

        private Channel _Channel;
        private bool _IsEnabled;
        private TimeInterval _SelectedDataInterval;
        private bool _SendDataReports;
        private ContextCollection<TimeInterval> _AvailableTimeIntervals;
        private bool _DisplayAlarmA;
        private bool _DisplayAlarmB;
        private DeltaLogger _Logger;
        private ChannelViewModel _SecondaryLoggingChannel;
        private bool _PreferredSecondaryLoggingStatus;
        private IContext _Context;

        /// <summary>
        /// Gets the collection of <see cref="TimeInterval"/> enumerations that are valid for this channel.
        /// </summary>
        public ContextCollection<TimeInterval> AvailableTimeIntervals
        {
            get
            {
                return _AvailableTimeIntervals;
            }
        }

        /// <summary>
        /// Generic object that enables user interface elements with multiple contexts to keep track of their selection, saving and restoring between changes.
        /// </summary>
        private object m_SelectionMisc;
        public object SelectionMisc
        {
            get
            {
                return m_SelectionMisc;
            }
            set
            {
                m_SelectionMisc = value;
                OnPropertyChanged("SelectionMisc");
            }
        }

        /// <summary>
        /// Gets and sets the selected <see cref="TimeInterval"/> value.
        /// </summary>
        public TimeInterval SelectedDataInterval
        {
            get
            {
                return _SelectedDataInterval;
            }
            set
            {
                // The old value is captured before the overwrite so OnDataIntervalChanged receives
                // both. The hook runs on every set, including repeats of the same value and the
                // set made in Populate.
                var oldValue = _SelectedDataInterval;
                _SelectedDataInterval = value;
                OnPropertyChanged("SelectedDataInterval");
                OnDataIntervalChanged(oldValue, value);
            }
        }

        /// <summary>
        /// Flag determining if this channel sends data reports, stored in the channel's messaging configuration.
        /// </summary>
        public bool SendDataReports
        {
            get
            {
                return _SendDataReports;
            }
            set
            {
                // The XOR detects a real toggle. The configuration field is written on every set,
                // but OnSendDataReportsChanged runs only when the value actually flips.
                var changed = _SendDataReports ^ value;
                _SendDataReports = value;
                _Channel.Configuration.MessagingEnabled.Value = value;
                OnPropertyChanged("SendDataReports");
                if (changed)
                {
                    OnSendDataReportsChanged();
                }
            }
        }

        /// <summary>
        /// Flag indicating if this channel is enabled to log.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                var changed = _IsEnabled ^ value;
                _IsEnabled = value;
                _Channel.Configuration.Enabled.Value = value;
                // The secondary channel follows this one. Disabling remembers the secondary's
                // state and forces it off, and enabling restores what was remembered. The
                // remembered state starts false, so an enable before any disable, including the
                // one in Populate, switches the secondary off.
                if (SecondaryLoggingChannel != null)
                {
                    if (value)
                    {
                        SecondaryLoggingChannel.IsEnabled = _PreferredSecondaryLoggingStatus;
                    }
                    else
                    {
                        _PreferredSecondaryLoggingStatus = SecondaryLoggingChannel.IsEnabled;
                        SecondaryLoggingChannel.IsEnabled = false;
                    }
                }
                OnPropertyChanged("IsEnabled");
                if (changed)
                {
                    OnIsEnabledChanged(value);
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Filters are hooked before the refresh so the first lists already apply the subclass
        /// rules. Note that these virtual rules run before the derived constructor body.
        /// Selection-changed handlers are hooked only after the refresh, so any selection change
        /// the first fill raises is not handled.
        /// </summary>
        public ChannelViewModel(IContext context, DeltaLogger logger, Channel channel)
            : base()
        {
            _Context = context;
            _Channel = channel;
            _Logger = logger;

            _AvailableTimeIntervals = new ContextCollection<TimeInterval>(context);

            // Create the units UI collection object, wires up events and populates it.
            UnitsView = new UnitsViewModel();
            UnitsView.FilterDataTypes += new EventHandler<FilterEventArgs<LoggingFunctionEnum>>(UnitsView_FilterDataTypes);
            UnitsView.FilterUnits += new EventHandler<FilterEventArgs<DataUnitsEnum>>(UnitsView_FilterUnits);
            UnitsView.RefreshDataTypes();
            UnitsView.RefreshUnits();
            UnitsView.SelectedUnitChanged += new EventHandler(UnitsView_SelectedUnitChanged);
            UnitsView.SelectedDataTypeChanged += new EventHandler(UnitsView_SelectedDataTypeChanged);
        }

        /// <summary>
        /// Called after the object has been built to populate some channel specific U.I items, such as the time intervals that are valid for this channel.  
        /// </summary>
        protected abstract void OnInit();

        /// <summary>
        /// Valid exactly when the Errors collection from the base class is empty.
        /// </summary>
        public virtual bool IsValid()
        {
            return Errors.Count == 0;
        }

        public virtual IEnumerable<ValidationErrorViewModel> GetValidationErrors()
        {
            return TrayModuleViewModelBase.GetValidationErrors(this);
        }

        public void UpdateTimeIntervals(IEnumerable<TimeInterval> availableTimeIntervals)
        {
            AvailableTimeIntervals.Clear();
            foreach (TimeInterval interval in availableTimeIntervals)
            {
                AvailableTimeIntervals.Add(interval);
            }
        }

        public abstract RecommendedDataIntervals GetIntervals(TimeInterval loggingInterval);

        /// <summary>
        /// Called after model has been initialised to populate it with data contained in the underlying <see cref="Channel"/> object.
        /// </summary>
        public void Populate()
        {
            // When called off the context's thread, it re-runs itself through Context and returns.
            if (!Context.IsSynchronized)
            {
                Context.Invoke(() => Populate());
                return;
            }

            // IsPopulating suppresses write-back only in CustomName and the units and data-type
            // handlers. IsEnabled, SelectedDataInterval and SendDataReports still write to Channel
            // here.
            IsPopulating = true;

            CustomName = _Channel.CustomName;
            // Reading .Value on the nullable throws InvalidOperationException if the field holds
            // null. The same applies to MessagingEnabled below.
            IsEnabled = _Channel.Configuration.Enabled.Value.Value;
            SelectedDataInterval = GetDataInterval(_Channel.Configuration.LogInterval.Value, _Channel.Configuration.SMSDataInterval.Value);

            SendDataReports = _Channel.Configuration.MessagingEnabled.Value.Value;

            // If the channel's stored data type is not among those this channel type allows, the
            // model's current selection is written back so the channel matches the UI. Units are
            // handled the same way below.
            if (m_UnitsView.DataTypes.Contains(Channel.Configuration.ChannelDescriptionEnum.Value))
            {
                m_UnitsView.SelectedDataType = Channel.Configuration.ChannelDescriptionEnum.Value;
            }
            else
            {
                Channel.Configuration.ChannelDescriptionEnum.Value = m_UnitsView.SelectedDataType;
            }

            if (m_UnitsView.Units.Contains(Channel.Configuration.UnitsEnum.Value))
            {
                m_UnitsView.SelectedUnits = Channel.Configuration.UnitsEnum.Value;
            }
            else
            {
                Channel.Configuration.UnitsEnum.Value = UnitsView.SelectedUnits;
            }

            OnPopulate();

            // HasPopulated is set only after IsPopulating clears. Data-type edits reach the
            // channel only once a full populate has completed.
            IsPopulating = false;

            HasPopulated = true;
        }

        /// <summary>
        /// Only Deg_C, Volts_Pos and Volts_Neg have a default. Any other data type gives
        /// DataUnitsEnum.None.
        /// </summary>
        private DataUnitsEnum GetDefaultUnit(LoggingFunctionEnum dataType)
        {
            DataUnitsEnum result = DataUnitsEnum.None;

            switch (dataType)
            {
                case LoggingFunctionEnum.Deg_C:
                    result = DataUnitsType.GetDefaultUnits(LoggingFunctionEnum.Deg_C, DataUnitsEnum.Deg_C);
                    break;
                case LoggingFunctionEnum.Volts_Pos:
                    result = DataUnitsType.GetDefaultUnits(LoggingFunctionEnum.Volts_Pos, DataUnitsEnum.Volts);
                    break;
                case LoggingFunctionEnum.Volts_Neg:
                    result = DataUnitsType.GetDefaultUnits(LoggingFunctionEnum.Volts_Neg, DataUnitsEnum.Volts_Neg);
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// IsInitialising brackets HookEvents and OnInit. Config field changes raised while OnInit
        /// runs reach OnChannelConfigFieldChanged with the flag still true.
        /// </summary>
        public void Init()
        {
            IsInitialising = true;

            DisplayName = _Channel.ToString();

            HookEvents();
            OnInit();

            IsInitialising = false;
        }

        protected abstract void OnPopulate();

        protected abstract void OnChannelConfigFieldChanged(FieldBase field);

        /// <summary>
        /// Logging, sample and min/max intervals all equal the logging interval. Only the report
        /// interval is derived: a 10-minute logging interval gives a 1-hour report interval, and a
        /// 2-hour logging interval gives 15 minutes. Without a modem the report interval is always
        /// NoInterval. HasModem holding null throws.
        /// </summary>
        public static RecommendedDataIntervals GetIntervals(DeltaLogger logger, TimeInterval loggingInterval)
        {
            RecommendedDataIntervals intervals = new RecommendedDataIntervals();

            if (TimeIntervalClass.ToTimeSpan(loggingInterval) < TimeIntervalClass.ToTimeSpan(TimeInterval.Hours1))
            {
                intervals.SMSDataInterval = TimeInterval.Hours1;
            }
            else if (TimeIntervalClass.ToTimeSpan(loggingInterval) > TimeIntervalClass.ToTimeSpan(TimeInterval.Hours1))
            {
                intervals.SMSDataInterval = TimeInterval.Minutes15;
            }
            else
            {
                intervals.SMSDataInterval = loggingInterval;
            }

            intervals.LoggingInterval = intervals.SampleInterval = intervals.MinMaxInterval = loggingInterval;

            if (!logger.Config.LoggerInformation.HasModem.Value.Value)
            {
                intervals.SMSDataInterval = TimeInterval.NoInterval;
            }

            return intervals;
        }

        protected virtual bool IsDataTypeValid(LoggingFunctionEnum dataType)
        {
            return true;
        }

        protected virtual bool IsUnitValid(DataUnitsEnum unit)
        {
            return true;
        }

        protected virtual void OnSelectedUnitChanged()
        {
            // Units are written back whenever not populating, including during Init.
            if (!IsPopulating)
            {
                Channel.Configuration.UnitsEnum.Value = UnitsView.SelectedUnits;
            }
        }

        protected virtual void OnSelectedDataTypeChanged()
        {
            // Written back only when all three hold: not populating, not initialising, and at
            // least one populate has completed.
            if (!IsPopulating && !IsInitialising && HasPopulated)
            {
                Channel.Configuration.ChannelDescriptionEnum.Value = UnitsView.SelectedDataType;
            }
        }

        protected virtual void OnIsEnabledChanged(bool newValue)
        {
 
        }

        protected virtual void OnSendDataReportsChanged()
        {
        }

        /// <summary>
        /// Defaults to the logging interval as the selected data interval. The SMS interval is
        /// ignored here.
        /// </summary>
        protected virtual TimeInterval GetDataInterval(TimeInterval LoggingInterval, TimeInterval SMSDataInterval)
        {
            return LoggingInterval;
        }

        /// <summary>
        /// Reads SelectedDataInterval, which already holds newInterval. The alarm function's sample
        /// interval is kept equal to the configuration sample interval. Once events are hooked,
        /// each write can raise OnChannelConfigFieldChanged.
        /// </summary>
        protected virtual void OnDataIntervalChanged(TimeInterval oldInterval, TimeInterval newInterval)
        {
            var intervals = GetIntervals(SelectedDataInterval);
            Channel.Configuration.SMSDataInterval.Value = intervals.SMSDataInterval;
            Channel.Configuration.LogInterval.Value = intervals.LoggingInterval;
            Channel.Configuration.MinMaxSampleInterval.Value = intervals.MinMaxInterval;
            Channel.Alarm.AlarmFunction.SampleInterval.Value = Channel.Configuration.SampleInterval.Value = intervals.SampleInterval;
        }

        private void UnitsView_SelectedDataTypeChanged(object sender, EventArgs e)
        {
            OnSelectedDataTypeChanged();
        }

        private void UnitsView_SelectedUnitChanged(object sender, EventArgs e)
        {
            OnSelectedUnitChanged();
        }

        private void UnitsView_FilterUnits(object sender, FilterEventArgs<DataUnitsEnum> e)
        {
            // Filters only narrow: an item already rejected stays rejected, and the subclass rule
            // can only remove more.
            if (e.Accepted)
            {
                e.Accepted = IsUnitValid(e.Item);
            }
        }

        private void UnitsView_FilterDataTypes(object sender, FilterEventArgs<LoggingFunctionEnum> e)
        {
            if (e.Accepted)
            {
                e.Accepted = IsDataTypeValid(e.Item);
            }
        }

        /// <summary>
        /// Each call adds another subscription. UnhookEvents removes one per call, so calls must be
        /// paired.
        /// </summary>
        public void HookEvents()
        {
            _Channel.Configuration.Fields.FieldValueChanged += new EventHandler<FieldValueChangedEventArgs>(Fields_FieldValueChanged);
        }

        public void UnhookEvents()
        {
            _Channel.Configuration.Fields.FieldValueChanged -= new EventHandler<FieldValueChangedEventArgs>(Fields_FieldValueChanged);
        }

        private void Fields_FieldValueChanged(object sender, FieldValueChangedEventArgs e)
        {
            OnChannelConfigFieldChanged(e.ChangedField);
        }

        /// <summary>
        /// Unhooks so the channel configuration's event no longer references this model after
        /// disposal.
        /// </summary>
        protected override void OnDispose()
        {
            UnhookEvents();
            base.OnDispose();
        }

        public override string ToString()
        {
            return DisplayName;
        }
        #endregion
    }
}
