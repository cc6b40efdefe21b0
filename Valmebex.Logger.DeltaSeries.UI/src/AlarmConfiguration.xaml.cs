/*
 * WPF user control for editing an alarm on a DeltaLogger; it exposes Logger, Alarm, Units and
 * LoggerInformation as dependency properties for binding. Only Alarm has a change callback. Each
 * time a new Alarm is assigned, the callback sets the first flag of the four high and low enable
 * and clear masks to true. Then, if Logger is already set, it applies the logger's modem setting
 * to an alarm that is enabled. Setting Logger later does not rerun the modem step, so Logger has
 * to be assigned before Alarm for that step to apply.
 */
using System.Windows;
using System.Windows.Controls;
using Valmebex.Logger.DeltaSeries.Commands;
using DalleRex.CommonData;
using Valmebex.Logger.DeltaSeries.Fields;
using Valmebex.Logger.DeltaSeries.UI.Alarms;

namespace Valmebex.Logger.DeltaSeries.UI
{
    /// <summary>
    /// Interaction logic for AlarmConfiguration.xaml
    /// </summary>
    public partial class AlarmConfiguration : UserControl
    {
        #region public Logger Logger

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        /// <value>The logger.</value>
        public DeltaLogger Logger
        {
            // Registered without a change callback, so assigning a Logger never re-examines the
            // current Alarm.
            get { return (DeltaLogger)GetValue(LoggerProperty); }
            set { SetValue(LoggerProperty, value); }
        }

        /// <summary>
        /// The Logger Dependency Property
        /// </summary>
        public static readonly DependencyProperty LoggerProperty = 
            DependencyProperty.Register( "Logger", typeof( DeltaLogger ), typeof( AlarmConfiguration ),
                new UIPropertyMetadata( default(DeltaLogger),null ) );

        #endregion
        #region public Alarm Alarm

        /// <summary>
        /// Gets or sets the alarm.
        /// </summary>
        /// <value>The alarm.</value>
        public Alarm Alarm
        {
            // The dependency property system calls OnAlarmChanged only when the new value differs
            // from the old one, so assigning the same Alarm instance again changes nothing.
            get { return (Alarm)GetValue(AlarmProperty); }
            set { SetValue(AlarmProperty, value); }
        }

        /// <summary>
        /// The Alarm Dependency Property
        /// </summary>
        public static readonly DependencyProperty AlarmProperty =
            DependencyProperty.Register("Alarm", typeof(Alarm), typeof(AlarmConfiguration), 
            new PropertyMetadata(default(Alarm), new PropertyChangedCallback(OnAlarmChanged)));

        #endregion

        /// <summary>
        /// Static callback named in the AlarmProperty metadata; it forwards the change to the
        /// instance whose property changed.
        /// </summary>
        static private void OnAlarmChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AlarmConfiguration obj = sender as AlarmConfiguration;
            obj.OnAlarmFunctionChanged();
            // Runs after the mask defaults and reads Logger as it stands at this moment.
            obj.HasModemPotentiallyChanged();
            
        }
        #region public DataUnitsType Units

        /// <summary>
        /// Gets or sets the units.
        /// </summary>
        /// <value>The units.</value>
        public DataUnitsType Units
        {
            // Until something is bound or assigned, Units reads as the metadata default built from
            // DataUnitsEnum.Undefined.
            get { return (DataUnitsType)GetValue(UnitsProperty); }
            set { SetValue(UnitsProperty, value); }
        }

        /// <summary>
        /// The Units Dependency Property
        /// </summary>
        public static readonly DependencyProperty UnitsProperty =
            DependencyProperty.Register("Units", typeof(DataUnitsType), typeof(AlarmConfiguration),
            new PropertyMetadata(new DataUnitsType(DataUnitsEnum.Undefined)));

        #endregion

        /// <summary>
        /// No change callback is registered. The modem check reads Logger.Config.LoggerInformation,
        /// not this property.
        /// </summary>
        public static readonly DependencyProperty LoggerInformationProperty = 
            DependencyProperty.Register("LoggerInformation", typeof(LoggerInformation), typeof(AlarmConfiguration), 
            new UIPropertyMetadata(default(LoggerInformation), null));

        public LoggerInformation LoggerInformation
        {
            get { return (LoggerInformation)GetValue(LoggerInformationProperty); }
            set { SetValue(LoggerInformationProperty, value); }
        }


        #region public AlarmConfiguration()

        /// <summary>
        /// Initializes a new instance of the AlarmConfiguration class.
        /// </summary>
        public AlarmConfiguration()
        {
            // Loads the XAML content; Logger and Alarm stay null until bound or assigned.
            this.InitializeComponent();
        }

        #endregion

        #region private void OnAlarmFunctionChanged()

        /// <summary>
        /// Called when [alarm function changed].
        /// </summary>
        private void OnAlarmFunctionChanged()
        {
            // A null Alarm, for example when a binding clears it, leaves no masks to update.
            if (Alarm != null)
            {
                // Collecting the four masks lets the same step run once per mask.
                FieldMultiFlag[] AlarmEnableFields = {
                                                     Alarm.AlarmFunction.HighAlarmEnableMask,
                                                     Alarm.AlarmFunction.HighAlarmClearMask, 
                                                     Alarm.AlarmFunction.LowAlarmEnableMask,
                                                     Alarm.AlarmFunction.LowAlarmClearMask,
                                                 };

                foreach (var AlarmEnableField in AlarmEnableFields)
                {
                    // Only index 0 of each multi-flag is forced to true, and the other indices are
                    // left as they were, so any false stored in those first flags is replaced
                    // whenever an Alarm is assigned.
                    AlarmEnableField[0].Value = true;
                }
            }
        }

        #endregion

        #region private void HasModemPotentiallyChanged()

        /// <summary>
        /// Keeps an enabled alarm enabled only when the logger has a modem.
        /// </summary>
        private void HasModemPotentiallyChanged()
        {
            // Both must be present; if Logger is null, the alarm's Enabled value is left
            // untouched.
            if (Alarm != null && Logger != null )
            {
                //an enabled alarm takes on the logger's modem setting.
                if (Alarm.AlarmFunction.Enabled.Value.Value)
                {
                    // Example: Enabled is true and HasModem is false, so Enabled becomes false. A
                    // disabled alarm is never switched on here, because this branch runs only
                    // while Enabled is true.
                    Alarm.AlarmFunction.Enabled.Value = Logger.Config.LoggerInformation.HasModem.Value;
                }
            }
        }

        #endregion
    }
}
