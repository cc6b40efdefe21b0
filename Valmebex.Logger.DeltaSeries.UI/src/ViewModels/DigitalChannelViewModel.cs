namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows.Data;
    using Valmebex.Logger.DeltaSeries.Additions;
    using Valmebex.Logger.DeltaSeries.Commands;
    using Valmebex.Logger.DeltaSeries.Fields;
    using Valmebex.MVVM;
    using Valmebex.MVVM.Threading;
    using Valmebex.UILibrary;
    using DalleRex.CommonData;

    /// <summary>
    /// Provides the logic and data for the digital channel configuration UI.
    /// </summary>
    public class DigitalChannelViewModel : ChannelViewModel
    {
        /// <summary>
        /// Holds a reference to the available sensor profiles.
        /// </summary>
        private static SensorProfile[] SensorProfileBaseList;

        /// <summary>
        /// Holds a reference to all the available debounce intervals.
        /// </summary>
        /// <remarks>
        /// This value is required since debounce intervals can be displayed on UI and we need enum UI object.
        /// In order to eliminate duplications in following code we will keep this value.
        /// </remarks>
        public static EnumUIObject[] AvailableDebounceIntervals = null;

        /// <summary>
        /// The lock required when interacting with the sensor profiles
        /// </summary>
        private static object sensorProfileLock = new object();

        /// <summary>
        /// Whether or not sensorProfiles has been populated.
        /// </summary>
        private static bool sensorProfilesPopulated = false;

        /// <summary>
        /// Load up the sensor profile dependancies
        /// </summary>
        static DigitalChannelViewModel()
        {
            // The shared profile list must be built before any instance calls
            // PopulateSensorProfiles.
            PopulateBaseSensorProfiles();
            PopuldateDebounceIntervals();
        }

        /// <summary>
        /// Populates debounce intervals.
        /// </summary>
        private static void PopuldateDebounceIntervals()
        {
            // Only debounce intervals up to 15 minutes are offered, shortest first.
            IEnumerable<EnumUIObject> availableDebounceIntervals = Enum.GetValues(typeof(TimeInterval))
                                                        .Cast<TimeInterval>()
                                                        .Select(interval => new { interval, duration = TimeIntervalClass.ToTimeSpan(interval) })
                // ReSharper disable once RedundantCast
                // ReSharper disable once SimplifyLinqExpression
                   .Where(a => (double) a.duration.TotalMinutes <= 15.0D)
                    .OrderBy(a => a.duration)
                   .Select(a => new EnumUIObject(a.interval, EnumLocalisation.ResourceManager, "String_Enum_TimeInterval_"));

            AvailableDebounceIntervals = availableDebounceIntervals.ToArray();
        }

        /// <summary>
        /// Holds a value indicating whether invalid unprogrammed values have been changed on populate.
        /// </summary>
        private bool _HasMadeUnProgrammedChanged;

        /// <summary>
        /// Holds a value indicating whether a profile is being matched to the settings read from the logger.
        /// </summary>
        private bool _SelectingMatchingProfile;

        /// <summary>
        /// Holds a value indicating whether the combine pulse counts should be enabled.
        /// </summary>
        private bool m_IsCombinePulseCountsEnabled;

        /// <summary>
        /// Gets or sets a value indicating whether the combine pulse counts should be enabled.
        /// </summary>
        public bool IsCombinePulseCountsEnabled
        {
            get
            {
                return this.m_IsCombinePulseCountsEnabled;
            }

            set
            {
                this.m_IsCombinePulseCountsEnabled = value;
                this.OnPropertyChanged(() => this.IsCombinePulseCountsEnabled);
            }
        }

        /// <summary>
        /// Holds a value indicating whether the sensor type should be enabled.
        /// </summary>
        private bool m_IsSensorTypeEnabled = true;

        /// <summary>
        /// Gets or sets a value indicating whether the sensor type should be enabled.
        /// </summary>
        public bool IsSensorTypeEnabled
        {
            get
            {
                return this.m_IsSensorTypeEnabled;
            }

            set
            {
                this.m_IsSensorTypeEnabled = value;
                this.OnPropertyChanged(() => this.IsSensorTypeEnabled);
            }
        }

        /// <summary>
        /// Holds a value indicating whether the pulse direction should be enabled.
        /// </summary>
        private bool m_IsPulseDirectionEnabled = true;

        /// <summary>
        /// Gets or sets a value indicating whether the pulse direction should be enabled.
        /// </summary>
        public bool IsPulseDirectionEnabled
        {
            get
            {
                return this.m_IsPulseDirectionEnabled;
            }

            set
            {
                this.m_IsPulseDirectionEnabled = value;
                this.OnPropertyChanged(() => this.IsPulseDirectionEnabled);
            }
        }

        /// <summary>
        /// Holds a value indicating whether the data type should be enabled.
        /// </summary>
        private bool m_IsDataTypeEnabled = true;

        /// <summary>
        /// Gets or sets a value indicating whether the data type should be enabled.
        /// </summary>
        public bool IsDataTypeEnabled
        {
            get
            {
                return this.m_IsDataTypeEnabled;
            }

            set
            {
                this.m_IsDataTypeEnabled = value;
                this.OnPropertyChanged(() => this.IsDataTypeEnabled);
            }
        }

        /// <summary>
        /// Holds a value indicating whether the continuous power setting is enabled.
        /// </summary>
        private bool m_IsContinuousPowerEnabled = true;

        /// <summary>
        /// Gets or sets a value indicating whether the continuous power setting is enabled.
        /// </summary>
        public bool IsContinuousPowerEnabled
        {
            get
            {
                return this.m_IsContinuousPowerEnabled;
            }

            set
            {
                this.m_IsContinuousPowerEnabled = value;
                this.OnPropertyChanged(() => this.IsContinuousPowerEnabled);
            }
        }

        /// <summary>
        /// Holds a value indicating whether the voltage doubler is enabled.
        /// </summary>
        private bool m_IsVoltageDoublerEnabled;

        /// <summary>
        /// Gets or sets a value indicating whether the voltage doubler is enabled.
        /// </summary>
        public bool IsVoltageDoublerEnabled
        {
            get
            {
                return this.m_IsVoltageDoublerEnabled;
            }

            set
            {
                this.m_IsVoltageDoublerEnabled = value;
                this.OnPropertyChanged(() => this.IsVoltageDoublerEnabled);
            }
        }

        /// <summary>
        /// Holds all of the available calibration units (unfiltered).
        /// </summary>
        public ContextCollection<CalibrationUnit> AvaliableCalibrationUnits;

        /// <summary>
        /// Holds the collection view source used to filter the calibration units.
        /// </summary>
        private System.Windows.Data.CollectionViewSource m_CalibrationUnitsViewSource;

        /// <summary>
        /// Gets the underlying collection view used for the filtered calibration units.
        /// </summary>
        /// <remarks>
        /// This exposes a <see cref="ICollectionView"/> to the UI by wrapping a <see cref="AvaliableCalibrationUnits"/>
        /// which contains all of the <see cref="Valmebex.Logger.DeltaSeries.Additions.CalibrationUnit"/>s (unfiltered).
        /// The filtered collection is only considered the valid state of the collection.
        /// </remarks>
        public ICollectionView CalibrationUnits
        {
            get { return this.m_CalibrationUnitsViewSource.View; }
        }

        /// <summary>
        /// The collection filter method for the <see cref="CalibrationUnits"/> property.
        /// </summary>
        /// <remarks>
        /// This allows calibration units to be filtered based on the selected data type of the units view.
        /// </remarks>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Data.FilterEventArgs" /> instance containing the event data.</param>
        private void m_CalibrationUnitsViewSource_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            // The filter keeps only calibration units whose data type matches the selected data
            // type. A non-CalibrationUnit item would cause a NullReferenceException here.
            e.Accepted = (e.Item as CalibrationUnit).DataType == this.UnitsView.SelectedDataType;
        }

        private void CalibrationUnits_CurrentChanged(object sender, EventArgs e)
        {
            this.OnCalibrationUnitChanged();
            this.OnPropertyChanged("SelectedCalibrationUnit");
        }

        /// <summary>
        /// Holds a value indicating whether the selection of the <see cref="SelectedCalibrationUnit"/> is enabled.
        /// </summary>
        private bool m_AllowCalibrationUnitSelection;

        /// <summary>
        /// Gets or sets a value indicating whether the selection of the <see cref="SelectedCalibrationUnit"/> is allowed.
        /// </summary>
        public bool AllowCalibrationUnitSelection
        {
            get
            {
                return this.m_AllowCalibrationUnitSelection;
            }

            set
            {
                this.m_AllowCalibrationUnitSelection = value;
                this.OnPropertyChanged("AllowCalibrationUnitSelection");
            }
        }

        /// <summary>
        /// Holds a value indicating the <see cref="CalibrationUnit"/> that has been selected.
        /// </summary>
        private CalibrationUnit m_SelectedCalibrationUnit;

        /// <summary>
        /// Gets or sets the selected <see cref="Valmebex.Logger.DeltaSeries.Additions.CalibrationUnit"/>.
        /// </summary>
        /// <value>The selected calibration unit.</value>
        public CalibrationUnit SelectedCalibrationUnit
        {
            get
            {
                // viewsource may not be initialised yet as Populate will hit a dependency property 
                // prior to OnInit being called which creates it
                if (this.m_CalibrationUnitsViewSource == null)
                {
                    return null;
                }

                CalibrationUnit result = null;

                // CurrentItem is read through the context so the view is accessed on the thread
                // that owns it.
                this.Context.Invoke(() =>
                {
                    result = ((CalibrationUnit)this.m_CalibrationUnitsViewSource.View.CurrentItem);
                });

                return result;
            }

            set
            {
                if (this.m_CalibrationUnitsViewSource == null)
                {
                    return;
                }

                this.Context.Invoke(() => this.m_CalibrationUnitsViewSource.View.MoveCurrentTo(value));
                this.OnPropertyChanged("SelectedCalibrationUnit");
            }
        }

        /// <summary>
        /// Holds the selected debounce time.
        /// </summary>
        private TimeInterval m_SelectedDebounceTime;

        /// <summary>
        /// Gets or sets the selected debounce time.
        /// </summary>
        public TimeInterval SelectedDebounceTime
        {
            get
            {
                return this.m_SelectedDebounceTime;
            }

            set
            {
                this.m_SelectedDebounceTime = value;
                ((Field<TimeInterval>)this._Channel.DigitalCommand.EventLogMinimumPeriod).Value = value;
                this.OnPropertyChanged("SelectedDebounceTime");
            }
        }

        /// <summary>
        /// Holds a value indicating whether volume logging is allowed.
        /// </summary>
        private bool m_VolumeLoggingAllowed;

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="VolumeLoggingEnabled"/> is allowed.
        /// </summary>
        /// <remarks>This field is True if the <see cref="CalibrationUnit.DataUnit"/> is a volume.</remarks>
        public bool VolumeLoggingAllowed
        {
            get
            {
                return this.m_VolumeLoggingAllowed;
            }

            set
            {
                this.m_VolumeLoggingAllowed = value;
                if (value)
                {
                    // This restores the choice saved when volume logging was last disallowed, so
                    // toggling the allowed state does not lose the user's setting.
                    this.VolumeLoggingEnabled = this.m_TempEnableVolumeLogging;
                }
                else
                {
                    this.m_TempEnableVolumeLogging = this.VolumeLoggingEnabled;
                    this.VolumeLoggingEnabled = false;
                }

                this.OnPropertyChanged("VolumeLoggingAllowed");
            }
        }

        /// <summary>
        /// Holds a value indicating whether volume logging is enabled for the channel.
        /// </summary>
        private bool m_VolumeLoggingEnabled = false;

        /// <summary>
        /// Gets or sets a value indicating whether the channel should enable volume logging.
        /// </summary>
        public bool VolumeLoggingEnabled
        {
            get
            {
                return this.m_VolumeLoggingEnabled;
            }

            set
            {
                this.m_VolumeLoggingEnabled = value;
                this.Channel.DigitalCommand.RateLoggingEnum.AllowVolumeLogging = value;
                this.OnPropertyChanged("VolumeLoggingEnabled");
            }
        }

        private bool m_TempEnableVolumeLogging;

        #region Properties
        private bool _VoltageDoubler;

        /// <summary>
        /// Gets or sets the value indicating whether or not the channel should use the voltage doubler (Valid only for HRP types that are not modem)
        /// </summary>
        /// <value>The voltage doubler.</value>
        public bool VoltageDoubler
        {
            get { return _VoltageDoubler; }
            set
            {
                _VoltageDoubler = value;
                if (!IsPopulating)
                {
                    ((Field<Boolean?>)this._Channel.DigitalCommand.VoltageDoubler).Value = value;
                }

                OnPropertyChanged("VoltageDoubler");
            }
        }

        /// <summary>
        /// Holds a value that indicates whether or not we should display secondary logging (which is settable by device type)
        /// </summary>
        private bool _DisplaySecondaryLogging = true;

        /// <summary>
        /// Gets or sets a value indicating whether to display the secondary logging settings.
        /// </summary>
        /// <value><c>true</c> if secondary logging should be shown; otherwise, <c>false</c>.</value>
        public bool DisplaySecondaryLogging
        {
            get { return _DisplaySecondaryLogging; }
            private set
            {
                _DisplaySecondaryLogging = value;
                OnPropertyChanged("DisplaySecondaryLogging");
            }
        }

        /// <summary>
        /// Holds a value that indicates whether or not we should display flow logging (which is settable by device type)
        /// </summary>
        private bool _DisplayFlowLogging = true;

        /// <summary>
        /// Gets or sets a value indicate whether to show flow logging settings.
        /// </summary>
        public bool DisplayFlowLogging
        {
            get { return _DisplayFlowLogging; }
            set
            {
                _DisplayFlowLogging = value;
                OnPropertyChanged("DisplayFlowLogging");
            }
        }

        /// <summary>
        /// Gets or sets a reference to the secondary logging channel as a DigitalChannelViewModel.
        /// </summary>
        /// <value>The SecondaryLoggingChannel.</value>
        public DigitalChannelViewModel SecondaryLoggingChannel
        {
            get { return base.SecondaryLoggingChannel as DigitalChannelViewModel; }
            private set { base.SecondaryLoggingChannel = value; }
        }

        /// <summary>
        /// Holds a value indicating whether sensor profiles are being applied, preventing other setters reacting to property changed events.
        /// </summary>
        private bool _ApplyingSensorProfile;

        /// <summary>
        /// Holds the selected sensor profile.
        /// </summary>
        private SensorProfile _SelectedSensorProfile;

        /// <summary>
        /// Gets or sets the selected sensor profile.
        /// </summary>
        /// <value>The selected sensor profile.</value>
        public SensorProfile SelectedSensorProfile
        {
            get { return _SelectedSensorProfile; }
            set
            {
                _SelectedSensorProfile = value;
                ApplySensorProfile();
                OnPropertyChanged("SelectedSensorProfile");
            }
        }

        /// <summary>
        /// Holds a value indicating whether or not we should display event logging B
        /// </summary>
        private bool _DisplayEventLoggingB;

        /// <summary>
        /// Gets or sets a value indicating whether or not to display event logging of the B sub-channel.
        /// </summary>
        public bool DisplayEventLoggingB
        {
            get { return _DisplayEventLoggingB; }
            set
            {
                _DisplayEventLoggingB = value;
                OnPropertyChanged("DisplayEventLoggingB");
            }
        }

        /// <summary>
        /// Holds a value indicating whether or not we should display event logging A
        /// </summary>
        private bool _DisplayEventLoggingA;

        /// <summary>
        /// Gets or sets a value indicating whether or not to display event logging of the A sub-channel.
        /// </summary>
        public bool DisplayEventLoggingA
        {
            get { return _DisplayEventLoggingA; }
            set
            {
                _DisplayEventLoggingA = value;
                OnPropertyChanged("DisplayEventLoggingA");
            }
        }

        /// <summary>
        /// Holds the selected pulse direction.
        /// </summary>
        private DigitalSensorType _SelectedPulseDirection;

        /// <summary>
        /// Gets or sets a value indicating whether the pulse direction can be selected in the UI.
        /// </summary>
        /// <value><c>true</c> if pulse direction selection is allowed; otherwise, <c>false</c>.</value>
        private bool _AllowPulseDirectionSelection = true;

        /// <summary>
        /// Holds a reference to the <see cref="EventLoggingAModel"/>.
        /// </summary>
        private DigitalEventLoggingViewModel m_EventLoggingAModel;

        /// <summary>
        /// Gets the <see cref="DigitalEventLoggingViewModel"/> for the primary channel.
        /// </summary>
        /// <value>The event logging model A.</value>
        public DigitalEventLoggingViewModel EventLoggingAModel
        {
            get
            {
                return this.m_EventLoggingAModel;
            }

            set
            {
                this.m_EventLoggingAModel = value;
                this.OnPropertyChanged("EventLoggingAModel");
            }
        }

        /// <summary>
        /// Holds a reference to the <see cref="EventLoggingBModel"/>.
        /// </summary>
        private DigitalEventLoggingViewModel m_EventLoggingBModel;

        /// <summary>
        /// Gets the <see cref="DigitalEventLoggingViewModel"/> for the B sub-channel.
        /// </summary>
        /// <value>The event logging model B.</value>
        public DigitalEventLoggingViewModel EventLoggingBModel
        {
            get
            {
                return this.m_EventLoggingBModel;
            }

            set
            {
                this.m_EventLoggingBModel = value;
                this.OnPropertyChanged("EventLoggingBModel");
            }
        }

        private DigitalChannel _Channel;

        /// <summary>
        /// Gets a reference to the <see cref="DigitalChannel"/>.
        /// </summary>
        /// <value>The digital channel.</value>
        public new DigitalChannel Channel
        {
            get { return base.Channel as DigitalChannel; }
        }

        /// <summary>
        /// Holds the value of the totaliser B reading.
        /// </summary>
        private decimal _TotaliserReadingB = 0.0M;

        /// <summary>
        /// Gets or sets the totaliser B reading.
        /// </summary>
        /// <value>The totaliser B reading.</value>
        public decimal TotaliserReadingB
        {
            get { return _TotaliserReadingB; }
            set
            {
                _TotaliserReadingB = value;
                Int64 integral;
                Single fraction;
                SplitMeterReading(value, out integral, out fraction);
                ((Field<Int64>)_Channel.Totaliser.CurrentValueB).Value = integral;
                _Channel.Totaliser.FractionalB.Value = fraction;
                OnPropertyChanged("TotaliserReadingB");
            }
        }

        /// <summary>
        /// Holds the value of the totaliser A reading.
        /// </summary>
        private decimal _TotaliserReadingA = 0.0M;

        /// <summary>
        /// Gets or sets the totaliser A reading.
        /// </summary>
        /// <value>The totaliser A reading.</value>
        public decimal TotaliserReadingA
        {
            get { return _TotaliserReadingA; }
            set
            {
                _TotaliserReadingA = value;
                Int64 integral;
                Single fraction;
                SplitMeterReading(value, out integral, out fraction);
                ((Field<Int64>)_Channel.Totaliser.CurrentValueA).Value = integral;
                _Channel.Totaliser.FractionalA.Value = fraction;
                OnPropertyChanged("TotaliserReadingA");
            }
        }

        /// <summary>
        /// Holds the collection of available totaliser units.
        /// </summary>
        private ContextCollection<TotaliserUnit> _AvailableTotaliserUnits;

        /// <summary>
        /// Holds the selected totaliser A unit.
        /// </summary>
        private TotaliserUnit _SelectedTotaliserAUnit;

        /// <summary>
        /// Gets or sets the selected totaliser A unit.
        /// </summary>
        public TotaliserUnit SelectedTotaliserAUnit
        {
            get
            {
                return _SelectedTotaliserAUnit;
            }

            set
            {
                _SelectedTotaliserAUnit = value;
                // The channel is written and TCAL recalculated only when the user selects a unit,
                // not during initialisation or populate and not for null.
                if (!IsInitialising && !IsPopulating && value != null)
                {
                    ((Field<TotaliserUnit>) this._Channel.Totaliser.VolumeUnitsA).Value = value;
                    CalculateTCALA();
                }

                OnPropertyChanged("SelectedTotaliserAUnit");
            }
        }

        /// <summary>
        /// Hold the selected totaliser B unit.
        /// </summary>
        private TotaliserUnit _SelectedTotaliserBUnit;

        /// <summary>
        /// Gets or sets the selected totaliser B unit.
        /// </summary>
        public TotaliserUnit SelectedTotaliserBUnit
        {
            get
            {
                return _SelectedTotaliserBUnit;
            }

            set
            {
                _SelectedTotaliserBUnit = value;
                if (!IsInitialising && !IsPopulating && value != null)
                {
                    ((Field<TotaliserUnit>) this._Channel.Totaliser.VolumeUnitsB).Value = value;
                    CalculateTCALB();
                }

                OnPropertyChanged("SelectedTotaliserBUnit");
            }
        }

        private decimal _FCALB = 0.0M;

        /// <summary>
        /// Gets or sets the FCAL for Channel B
        /// </summary>
        /// <value>The FCAL B.</value>
        public decimal FCALB
        {
            get
            {
                return _FCALB;
            }
            set
            {
                _FCALB = value;
                ConvertFCALS();
                CalculateTCALB();
                OnPropertyChanged("FCALB");
            }
        }

        private decimal _FCALA = 0.0M;

        /// <summary>
        /// Gets or sets the FCAL for channel A.
        /// </summary>
        /// <value>The FCAL A.</value>
        public decimal FCALA
        {
            get
            {
                return _FCALA;
            }
            set
            {
                _FCALA = value;
                ConvertFCALS();
                CalculateTCALA();
                OnPropertyChanged("FCALA");
            }
        }

        /// <summary>
        /// Holds a value that indicates whether or not to show two meter readings
        /// </summary>
        private bool _DisplayTwoMeterReadings;

        /// <summary>
        /// Gets or sets a value indicating whether to show two meter readings (channel A and B).
        /// </summary>
        public bool DisplayTwoMeterReadings
        {
            get
            {
                return _DisplayTwoMeterReadings;
            }
            set
            {
                _DisplayTwoMeterReadings = value;
                OnPropertyChanged("DisplayTwoMeterReadings");
            }
        }

        /// <summary>
        /// Holds a value that indicates whether or not to show two cal factors
        /// </summary>
        private bool _DisplayTwoCalFactors;


        /// <summary>
        /// Gets or sets a value indicating whether to show two cal factors (channel A and B).
        /// </summary>
        public bool DisplayTwoCalFactors
        {
            get
            {
                return _DisplayTwoCalFactors;
            }
            private set
            {
                _DisplayTwoCalFactors = value;
                OnPropertyChanged("DisplayTwoCalFactors");
            }
        }

        public bool AllowPulseDirectionSelection
        {
            get
            {
                return _AllowPulseDirectionSelection;
            }
            set
            {
                _AllowPulseDirectionSelection = value;
                OnPropertyChanged("AllowPulseDirectionSelection");
            }
        }

        /// <summary>
        /// Holds a value indicating whether to combine pulse counts
        /// </summary>
        private bool _PreferCombinePulseCounts;

        /// <summary>
        /// Gets or sets a value indicating whether the user prefers to Combine Pulse Counts (technically this only has effect on 'A' sensors).
        /// </summary>
        public bool PreferCombinePulseCounts
        {
            get
            {
                return _PreferCombinePulseCounts;
            }
            set
            {
                _PreferCombinePulseCounts = value;
                AlterCombinePulseCounts();
                CalculateAllTCALs();
                OnPropertyChanged("PreferCombinePulseCounts");
            }
        }

        /// <summary>
        /// Gets or sets whether or not the sensor is continuously powered.
        /// </summary>
        /// <value>The continuous power.</value>
        public bool ContinuousPower
        {
            // This throws when the channel field holds no value.
            get { return ((Field<Boolean?>)this._Channel.DigitalCommand.ContinuousPower).Value.Value; }
            set
            {
                ((Field<Boolean?>)this._Channel.DigitalCommand.ContinuousPower).Value = value;
                OnPropertyChanged("ContinuousPower");
            }
        }

        /// <summary>
        /// Gets or sets the available totaliser units.
        /// </summary>
        public ContextCollection<TotaliserUnit> AvailableTotaliserUnits
        {
            get { return _AvailableTotaliserUnits; }
            set
            {
                _AvailableTotaliserUnits = value;
                OnPropertyChanged("AvailableTotaliserUnits");
            }
        }

        private ContextCollection<DigitalChannelLayout> _AvailableSensorModes;

        /// <summary>
        /// Gets or sets the types of available sensors.
        /// </summary>
        /// <value>The type of the available sensor.</value>
        public ContextCollection<DigitalChannelLayout> AvailableSensorModes
        {
            get { return _AvailableSensorModes; }
            set
            {
                _AvailableSensorModes = value;
                // The change notification names AvailableSensorTypes rather than this property.
                OnPropertyChanged("AvailableSensorTypes");
            }
        }

        /// <summary>
        /// Holds the available pulse directions.
        /// </summary>
        private ContextCollection<DigitalSensorType> _AvailablePulseDirections;

        /// <summary>
        /// Gets or sets the available pulse directions.
        /// </summary>
        /// <value>The available pulse directions.</value>
        public ContextCollection<DigitalSensorType> AvailablePulseDirections
        {
            get { return _AvailablePulseDirections; }
            set
            {
                _AvailablePulseDirections = value;
                OnPropertyChanged("AvailablePulseDirections");
            }
        }

        private ContextCollection<DigitalEventType> _AvailableEventTypes;

        /// <summary>
        /// Gets or sets the available event types.
        /// </summary>
        /// <value>The available event types.</value>
        public ContextCollection<DigitalEventType> AvailableEventTypes
        {
            get { return _AvailableEventTypes; }
            set
            {
                _AvailableEventTypes = value;
                OnPropertyChanged("AvailableEventTypes");
            }
        }

        private DigitalChannelLayout _SelectedSensorMode = DigitalChannelLayout.UnProgrammed;

        /// <summary>
        /// Gets or sets the type of the selected sensor.
        /// </summary>
        /// <value>The type of the selected sensor.</value>
        public DigitalChannelLayout SelectedSensorMode
        {
            get { return _SelectedSensorMode; }
            set
            {
                _SelectedSensorMode = value;
                OnSensorModeChanged();
                OnPropertyChanged("SelectedSensorMode");
            }
        }

        /// <summary>
        /// Gets or sets the type of the selected pulse direction.
        /// </summary>
        /// <value>The type of the selected pulse direction.</value>
        public DigitalSensorType SelectedPulseDirection
        {
            get
            {
                return this._SelectedPulseDirection;
            }
            set
            {
                this._SelectedPulseDirection = value;
                this.OnPulseDirectionChanged();
                this.OnPropertyChanged(() => this.SelectedPulseDirection);
            }
        }
        #endregion

        /// <summary>
        /// Holds the custom profile item.
        /// </summary>
        private SensorProfile _CustomProfileItem = new SensorProfile(Resources.String_DigitalChanConfig_CustomSensorProfile, 0);

        /// <summary>
        /// Holds the <see cref="SensorProfile"/>s.
        /// </summary>
        private ContextCollection<SensorProfile> _AvailableSensorProfiles;

        /// <summary>
        /// Gets the <see cref="AvailableSensorProfiles"/>.
        /// </summary>
        /// <value>The available sensor profiles.</value>
        public ContextCollection<SensorProfile> AvailableSensorProfiles
        {
            get { return this._AvailableSensorProfiles; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalChannelViewModel" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="logger">The deltaLogger.</param>
        /// <param name="channel">The channel.</param>
        public DigitalChannelViewModel(IContext context, DeltaLogger logger, DigitalChannel channel)
            : base(context, logger, channel)
        {
            this.EventLoggingAModel = new DigitalEventLoggingViewModel(this.Context, logger, channel, SubChannel.A, new ExtendedEventLoggingViewModel(logger, channel, channel.ExtendedEventConfigurationA));
            this.EventLoggingBModel = new DigitalEventLoggingViewModel(this.Context, logger, channel, SubChannel.B, new ExtendedEventLoggingViewModel(logger, channel, channel.ExtendedEventConfigurationB));

            this.EventLoggingAModel.ExtendedEventLoggingVM.LoggingIntervalChanged += this.ExtendedEventLoggingVM_LoggingIntervalChanged;
            this.EventLoggingAModel.ExtendedEventLoggingVM.EnabledChanged += this.ExtendedEventLoggingVM_EnabledChanged;
            this.EventLoggingBModel.ExtendedEventLoggingVM.LoggingIntervalChanged += this.ExtendedEventLoggingVM_LoggingIntervalChanged;
            this.EventLoggingBModel.ExtendedEventLoggingVM.EnabledChanged += this.ExtendedEventLoggingVM_EnabledChanged;

            this._AvailableEventTypes = new ContextCollection<DigitalEventType>(context);
            this._AvailablePulseDirections = new ContextCollection<DigitalSensorType>(context);
            this._AvailableSensorModes = new ContextCollection<DigitalChannelLayout>(context);
            this._AvailableSensorProfiles = new ContextCollection<SensorProfile>(context);
            this._AvailableTotaliserUnits = new ContextCollection<TotaliserUnit>(context);

            this._Channel = channel;
        }

        /// <summary>
        /// Once the channel is initialised, there are still options to setup.
        /// We cannot use populate due to the framework timings called before channel configuration has been loaded.
        /// </summary>
        protected override void OnInit()
        {
            this._AvailableSensorModes.AddRange(((DigitalChannelLayout[])Enum.GetValues(typeof(DigitalChannelLayout))));
            // UnProgrammed is a read state only and is never offered for selection.
            this._AvailableSensorModes.Remove(DigitalChannelLayout.UnProgrammed);

            this._AvailablePulseDirections.AddRange(((DigitalSensorType[])Enum.GetValues(typeof(DigitalSensorType))));

            // Every event type and pulse direction is added. The pulse direction view filter
            // narrows them per layout.
            this._AvailableEventTypes.AddRange(((DigitalEventType[])Enum.GetValues(typeof(DigitalEventType))));

            this._AvailableTotaliserUnits.AddRange(TotaliserUnits.GetUnits());

            this.PopulateSensorProfiles();

            this.AvaliableCalibrationUnits = new ContextCollection<CalibrationUnit>(this.Context);
            this.AvaliableCalibrationUnits.AddRange(CalibrationUnit.AvaliableUnits);

            // The collection view is created through the context so it belongs to the context's
            // thread. Until then, SelectedCalibrationUnit reads return null and writes are
            // ignored.
            this.Context.Invoke(() =>
                {
                    this.m_CalibrationUnitsViewSource = new System.Windows.Data.CollectionViewSource { Source = this.AvaliableCalibrationUnits };
                    this.m_CalibrationUnitsViewSource.View.CurrentChanged += new EventHandler(this.CalibrationUnits_CurrentChanged);
                    this.m_CalibrationUnitsViewSource.Filter += this.m_CalibrationUnitsViewSource_Filter;
                    this.RefreshCalibrationUnits();
                    this.m_CalibrationUnitsViewSource.View.MoveCurrentToFirst();
                });

            // This sets the defaults of flow, litres and the first matching totaliser unit. B
            // starts with the same unit as A.
            this.UnitsView.SelectedDataType = LoggingFunctionEnum.Flow;
            this.UnitsView.SelectedUnits = DataUnitsEnum.L;
            this.SelectedCalibrationUnit = AvaliableCalibrationUnits.FirstOrDefault(p => p.DataUnit == DataUnitsEnum.L);
            this.SelectedTotaliserAUnit = this._AvailableTotaliserUnits.FirstOrDefault(p => p.DataTypes.Contains(UnitsView.SelectedDataType));
            this.SelectedTotaliserBUnit = SelectedTotaliserAUnit;
        }

        /// <summary>
        /// This method sorts out the correct sample intervals based on the current calibration unit and extended event logging settings.
        /// </summary>
        private void ApplyCorrectSampleIntervals()
        {
            RecommendedDataIntervals recommendedIntervals = this.GetIntervals(this.SelectedDataInterval);
            if (this.EventLoggingAModel.ExtendedEventLoggingVM.IsEnabled && TimeIntervalClass.ToTimeSpan(this.EventLoggingAModel.ExtendedEventLoggingVM.LoggingInterval) < TimeIntervalClass.ToTimeSpan(this.SelectedDataInterval))
            {
                recommendedIntervals = this.GetIntervals(this.EventLoggingAModel.ExtendedEventLoggingVM.LoggingInterval);
            }

            if (this.EventLoggingBModel.ExtendedEventLoggingVM.IsEnabled && TimeIntervalClass.ToTimeSpan(this.EventLoggingBModel.ExtendedEventLoggingVM.LoggingInterval) < TimeIntervalClass.ToTimeSpan(this.SelectedDataInterval))
            {
                recommendedIntervals = this.GetIntervals(this.EventLoggingBModel.ExtendedEventLoggingVM.LoggingInterval);
            }

            // The sample interval is taken from the shortest active logging interval: extended
            // event logging A or B replaces the data interval only when it is enabled and shorter.
            // If both are shorter, B wins because it is checked last. The same value goes to the
            // channel and to both alarm functions, so the alarms sample at the channel rate.
            this.Channel.Configuration.SampleInterval.Value = Channel.SubAlarm.AlarmFunction.SampleInterval.Value = this.Channel.Alarm.AlarmFunction.SampleInterval.Value = recommendedIntervals.SampleInterval;
            // Instantaneous calibration units override the recommended sample interval with the
            // data interval itself, for both the normal and min/max samples. The alarm sample
            // intervals keep the recommended value.
            if (this.SelectedCalibrationUnit.RateOfLogging == RateLoggingEnum.Instantaneous)
            {
                this.Channel.Configuration.SampleInterval.Value = this.SelectedDataInterval;
                this.Channel.Configuration.MinMaxSampleInterval.Value = this.SelectedDataInterval;
            }
        }

        /// <summary>
        /// Allows the channel type to match the sensor mode - eventually by default.
        /// We only want to enforce the change if the user prefers to combine the pulse counts.
        /// </summary>
        private void AlterCombinePulseCounts()
        {
            switch (SelectedSensorMode)
            {
                // Layout 'a' always combines pulse counts. AB follows the user preference. Every
                // other layout clears it.
                case DigitalChannelLayout.a:
                    this._Channel.DigitalCommand.CombinePulseCounts.Value = true;
                    break;
                case DigitalChannelLayout.AB:
                    this._Channel.DigitalCommand.CombinePulseCounts.Value = PreferCombinePulseCounts;
                    break;
                default:
                    this._Channel.DigitalCommand.CombinePulseCounts.Value = false;
                    break;
            }
            // Visibility depends on PreferCombinePulseCounts for the AB layout, so it must be
            // recomputed after every change to the combine setting.
            ChangeOptionVisibility();
        }

        /// <summary>
        /// This triggers whether or not we're showing the 2nd totaliser and other settings
        /// We limit the unit types for the second totaliser.
        /// </summary>
        private void ChangeOptionVisibility()
        {
            switch (SelectedSensorMode)
            {
                case DigitalChannelLayout.Generic:
                case DigitalChannelLayout.a:
                    DisplayAlarmA = true; DisplayAlarmB = false;
                    DisplayEventLoggingA = false; DisplayEventLoggingB = false;
                    DisplayFlowLogging = true;
                    DisplayTwoCalFactors = false; DisplayTwoMeterReadings = false;
                    SwitchDataInterval(true);
                    break;
                case DigitalChannelLayout.AB:
                    // With combined AB counts there is one flow, so the second alarm and the
                    // second meter reading are hidden, while both cal factors stay visible.
                    DisplayAlarmA = true; DisplayAlarmB = !PreferCombinePulseCounts;
                    DisplayEventLoggingA = false; DisplayEventLoggingB = false;
                    DisplayFlowLogging = true;
                    DisplayTwoCalFactors = true; DisplayTwoMeterReadings = !PreferCombinePulseCounts;
                    SwitchDataInterval(true);
                    break;
                case DigitalChannelLayout.Contact:
                    DisplayAlarmA = false; DisplayAlarmB = false;
                    DisplayEventLoggingA = true; DisplayEventLoggingB = false;
                    DisplayFlowLogging = false;
                    SwitchDataInterval(false);
                    break;
                case DigitalChannelLayout.ContactCyble:
                    DisplayAlarmA = false; DisplayAlarmB = false;
                    DisplayEventLoggingA = true; DisplayEventLoggingB = true;
                    DisplayFlowLogging = false;
                    SwitchDataInterval(false);
                    break;
                case DigitalChannelLayout.ContactMixed:
                    DisplayAlarmA = true; DisplayAlarmB = false;
                    DisplayEventLoggingA = false; DisplayEventLoggingB = true;
                    DisplayFlowLogging = true;
                    DisplayTwoCalFactors = false; DisplayTwoMeterReadings = false;
                    SwitchDataInterval(true);
                    break;
                case DigitalChannelLayout.UnProgrammed:
                default:
                    DisplayAlarmA = false; DisplayAlarmB = false;
                    DisplayEventLoggingA = false; DisplayEventLoggingB = false;
                    DisplayFlowLogging = false;
                    break;
            }

            // Alarm panels are hidden on loggers without a modem, whatever the layout. This check
            // runs last so it overrides every case above.
            if (!this.Logger.Config.LoggerInformation.HasModem.Value.Value)
            {
                DisplayAlarmA = false;
                DisplayAlarmB = false;
            }
        }

        /// <summary>
        /// Called when [sensor mode changed].
        /// </summary>
        private void OnSensorModeChanged()
        {
            FilterPulseDirectionOptions();
            ChangeOptionVisibility();
            SetEventSensorType();
            CheckSecondaryLoggingDisplay();
            // A single-sensor layout keeps B's calibration in step with A's, because without two
            // cal factors ConvertFCALS writes A's value to both.
            if (this.SelectedSensorMode == DigitalChannelLayout.a)
            {
                this.FCALB = this.FCALA;
            }

            if (!this.IsInitialising && !this.IsPopulating)
            {
                this.Channel.SetAlarmDescriptions(SubChannel.A);
                this.Channel.SetAlarmDescriptions(SubChannel.B);
            }
        }

        /// <summary>
        /// Twiddling Logging interval if changing from normal to extended event logging.
        /// </summary>
        /// <param name="status"></param>
        private void SwitchDataInterval(bool status)
        {
            if (status)
            {
                // The data interval is restored only when the log interval was cleared, which
                // happens when leaving a contact layout. It picks the first available interval
                // when none is selected; otherwise it reapplies the current one so the sample
                // intervals are recomputed.
                if (this.Channel.DigitalCommand.LogInterval.Value == TimeInterval.NoInterval)
                {
                    if (SelectedDataInterval == TimeInterval.NoInterval && AvailableTimeIntervals.Count > 0)
                        SelectedDataInterval = AvailableTimeIntervals[0];
                    else OnDataIntervalChanged(TimeInterval.NoInterval, SelectedDataInterval);
                }
            }
            else
            {
                // Contact layouts log events only, so periodic logging and sampling are switched
                // off.
                this.Channel.DigitalCommand.LogInterval.Value = TimeInterval.NoInterval;
                this.Channel.DigitalCommand.SampleInterval.Value = TimeInterval.NoInterval;
            }
        }

        /// <summary>
        /// Determines whether or not to show the secondary logging option
        /// </summary>
        private void CheckSecondaryLoggingDisplay()
        {
            bool showSecondaryLogging = this.Channel.HasShadowChannel;
            switch (SelectedSensorMode)
            {
                case DigitalChannelLayout.Contact:
                case DigitalChannelLayout.ContactCyble:
                    showSecondaryLogging = false;
                    break;
                default:
                    // A shadow channel is offered for secondary logging only on modem loggers, and
                    // never for contact layouts.
                    if (showSecondaryLogging) 
                        showSecondaryLogging = this.Logger.Config.LoggerInformation.HasModem.Value.Value;
                    break;
            }

            DisplaySecondaryLogging = showSecondaryLogging;
        }

        /// <summary>
        /// Sets the type of the event sensor.
        /// </summary>
        private void SetEventSensorType()
        {
            bool isEventTypeA = false, isEventTypeB = false;
            switch (SelectedSensorMode)
            {
                case DigitalChannelLayout.Contact: isEventTypeA = true; break;
                case DigitalChannelLayout.ContactCyble: isEventTypeA = true; isEventTypeB = true; break;
                case DigitalChannelLayout.ContactMixed: isEventTypeB = true; break;
            }

            EventLoggingAModel.SetEventLoggingStatus(isEventTypeA);
            EventLoggingBModel.SetEventLoggingStatus(isEventTypeB);
        }

        /// <summary>
        /// Applies the current sensor profile.
        /// </summary>
        private void ApplySensorProfile()
        {
            // The guard flag stops the profile setter from reapplying a profile while one is only
            // being matched to settings read from the logger.
            if (this._SelectingMatchingProfile) // this prevents a recursive calling when trying to match a profile to settings pulled from logger
            {
                // Only the controls' enabled states follow the matched profile; the settings read
                // from the logger are kept.
                if (_SelectedSensorProfile != null)
                {
                    IsVoltageDoublerEnabled = !_SelectedSensorProfile.UseVoltageDoubler.HasValue;
                    IsPulseDirectionEnabled = !_SelectedSensorProfile.SensorType.HasValue;
                    IsSensorTypeEnabled = !_SelectedSensorProfile.Layout.HasValue;
                    IsCombinePulseCountsEnabled = !_SelectedSensorProfile.CombineFlows.HasValue;
                    IsDataTypeEnabled = _SelectedSensorProfile.DataType == null || _SelectedSensorProfile.DataType.Count() > 1;
                    IsContinuousPowerEnabled = !_SelectedSensorProfile.PoweredContinuously.HasValue;
                }
                return;
            }
            if (this.IsInitialising) return;

            this._ApplyingSensorProfile = true;
            UnitsView.RefreshDataTypes();
            if (_SelectedSensorProfile != null)
            {
                // Sensor indexes outside the byte range fall back to 0 before conversion, so
                // Convert.ToByte cannot overflow.
                int sensorIndex = SelectedSensorProfile.SensorIndex;
                //NOTE: this is not a great check but currently it just allows us to check sensor index is in correct bounds
                if (sensorIndex < 0 || sensorIndex > 255)
                    sensorIndex = 0;
                this._Channel.DigitalCommand.SensorIndex.Value = Convert.ToByte(sensorIndex);

                // The assignment inside the condition does two jobs. The control is enabled only
                // when the profile leaves the value open (null). When the profile fixes the value,
                // the value is applied and the control is locked.
                if (!(IsVoltageDoublerEnabled = !_SelectedSensorProfile.UseVoltageDoubler.HasValue))
                    VoltageDoubler = (!this.Logger.Config.LoggerInformation.HasModem.Value.Value && _SelectedSensorProfile.UseVoltageDoubler.Value);

                // This uses the same enable-or-apply pattern for pulse direction, sensor layout
                // and combine flows.
                if (!(IsPulseDirectionEnabled = !_SelectedSensorProfile.SensorType.HasValue))
                    SelectedPulseDirection = _SelectedSensorProfile.SensorType.Value;
                if (!(IsSensorTypeEnabled = !_SelectedSensorProfile.Layout.HasValue))
                    SelectedSensorMode = _SelectedSensorProfile.Layout.Value;
                // When the profile does not fix combine flows, the current layout still decides
                // the stored value: layout 'a' forces it on and non-AB layouts force it off.
                if (!(IsCombinePulseCountsEnabled = !_SelectedSensorProfile.CombineFlows.HasValue))
                {
                    PreferCombinePulseCounts = _SelectedSensorProfile.CombineFlows.Value;
                }
                else
                {
                    // We need to do this to enforce that pulse counts will be combined if two sensor types are selected
                    AlterCombinePulseCounts();
                }
                
                // The data type stays selectable when the profile lists none or more than one. A
                // single listed type is forced. An empty, non-null list would make First throw.
                IsDataTypeEnabled = _SelectedSensorProfile.DataType == null || _SelectedSensorProfile.DataType.Count() > 1;

                if (!IsDataTypeEnabled)
                {
                    UnitsView.SelectedDataType = _SelectedSensorProfile.DataType.First();
                }

                if (!(IsContinuousPowerEnabled = !_SelectedSensorProfile.PoweredContinuously.HasValue))
                {
                    ContinuousPower = _SelectedSensorProfile.PoweredContinuously.Value;
                }
            }

            this._ApplyingSensorProfile = false;
        }

        private void OnPulseDirectionChanged()
        {
            if (this.IsInitialising || this.IsPopulating)
            {
                return;
            }

            this._Channel.DigitalCommand.SensorType.DigitalSensorType = this.SelectedPulseDirection;
            this.AlterCombinePulseCounts();
            this.CalculateAllTCALs();
        }
        /// <summary>
        /// Called when [calibration unit changed].
        /// </summary>
        private void OnCalibrationUnitChanged()
        {
            if (this.IsInitialising || this.IsPopulating)
            {
                return;
            }

            if (this.SelectedCalibrationUnit == null)
            {
                return;
            }

            this.Channel.DigitalCommand.RateLoggingEnum.RateOfLogging = this.SelectedCalibrationUnit.RateOfLogging;
            this.ConvertFCALS();
            switch (this.Channel.Index.SubChannel)
            {
                case SubChannel.A:
                    this.Logger.Config.AdditionalInformation.Digital1FCALUnits.Value = this.SelectedCalibrationUnit.DataUnit;
                    break;
                case SubChannel.B:
                    this.Logger.Config.AdditionalInformation.Digital2FCALUnits.Value = this.SelectedCalibrationUnit.DataUnit;
                    break;
            }

            this.CalculateAllTCALs();
            this.ApplyCorrectSampleIntervals();
        }
        #region private methods

        /// <summary>
        /// Returns the pulse directions that are valid for the given sensor mode.
        /// </summary>
        /// <returns></returns>
        private List<DigitalSensorType> GetSensorDirections(DigitalChannelLayout mode)
        {
            List<DigitalSensorType> results = new List<DigitalSensorType>();

            switch (mode)
            {
                case DigitalChannelLayout.Generic:
                    results.Add(DigitalSensorType.Event);
                    break;
                case DigitalChannelLayout.a:
                    results.Add(DigitalSensorType.HallPositive);
                    results.Add(DigitalSensorType.Reed);
                    results.Add(DigitalSensorType.MagflowPositive45Hz);
                    results.Add(DigitalSensorType.MagflowRemainsPositive);
                    break;
                case DigitalChannelLayout.AB:
                    results.Add(DigitalSensorType.LogarithmicDual);
                    break;
                case DigitalChannelLayout.Contact:
                    results.Add(DigitalSensorType.Unknown);
                    break;
                case DigitalChannelLayout.ContactCyble:
                    results.Add(DigitalSensorType.Unknown);
                    break;
                case DigitalChannelLayout.ContactMixed:
                    results.Add(DigitalSensorType.Event);
                    break;
            }

            return results;
        }

        /// <summary>
        /// Filters the pulse direction options.
        /// </summary>
        private void FilterPulseDirectionOptions()
        {
            // Pulse directions are filtered to those valid for the layout. An invalid current
            // selection moves to the first allowed one.
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(this._AvailablePulseDirections);
            view.Filter = delegate(object p) { return GetSensorDirections(SelectedSensorMode).Contains((DigitalSensorType)p); };
            if (!view.Contains(SelectedPulseDirection) && !view.IsEmpty)
                SelectedPulseDirection = (DigitalSensorType)view.GetItemAt(0);
        }

        /// <summary>
        /// Splits the meter reading into its component parts
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="integral">The integral.</param>
        /// <param name="fraction">The fraction.</param>
        private void SplitMeterReading(decimal input, out Int64 integral, out Single fraction)
        {
            // Math.Floor rounds toward negative infinity, so the fraction stays in [0, 1) even for
            // negative readings. For example, 123.75 splits into 123 and 0.75, and -2.25 splits
            // into -3 and 0.75.
            integral = Convert.ToInt64(Math.Floor(input));
            // The fraction is narrowed to Single, so only about seven significant digits of the
            // decimal part survive.
            fraction = Convert.ToSingle(input - integral);
        }

        /// <summary>
        /// Sets the selected sensor mode to the appropriate setting based on the sensor type and event type
        /// </summary>
        /// <param name="sensorType">Type of the sensor.</param>
        /// <param name="eventType">Type of the event.</param>
        /// <remarks>This is called on populate to set the selected mode.</remarks>
        private void SelectAppropriateSensorMode(DigitalSensorType sensorType, DigitalEventType eventType)
        {
            DigitalChannelLayout chosenMode = DigitalChannelLayout.UnProgrammed;
            // This infers the layout from the stored sensor type and event flags when a
            // configuration is read. Any combination not matched here stays UnProgrammed.
            switch (sensorType)
            {
                // An event sensor with the A event flag set is the mixed layout. With no events it
                // is generic. Any other flags leave it UnProgrammed.
                case DigitalSensorType.Event:
                    if (eventType == DigitalEventType.None)
                    {
                        chosenMode = DigitalChannelLayout.Generic;
                    }
                    else if ((eventType & DigitalEventType.A_Event_EvA) == DigitalEventType.A_Event_EvA)
                    {
                        //Cyble Sensor
                        chosenMode = DigitalChannelLayout.ContactMixed;
                    }

                    break;
                case DigitalSensorType.Unknown:
                    // Events on both sub-channels mean the two-sensor contact layout. Any other
                    // event flags mean a single contact. Unknown with no events maps to layout
                    // 'a'.
                    if ((eventType & DigitalEventType.B_Event_EvA) == DigitalEventType.B_Event_EvA
                     || (eventType & DigitalEventType.B_Event_EvB) == DigitalEventType.B_Event_EvB)
                    {
                        if ((eventType & DigitalEventType.A_Event_EvA) == DigitalEventType.A_Event_EvA
                            || (eventType & DigitalEventType.A_Event_EvB) == DigitalEventType.A_Event_EvB)
                        {
                            chosenMode = DigitalChannelLayout.ContactCyble;
                            break;
                        }
                    }
                    if (eventType != DigitalEventType.None)
                    {
                        chosenMode = DigitalChannelLayout.Contact;
                    }
                    else
                    {
                        chosenMode = DigitalChannelLayout.a;
                    }
                    break;
                case DigitalSensorType.LogarithmicDual:
                    chosenMode = DigitalChannelLayout.AB;
                    break;
                case DigitalSensorType.HallPositive:
                case DigitalSensorType.MagflowRemainsPositive:
                case DigitalSensorType.MagflowPositive45Hz:
                case DigitalSensorType.Reed:
                    chosenMode = DigitalChannelLayout.a;
                    break;
            }

            SelectedSensorMode = chosenMode;
        }

        /// <summary>
        /// Populates the sensor profiles.
        /// </summary>
        private void PopulateSensorProfiles()
        {
            _AvailableSensorProfiles.Clear();
            _AvailableSensorProfiles.Add(_CustomProfileItem);
            _AvailableSensorProfiles.AddRange(DigitalChannelViewModel.SensorProfileBaseList);
            // Setting the profile here returns early from ApplySensorProfile because the instance
            // is still initialising.
            SelectedSensorProfile = _CustomProfileItem;
        }

        #region Sensor Profiles
        /// <summary>
        /// Populates the base sensor profiles.
        /// </summary>
        private static void PopulateBaseSensorProfiles()
        {
            // The profile list is built once per process and shared by all instances, so entries
            // must only be read. The lock and flag stop it from being built twice.
            lock (DigitalChannelViewModel.sensorProfileLock)
            {
                // Caution - the cached SensorProfiles are SHARED - THIS CODE SHALL DO NOT ALLOW CHANGING OF THE SENSOR PROFILE. ONLY TO GET VALUE.
                if (sensorProfilesPopulated)
                {
                    return;
                }

                var availableSensorProfiles = new List<SensorProfile>();
                SensorProfile profile = new SensorProfile("ABB", 1);
                profile.Layout = DigitalChannelLayout.a;
                profile.SensorType = DigitalSensorType.HallPositive;
                profile.DataType = new LoggingFunctionEnum[] { LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow };
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = false;
                availableSensorProfiles.Add(profile);

                profile = new SensorProfile("Magflow", 9);
                profile.Layout = DigitalChannelLayout.a;
                profile.SensorType = DigitalSensorType.HallPositive;
                profile.DataType = new LoggingFunctionEnum[] { LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow };
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = false;
                availableSensorProfiles.Add(profile);

                profile = new SensorProfile("PrimeProbe2", 12);
                profile.Layout = DigitalChannelLayout.a;
                profile.SensorType = DigitalSensorType.HallPositive;
                profile.DataType = new LoggingFunctionEnum[] { LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow };
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = false;
                availableSensorProfiles.Add(profile);

                profile = new SensorProfile("PrimeMag", 11);
                profile.Layout = DigitalChannelLayout.a;
                profile.SensorType = DigitalSensorType.HallPositive;
                profile.DataType = new LoggingFunctionEnum[] { LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow };
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = false;
                availableSensorProfiles.Add(profile);

                profile = new SensorProfile("PR7", 10);
                profile.Layout = DigitalChannelLayout.a;
                profile.SensorType = DigitalSensorType.Reed;
                profile.DataType = new LoggingFunctionEnum[] { LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow };
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = false;
                availableSensorProfiles.Add(profile);

                profile = new SensorProfile("BPG 20", 2);
                profile.Layout = DigitalChannelLayout.a;
                profile.SensorType = DigitalSensorType.Reed;
                profile.DataType = new LoggingFunctionEnum[] { LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow };
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = false;
                availableSensorProfiles.Add(profile);

                profile = new SensorProfile("Cyble HF", 4);
                profile.Layout = DigitalChannelLayout.a;
                profile.SensorType = DigitalSensorType.Reed;
                profile.DataType = new LoggingFunctionEnum[] { LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow };
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = false;
                availableSensorProfiles.Add(profile);

                profile = new SensorProfile("Cyble LF", 5);
                profile.Layout = DigitalChannelLayout.Generic;
                profile.SensorType = DigitalSensorType.Event;
                profile.DataType = new LoggingFunctionEnum[] { LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow };
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = false;
                availableSensorProfiles.Add(profile);

                profile = new SensorProfile("LRP", 8);
                profile.Layout = DigitalChannelLayout.Generic;
                profile.SensorType = DigitalSensorType.Event;
                profile.DataType = new LoggingFunctionEnum[] { LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow };
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = false;
                availableSensorProfiles.Add(profile);

                profile = new SensorProfile("HRP", 7);
                profile.Layout = DigitalChannelLayout.Generic;
                profile.SensorType = DigitalSensorType.Event;
                profile.DataType = new LoggingFunctionEnum[] { LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow };
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = true;
                availableSensorProfiles.Add(profile);

                profile = new SensorProfile(Resources.String_DigitalChanConfig_CombinationMeter, 3);
                profile.Layout = DigitalChannelLayout.AB;
                profile.SensorType = DigitalSensorType.LogarithmicDual;
                profile.DataType = new LoggingFunctionEnum[] { LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow };
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = false;
                profile.CombineFlows = true;
                availableSensorProfiles.Add(profile);

                profile = new SensorProfile(Resources.String_DigitalChanConfig_GeneralContactClosure, 6);
                profile.Layout = DigitalChannelLayout.Generic;
                profile.SensorType = DigitalSensorType.Event;
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = false;
                availableSensorProfiles.Add(profile);

                profile = new SensorProfile(Resources.String_DigitalChanConfig_ElectricityMeter, 13);
                profile.Layout = DigitalChannelLayout.Generic;
                profile.DataType = new LoggingFunctionEnum[] { LoggingFunctionEnum.Power, LoggingFunctionEnum.EnergyReverseFlow };
                profile.SensorType = DigitalSensorType.Event;
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = false;
                availableSensorProfiles.Add(profile);

                profile = new SensorProfile(Resources.String_DigitalChanConfig_GasMeter, 14);
                profile.Layout = DigitalChannelLayout.Generic;
                profile.DataType = new LoggingFunctionEnum[] { LoggingFunctionEnum.HighResFlow };
                profile.SensorType = DigitalSensorType.Event;
                profile.PoweredContinuously = false;
                profile.UseVoltageDoubler = false;
                availableSensorProfiles.Add(profile);

                // Profiles are shown in name order. The custom item is added ahead of them per
                // instance.
                availableSensorProfiles.Sort((SensorProfile p1, SensorProfile p2) => p1.Name.CompareTo(p2.Name));
                DigitalChannelViewModel.SensorProfileBaseList = availableSensorProfiles.ToArray();
                DigitalChannelViewModel.sensorProfilesPopulated = true;
            }
        }
        #endregion
        /// <summary>
        /// Converts the FCALS.
        /// </summary>
        private void ConvertFCALS()
        {
            // Nothing is written while populating, so the values being read from the logger are
            // not overwritten.
            if (this.IsPopulating)
            {
                return;
            }

            try
            {
                //This doesn't convert full mass/volume units.  just time units.
                //Conversion for mass or volume handled with DataUnitsType.ConvertUnits.
                decimal fcala = this.SelectedCalibrationUnit.Convert(this.FCALA);
                decimal fcalb = this.SelectedCalibrationUnit.Convert(this.FCALB);

                //Now convert to time-independent units
                fcala = DataUnitsType.ConvertUnits(
                    fcala,
                    this.SelectedCalibrationUnit.DataUnit,
                    this.UnitsView.SelectedUnits);

                fcalb = DataUnitsType.ConvertUnits(
                    fcalb,
                    this.SelectedCalibrationUnit.DataUnit,
                    this.UnitsView.SelectedUnits);

                this._Channel.DigitalCommand.FCALA.Value = Convert.ToSingle(fcala);
                // When only one cal factor is shown, B is written with A's value so both
                // sub-channels share one calibration.
                this._Channel.DigitalCommand.FCALB.Value = Convert.ToSingle(this._DisplayTwoCalFactors ? fcalb : fcala);
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Converts back from the FCALS
        /// </summary>
        private void ConvertBackFCALS()
        {
            try
            {
                double fcala = DataUnitsType.ConvertUnits((double)(this._Channel.DigitalCommand.FCALA.Value), this.UnitsView.SelectedUnits, this.SelectedCalibrationUnit.DataUnit);
                double fcalb = DataUnitsType.ConvertUnits((double)(this._Channel.DigitalCommand.FCALB.Value), this.UnitsView.SelectedUnits, this.SelectedCalibrationUnit.DataUnit);

                //Convert to time-dependent units
                this.FCALA = this.SelectedCalibrationUnit.Inverse(Convert.ToDecimal(fcala));
                this.FCALB = this.SelectedCalibrationUnit.Inverse(Convert.ToDecimal(fcalb));

                // FCALB is rewritten from the logger-side values, which keeps the single-factor
                // rule on the channel after the setters above have run.
                this._Channel.DigitalCommand.FCALB.Value = Convert.ToSingle(this._DisplayTwoCalFactors ? this._Channel.DigitalCommand.FCALB.Value : this._Channel.DigitalCommand.FCALA.Value);
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Calculate the totaliser volume/mass per count
        /// </summary>
        /// <param name="fcal">Flow calibration factors in volume or mass/time units</param>
        /// <param name="baseUnits">Describes volume/mass/time units to convert from</param>
        /// <param name="volumeUnits">Describes volume/mass to convert to</param>
        /// <returns>Totalisation volume/mass per count</returns>
        private decimal CalculateTCAL(decimal fcal, DataUnitsEnum baseUnits, DataUnitsEnum volumeUnits)
        {
            // TCAL is the totaliser amount per pulse, taken from the per-pulse form of the
            // calibration unit and converted into the totaliser's unit.
            return DataUnitsType.ConvertUnits(fcal, baseUnits, volumeUnits);
        }

        /// <summary>
        /// Calculates all the TCALS
        /// </summary>
        private void CalculateAllTCALs()
        {
            CalculateTCALA();
            CalculateTCALB();
        }

        /// <summary>
        /// Calculates the TCAL for channel A
        /// </summary>
        private void CalculateTCALA()
        {
            try
            {
                if (SelectedTotaliserAUnit != null)
                {
                    // Nothing is written until a totaliser unit is chosen. Conversion failures are
                    // swallowed and leave the previous TCAL in place.
                    _Channel.Totaliser.TCALA.Value = Convert.ToSingle(
                        this.CalculateTCAL(
                            this.FCALA,
                            this.SelectedCalibrationUnit.PerPulseUnits,
                            this.SelectedTotaliserAUnit.Unit.DataUnitsEnum));
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Calculates TCAL for channel B.
        /// </summary>
        private void CalculateTCALB()
        {
            try
            {
                if (SelectedTotaliserBUnit != null)
                {
                    _Channel.Totaliser.TCALB.Value = Convert.ToSingle(
                        this.CalculateTCAL(
                            this.FCALB,
                            this.SelectedCalibrationUnit.PerPulseUnits,
                            this.SelectedTotaliserBUnit.Unit.DataUnitsEnum));
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Some things were incorrectly set on upstream serial number programming, the logger will throw an exception as it's invalid. those pieces need to be reset
        /// </summary>
        private bool ChangeInvalidValues()
        {
            //Auto-Fix Non-Defaults when UN-PROGRAMMED in lite gets written after trig
            bool returnResults = false;
            // An Unknown sensor type with no events is rewritten as Event before populating, so
            // the layout inference below resolves it to Generic rather than 'a'.
            if (_Channel.DigitalCommand.SensorType.DigitalSensorType == DigitalSensorType.Unknown
                && _Channel.DigitalCommand.SensorType.DigitalEvents == DigitalEventType.None)
            {
                _Channel.DigitalCommand.SensorType.DigitalSensorType = DigitalSensorType.Event;
                _HasMadeUnProgrammedChanged = returnResults = true;
            }

            return returnResults;
        }

        /// <summary>
        /// Refreshes the calibration units collection view filtering
        /// </summary>
        private void RefreshCalibrationUnits()
        {
            if (this.m_CalibrationUnitsViewSource != null)
            {
                this.Context.Invoke(() =>
                        {
                            this.m_CalibrationUnitsViewSource.View.Refresh();
                            if (this.m_CalibrationUnitsViewSource.View.CurrentItem == null)
                            {
                                this.m_CalibrationUnitsViewSource.View.MoveCurrentToFirst();
                            }
                        });
            }
        }

        /// <summary>
        /// Filters the totaliser units by data type.
        /// </summary>
        private void FilterTotaliserUnits(LoggingFunctionType type)
        {
            var prevTotA = SelectedTotaliserAUnit;
            var prevTotB = SelectedTotaliserBUnit;
            ContextCollection<TotaliserUnit> units = new ContextCollection<TotaliserUnit>(Context);
            if (type != null)
            {
                // A null type means no filter, so every totaliser unit is offered.
                units.AddRange(TotaliserUnits.GetUnits().Where(p => p.DataTypes.Contains((LoggingFunctionEnum)type)));
            }
            else
            {
                units.AddRange(TotaliserUnits.GetUnits());
            }

            AvailableTotaliserUnits = units;
            // A previous selection that is no longer valid falls back to the first unit. An empty
            // unit list would make First throw.
            SelectedTotaliserAUnit = _AvailableTotaliserUnits.Contains(prevTotA) ? prevTotA : _AvailableTotaliserUnits.First();
            SelectedTotaliserBUnit = _AvailableTotaliserUnits.Contains(prevTotB) ? prevTotB : _AvailableTotaliserUnits.First();
        }

        /// <summary>
        /// Ensures that it is a valid unit for this type
        /// </summary>
        /// <param name="sample"></param>
        /// <returns>False if the combo box needs to be changed too</returns>
        private TotaliserUnit EnsureValidVolumeUnit(TotaliserUnit sample)
        {
            //we might not have anything now if the unit is not available for the selected data type.
            if (sample != null && !_AvailableTotaliserUnits.Contains(sample))
            {
                //Change to the first one
                DataUnitsType[] compat = DataUnitsType.UnitsFromDataType(LoggingFunctionEnum.HighResFlow);
                // An unavailable unit is swapped for the first available unit compatible with high
                // resolution flow. Otherwise the stored unit is returned unchanged, even when it
                // is not in the list.
                if (!compat.Contains(sample.Unit))
                {
                    TotaliserUnit unit = _AvailableTotaliserUnits.FirstOrDefault(p => compat.Contains(p.Unit));
                    if (unit != null)
                    {
                        return unit;
                    }
                }
            }

            return sample;
        }

        /// <summary>
        /// Will return a recommended SampleInterval + LogInterval based upon the selected interval.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="loggingInterval"></param>
        /// <returns></returns>
        public static new RecommendedDataIntervals GetIntervals(DeltaLogger logger, TimeInterval loggingInterval)
        {
            RecommendedDataIntervals recommendedIntervals = ChannelViewModel.GetIntervals(logger, loggingInterval);
            // Logging intervals under one minute sample at the logging interval itself; anything
            // of a minute or longer samples every fifteen seconds. For example, a 30-second
            // interval samples every 30 seconds, while a 15-minute interval samples every 15
            // seconds. Min/max follows the same value.
            if (TimeIntervalClass.ToTimeSpan(loggingInterval).TotalMinutes < 1)
            {
                recommendedIntervals.MinMaxInterval = recommendedIntervals.SampleInterval = loggingInterval;
            }
            else
            {
                recommendedIntervals.MinMaxInterval = recommendedIntervals.SampleInterval = TimeInterval.FifteenSeconds;
            }

            return recommendedIntervals;
        }

        /// <summary>
        /// GetIntervals
        /// </summary>
        /// <param name="loggingInterval"></param>
        /// <returns></returns>
        public override RecommendedDataIntervals GetIntervals(TimeInterval loggingInterval)
        {
            return GetIntervals(this.Logger, loggingInterval);
        }

        #endregion

        #region Overridables

        /// <summary>
        /// Called when [populate].
        /// </summary>
        protected override void OnPopulate()
        {
            this.EventLoggingAModel.Populate();
            this.EventLoggingBModel.Populate();
            // The flag is reset on every populate so it reports only changes made during this
            // read.
            this._HasMadeUnProgrammedChanged = false;
            this.ChangeInvalidValues();

            // Enabled, ContinuousPower and CombinePulseCounts are read with .Value.Value, so each
            // must hold a value at this point or an InvalidOperationException is thrown.
            this.IsEnabled = this.Channel.Configuration.Enabled.Value.Value;
            this.SelectedPulseDirection = this.Channel.DigitalCommand.SensorType.DigitalSensorType;
            if (Channel.Configuration.ChannelDescriptionEnum.Value != LoggingFunctionEnum.NoFunction)
            {
                UnitsView.SelectedDataType = Channel.Configuration.ChannelDescriptionEnum.Value;
            }
            else
            {
                UnitsView.SelectedDataType = LoggingFunctionEnum.Flow;   
            }

            //Modem has the means to control the output - that is it is for pulse generation
            this.ContinuousPower = this._Channel.DigitalCommand.ContinuousPower.Value.Value;
            // The reading is rebuilt from the stored integral and fractional parts, which reverses
            // SplitMeterReading apart from the Single precision lost on the fraction.
            this.TotaliserReadingA = Convert.ToDecimal(this._Channel.Totaliser.CurrentValueA.Value) + Convert.ToDecimal(this._Channel.Totaliser.FractionalA.Value);
            this.TotaliserReadingB = Convert.ToDecimal(this._Channel.Totaliser.CurrentValueB.Value) + Convert.ToDecimal(this._Channel.Totaliser.FractionalB.Value);
            
            if (this._Channel.Totaliser.VolumeUnitsA.Value != null)
            {
                this.SelectedTotaliserAUnit = this.EnsureValidVolumeUnit(this._Channel.Totaliser.VolumeUnitsA.Value);
            }

            if (this._Channel.Totaliser.VolumeUnitsB.Value != null)
            {
                this.SelectedTotaliserBUnit = this.EnsureValidVolumeUnit(this._Channel.Totaliser.VolumeUnitsB.Value);
            }

            if (this.Logger.SupportsWasteWater)
            {
                this.VolumeLoggingEnabled = this._Channel.DigitalCommand.RateLoggingEnum.AllowVolumeLogging;
                this.SelectedDebounceTime = this.Channel.DigitalCommand.EventLogMinimumPeriod.Value;
                CalibrationUnit calibrationUnit = AvaliableCalibrationUnits.FirstOrDefault(p => p.DataType == this.Channel.DigitalCommand.ChannelDescriptionEnum.Value);
                if (calibrationUnit != null)
                {
                    SelectedCalibrationUnit = calibrationUnit;
                }
            }
            else
            {
                // Loggers without waste water support are forced to average rate logging, no
                // volume logging and no debounce time.
                this._Channel.DigitalCommand.RateLoggingEnum.RateOfLogging = RateLoggingEnum.Average;
                this._Channel.DigitalCommand.RateLoggingEnum.AllowVolumeLogging = false;
                this.SelectedDebounceTime = TimeInterval.NoInterval;
            }

            //This causes a lot of events to fire because it's a deciding factor in what Unit that is going to show (TCAL at least)
            this.SelectAppropriateSensorMode(this.SelectedPulseDirection, this._Channel.DigitalCommand.SensorType.DigitalEvents);
            // This comes after the layout is inferred, because AlterCombinePulseCounts uses the
            // layout to decide the stored value.
            this.PreferCombinePulseCounts = this._Channel.DigitalCommand.CombinePulseCounts.Value.Value;

            // ReSharper disable PossibleInvalidOperationException
            this._SelectingMatchingProfile = true;
            SelectedSensorProfile = AvailableSensorProfiles.ToList().FirstOrDefault(s => Convert.ToByte(s.SensorIndex) == this._Channel.DigitalCommand.SensorIndex.Value)
                ?? AvailableSensorProfiles.First();
            this._SelectingMatchingProfile = false;
            // Pending edits to the FCAL unit fields made while populating are discarded, so the
            // units read from the logger decide the calibration unit chosen below.
            Logger.Config.AdditionalInformation.Digital1FCALUnits.RejectChanges();
            Logger.Config.AdditionalInformation.Digital2FCALUnits.RejectChanges();
            CalibrationUnit result = null;
            switch (Channel.Index.SubChannel)
            {
                case SubChannel.A:
                    result = CalibrationUnits.OfType<CalibrationUnit>().FirstOrDefault(p => { return p.DataUnit == Logger.Config.AdditionalInformation.Digital1FCALUnits.Value; });
                    break;
                case SubChannel.B:
                    result = CalibrationUnits.OfType<CalibrationUnit>().FirstOrDefault(p => { return p.DataUnit == Logger.Config.AdditionalInformation.Digital2FCALUnits.Value; });
                    break;
            }
            // With no stored unit matching the filtered view, the first unit is made current and
            // bindings are notified directly.
            if (result == null)
            {
                Context.Invoke(() => CalibrationUnits.MoveCurrentToFirst());
                OnPropertyChanged("SelectedCalibrationUnit");
            }
            else
            {
                SelectedCalibrationUnit = result;
            }

            //Convert to the units we need at the SelectedCalibrationUnit
            ConvertBackFCALS();

            //Now convert them back again for the volumes
            if (this._Channel.Totaliser.VolumeUnitsA.Value != null)
            {
                this.SelectedTotaliserAUnit = this.EnsureValidVolumeUnit(this._Channel.Totaliser.VolumeUnitsA.Value);
            }

            if (this._Channel.Totaliser.VolumeUnitsB.Value != null)
            {
                this.SelectedTotaliserBUnit = this.EnsureValidVolumeUnit(this._Channel.Totaliser.VolumeUnitsB.Value);
            }

            //Secondary logging channel management.  Some hardware devices support and others dont (ie. LITE doesn't)
            if (null != this._Channel.ShadowChannel)
            {
                // The shadow channel gets its own view model, which is initialised and populated
                // before the display check below uses it.
                SecondaryLoggingChannel = ChannelViewModelFactory.GetViewModel(this.Context, this.Logger, this._Channel.ShadowChannel) as DigitalChannelViewModel;
                SecondaryLoggingChannel.Init();
                SecondaryLoggingChannel.Populate();
            }

            CheckSecondaryLoggingDisplay();
        }

        /// <summary>
        /// Called when [channel config field changed].
        /// </summary>
        protected override void OnChannelConfigFieldChanged(FieldBase field)
        {
        }

        /// <summary>
        /// Called when [selected unit changed].
        /// </summary>
        protected override void OnSelectedUnitChanged()
        {
            base.OnSelectedUnitChanged();
            // The event models may not exist yet when this runs from the base constructor, so they
            // are checked for null.
            if (this.EventLoggingAModel != null)
            {
                this.EventLoggingAModel.Units = this.UnitsView.SelectedUnits;
            }

            if (this.EventLoggingBModel != null)
            {
                this.EventLoggingBModel.Units = this.UnitsView.SelectedUnits;
            }

            this.ConvertFCALS();
        }

        /// <summary>
        /// Called when [type of the selected data].
        /// </summary>
        protected override void OnSelectedDataTypeChanged()
        {
            base.OnSelectedDataTypeChanged();

            var filteredCalUnits =
                CalibrationUnit.AvaliableUnits.Where(p => p.DataType == UnitsView.SelectedDataType);
            // The selector is enabled only when the data type has more than one calibration unit.
            AllowCalibrationUnitSelection = filteredCalUnits.Count() > 1;

            this.RefreshCalibrationUnits();
            // Volume logging is possible only for flow data with a non-instantaneous calibration
            // unit. Turning it off saves the current choice so it can be restored later.
            this.VolumeLoggingAllowed = UnitsView.SelectedDataType == LoggingFunctionEnum.Flow && this.SelectedCalibrationUnit.RateOfLogging != RateLoggingEnum.Instantaneous;
            this.FilterTotaliserUnits((LoggingFunctionType)UnitsView.SelectedDataType);

            if (!this.IsInitialising && !this.IsPopulating)
            {
                this.Channel.SetAlarmDescriptions(SubChannel.A);
                this.Channel.SetAlarmDescriptions(SubChannel.B);
            }
        }

        /// <summary>
        /// Called when [data interval changed].
        /// </summary>
        /// <param name="oldInterval">The old interval.</param>
        /// <param name="newInterval">The new interval.</param>
        protected override void OnDataIntervalChanged(TimeInterval oldInterval, TimeInterval newInterval)
        {
            base.OnDataIntervalChanged(oldInterval, newInterval);
            this.ApplyCorrectSampleIntervals();
        }

        /// <summary>
        /// Determines whether the specified datatype is valid.
        /// </summary>
        /// <param name="dataType">Type of the data.</param>
        /// <returns><c>true</c> if the specified dataType is valid; otherwise, <c>false</c>.</returns>
        protected override bool IsDataTypeValid(LoggingFunctionEnum dataType)
        {
            //if no sensor profile has been selected or a profile has no specified data type then map depending on sensor layout
            if ((_SelectedSensorProfile == null || _SelectedSensorProfile.DataType == null))
            {
                //this only used to control what to show/hide in UI, any other checks are based on what has been previously determined by setting sensor layout
                switch (dataType)
                {
                    // Without a profile data type list, these four data types are offered.
                    case LoggingFunctionEnum.Flow:
                    case LoggingFunctionEnum.HighResFlow:
                    case LoggingFunctionEnum.Power:
                    case LoggingFunctionEnum.EnergyReverseFlow:
                        return true;
                    default:
                        return false;
                }
            }

            return _SelectedSensorProfile.DataType.Contains(dataType);
        }

        /// <summary>
        /// Determines whether the specified unit is valid.
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <returns><c>true</c> if the specified unit is valid; otherwise, <c>false</c>.</returns>
        protected override bool IsUnitValid(DataUnitsEnum unit)
        {
            // The default enum value counts as no unit and is rejected.
            return unit != default(DataUnitsEnum);
        }

        /// <summary>
        /// Determines whether this instance with the current settings is valid.
        /// </summary>
        /// <returns><c>true</c> if valid; otherwise, <c>false</c>.</returns>
        public override bool IsValid()
        {
            // Event logging errors count only when that sub-channel's event logging panel is
            // displayed.
            if (this.DisplayEventLoggingA && this.EventLoggingAModel.Errors.Count > 0)
            {
                return false;
            }

            if (this.DisplayEventLoggingB && this.EventLoggingBModel.Errors.Count > 0)
            {
                return false;
            }

            return base.IsValid();
        }

        /// <summary>
        /// Gets the validation errors for this instance.
        /// </summary>
        /// <returns>An <see cref="IEnumerable{T}" /> of <see cref="ValidationErrorViewModel"/>.</returns>
        public override IEnumerable<ValidationErrorViewModel> GetValidationErrors()
        {
            var errors = new List<ValidationErrorViewModel>(base.GetValidationErrors());
            if (this.DisplayEventLoggingA)
            {
                // Sub-model errors are included only for displayed panels, matching IsValid.
                errors.AddRange(TrayModuleViewModelBase.GetValidationErrors(this.EventLoggingAModel));
            }
            if (this.DisplayEventLoggingB)
            {
                errors.AddRange(TrayModuleViewModelBase.GetValidationErrors(this.EventLoggingBModel));
            }

            return errors;
        }
        #endregion

        /// <summary>
        /// Handles the EnabledChanged event of the ExtendedEventLoggingVM control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void ExtendedEventLoggingVM_EnabledChanged(object sender, EventArgs e)
        {
            this.ApplyCorrectSampleIntervals();
        }

        /// <summary>
        /// Handles the LoggingIntervalChanged event of the ExtendedEventLoggingVM control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void ExtendedEventLoggingVM_LoggingIntervalChanged(object sender, EventArgs e)
        {
            this.ApplyCorrectSampleIntervals();
        }
    }
}
