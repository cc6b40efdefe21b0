/*
 * Edits event logging and change-of-state alarms for one sub-channel, A or B, of a DigitalChannel.
 * The constructor picks that sub-channel's EventConfiguration, AlarmFunction and
 * AlarmDescriptions, and Populate copies their values into the properties while _Populating is
 * set. The alarm-state setters skip writing back during Populate. EventValue, IsActiveOnHigh,
 * ChangeOfStateAlarmsEnabled and the event type, however, are written into the configuration every
 * time they are set. The chosen event type also sets the channel's sensor type through
 * SetSensorType and decides whether the shared ExtendedEventLoggingViewModel may stay enabled.
 * AlarmState pairs a display name with the report mask it stands for.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Valmebex.Logger.DeltaSeries.Commands;
using DalleRex.CommonData;
using Valmebex.Logger.DeltaSeries;
using Valmebex.UILibrary.Wpf;
using Valmebex.MVVM;
using Valmebex.MVVM.Threading;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class DigitalEventLoggingViewModel : Valmebex.MVVM.ViewModelBase, IConfigModule, IDataErrorInfo
    {

        private SubChannel _SubChannel = SubChannel.NA;
        private bool _Populating;
        private EventConfiguration _EventConfig;
        private DigitalChannel _Channel;
        private AlarmFunction _AlarmFunction;
        private AlarmState _SelectedHighAlarmState;
        private AlarmState _SelectedLowAlarmState;
        private AlarmDescriptions _AlarmDescriptions;
        private ContextCollection<AlarmState> _AvailableAlarmStates;
        private bool _ChangeOfStateAlarmsEnabled;
        private bool _IsActiveOnHigh;
        private decimal _EventValue = 0.0M;
        private DataUnitsEnum _Units;
        private ContextCollection<EventDataBlockTypes> _AvailableEventTypes;
        private EventDataBlockTypes _SelectedEventType = EventDataBlockTypes.Alarm;
        private string m_ChannelDescription;
        private string m_HighStateDescription;
        private string m_LowStateDescription;
        /// <summary>
        /// Starts as true, so SetSensorType maps the event type until SetEventLoggingStatus turns
        /// logging off.
        /// </summary>
        private bool _EventLoggingEnabled = true;

        #region Private Members

        private DeltaLogger m_Logger;
        private ExtendedEventLoggingViewModel m_ExtendedEventLoggingVM;
        private bool m_AllowExtendedEvent;
        /// <summary>
        /// Stays null until extended logging is first disallowed. From then on it holds the enabled
        /// state to restore when logging is allowed again, and it is never reset to null.
        /// </summary>
        private bool? m_PreferExtendedEvent = null;


        #endregion

        #region Public Properiteis


        public bool AllowExtendedEvent
        {
            get
            {
                return this.m_AllowExtendedEvent;
            }
            set
            {
                // setValue is true only when the allowed state actually changes, and a restore
                // happens only then. For example, with extended logging enabled, disallowing
                // stores true and disables it, and allowing again restores true. Allowing while
                // already allowed leaves IsEnabled as it is.
                bool setValue = !this.m_AllowExtendedEvent.Equals(value);

                this.m_AllowExtendedEvent = value;
                if (!this.m_AllowExtendedEvent)
                {
                    // if we have disabled the extended logging, we must disable it in 
                    // the VM, but we should store the current value so we can return if
                    // the user reselects the item
                    this.m_PreferExtendedEvent = ExtendedEventLoggingVM.IsEnabled;
                    
                    ExtendedEventLoggingVM.IsEnabled = false;
                }
                else
                {
                    //if a preference was stored when extended logging was disabled
                    if (this.m_PreferExtendedEvent.HasValue)
                    {
                        //and the value has changed, restore it
                        if (setValue)
                        {
                            ExtendedEventLoggingVM.IsEnabled = this.m_PreferExtendedEvent.Value;
                        }
                    }
                }

                OnPropertyChanged(() => this.AllowExtendedEvent);
            }
        }

        public ExtendedEventLoggingViewModel ExtendedEventLoggingVM
        {
            get
            {
                return this.m_ExtendedEventLoggingVM;
            }
            set
            {
                this.m_ExtendedEventLoggingVM = value;
                OnPropertyChanged(() => this.ExtendedEventLoggingVM);
            }
        }

        public DeltaLogger Logger
        {
            get { return m_Logger; }
            set
            {
                m_Logger = value;
                OnPropertyChanged(() => Logger);
            }
        }

        public string LowStateDescription
        {
            get
            {
                return m_LowStateDescription;
            }
            set
            {

                m_LowStateDescription = value;

                string colname = "LowStateDescription";
                RemovePropertyErrors(colname);

                // The field keeps and shows the value even when it is invalid. Errors from the
                // previous attempt are cleared first, and only a value that passes both the GSM
                // 7-bit check and the 24-character limit reaches _AlarmDescriptions. The change
                // notification is raised by name in either case.
                if (Validation.ValidateGSM7Bit(this, colname, Resources.String_DigitalChanConfig_LowStateDescription, value) &&
                    Validation.ValidateStringLength(this, colname, value, Resources.String_DigitalChanConfig_LowStateDescription, 24, true))
                {
                    _AlarmDescriptions.LowStateDescription = value;
                }

                OnPropertyChanged(colname);
            }
        }

        public string HighStateDescription
        {
            get
            {
                return m_HighStateDescription;
            }
            set
            {

                m_HighStateDescription = value;

                string colname = "HighStateDescription";
                RemovePropertyErrors(colname);

                // Same rule as LowStateDescription: the value is stored in the shared descriptions
                // only when both checks pass.
                if (Validation.ValidateGSM7Bit(this, colname, Resources.String_DigitalChanConfig_HighStateDescription, value) &&
                    Validation.ValidateStringLength(this, colname, value, Resources.String_DigitalChanConfig_HighStateDescription, 24, true))
                {
                    _AlarmDescriptions.HighStateDescription = value;
                }

                OnPropertyChanged(colname);
            }
        }

        public string ChannelDescription
        {
            get { return m_ChannelDescription; }
            set
            {

                m_ChannelDescription = value;

                string colname = "ChannelDescription";
                RemovePropertyErrors(colname);

                // Same validation as the state descriptions. PopulateAlarmDescriptions assigns
                // through this setter, so a value loaded from the logger is validated too.
                if (Validation.ValidateGSM7Bit(this, colname, Resources.String_DigitalChanConfig_ChannelDescription, value) &&
                    Validation.ValidateStringLength(this, colname, value, Resources.String_DigitalChanConfig_ChannelDescription, 24, true))
                {
                    _AlarmDescriptions.ChannelDescription = value;
                }

                OnPropertyChanged(colname);
            }
        }

        public AlarmState SelectedLowAlarmState
        {
            get
            {
                return _SelectedLowAlarmState;
            }
            set
            {
                _SelectedLowAlarmState = value;
                if (!_Populating)
                {
                    // The selected state's mask is copied as an array into the low-alarm enable
                    // mask. During Populate this write is skipped, so choosing the matching state,
                    // or the fallback, leaves the logger's mask unchanged.
                    _AlarmFunction.LowAlarmEnableMask.Value = _SelectedLowAlarmState.BitMask.ToArray();
                }
                OnPropertyChanged(() => SelectedLowAlarmState);
            }
        }

        public AlarmState SelectedHighAlarmState
        {
            get { return _SelectedHighAlarmState; }
            set
            {
                _SelectedHighAlarmState = value;
                if (!_Populating)
                {
                    // The high-alarm mask follows the same rule as the low one.
                    _AlarmFunction.HighAlarmEnableMask.Value = _SelectedHighAlarmState.BitMask.ToArray();
                }
                OnPropertyChanged(() => SelectedHighAlarmState);
            }
        }

        public bool EventLoggingEnabled
        {
            get { return _EventLoggingEnabled; }
            set
            {
                _EventLoggingEnabled = value;
                OnPropertyChanged(() => EventLoggingEnabled);
            }
        }

        public EventDataBlockTypes SelectedEventType
        {
            get
            {
                return _SelectedEventType;
            }
            set
            {
                _SelectedEventType = value;
                // The event type is written even during Populate. There it is either the value
                // just read or the Alarm fallback, and in the fallback case the fallback becomes
                // the stored type.
                _EventConfig.EventType.Value = SelectedEventType; 

                // SetSensorType returns at once during Populate.
                SetSensorType();

                if (value != EventDataBlockTypes.None)
                {
                    if (!this._Populating)
                    {
                        // Outside Populate, any type other than None asks the channel to set up
                        // alarm descriptions for this sub-channel. PopulateAlarmDescriptions then
                        // reads them back into the properties.
                        _Channel.SetAlarmDescriptions(_SubChannel);
                    }
                }

                PopulateAlarmDescriptions();

                // Extended logging is allowed only for Occurrences and Log, and IsPump is true
                // only for Occurrences. For example, switching from Log to Alarm saves the
                // extended enabled state and turns it off.
                AllowExtendedEvent = _SelectedEventType == EventDataBlockTypes.Occurrences || _SelectedEventType == EventDataBlockTypes.Log;
                ExtendedEventLoggingVM.IsPump = _SelectedEventType == EventDataBlockTypes.Occurrences;

                OnPropertyChanged(() => SelectedEventType);
            }
        }

        public ContextCollection<EventDataBlockTypes> AvailableEventTypes
        {
            get { return _AvailableEventTypes; }
            set
            {
                _AvailableEventTypes = value;
                OnPropertyChanged(() => AvailableEventTypes);
            }
        }

        /// <summary>
        /// Gets or sets the eventValue
        /// </summary>
        public Decimal EventValue
        {
            get { return _EventValue; }
            set
            {
                _EventValue = value;
                // The command stores a float, so the decimal is converted and may be rounded to
                // float precision.
                _EventConfig.EventValue.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => EventValue);
            }
        }

        /// <summary>
        /// Gets or sets the units
        /// </summary>
        public DataUnitsEnum Units
        {
            get { return _Units; }
            set
            {
                _Units = value;
                OnPropertyChanged(() => Units);
            }
        }

        /// <summary>
        /// Gets or sets the isActiveOnHigh
        /// </summary>
        public bool IsActiveOnHigh
        {
            get { return _IsActiveOnHigh; }
            set
            {
                _IsActiveOnHigh = value;
                // Written to the event configuration on every set, including during Populate.
                _EventConfig.IsActiveOnHigh.Value = IsActiveOnHigh;
                OnPropertyChanged(() => IsActiveOnHigh);
            }
        }

        /// <summary>
        /// Gets or sets the changeOfStateAlarmsEnabled
        /// </summary>
        public bool ChangeOfStateAlarmsEnabled
        {
            get { return _ChangeOfStateAlarmsEnabled; }
            set
            {
                _ChangeOfStateAlarmsEnabled = value;
                // Written to the alarm function on every set, including during Populate.
                _AlarmFunction.Enabled.Value = ChangeOfStateAlarmsEnabled;
                OnPropertyChanged(() => ChangeOfStateAlarmsEnabled);
            }
        }

        public ContextCollection<AlarmState> AvailableAlarmStates
        {
            get { return _AvailableAlarmStates; }
            set
            {
                _AvailableAlarmStates = value;
                OnPropertyChanged(() => AvailableAlarmStates);
            }
        }
        #endregion

        public DigitalEventLoggingViewModel(IContext context, DeltaLogger logger, DigitalChannel channel, SubChannel subChannel, ExtendedEventLoggingViewModel extendedVM)
        {
            ExtendedEventLoggingVM = extendedVM;

            _AvailableAlarmStates = new ContextCollection<AlarmState>(context);
            _AvailableEventTypes = new ContextCollection<EventDataBlockTypes>(context);

            m_Logger = logger;
            _Channel = channel;
            _SubChannel = subChannel;

            // Each mask has three slots: slot 0 is null in every entry, slot 1 is SMS and slot 2
            // is FTP. Entry 0, None, is Populate's fallback when no mask matches.
            AvailableAlarmStates.AddRange(new[]
            {
                new AlarmState(Resources.String_AlarmConfigurations_None, new bool?[] {null, false, false}),
                new AlarmState(Resources.String_Modem_SMS, new bool?[] {null, true, false}),
                new AlarmState(Resources.String_Modem_FTP, new bool?[] {null, false, true}),
                new AlarmState(Resources.String_Modem_SMSAndFTP, new bool?[] {null, true, true})
            });

            // Alarm comes first, so it is Populate's fallback event type; None is added last.
            AvailableEventTypes.AddRange(new EventDataBlockTypes[] { EventDataBlockTypes.Alarm, EventDataBlockTypes.Occurrences, EventDataBlockTypes.Log});
            AvailableEventTypes.Add(EventDataBlockTypes.None);

            // Only A and B assign the three configuration objects. Any other sub-channel leaves
            // them null, and later members that use them throw.
            switch (_SubChannel)
            {
                case SubChannel.A:
                    _EventConfig = _Channel.EventConfigSubChannelA;
                    _AlarmFunction = _Channel.Alarm.AlarmFunction;
                    _AlarmDescriptions = _Channel.Alarm.AlarmDescriptions;
                    break;
                case SubChannel.B:
                    _EventConfig = _Channel.EventConfigSubChannelB;
                    _AlarmFunction = _Channel.SubAlarm.AlarmFunction;
                    _AlarmDescriptions = _Channel.SubAlarm.AlarmDescriptions;
                    break;
            }

            // The title uses the channel's type and number with the sub-channel passed in.
            ChannelIndex index = new ChannelIndex(channel.Index.ChannelNumber, channel.Index.ChannelType, subChannel);
            this.DisplayName = string.Format(Resources.String_TrayTitle_DigitalEventLogging, index.ToString());

        }

        /// <summary>
        /// Wraps the mask in a nameless AlarmState so that AlarmState.Equals compares masks only.
        /// Returns true with the first entry of AvailableAlarmStates whose mask is equal, or false
        /// with null when none is equal.
        /// </summary>
        private bool GetMatchingAlarmState(IEnumerable<bool?> compareValue, out AlarmState matchingState)
        {
            AlarmState compareState = new AlarmState(string.Empty, compareValue);
            foreach (AlarmState state in AvailableAlarmStates)
            {
                if (state.Equals(compareState))
                {
                    matchingState = state;
                    return true;
                }
            }

            matchingState = null;
            return false;
        }

        /// <summary>
        /// Assigns the field directly, so no change notification is raised for EventLoggingEnabled,
        /// and then recomputes the sensor type.
        /// </summary>
        public void SetEventLoggingStatus(bool status)
        {
            _EventLoggingEnabled = status;
            SetSensorType();
        }

        /// <summary>
        /// Maps the selection to the sub-channel's digital-event sensor type. Log gives Log; Alarm,
        /// Occurrences and None give EventState; any other type, or logging turned off, gives NA.
        /// The early return during Populate means loading never changes the sensor type.
        /// </summary>
        public void SetSensorType()
        {
            if (_Populating) return;

            EventType sensorType = EventType.NA;
            if (_EventLoggingEnabled)
            {
                if (SelectedEventType == EventDataBlockTypes.Log)
                {
                    sensorType = EventType.Log;
                }
                // Treat pump as alarm
                else if (SelectedEventType == EventDataBlockTypes.Alarm||
                         SelectedEventType == EventDataBlockTypes.Occurrences ||
                         SelectedEventType == EventDataBlockTypes.None)
                {
                    sensorType = EventType.EventState;
                }
                else
                {
                    sensorType = EventType.NA;
                }
            }
            else
            {
                sensorType = EventType.NA;
            }

            // Only sub-channels A and B have a sensor-type slot; any other value writes nothing.
            switch (_SubChannel)
            {
                case SubChannel.A:
                    _Channel.DigitalCommand.SensorType.DigitalEventsA = sensorType;
                    break;
                case SubChannel.B:
                    _Channel.DigitalCommand.SensorType.DigitalEventsB = sensorType;
                    break;
            }
        }

        private void PopulateAlarmDescriptions()
        {
            // Assigning through the properties runs validation, and values that pass are written
            // back into _AlarmDescriptions.
            ChannelDescription = _AlarmDescriptions.ChannelDescription;
            if (ChannelDescription == null)
            {
                // A missing channel description defaults to the channel type, a space, then the
                // number followed by the channel's own lowercase sub-channel name. For example,
                // number 3 with sub-channel A ends in " 3a".
                ChannelDescription = string.Format("{0} {1}{2}", _Channel.Index.ChannelType, _Channel.Index.ChannelNumber, _Channel.Index.SubChannel.ToString().ToLower());
            }
            HighStateDescription = _AlarmDescriptions.HighStateDescription;
            LowStateDescription = _AlarmDescriptions.LowStateDescription;
        }

        #region IConfigModule Members

        /// <summary>
        /// Hooks up the inherent events of the logger to the config module.
        /// </summary>
        public void HookEvents()
        { }

        /// <summary>
        /// Unhooks the inherent events of the logger from the config module.
        /// </summary>
        public void UnhookEvents()
        { }

        /// <summary>
        /// Populate the configuration module based on the latest config information in the logger.
        /// </summary>
        public void Populate()
        {
            _Populating = true;

            // The extended view model is populated first. That way, when SelectedEventType sets
            // AllowExtendedEvent below, any IsEnabled value it saves or turns off has already been
            // loaded.
            ExtendedEventLoggingVM.Populate();

            ChangeOfStateAlarmsEnabled = _AlarmFunction.Enabled.Value.Value;
            IsActiveOnHigh = _EventConfig.IsActiveOnHigh.Value.Value;

            EventValue = Convert.ToDecimal(_EventConfig.EventValue.Value);

            // An event type that is not in the list falls back to entry 0, which is Alarm.
            if (AvailableEventTypes.Contains(_EventConfig.EventType.Value))
            {
                SelectedEventType = _EventConfig.EventType.Value;
            }
            else
            {
                SelectedEventType = AvailableEventTypes[0];
            }

            AlarmState matchingState = null;
            // A mask that matches no entry falls back to the None entry in the selection. The
            // setters skip writing during Populate, so the logger's mask stays as it was read.
            if (GetMatchingAlarmState(_AlarmFunction.HighAlarmEnableMask.Value, out matchingState))
            {
                SelectedHighAlarmState = matchingState;
            }
            else
            {
                SelectedHighAlarmState = AvailableAlarmStates[0];
            }

            if (GetMatchingAlarmState(_AlarmFunction.LowAlarmEnableMask.Value, out matchingState))
            {
                SelectedLowAlarmState = matchingState;
            }
            else
            {
                SelectedLowAlarmState = AvailableAlarmStates[0];
            }

            // The SelectedEventType setter has already read the descriptions; this call reads them
            // again as the last step before populating ends.
            PopulateAlarmDescriptions();
            _Populating = false;
        }

        #endregion
    }

    /// <summary>
    /// One choice in the alarm-state lists: a display name and a mask of nullable flags. Equality
    /// compares only the masks, so two states with different names but the same mask are equal.
    /// </summary>
    public class AlarmState : Valmebex.MVVM.ViewModelSlim
    {
        public NullableBoolList BitMask { get; protected set; }

        public AlarmState(string name, IEnumerable<bool?> bitMask)
        {
            DisplayName = name;
            BitMask = new NullableBoolList();
            BitMask.AddRange(bitMask);
        }

        public override bool Equals(object obj)
        {
            if (obj is AlarmState)
            {
                return BitMask.Equals((obj as AlarmState).BitMask);
            }
            else
            {
                return base.Equals(obj);
            }
        }
    }
}
