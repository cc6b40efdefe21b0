/*
 * Drives the installation tray for a connected logger. It shows the logger's clock, battery and
 * external voltages, signal strength and commissioning mode, keeps a live row of values for every
 * configured channel, and holds the auto-zero, set-clock and signal-test functions. Populate reads
 * the clock once and starts a one-second timer that advances the shown clock locally. Turning
 * IsReadingCurrentValues on asks the logger for immediate values, and each reply goes to
 * OnCurrentValuesChanged, which rebuilds the value rows of each channel view model. Clock,
 * commissioning-mode and auto-zero commands are sent on thread-pool threads, and HookEvents and
 * UnhookEvents must be called in pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Commands;
using DalleRex.CommonData;
using Valmebex.MVVM;
using Valmebex.MVVM.Threading;
using System.Diagnostics;
using System.Linq.Expressions;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class InstallationTray : LoggerConfigTrayModule
    {
        #region Fields

        /// <summary>
        /// Whether live reading was on when a signal test began, so SignalTest_IsTestingChanged can
        /// restore it once the test ends.
        /// </summary>
        private Boolean m_PreferReadValues;
        /// <summary>
        /// Created once by Populate and ticking every second to advance LoggerTime locally;
        /// UpdateTime pauses it with Change(-1, -1) while it writes the clock, and OnDispose stops
        /// and releases it.
        /// </summary>
        private Timer m_LoggerClockTimer;
        private bool m_IsReadingCurrentValues;
        private double m_Voltage, m_ExternalVoltage, m_SignalStrength;
        private ContextCollection<ChannelValueViewModel> m_ChannelValues;
        private bool m_HasChannelValues;
        private DateTime m_LoggerTime;
        private RelayCommand m_AutoCalCommand;
        private SignalTestViewModel m_SignalTestViewModel;
        /// <summary>
        /// Nullable to match the commissioning-mode flag in the logger config, which Populate
        /// copies in unchanged.
        /// </summary>
        private bool? m_CommisioningMode;
        /// <summary>
        /// m_IsPopulating is true only during Populate, so that loading CommisioningMode from the
        /// config does not send the value straight back to the device.
        /// </summary>
        private bool m_UpdatingCommisioningMode, m_IsPopulating;
        private DialogViewModel m_AutoCalDialog;
        private IDialogHost m_DialogHost;
        /// <summary>
        /// Owning logger view model, used by AutoCalExecuted to push a new offset into the matching
        /// analogue channel modules of its channels configuration tray.
        /// </summary>
        private DeltaLoggerViewModel m_ViewModel;
        private bool m_IsUpdatingTime;
        private RelayCommand m_UpdateTimeCommand;

        #endregion

        #region Properties

        /// <summary>
        /// True while UpdateTime is writing the clock; CanUpdateTimeExecute returns false
        /// meanwhile, so the command cannot be started a second time during the write.
        /// </summary>
        public bool IsUpdatingTime
        {
            get { return m_IsUpdatingTime; }
            set
            {
                m_IsUpdatingTime = value;
                OnPropertyChanged(() => IsUpdatingTime);
            }
        }
        public RelayCommand UpdateTimeCommand
        {
            get { return m_UpdateTimeCommand; }
            set
            {
                m_UpdateTimeCommand = value;
                OnPropertyChanged(() => UpdateTimeCommand);
            }
        }
        /// <summary>
        /// True while SetCommisioningMode is sending the commissioning command to the device.
        /// </summary>
        public Boolean UpdatingCommisioningMode
        {
            get { return m_UpdatingCommisioningMode; }
            set { m_UpdatingCommisioningMode = value; OnPropertyChanged("UpdatingCommisioningMode"); }
        }
        /// <summary>
        /// Each set outside Populate queues the new value to the device on a thread-pool thread;
        /// null is passed on unchanged.
        /// </summary>
        public Boolean? CommisioningMode
        {
            get { return m_CommisioningMode; }
            set
            {
                m_CommisioningMode = value;
                OnPropertyChanged("CommisioningMode");
                if(!m_IsPopulating) SetCommisioningModeAsync(m_CommisioningMode);
            }
        }
        public SignalTestViewModel SignalTestViewModel { get { return m_SignalTestViewModel; } set { m_SignalTestViewModel = value; OnPropertyChanged("SignalTestViewModel"); } }
        public RelayCommand AutoCalCommand { get { return m_AutoCalCommand; } set { m_AutoCalCommand = value; OnPropertyChanged("AutoCalCommand"); } }
        /// <summary>
        /// Set by Populate from the device, advanced one second per tick by m_LoggerClockTimer, and
        /// replaced by UpdateTime with the PC clock.
        /// </summary>
        public DateTime LoggerTime { get { return m_LoggerTime; } private set { m_LoggerTime = value; OnPropertyChanged("LoggerTime"); } }
        /// <summary>
        /// True after a reading that held any channel values; cleared when a signal test starts.
        /// </summary>
        public Boolean HasChannelValues { get { return m_HasChannelValues; } set { m_HasChannelValues = value; OnPropertyChanged("HasChannelValues"); } }
        /// <summary>
        /// Holds one view model per configured channel, in config order; OnCurrentValuesChanged
        /// fills them by position.
        /// </summary>
        public ContextCollection<ChannelValueViewModel> ChannelValues { get { return m_ChannelValues; } set { m_ChannelValues = value; OnPropertyChanged("ChannelValues"); } }
        /// <summary>
        /// SignalStrength, ExternalVoltage and Voltage are set by Populate and refreshed by each
        /// immediate-values reply.
        /// </summary>
        public Double SignalStrength { get { return m_SignalStrength; } private set { m_SignalStrength = value;OnPropertyChanged("SignalStrength"); } }
        public Double ExternalVoltage { get { return m_ExternalVoltage; } private set { m_ExternalVoltage = value; OnPropertyChanged("ExternalVoltage"); } }
        public Double Voltage { get { return m_Voltage; } private set { m_Voltage = value; OnPropertyChanged("Voltage"); } }

        /// <summary>
        /// Turning this on starts an immediate-values request with OnCurrentValuesChanged as its
        /// callback, unless one is already running; turning it off asks the logger to stop.
        /// Logger_IsImmediateValuesRunningChanged writes the logger's own state back here, and the
        /// guard stops that write from opening a second request.
        /// </summary>
        public bool IsReadingCurrentValues
        {
            get { return m_IsReadingCurrentValues; }
            set
            {
                m_IsReadingCurrentValues = value;
                OnPropertyChanged("IsReadingCurrentValues");
                
                if (m_IsReadingCurrentValues)
                {
                    if (!Logger.IsImmediateValuesRunning)Logger.RequestImmediateValuesAsync(OnCurrentValuesChanged);
                }
                else
                {
                    Logger.RequestImmediateValuesStop();
                }
            }
        }

        /// <summary>
        /// The tray of the logger shown by viewModel: a row of live values for each of its
        /// channels, its signal test, and the auto-zero and set-clock commands.
        /// </summary>
        public InstallationTray(DeltaLogger logger, DeltaLoggerViewModel viewModel, IDialogHost dialogHost, IContext context)
            : base(logger, context)
        {
            m_ViewModel = viewModel;
            m_DialogHost = dialogHost;
            SignalTestViewModel = new SignalTestViewModel(logger, context);
            AutoCalCommand = new RelayCommand(AutoCalExecuted, CanAutoCalExecute);
            UpdateTimeCommand = new RelayCommand(UpdateTimeExecuted, CanUpdateTimeExecute);
            ChannelValues = new ContextCollection<ChannelValueViewModel>(context);
            // Every channel view model shares the tray's AutoCalCommand; AutoCalExecuted acts only
            // when its parameter is one of these view models.
            foreach (Channel channel in logger.Config.Channels)
                ChannelValues.Add(new ChannelValueViewModel(context) { AutoCalCommand = AutoCalCommand });
        }

        /// <summary>
        /// Writes the PC's current date and time to the logger on a thread-pool thread. It expects
        /// Populate to have created m_LoggerClockTimer. It pauses the timer so no tick moves
        /// LoggerTime during the write, sets LoggerTime to the time sent, then restarts the
        /// one-second tick.
        /// </summary>
        void UpdateTime()
        {
            ThreadPool.QueueUserWorkItem(p =>
            {
                m_LoggerClockTimer.Change(-1, -1);
                IsUpdatingTime = true;

                DateAndTime time = new DateAndTime("#", "d");
                DateTime current = DateTime.Now;
                time.LoggerDate.Value = current;
                time.LoggerTime.Value = current;

                Logger.SendCommand(time);

                LoggerTime = current;
                IsUpdatingTime = false;

                m_LoggerClockTimer.Change(1000, 1000);
            });
        }

        /// <summary>
        /// Occurs when the immediate values change.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="args"></param>
        void OnCurrentValuesChanged(object o, DeltaLogger.ImmediateValuesArgs args)
        {
            Voltage = args.ImmediateValuesCommand.LoggerBatteryVolts.Value;
            ExternalVoltage = args.ImmediateValuesCommand.ExternalBatteryVolts.Value;
            SignalStrength = args.ImmediateValuesCommand.SignalStrength.Value;

            //Combine all values into a single list...
            List<ChannelValueBase> vals = new List<ChannelValueBase>(args.ImmediateValuesCommand.DigitalValues.Concat(args.ImmediateValuesCommand.AnalogueValues));

            // Rows are paired with readings by position: view model i takes vals[i], with digital
            // readings first and analogue ones after, so ChannelValues must be in that same order.
            // A view model past the end of the readings gets an empty value list; with 4 view
            // models and 3 readings, the fourth shows no values.
            for (int i = 0; i < m_ChannelValues.Count; i++)
            {
                List<ChannelValue> values = new List<ChannelValue>();
                ChannelValueViewModel model = m_ChannelValues[i];

                if (i < vals.Count)
                {
                    ChannelValueBase val = vals[i];

                    if (val is DigitalChannelValue)
                    {
                        DigitalChannelValue d = val as DigitalChannelValue;

                        // The index is rebuilt from the reading as digital subchannel A;
                        // IsAutoCalAvailable and the running-time and totaliser lookups below all
                        // use it.
                        model.DisplayName = string.Format(Resources.String_DigitalChannel_ChannelHeader, val.ChannelIndex);
                        model.Index = new ChannelIndex(val.ChannelIndex, ChannelType.Digital, SubChannel.A, false);

                        //Get the derived value for the channel
                        DigitalChannelValue derival = args.DerivedValuesCommand.DigitalValues.FirstOrDefault(p => p.ChannelIndex == val.ChannelIndex);
                        // Config for this channel, matched by channel number; it decides the
                        // update-rate description, whether derived rows are shown and whether the
                        // totaliser has a B row.
                        DigitalChannel dConfig = this.Logger.Config.DigitalChannels.FirstOrDefault(p => p.Index.ChannelNumber == val.ChannelIndex);

                        // The description names the sample interval through the localisation key
                        // String_Enum_TimeInterval_ followed by the enum member's name; a NotSet
                        // interval leaves the previous description in place.
                        if (dConfig.DigitalCommand.SampleInterval.Value != TimeInterval.NotSet) model.Description = String.Format(Resources.String_Installation_DigiUpdateRate, EnumLocalisation.ResourceManager.GetString("String_Enum_TimeInterval_" + dConfig.DigitalCommand.SampleInterval.OriginalValue.ToString()));

                        ChannelValue subA = new ChannelValue();
                        subA.Units = d.Units;
                        subA.Value = d.Value;
                        // Subchannel A's reading is always added; it is labelled as subchannel A
                        // only when the channel also has a subchannel B.
                        subA.DisplayName = d.HasSubChannel ? Resources.String_CurrentValues_SubChannelA : Resources.String_CurrentValues_ChannelValue;
                        values.Add(subA);

                        if (d.HasSubChannel)
                        {
                            ChannelValue subB = new ChannelValue();
                            subB.DisplayName = Resources.String_CurrentValues_SubChannelB;
                            subB.Value = d.SubChannelValue;
                            subB.Units = d.SubChannelUnits;
                            values.Add(subB);
                        }

                        // Derived rows need a derived reading for this channel and the extended
                        // event configuration enabled for that subchannel. A pump-monitoring event
                        // gives a Pump row plus a running-time row; any other event type is
                        // labelled as a rain gauge.
                        if (derival != null)
                        {
                            // Subchannel A's derived row also needs ValueExists.
                            if (derival.ValueExists)
                            {
                                //Determine if derived...
                                if (dConfig.ExtendedEventConfigurationA.Enabled.OriginalValue.Value)
                                {
                                    bool derived = dConfig.EventConfigSubChannelA.EventType.Value == EventDataBlockTypes.PumpMonitoring;
                                    ChannelValue ventA = new ChannelValue();
                                    ventA.DisplayName = derived ?  EnumLocalisation.String_Enum_EventDataBlockTypes_Pump : EnumLocalisation.String_Enum_EventDataBlockTypes_RainGauge;
                                    ventA.Value = derival.Value;
                                    ventA.Units = derival.Units;
                                    values.Add(ventA);

                                    if (derived)
                                    {
                                        ChannelValue pula = new ChannelValue();
                                        pula.DisplayName = derival.HasSubChannel ? Resources.String_DigiChanConfig_PumpRunningTimeA : Resources.String_DigiChanConfig_PumpRunningTime;
                                        pula.UseCustomValueString = true;
                                        TimeSpan runningTime = args.PumpRunningTime.GetValue(model.Index.ChannelNumber, SubChannel.A);
                                        // Hours and minutes come from the TimeSpan components
                                        // without padding, so 2 h 5 min is shown as 2:5.
                                        pula.CustomValueString = string.Format("{0}:{1}", runningTime.Hours, runningTime.Minutes);
                                        values.Add(pula);
                                    }
                                }
                            }

                            //Check for sub channel
                            if (derival.HasSubChannel)
                            {
                                // Subchannel B's derived row is checked whether or not subchannel
                                // A had a value, because ValueExists is not tested for it.
                                if (dConfig.ExtendedEventConfigurationB.Enabled.OriginalValue.Value)
                                {
                                    bool derived = dConfig.EventConfigSubChannelB.EventType.Value == EventDataBlockTypes.PumpMonitoring;
                                    ChannelValue ventB = new ChannelValue();
                                    ventB.DisplayName = derived ? EnumLocalisation.String_Enum_EventDataBlockTypes_Pump : EnumLocalisation.String_Enum_EventDataBlockTypes_RainGauge;
                                    ventB.Value = derival.SubChannelValue;
                                    ventB.Units = derival.SubChannelUnits;
                                    values.Add(ventB);

                                    if (derived)
                                    {
                                        ChannelValue pulb = new ChannelValue();
                                        pulb.DisplayName = Resources.String_DigiChanConfig_PumpRunningTimeB;
                                        pulb.UseCustomValueString = true;
                                        TimeSpan runningTime = args.PumpRunningTime.GetValue(model.Index.ChannelNumber, SubChannel.B);
                                        pulb.CustomValueString = string.Format("{0}:{1}", runningTime.Hours, runningTime.Minutes);
                                        values.Add(pulb);
                                    }
                                }
                            }
                        }

                        // Totalisers are matched by number against the channel number; with no
                        // match, no totaliser row is added.
                        Totaliser totaliser = args.Totalisers.FirstOrDefault(p => p.Number == model.Index.ChannelNumber);

                        if (totaliser != null)
                        {
                            // A B totaliser row is shown only when the channel has a subchannel
                            // and its sensor type has no digital events.
                            bool hasSubChan = d.HasSubChannel && dConfig.DigitalCommand.SensorType.DigitalEvents == DigitalEventType.None;

                            ChannelValue tota = new ChannelValue();
                            tota.DisplayName = hasSubChan ? Resources.String_DigitalChanConfig_TotaliserCalibrationFactorA : Resources.String_DigitalChanConfig_TotaliserCalibrationFactor;
                            // Whole and fractional parts are added, so 120 and 0.25 give 120.25.
                            tota.Value = totaliser.CurrentValueA.Value + Convert.ToDouble(totaliser.FractionalA.Value);
                            tota.Units = totaliser.VolumeUnitsA.Value.Unit;
                            values.Add(tota);

                            if (hasSubChan)
                            {
                                ChannelValue totb = new ChannelValue();
                                totb.DisplayName = Resources.String_DigitalChanConfig_TotaliserCalibrationFactorB;
                                totb.Value = totaliser.CurrentValueB.Value + Convert.ToDouble(totaliser.FractionalB.Value);
                                totb.Units = totaliser.VolumeUnitsB.Value.Unit;
                                values.Add(totb);
                            }
                        }
                    }
                    else
                    {
                        ChannelValue chan = new ChannelValue();
                        // Analogue channels get one row; the reading's units are also kept as the
                        // units for auto-zero.
                        model.AutoCalUnits = chan.Units = val.Units;
                        chan.Value = val.Value;
                        chan.DisplayName = Resources.String_CurrentValues_ChannelValue;

                        values.Add(chan);
                        model.Index = new ChannelIndex(val.ChannelIndex, ChannelType.Analogue, SubChannel.A, false);
                        model.DisplayName = string.Format(Resources.String_AnalogChannel_ChannelHeader, val.ChannelIndex);
                    }

                    // True only for a configured analogue channel whose index equals the one just
                    // built, so digital rows never offer auto-zero.
                    model.CanAutoCal = IsAutoCalAvailable(model.Index);

                    if (values.Count > 0) model.Values = values;
                }
                else
                {
                    model.Values = new ChannelValue[] { };
                }
            }

            // Reports whether the reply held any channel readings at all, not whether each view
            // model got one.
            HasChannelValues = vals.Count > 0;
        }

        /// <summary>
        /// Looks through all configured channels for one with an equal index; a match counts only
        /// when that channel is analogue.
        /// </summary>
        private bool IsAutoCalAvailable(ChannelIndex channel)
        {
            foreach (var chan in Logger.Config.Channels)
            {
                if (chan.Index.Equals(channel) && chan is AnalogueChannel)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Disconnected and the immediate-values change event are hooked here and removed in
        /// UnhookEvents.
        /// </summary>
        public override void HookEvents()
        {
            // Pauses live reading during a signal test; see SignalTest_IsTestingChanged.
            this.Logger.SignalTest.IsTestingChanged += SignalTest_IsTestingChanged;
            this.Logger.IsImmediateValuesRunningChanged += Logger_IsImmediateValuesRunningChanged;
            this.Logger.Disconnected += Logger_Disconnected;
            // Closing the tray stops live reading.
            RequestingClose += InstallationTray_RequestingClose;
            SignalTestViewModel.HookEvents();
        }

        void Logger_Disconnected(ConnectionChangedEventArgs e)
        {
            if (m_AutoCalDialog != null)
            {
                m_AutoCalDialog.Close();
            }
        }

        void Logger_IsImmediateValuesRunningChanged(object sender, EventArgs e)
        {
            // Mirrors the logger's own running state, so the property follows starts and stops
            // made elsewhere.
            IsReadingCurrentValues = this.Logger.IsImmediateValuesRunning;
        }

        void InstallationTray_RequestingClose(object sender, EventArgs e)
        {
            IsReadingCurrentValues = false;
        }

        /// <summary>
        /// Removes the same handlers HookEvents added; a handler left attached would keep the
        /// logger calling into this tray.
        /// </summary>
        public override void UnhookEvents()
        {
            this.Logger.SignalTest.IsTestingChanged -= SignalTest_IsTestingChanged;
            this.Logger.IsImmediateValuesRunningChanged -= Logger_IsImmediateValuesRunningChanged;
            this.Logger.Disconnected -= Logger_Disconnected;
            RequestingClose -= InstallationTray_RequestingClose;
            SignalTestViewModel.UnhookEvents();
        }

        /// <summary>
        /// Reads the logger clock and the values held in Logger.ImmediateValuesCommand into the
        /// tray. Date and time come back separately, and the time-of-day of LoggerTime is added to
        /// LoggerDate: a LoggerDate at midnight plus a LoggerTime of 13:45:10 gives 13:45:10 on
        /// that date.
        /// </summary>
        public override void Populate()
        {
            m_IsPopulating = true;
            DateAndTime date = new DateAndTime("#", "d");
            Logger.SendCommand(date, CommandFormat.Upper);
            DateTime time = date.LoggerDate.Value;
            LoggerTime = time.AddTicks(date.LoggerTime.Value.TimeOfDay.Ticks);

            // The timer is created only once, so repeated Populate calls re-read the clock without
            // adding timers.
            if (m_LoggerClockTimer == null)
            {
                m_LoggerClockTimer = new Timer(p => LoggerTime = LoggerTime.AddSeconds(1), null, 1000, 1000);
            }

            Voltage = Logger.ImmediateValuesCommand.LoggerBatteryVolts.Value;
            ExternalVoltage = Logger.ImmediateValuesCommand.ExternalBatteryVolts.Value;
            SignalStrength = Logger.ImmediateValuesCommand.SignalStrength.Value;
            // Set while m_IsPopulating is true, so the setter does not send the value back to the
            // device.
            CommisioningMode = Logger.Config.CommisioningMode.CommisioningModeFlag.Value;
            SignalTestViewModel.Populate();
            m_IsPopulating = false;
        }

        #endregion

        #region Overrides

        protected override void OnDispose()
        {
            if(m_LoggerClockTimer != null)
            {
                // Stopped before disposal, then set to null so a later Populate would build a new
                // one.
                m_LoggerClockTimer.Change(-1,-1);
                m_LoggerClockTimer.Dispose();
                m_LoggerClockTimer = null;
            }

            SignalTestViewModel.Dispose();
            
            base.OnDispose();
        }

        #endregion

        #region Auto Cal Functions

        /// <summary>
        /// Returns whether the analogue channel matching channelVM's index has an internal analogue
        /// type. First throws InvalidOperationException when no configured analogue channel
        /// matches.
        /// </summary>
        private bool IsChannelInternal(ChannelValueViewModel channelVM)
        {
            if (channelVM == null) throw new ArgumentNullException("channelVM");

            AnalogueChannel temp = (from t in Logger.Config.AnalogueChannels
                                    where IsAutoCalAvailable(t.Index) && channelVM.Index.Equals(t.Index)
                                    select t).First();

            return (temp != null && temp.AnalogueType.IsInternal);
        }

        /// <summary>
        /// Handles AutoCal Command.
        /// </summary>
        /// <param name="state"></param>
        private void AutoCalExecuted(object state)
        {
            // A two-step command run on a thread-pool thread. The first call on a channel only
            // shows its auto-zero options. The next call, with the options showing, hides them,
            // sends AutoCal for the channel, writes AutoCalOffset as the channel's user offset and
            // copies it to the configuration screen. A parameter that is not a
            // ChannelValueViewModel is ignored.
            ThreadPool.QueueUserWorkItem(s =>
            {
                ChannelValueViewModel channelVM;

                if (state is ChannelValueViewModel)
                {
                    channelVM = state as ChannelValueViewModel;

                    // Picks the configured analogue channel with this index; First throws when
                    // none matches.
                    AnalogueChannel chan = (from t in Logger.Config.AnalogueChannels
                                            where IsAutoCalAvailable(t.Index) && channelVM.Index.Equals(t.Index)
                                            select t).First();

                    if (chan != null)
                    {
                        if (channelVM.ShowAutoZeroOptions)
                        {
                            channelVM.ShowAutoZeroOptions = false;
                            AutoCal cal = new AutoCal(chan.Index.ChannelNumber);
                            Logger.SendCommand(cal);

                            // AcceptChanges runs before the offset is assigned, so the user offset
                            // is the only value changed on this object after that point.
                            AnalogueChannelConfiguration config = new AnalogueChannelConfiguration(chan.Index.ChannelNumber, "#", "d");
                            config.AcceptChanges();
                            config.UserOffset.Value = channelVM.AutoCalOffset;
                            Logger.SendCommand(config, CommandFormat.Middle);

                            //Update Configuration Screen
                            var anaMods = from t in m_ViewModel.ChannelsConfigTray.ChannelModules.OfType<AnalogueChannelViewModel>()
                                          where t.Channel.Index == chan.Index
                                          select t;

                            foreach (var mod in anaMods)
                            {
                                // Converted from float to decimal, so an offset of 0.5 becomes
                                // 0.5m on each matching analogue channel module.
                                mod.CustomOffset = Convert.ToDecimal((state as ChannelValueViewModel).AutoCalOffset);
                            }
                        }
                        else
                        {
                            (state as ChannelValueViewModel).ShowAutoZeroOptions = true;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Determines if the auto cal command can execute.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private bool CanAutoCalExecute(object state)
        {
            // Auto-zero is offered only while the logger process is not busy.
            return !Logger.Process.IsProcessing;
        }

        #endregion

        #region Commission Mode Methods

        /// <summary>
        /// Starts a thread to set the commissioning mode on the device.
        /// </summary>
        /// <param name="state"></param>
        private void SetCommisioningModeAsync(Boolean? state)
        {
            // Keeps the CommisioningMode setter from waiting on the device; the result of
            // SetCommisioningMode is discarded here.
            ThreadPool.QueueUserWorkItem(p => SetCommisioningMode(state));
        }

        /// <summary>
        /// Sets the commissioning mode on the device.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private bool SetCommisioningMode(Boolean? state)
        {
            // Writes the flag into the logger config, sends that config command and returns the
            // result of SendCommand; UpdatingCommisioningMode stays true for the length of the
            // send.
            UpdatingCommisioningMode = true;
            Logger.Config.CommisioningMode.CommisioningModeFlag.Value = state;
            Boolean retVal = Logger.SendCommand(Logger.Config.CommisioningMode);
            UpdatingCommisioningMode = false;

            return retVal;  
        }

        #endregion

        private void SignalTest_IsTestingChanged(object sender, EventArgs e)
        {
            // When a test starts, the current reading state is saved, live reading is stopped and
            // the channel rows are hidden. When it ends, the thread raising the event waits 500 ms
            // and the saved state is restored, which restarts live reading if it had been on.
            if (Logger.SignalTest.IsTesting)
            {
                m_PreferReadValues = IsReadingCurrentValues;
                IsReadingCurrentValues = false;
                HasChannelValues = false;
            }
            else
            {
                Thread.Sleep(500);
                IsReadingCurrentValues = m_PreferReadValues;
            }
        }

        private void UpdateTimeExecuted(object state)
        {
            UpdateTime();
        }

        private bool CanUpdateTimeExecute(object state)
        {
            // Setting the clock needs a connected logger, no clock update already in progress and
            // no logger process running.
            return Logger != null && Logger.IsConnected && !IsUpdatingTime && !Logger.Process.IsProcessing;
        }
    }
}
