/*
 * Binds one analogue logger channel to the UI. The editable range, offset, boost and sensor
 * properties write their values straight into the channel's AnalogueCommand or the logger-wide
 * config, then raise change notification. OnPopulate first replaces an invalid sensor type, then
 * loads and clamps the physical and electrical ranges, and then infers the channel type. Setting
 * the channel type runs OnChannelTypeChanged, which picks the sensor type, the units text and the
 * boost state and recomputes the physical range. AdjustRangeBounds keeps the two ends of each
 * range at least 0.01 apart, and the setters skip it while IsPopulating is set; SetMaxBoostTime
 * scans every analogue channel of the logger and reruns whenever boost or the data interval
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    ///   View model for Analogue Logger Channels.
    /// </summary>
    public class AnalogueChannelViewModel : ChannelViewModel
    {
        #region Member Variables

        /// <summary>
        /// Fixed transducer ratings shared by every instance and copied into
        /// AvailableTransducerRanges by each constructor. FindBestTransducerRating looks entries up
        /// by SensorIndex and falls back to the entry whose SensorIndex is 0, so such an entry must
        /// stay in the list.
        /// </summary>
        static private System.Collections.Generic.IEnumerable<AnalogTransducerRange> transducerRanges = new[]
                                                                                                            {
                                                                                                                new AnalogTransducerRange(75, 0, DalleRex.CommonData.DataUnitsEnum.mm),
                                                                                                                new AnalogTransducerRange(150, 1, DalleRex.CommonData.DataUnitsEnum.mm),
                                                                                                                new AnalogTransducerRange(350, 2, DalleRex.CommonData.DataUnitsEnum.mm),
                                                                                                                new AnalogTransducerRange(700, 3, DalleRex.CommonData.DataUnitsEnum.mm),
                                                                                                                new AnalogTransducerRange(1000, 4, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(1500, 5, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(2000, 6, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(3000, 7, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(3500, 8, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(5000, 9, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(7000, 10, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(10000, 11, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(15000, 12, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(16000, 13, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(20000, 14, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(25000, 15, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(30000, 16, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(35000, 17, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                                new AnalogTransducerRange(60000, 18, DalleRex.CommonData.DataUnitsEnum.in_),
                                                                                                            };

        /// <summary>
        /// Set by ChangeInvalidValues when it had to replace the stored sensor type, and cleared at
        /// the start of each OnPopulate.
        /// </summary>
        bool _HasMadeUnProgrammedChanged = false;

        /// <summary>
        /// Typed reference to the channel passed to the constructor; the Channel property reaches
        /// the same object through the base class with a cast.
        /// </summary>
        AnalogueChannel _Channel;
        /// <summary>
        /// Bounds for the range editors: Minimum and Maximum are fixed at plus or minus 10000 in
        /// the constructor, while InnerMinimum and InnerMaximum follow the opposite end of the
        /// range through AdjustRangeBounds.
        /// </summary>
        private AnalogueSensorRangeBounds m_ElectricalRangeBounds;

        private AnalogueSensorRangeBounds m_PhysicalRangeBounds;

        private Valmebex.MVVM.ContextCollection<AnalogTransducerRange> _AvailableTransducerRanges;
        private AnalogTransducerRange _SelectedTransducerRange;

        private bool _SingleCapability;

        private SensorTypeSelection _SelectedVoltageSensorType;

        /// <summary>
        /// Backing values for the two-point scaling; each property setter mirrors its value as a
        /// float into the matching ParameterP0, P1, E0 or E1 of the channel's AnalogueCommand.
        /// </summary>
        private decimal _PhysicalRange0;
        private decimal _PhysicalRange1;
        private decimal _ElectricalRange0;
        private decimal _ElectricalRange1;
        string _ElectricalRangeUnitsDesc = String.Empty;
        /// <summary>
        /// Set in OnChannelTypeChanged; true only for BoostedCurrent channels on a logger that
        /// reports a modem.
        /// </summary>
        private bool m_AllowAnalogBoost;
        private Valmebex.MVVM.ContextCollection<AnalogueChannelCapability> _AvailableChanneTypes;
        /// <summary>
        /// Filtered view over AvailableChanneTypes; its filter is ChannelTypeFilterPredicate and it
        /// is refreshed at the end of every OnPopulate.
        /// </summary>
        System.Windows.Data.CollectionView _ChanTypeView;
        /// <summary>
        /// Voltage presets offered for Voltage channels. Several presets share one hardware sensor
        /// type and differ only in their electrical end points: the 0 to 5, 1 to 5 and 2.5 to 5
        /// entries all select Voltage0to5_5000mVdc. SelectVoltageSensor matches presets by those
        /// end points.
        /// </summary>
        SensorTypeSelection[] m_AvaliableSensorTypes = new[]
                                                           {
                                                               new SensorTypeSelection(
                                                                   EnumLocalisation.
                                                                       String_Enum_AnalogueSensorType_Voltage0To2,
                                                                   0,
                                                                   2,
                                                                   AnalogueSensorTypes.
                                                                       Voltage0To2_5000mVdc),
                                                               new SensorTypeSelection(
                                                                   EnumLocalisation.
                                                                       String_Enum_AnalogueSensorType_Voltage0To5,
                                                                   0,
                                                                   5,
                                                                   AnalogueSensorTypes.
                                                                       Voltage0to5_5000mVdc),
                                                               new SensorTypeSelection(
                                                                   EnumLocalisation.
                                                                       String_Enum_AnalogueSensorType_Voltage1To5,
                                                                   1,
                                                                   5,
                                                                   AnalogueSensorTypes.
                                                                       Voltage0to5_5000mVdc),
                                                               new SensorTypeSelection(
                                                                   EnumLocalisation.
                                                                       String_Enum_AnalogueSensorType_Voltage2dot5To5,
                                                                   2.5m,
                                                                   5,
                                                                   AnalogueSensorTypes.
                                                                       Voltage0to5_5000mVdc),
                                                               new SensorTypeSelection(
                                                                   EnumLocalisation.
                                                                       String_Enum_AnalogueSensorType_Voltage0To10,
                                                                   0,
                                                                   10,
                                                                   AnalogueSensorTypes.
                                                                       Voltage0to10_15000mVdc),

                                                           };

        bool m_EnableAnalogBoost;
        /// <summary>
        /// Starts at None, which the channel type filter never shows, until OnPopulate infers a
        /// real type.
        /// </summary>
        AnalogueChannelCapability _SelectedChannelType = AnalogueChannelCapability.None;

        /// <summary>
        /// True while a boost limit derived from the fastest sampling channel applies; set by
        /// SetMaxBoostTime.
        /// </summary>
        private bool m_ShowBoostTimeMessage;
        private string m_ChannelRestrictingBoostTime;
        decimal _CustomOffset = 0.0m;
        /// <summary>
        /// Interval in use when the channel was last disabled, restored by OnIsEnabledChanged when
        /// it is enabled again; null until the first disable.
        /// </summary>
        TimeInterval? m_BackupDataInterval = null;
            
        #endregion

        #region Properties

        public AnalogueSensorRangeBounds ElectricalRangeBounds
        {
            get { return m_ElectricalRangeBounds; }
            set
            {
                m_ElectricalRangeBounds = value;
                this.OnPropertyChanged(() => this.ElectricalRangeBounds);
            }
        }

        public AnalogueSensorRangeBounds PhysicalRangeBounds
        {
            get { return m_PhysicalRangeBounds; }
            set
            {
                m_PhysicalRangeBounds = value;
                this.OnPropertyChanged(() => this.PhysicalRangeBounds);
            }
        }

        public SensorTypeSelection[] AvaliableSensorTypes
        {
            get { return m_AvaliableSensorTypes; }
        }

        public string ChannelRestrictingBoostTime
        {
            get { return m_ChannelRestrictingBoostTime; }
            set
            {
                m_ChannelRestrictingBoostTime = value;
                OnPropertyChanged("ChannelRestrictingBoostTime");
            }
        }

        public bool ShowBoostTimeMessage
        {
            get { return m_ShowBoostTimeMessage; }
            set
            {
                m_ShowBoostTimeMessage = value;
                OnPropertyChanged("ShowBoostTimeMessage");
            }
        }

        public bool AllowAnalogBoost
        {
            get { return m_AllowAnalogBoost; }
            set
            {
                m_AllowAnalogBoost = value;
                OnPropertyChanged(() => this.AllowAnalogBoost);
            }
        }

        /// <summary>
        /// Upper limit offered for BoostTime; stays at this value until SetMaxBoostTime finds a
        /// sampling channel while supply power is on.
        /// </summary>
        private int m_MaxBoostTime = 60000;

        public int MaxBoostTime
        {
            get { return m_MaxBoostTime; }
            set
            {
                m_MaxBoostTime = value;
                OnPropertyChanged("MaxBoostTime");
            }
        }

        /// <summary>
        /// The supply power flag is written before SetMaxBoostTime runs because that method reads
        /// it to decide whether a limit and message apply; with the two steps reversed the limit
        /// would be computed from the old flag.
        /// </summary>
        public bool EnableAnalogBoost
        {
            get { return m_EnableAnalogBoost; }
            set
            {
                m_EnableAnalogBoost = value;
                this.Channel.AnalogueCommand.SupplyPower.Value = value;
                SetMaxBoostTime();

                // Notify for dependent fields.
                OnPropertyChanged("EnableAnalogBoost");
            }
        }

        /// <summary>
        /// Per-view-model copy of the boost time; the logger holds a single shared value in
        /// Config.AnalogueBoostTime.
        /// </summary>
        private int m_BoostTime = 50;

        public int BoostTime
        {
            get { return m_BoostTime; }
            set
            {
				// The shared value is raised whenever this channel asks for more, and may be
				// lowered only when this view model's previous value was the shared one. Example:
				// shared 100 and local 50; setting 80 leaves the shared value at 100, while
				// setting 120 raises it to 120. With local 100, setting 60 lowers it to 60. The
				// local copy always takes the new value.
				if ( value > this.Logger.Config.AnalogueBoostTime.BoostTime || m_BoostTime == this.Logger.Config.AnalogueBoostTime.BoostTime )
				{
					this.Logger.Config.AnalogueBoostTime.BoostTime = (ushort)value;
				}
                m_BoostTime = value;
                OnPropertyChanged("BoostTime");
            }
        }

        public string ElectricalRangeUnitsDesc
        {
            get { return _ElectricalRangeUnitsDesc; }
            set
            {
                this._ElectricalRangeUnitsDesc = value;
                OnPropertyChanged("ElectricalRangeUnitsDesc");
            }
        }

        /// <summary>
        ///   Gets or sets the the available Sensor Types for Analogue channels.
        /// </summary>
        /// <remarks>
        ///   This will reflect the availability of <see cref="AnalogueChannelCapability"/>s on the <see cref="Logger"/>.
        /// </remarks>
        public Valmebex.MVVM.ContextCollection<AnalogueChannelCapability> AvailableChanneTypes
        {
            get { return _AvailableChanneTypes; }
            set
            {
                _AvailableChanneTypes = value;
                OnPropertyChanged("AvailableChanneType");
            }
        }

        /// <summary>
        /// Property providing the UserOffset value specific to Analogue Channels
        /// </summary>
        public decimal CustomOffset
        {
            get { return this._CustomOffset; }
            set
            {
                this._CustomOffset = value;
                // Each offset change is pushed to the channel at once as a float, including the
                // value read back during OnPopulate.
                _Channel.AnalogueCommand.UserOffset.Value = (float)value;
                OnPropertyChanged("CustomOffset");
            }
        }

        public decimal ElectricalRange1
        {
            get { return _ElectricalRange1; }
            set
            {
                _ElectricalRange1 = value;
                // Outside populating, each end point change recomputes the inner bounds so the
                // other end stays at least 0.01 away; OnPopulate instead calls AdjustRangeBounds
                // once, after all four values are loaded.
                if (!IsPopulating)
                    AdjustRangeBounds();
                _Channel.AnalogueCommand.ParameterE1.Value = (float)ElectricalRange1;
                // For InternalBattery channels this copies the new electrical range into the
                // physical range, so both move together; for other channel types it returns
                // immediately.
                ConvertInternalRating();
                OnPropertyChanged("ElectricalRange1");
            }
        }

        public decimal ElectricalRange0
        {
            get { return _ElectricalRange0; }
            set
            {
                _ElectricalRange0 = value;
                if (!IsPopulating)
                    AdjustRangeBounds();
                _Channel.AnalogueCommand.ParameterE0.Value = (float)ElectricalRange0;
                OnPropertyChanged("ElectricalRange0");
            }
        }

        public decimal PhysicalRange1
        {
            get { return _PhysicalRange1; }
            set
            {
                _PhysicalRange1 = value;
                if (!IsPopulating)
                    AdjustRangeBounds();
                _Channel.AnalogueCommand.ParameterP1.Value = (float)PhysicalRange1;
                OnPropertyChanged("PhysicalRange1");
            }
        }

        public decimal PhysicalRange0
        {
            get { return _PhysicalRange0; }
            set
            {
                _PhysicalRange0 = value;
                if (!IsPopulating)
                    AdjustRangeBounds();
                _Channel.AnalogueCommand.ParameterP0.Value = (float)PhysicalRange0;
                OnPropertyChanged("PhysicalRange0");
            }
        }

        public SensorTypeSelection SelectedVoltageSensorType
        {
            get { return _SelectedVoltageSensorType; }
            set
            {
                // A null selection is ignored outright, keeping the previous preset and raising no
                // notification.
                if (value == null) return;
                _SelectedVoltageSensorType = value;

                // dont allow change of voltage while populating.
                if (IsPopulating) return;

                // Outside populating, the preset's sensor type is written and its end points
                // replace the electrical range; for example, picking the 1 to 5 preset sets E0 to
                // 1 and E1 to 5. While populating only the field is set, so the stored range is
                // kept and no notification is raised.
                if (value != null)
                {
                    _Channel.AnalogueCommand.SensorType.Value = value.SensorType;
                    ElectricalRange0 = value.Electrical0;
                    ElectricalRange1 = value.Electrical1;
                }
                
                OnPropertyChanged("SelectedVoltageSensorType");
            }
        }

        /// <summary>
        ///   Gets or sets the the selected channel type for the Analogue channel.
        /// </summary>
        public AnalogueChannelCapability SelectedChannelType
        {
            get { return _SelectedChannelType; }
            set
            {
                // The field is set before OnChannelTypeChanged because that method switches on
                // SelectedChannelType to write the sensor type, the units text and the boost
                // state.
                _SelectedChannelType = value;

                this.OnChannelTypeChanged();

                OnPropertyChanged("SelectedChannelType");
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating if the channel has only a single capability.
        /// </summary>
        /// <remarks>
        ///   This is true when the channels hardware will never change during it's life.
        /// </remarks>
        public bool SingleCapability
        {
            get { return _SingleCapability; }
            private set
            {
                _SingleCapability = value;
                OnPropertyChanged("SingleCapability");
            }
        }

        /// <summary>
        ///   Gets or sets the the selected Transducer Rating for the Analogue channel.
        /// </summary>
        public AnalogTransducerRange SelectedTransducerRange
        {
            get { return _SelectedTransducerRange; }
            set
            {
                // A null selection leaves the current rating and the channel's index untouched but
                // still raises the notification, so the view rebinds to the previous value.
                if (value != null)
                {
                    _SelectedTransducerRange = value;
                    // The rating's index is stored on the channel so that FindBestTransducerRating
                    // can later restore the same entry. ConvertTransducerRatingSelection then
                    // rescales the physical range, but only for MilliVolts channels.
                    _Channel.AnalogueCommand.SensorIndex.Value = value.SensorIndex;
                    this.ConvertTransducerRatingSelection();
                }
                OnPropertyChanged("SelectedTransducerRange");
            }
        }

        public Valmebex.MVVM.ContextCollection<AnalogTransducerRange> AvailableTransducerRanges
        {
            get { return _AvailableTransducerRanges; }
            set
            {
                _AvailableTransducerRanges = value;
                OnPropertyChanged("AvailableTransducerRanges");
            }
        }

        /// <summary>
        /// Hides the base property with the analogue type; the getter returns null when the base
        /// holds a view model of another type.
        /// </summary>
        public AnalogueChannelViewModel SecondaryLoggingChannel
        {
            get { return base.SecondaryLoggingChannel as AnalogueChannelViewModel; }
            set { base.SecondaryLoggingChannel = value; }
        }

        public AnalogueChannel Channel { get { return (AnalogueChannel)base.Channel; } }

        #endregion
        
        #region Construction

        public AnalogueChannelViewModel(Valmebex.MVVM.Threading.IContext context, DeltaLogger logger, AnalogueChannel channel)
            : base(context, logger, channel)
        {
            PhysicalRangeBounds = new AnalogueSensorRangeBounds();
            ElectricalRangeBounds = new AnalogueSensorRangeBounds();
                
            // Both ranges may run from -10000 to 10000; the inner bounds are set for each range
            // later.
            PhysicalRangeBounds.Minimum = ElectricalRangeBounds.Minimum = -10000;
            PhysicalRangeBounds.Maximum = ElectricalRangeBounds.Maximum = 10000;

            // Assigned to the field rather than the property, so the constructor writes no sensor
            // type or range to the channel.
            _SelectedVoltageSensorType = AvaliableSensorTypes[0];

            this._AvailableChanneTypes = new MVVM.ContextCollection<AnalogueChannelCapability>(context);
            this._AvailableTransducerRanges = new MVVM.ContextCollection<AnalogTransducerRange>(context);

            // The default view and its filter are created through context.Invoke, the same route
            // OnPopulate uses to refresh the view.
            context.Invoke(() =>
                               {
                                   this._ChanTypeView = CollectionViewSource.GetDefaultView(AvailableChanneTypes) as CollectionView;
                                   this._ChanTypeView.Filter = ChannelTypeFilterPredicate;
                               });


            // _Channel must be set before the channel types are added, because the filter reads
            // _Channel.AnalogueType when it evaluates items.
            _Channel = channel;
            DisplayAlarmA = true;

            this.AvailableTransducerRanges.AddRange(transducerRanges);

            // All capabilities are added; the filter decides which of them appear.
            this.AvailableChanneTypes.AddRange(new[]
                                                  {
                                                      AnalogueChannelCapability.BoostedCurrent,
                                                      AnalogueChannelCapability.InternalBattery,
                                                      AnalogueChannelCapability.MilliVolts,
                                                      AnalogueChannelCapability.None,
                                                      AnalogueChannelCapability.Voltage
                                                  });
        }

        /// <summary>
        /// Computes the largest boost time the UI offers. The ceiling is 30000, or 60000 when the
        /// logger's application version parses and is at least 3.19; a version string that fails to
        /// parse leaves 30000 because the exception is swallowed. The limit is 90 percent of the
        /// fastest sample period among enabled analogue channels, rounded and capped at the
        /// ceiling. Example: a fastest period of 1000 ms gives 900, and 120000 ms gives min(108000,
        /// 60000) = 60000 on a 3.19 logger.
        /// </summary>
        public void SetMaxBoostTime()
        {
			double maxBoost = 30000;
	
			try
			{
				System.Version minVersion = new System.Version( "3.19" );
				if ( new System.Version( this.Logger.Config.LoggerInformation.ApplicationVersion.Value ) >= minVersion )
				{
					maxBoost = 60000;
				}
			}
			catch { }

            int? fastestAnalogChan = null;
            foreach ( AnalogueChannel analogChan in this.Logger.Config.AnalogueChannels )
            {
                // Find the fastest analog channel.
                if ( analogChan.AnalogueCommand.Enabled.Value == true && analogChan.AnalogueCommand.SampleInterval.Value != TimeInterval.None )
                {
                    TimeSpan ts = TimeIntervalClass.ToTimeSpan( analogChan.AnalogueCommand.SampleInterval.Value );
                    // A comparison with a null int? is false, so the null test is what lets the
                    // first qualifying channel become the fastest. Later channels replace it only
                    // when strictly faster, so on a tie the earlier channel keeps
                    // ChannelRestrictingBoostTime.
                    if ( (ts.TotalMilliseconds < fastestAnalogChan || fastestAnalogChan == null) )
                    {
                        fastestAnalogChan = Convert.ToInt32( ts.TotalMilliseconds );
                        // The index is recorded even when the message ends up hidden.
                        this.ChannelRestrictingBoostTime = analogChan.Index.ToString();
                    }
                }
            }


            // The limit and the message apply only when some analogue channel samples and this
            // channel's supply power is on; otherwise the message is hidden and MaxBoostTime keeps
            // its previous value.
            if ( ( fastestAnalogChan != null ) && ( this.Channel.AnalogueCommand.SupplyPower.Value == true ) )
            {
                this.ShowBoostTimeMessage = true;
                // 10th sample period needs to be remaining
                this.MaxBoostTime = Convert.ToInt32( Math.Round( Math.Min( fastestAnalogChan.Value * .9, maxBoost ) ) );
            }
            else
            {
                this.ShowBoostTimeMessage = false;
            }
        }

        /// <summary>
        /// Decides which channel types the view shows. Internal channels see only InternalBattery;
        /// every other channel sees all types except None and InternalBattery, that is
        /// BoostedCurrent, MilliVolts and Voltage. Any object that isn't an
        /// AnalogueChannelCapability is hidden.
        /// </summary>
        private bool ChannelTypeFilterPredicate(object obj)
        {
            if (obj is AnalogueChannelCapability)
            {
                var val = (AnalogueChannelCapability) obj;
                if (_Channel.AnalogueType.IsInternal)
                {
                    return val == AnalogueChannelCapability.InternalBattery;
                }
                else
                {
                    return val != AnalogueChannelCapability.None && (val != AnalogueChannelCapability.InternalBattery);
                }
            }

            return false;
        }
        
        #endregion

        #region Helpers

        /// <summary>
        /// Applies the newly selected channel type to the hardware command and the units text.
        /// </summary>
        void OnChannelTypeChanged()
        {
            switch (SelectedChannelType)
            {
                // Internal battery uses the same hardware sensor type as MilliVolts, and its
                // physical range is copied from the electrical range at once.
                case AnalogueChannelCapability.InternalBattery:
                    _Channel.AnalogueCommand.SensorType.Value = AnalogueSensorTypes.Current4to20mADC;
                    ElectricalRangeUnitsDesc = Resources.String_UnitAbreviation_Millivolts;
                    this.ConvertInternalRating();
                    break;
                case AnalogueChannelCapability.BoostedCurrent:
                    _Channel.AnalogueCommand.SensorType.Value = AnalogueSensorTypes.BoostedCurrent4to20mA;
                    ElectricalRangeUnitsDesc =
                        new DalleRex.CommonData.DataUnitsType(
                            DalleRex.CommonData.DataUnitsEnum.mADC).ShortDescription;
                    break;
                case AnalogueChannelCapability.Voltage:
                    // SelectVoltageSensor picks the preset matching the current electrical end
                    // points, or the first preset, and outside populating writes that preset's
                    // sensor type and range.
                    this.SelectVoltageSensor();
                    ElectricalRangeUnitsDesc =
                        new DalleRex.CommonData.DataUnitsType(
                            DalleRex.CommonData.DataUnitsEnum.mVDC).ShortDescription;
                    break;
                case AnalogueChannelCapability.MilliVolts:
                    _Channel.AnalogueCommand.SensorType.Value = AnalogueSensorTypes.Current4to20mADC;
                    // MilliVolts restores the rating whose index the channel already holds, and
                    // the physical range is rescaled from that rating.
                    SelectedTransducerRange = FindBestTransducerRating();
                    this.ConvertTransducerRatingSelection();
                    ElectricalRangeUnitsDesc = Resources.String_UnitAbreviation_Millivolts;
                    break;
                case AnalogueChannelCapability.None:
                    default:
                    break;
            }

            // Leaving BoostedCurrent switches supply power off, which also reruns SetMaxBoostTime
            // through the EnableAnalogBoost setter. Boost is offered only for BoostedCurrent on a
            // logger that reports a modem.
            if (SelectedChannelType != AnalogueChannelCapability.BoostedCurrent) EnableAnalogBoost = false;
            AllowAnalogBoost = (SelectedChannelType == AnalogueChannelCapability.BoostedCurrent && this.Logger.Config.LoggerInformation.HasModem.Value == true);
            // Refreshed last, once the sensor type and units text are settled.
            this.UnitsView.RefreshDataTypes();
        }

        /// <summary>
        /// Only for MilliVolts channels: the selected rating is converted from millimetres into the
        /// selected display units and becomes the physical range, starting at 0. If the conversion
        /// fails, the physical range is left as it was.
        /// </summary>
        void ConvertTransducerRatingSelection()
        {
            if (SelectedChannelType != AnalogueChannelCapability.MilliVolts) return;
            if (this.SelectedTransducerRange != null)
            {
                var convertedVal = new decimal(0);
                if (DalleRex.CommonData.DataUnitsType.TryConvertUnits(this.SelectedTransducerRange.Value,
                                                                        DalleRex.CommonData.DataUnitsEnum.mm,
                                                                        UnitsView.SelectedUnits, out convertedVal))
                {
                    PhysicalRange0 = 0;
                    PhysicalRange1 = convertedVal;
                }
            }
        }

        
        /// <summary>
        /// Only for InternalBattery: copies the electrical end points stored on the command into
        /// the physical range. The upper end is converted from volts when the selected units are
        /// not volts, while the lower end is copied unconverted. Example: units Volts with E0 0 and
        /// E1 5 give a physical range of 0 to 5.
        /// </summary>
        void ConvertInternalRating()
        {
            if (SelectedChannelType == AnalogueChannelCapability.InternalBattery)
            {
                decimal range0 = (decimal)_Channel.AnalogueCommand.ParameterE0.Value;
                decimal range1 = (decimal)_Channel.AnalogueCommand.ParameterE1.Value;
                if (UnitsView.SelectedUnits != DalleRex.CommonData.DataUnitsEnum.Volts)
                {
                    DalleRex.CommonData.DataUnitsType.TryConvertUnits(ElectricalRange1, DalleRex.CommonData.DataUnitsEnum.Volts, UnitsView.SelectedUnits,
                                                                        out range1);
                }
                this.PhysicalRange0 = range0;
                this.PhysicalRange1 = range1;
            }
        }

        /// <summary>
        /// Returns the rating whose SensorIndex matches the one stored on the channel, else the
        /// entry with SensorIndex 0. First throws InvalidOperationException if the list has no such
        /// entry.
        /// </summary>
        AnalogTransducerRange FindBestTransducerRating()
        {
            var bestValue = this.AvailableTransducerRanges.FirstOrDefault(
                p => p.SensorIndex == _Channel.AnalogueCommand.SensorIndex.Value);
            
            if (bestValue == null)
                bestValue = this.AvailableTransducerRanges.First(p => p.SensorIndex == 0);
            return bestValue;
        }

        #region Range Bounds

        /// <summary>
        /// Keeps each range's ends at least 0.01 apart by pinning each end's inner bound to the
        /// other end. Example: E0 0 and E1 5 give an electrical InnerMinimum of 0.01 and an
        /// InnerMaximum of 4.99, so E0 may rise to 4.99 and E1 may fall to 0.01.
        /// </summary>
        void AdjustRangeBounds()
        {
            ElectricalRangeBounds.InnerMinimum = ElectricalRange0 + 0.01M;
            ElectricalRangeBounds.InnerMaximum = ElectricalRange1 - 0.01M;
            PhysicalRangeBounds.InnerMinimum = PhysicalRange0 + 0.01M;
            PhysicalRangeBounds.InnerMaximum = PhysicalRange1 - 0.01M;
        }

        /// <summary>
        /// Clamps each lower end into Minimum..InnerMaximum and each upper end into
        /// InnerMinimum..Maximum. Example: a stored physical range of 0 to 20000 keeps its 0 and
        /// has its top cut to 10000. The inner bounds used come from the preceding
        /// AdjustRangeBounds call.
        /// </summary>
        void ConstrainRangeBounds()
        {
            PhysicalRange0 = Math.Max(PhysicalRangeBounds.Minimum, Math.Min(PhysicalRangeBounds.InnerMaximum, PhysicalRange0));
            PhysicalRange1 = Math.Max(PhysicalRangeBounds.InnerMinimum, Math.Min(PhysicalRangeBounds.Maximum, PhysicalRange1));
            ElectricalRange0 = Math.Max(ElectricalRangeBounds.Minimum, Math.Min(ElectricalRangeBounds.InnerMaximum, ElectricalRange0));
            ElectricalRange1 = Math.Max(ElectricalRangeBounds.InnerMinimum, Math.Min(ElectricalRangeBounds.Maximum, ElectricalRange1));
        }
        #endregion

        /// <summary>
        ///   Method providing a convenient way to get valid recorded and graph intervals based on the supplied
        ///   logging interval.
        /// </summary>
        /// <param name="loggingInterval">The <see cref="TimeInterval"/> being logged at.</param>
        /// <returns>
        ///   An instance of <see cref="RecommendedDataIntervals"/>.
        /// </returns>
        static public RecommendedDataIntervals GetIntervals(DeltaLogger logger, TimeInterval loggingInterval)
        {
            // Starts from the base class recommendation and replaces only its SampleInterval with
            // the analogue table value.
            RecommendedDataIntervals intervals = ChannelViewModel.GetIntervals(logger, loggingInterval);
            intervals.SampleInterval = LookupSampleInterval(loggingInterval);
            return intervals;
        }

        /// <summary>
        ///   Method providing a convenient way to get valid recorded and graph intervals based on the supplied
        ///   logging interval.
        /// </summary>
        /// <param name="loggingInterval">The <see cref="TimeInterval"/> being logged at.</param>
        /// <returns>
        ///   An instance of <see cref="RecommendedDataIntervals"/>.
        /// </returns>
        public override RecommendedDataIntervals GetIntervals(TimeInterval loggingInterval)
        {
            // Instance form reached through the base class; it delegates to the static version
            // with this view model's logger.
            return AnalogueChannelViewModel.GetIntervals(Logger, loggingInterval);
        }

        /// <summary>
        /// Called when the Logging Interval changes.
        /// </summary>
        protected override void OnDataIntervalChanged(TimeInterval oldInterval, TimeInterval newInterval)
        {
            base.OnDataIntervalChanged(oldInterval, newInterval);
            // Boost limits are recomputed after the base handling of each interval change.
            this.SetMaxBoostTime();
        }

        // intercept any change to this channel.
        protected override void OnChannelConfigFieldChanged(Fields.FieldBase field)
        {
        }

        /// <summary>
        /// Loads the channel's stored settings. The order matters: invalid sensor types are
        /// replaced first, the inner bounds are opened and the ranges loaded, then bounded and
        /// clamped. Only after that is the channel type inferred, because its setter may rewrite
        /// the sensor type and the physical range.
        /// </summary>
        protected override void OnPopulate()
        {
            _HasMadeUnProgrammedChanged = false;

            this.ChangeInvalidValues();

            // The inner bounds are opened to the full limits so that the values loaded next are
            // not held against bounds left over from an earlier populate.
            PhysicalRangeBounds.InnerMaximum = PhysicalRangeBounds.Maximum;
            PhysicalRangeBounds.InnerMinimum = PhysicalRangeBounds.Minimum;
            ElectricalRangeBounds.InnerMaximum = ElectricalRangeBounds.Maximum;
            ElectricalRangeBounds.InnerMinimum = ElectricalRangeBounds.Minimum;

            PhysicalRange0 = System.Convert.ToDecimal(_Channel.AnalogueCommand.ParameterP0.Value);
            PhysicalRange1 = System.Convert.ToDecimal(_Channel.AnalogueCommand.ParameterP1.Value);
            // A channel with both physical ends at 0 gets a default range of 0 to 10, which is
            // also written back to ParameterP0 and ParameterP1.
            if (PhysicalRange0 == 0 && PhysicalRange1 == 0)
            {
                PhysicalRange0 = 0;
                PhysicalRange1 = 10;
            }

            ElectricalRange0 = System.Convert.ToDecimal(_Channel.AnalogueCommand.ParameterE0.Value);
            ElectricalRange1 = System.Convert.ToDecimal(_Channel.AnalogueCommand.ParameterE1.Value);
            AdjustRangeBounds();

            ConstrainRangeBounds();

            // Internal hardware is always InternalBattery; otherwise the stored sensor type
            // decides, and Current4to20mADC maps to MilliVolts. An internal-battery or unlisted
            // sensor type falls back by hardware capability in the order current, millivolt,
            // voltage; if none applies, SelectedChannelType keeps its previous value.
            if(_Channel.AnalogueType.IsInternal)
                SelectedChannelType = AnalogueChannelCapability.InternalBattery;
            else switch (_Channel.AnalogueCommand.SensorType.Value)
            {
                case AnalogueSensorTypes.Current4to20mADC:
                    SelectedChannelType = AnalogueChannelCapability.MilliVolts;
                    break;
                case AnalogueSensorTypes.Voltage0To2_5000mVdc:
                case AnalogueSensorTypes.Voltage0to5_5000mVdc:
                case AnalogueSensorTypes.Voltage0to10_15000mVdc:
                    SelectedChannelType = AnalogueChannelCapability.Voltage;
                    break;
                case AnalogueSensorTypes.BoostedCurrent4to20mA:
                    SelectedChannelType = AnalogueChannelCapability.BoostedCurrent;
                    break;
                case AnalogueSensorTypes.Internal_Battery:
                default:
                    if (_Channel.AnalogueType.HasCurrent)
                        SelectedChannelType = AnalogueChannelCapability.BoostedCurrent;
                    else if (_Channel.AnalogueType.HasMilliVolt)
                        SelectedChannelType = AnalogueChannelCapability.MilliVolts;
                    else if (_Channel.AnalogueType.HasVoltage)
                        SelectedChannelType = AnalogueChannelCapability.Voltage;
                    break;
            }

            // Only generic hardware may switch its channel type.
            this.SingleCapability = !_Channel.AnalogueType.IsGeneric;

            if (this.SelectedChannelType == AnalogueChannelCapability.Voltage)
                SelectVoltageSensor();

            // A shadow channel gets its own analogue view model as the secondary logging channel,
            // populated at once.
            if (this.Channel.HasShadowChannel)
            {
                this.SecondaryLoggingChannel =
                    ChannelViewModelFactory.GetViewModel(Context, this.Logger, this.Channel.ShadowChannel) as AnalogueChannelViewModel;
                this.SecondaryLoggingChannel.Populate();
            }

            // Boost limits are computed before supply power is loaded; assigning EnableAnalogBoost
            // recomputes them with the loaded flag. A null supply power value leaves
            // EnableAnalogBoost unchanged.
            this.SetMaxBoostTime();
            if ( this.Channel.AnalogueCommand.SupplyPower.Value != null )
            {
                this.EnableAnalogBoost = (bool)this.Channel.AnalogueCommand.SupplyPower.Value;
            }
            // Assigning the logger's own boost time never changes the shared value: it is not
            // greater than itself, and when the second test holds the same number is written back.
            BoostTime = this.Logger.Config.AnalogueBoostTime.BoostTime;
            CustomOffset = Convert.ToDecimal(_Channel.AnalogueCommand.UserOffset.Value);

            // An internal battery channel whose original logging function is None is given
            // AverageAndPeak by default.
            if (this.SelectedChannelType == AnalogueChannelCapability.InternalBattery &&
                        _Channel.Configuration.ChannelDescriptionEnum.OriginalValue == 
                        (byte)DalleRex.CommonData.LoggingFunctionEnum.None)
            {
                UnitsView.SelectedDataType = DalleRex.CommonData.LoggingFunctionEnum.AverageAndPeak;
            }
            
            // The units view's resulting data type and units are written back to the channel
            // configuration.
            _Channel.Configuration.ChannelDescriptionEnum.Value = UnitsView.SelectedDataType;
            _Channel.Configuration.UnitsEnum.Value = UnitsView.SelectedUnits;


            // notify change in channel type filtering
            Context.Invoke(() =>
            {
                // The filter depends on the channel's hardware type, so the view is refreshed to
                // apply it again.
                _ChanTypeView.Refresh();
            });
        }

        protected override void OnSelectedUnitChanged()
        {
            // After a units change both unit-dependent physical ranges are recomputed; each method
            // returns at once unless its own channel type is selected.
            base.OnSelectedUnitChanged();
            ConvertInternalRating();
            ConvertTransducerRatingSelection();
        }

        protected override void OnInit()
        {
        }

        /// <summary>
        /// Maps a logging interval to the sample interval recommended for analogue channels.
        /// Example: EveryMinute gives TenSecs and EveryTwelveHours gives FourteenSecs; any interval
        /// not listed gives EveryFifteenSeconds.
        /// </summary>
        protected static TimeInterval LookupSampleInterval(TimeInterval loggingInterval)
        {
            switch (loggingInterval)
            {
                case TimeInterval.None:
                    return TimeInterval.None;
                case TimeInterval.OnceASecond:
                    return TimeInterval.OneSec;
                case TimeInterval.TwiceASecond:
                    return TimeInterval.OneSec;
                case TimeInterval.ThreeTimesASecond:
                    return TimeInterval.OneSec;
                case TimeInterval.FourTimesASecond:
                    return TimeInterval.OneSec;
                case TimeInterval.FiveTimesASecond:
                    return TimeInterval.TwoSecs;
                case TimeInterval.EverySixSeconds:
                    return TimeInterval.ThreeSecs;
                case TimeInterval.OncePerTenSeconds:
                    return TimeInterval.FourSecs;
                case TimeInterval.OncePerTwelveSeconds:
                    return TimeInterval.FourSecs;
                case TimeInterval.EveryFifteenSeconds:
                    return TimeInterval.FiveSecs;
                case TimeInterval.OncePerTwentySecs:
                    return TimeInterval.SevenSecs;
                case TimeInterval.OncePerThirtySecs:
                    return TimeInterval.EightSecs;
                case TimeInterval.EveryFortySecs:
                    return TimeInterval.EightSecs;
                case TimeInterval.EveryMinute:
                    return TimeInterval.TenSecs;
                case TimeInterval.EveryTwoMinutes:
                    return TimeInterval.ElevenSecs;
                case TimeInterval.EveryThreeMinutes:
                    return TimeInterval.TwelveSecs;
                case TimeInterval.EveryFourMinutes:
                    return TimeInterval.TwelveSecs;
                case TimeInterval.EveryFiveMinutes:
                    return TimeInterval.TwelveSecs;
                case TimeInterval.EveryTenMinutes:
                    return TimeInterval.TwelveSecs;
                case TimeInterval.EveryFifteenMinutes:
                    return TimeInterval.FourteenSecs;
                case TimeInterval.EveryThirtyMinutes:
                    return TimeInterval.FourteenSecs;
                case TimeInterval.EveryHour:
                    return TimeInterval.FourteenSecs;
                case TimeInterval.EveryTwoHours:
                    return TimeInterval.FourteenSecs;
                case TimeInterval.EveryFourHours:
                    return TimeInterval.FourteenSecs;
                case TimeInterval.EveryTwelveHours:
                    return TimeInterval.FourteenSecs;
                default:
                    return TimeInterval.EveryFifteenSeconds;

            }

        }

        #endregion
        /// <summary>
        /// Notification that a datatype is about to be sent to the hardware.
        /// </summary>
        /// <param name="dataType">The <see cref="DalleRex.CommonData.LoggingFunctionEnum"/>.</param>
        /// <returns>
        ///     True, if the data type is valid for the channel, otherwise false.
        /// </returns>
        protected override bool IsDataTypeValid(DalleRex.CommonData.LoggingFunctionEnum dataType)
        {
            // None, Events and VoltageOnModifiedChannel are refused for every channel type.
            switch (dataType)
            {
                case DalleRex.CommonData.LoggingFunctionEnum.None:
                case DalleRex.CommonData.LoggingFunctionEnum.Events:
                case DalleRex.CommonData.LoggingFunctionEnum.VoltageOnModifiedChannel:
                    return false;
            }

            // MilliVolts and InternalBattery channels accept only Maximum, AverageAndPeak and
            // AverageAndCreepTrackedPeak; every other type accepts anything not refused above.
            switch (SelectedChannelType)
            {
                case AnalogueChannelCapability.MilliVolts:
                case AnalogueChannelCapability.InternalBattery:
                    return dataType == DalleRex.CommonData.LoggingFunctionEnum.Maximum ||
                           dataType == DalleRex.CommonData.LoggingFunctionEnum.AverageAndPeak ||
                           dataType == DalleRex.CommonData.LoggingFunctionEnum.AverageAndCreepTrackedPeak;
                       
                default:
                    return true;

            }
        }
        
        /// <summary>
        /// Notification that a selected unit is about to be sent to the hardware.
        /// </summary>
        /// <param name="unit">The <see cref="DalleRex.CommonData.DataUnitsEnum"/>.</param>
        /// <returns>
        ///     True, if the unit is valid for the channel, otherwise false.
        /// </returns>
        protected override bool IsUnitValid(DalleRex.CommonData.DataUnitsEnum unit)
        {
            // Any unit except None is accepted.
            return unit != DalleRex.CommonData.DataUnitsEnum.None;
        }

        protected override void OnIsEnabledChanged(bool newValue)
        {
            // During populating neither branch runs. Example: disabling at EveryMinute stores
            // EveryMinute and sets None, and enabling again restores EveryMinute; a first enable
            // with no stored interval gives EveryTwoMinutes.
            base.OnIsEnabledChanged(newValue);

            // We don't want to change the state if a populate is occuring
            if (!IsPopulating)
            {
                // We want to allow some chance to set fields after activation
                if (newValue && SelectedDataInterval == TimeInterval.None)
                {
                    this.SelectedDataInterval = m_BackupDataInterval ?? TimeInterval.EveryTwoMinutes;
                }
                else if (!newValue)
                {
                    // We want to to remember the existing interval if one exists
                    m_BackupDataInterval = SelectedDataInterval;
                    SelectedDataInterval = TimeInterval.None;
                }
            }
        }

        /// <summary>
        /// An unprogrammed external channel reports the internal battery as its sensor, which the
        /// logger refuses; it is given the first sensor its hardware can take (as OnPopulate
        /// chooses the channel type) before populating.
        /// </summary>
        private bool ChangeInvalidValues()
        {
            // The return value reports whether a replacement was made, though OnPopulate does not
            // use it.
            bool returnResults = false;
            if (!_Channel.AnalogueType.IsInternal && _Channel.AnalogueCommand.SensorType.Value == AnalogueSensorTypes.Internal_Battery)
            {
                if (_Channel.AnalogueType.HasCurrent)
                    _Channel.AnalogueCommand.SensorType.Value = AnalogueSensorTypes.BoostedCurrent4to20mA;
                else if (_Channel.AnalogueType.HasMilliVolt)
                    _Channel.AnalogueCommand.SensorType.Value = AnalogueSensorTypes.Current4to20mADC;
                else
                    _Channel.AnalogueCommand.SensorType.Value = AnalogueSensorTypes.Voltage0to5_5000mVdc;
                _HasMadeUnProgrammedChanged = returnResults = true;
            }

            return returnResults;
        }

        /// <summary>
        /// Chooses the preset whose electrical end points equal ElectricalRange0 and
        /// ElectricalRange1 exactly, else the first preset. Example: 2.5 and 5 select the 2.5 to 5
        /// preset, while 0 and 3 match nothing, so the 0 to 2 preset is chosen and, outside
        /// populating, its setter overwrites E1 with 2.
        /// </summary>
        public void SelectVoltageSensor()
        {
            SensorTypeSelection sensor = AvaliableSensorTypes.FirstOrDefault(p => p.Electrical0 == this.ElectricalRange0 && p.Electrical1 == this.ElectricalRange1);

            if (sensor == null)
            {
                sensor = AvaliableSensorTypes[0];
            }

            SelectedVoltageSensorType = sensor;
        }
    }
}
