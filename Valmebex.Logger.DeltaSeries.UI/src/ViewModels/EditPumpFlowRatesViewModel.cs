/*
 * Edits the pump flow rate table held in a logger's configuration. Each double property mirrors
 * one field of the PumpFlowRates object taken from logger.Config, and its setter writes the value
 * straight into that field as a float, so edits land in the configuration as they are made.
 * Populate copies the fields into the properties and takes Units from the first flow sensor among
 * the digital channels' event settings. Export and Import move the fields to and from a text file,
 * and Import ends with Populate so the properties show what was read.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using DalleRex.CommonData;
using Valmebex.MVVM;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class EditPumpFlowRatesViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Taken from logger.Config in the constructor; every rate setter writes into it, so it
        /// must be set before any setter runs.
        /// </summary>
        private PumpFlowRates               m_Command;
        private RelayCommand                m_ExportPumpFlowRatesCommand;
        private RelayCommand                m_ImportPumpFlowRatesCommand;
        /// <summary>
        /// Stays at its default until Populate finds a channel whose event sensor type is Flow.
        /// </summary>
        private DataUnitsType               m_Units;
        private DeltaLogger                 m_Logger;
        /// <summary>
        /// The backing doubles keep the value as typed, while the configuration stores it as a
        /// float: setting 0.1 keeps 0.1 here but stores 0.1f, and after Populate the property reads
        /// 0.100000001490116.
        /// </summary>
        private double                      m_D1A;
        private double                      m_D1B;
        private double                      m_D1A_D1B;
        private double                      m_D2A;
        private double                      m_D1A_D2A;
        private double                      m_D1B_D2A;
        private double                      m_D1A_D1B_D2A;
        private double                      m_D2B;
        private double                      m_D2B_D1A;
        private double                      m_D2B_D1B;
        private double                      m_D2B_D1B_D1A;
        private double                      m_D2B_D2A;
        private double                      m_D2B_D2A_D1A;
        private double                      m_D2B_D2A_D1B;
        private double                      m_D2B_D2A_D1B_D1A;
        #endregion

        #region Properties
        /// <summary>
        /// These only hold the commands assigned to them; nothing in this class runs Export or
        /// Import through them.
        /// </summary>
        public RelayCommand ExportPumpFlowRatesCommand
        {
            get { return m_ExportPumpFlowRatesCommand; }
            set { m_ExportPumpFlowRatesCommand = value; OnPropertyChanged(() => ExportPumpFlowRatesCommand); }
        }

        public RelayCommand ImportPumpFlowRatesCommand
        {
            get { return m_ImportPumpFlowRatesCommand; }
            set { m_ImportPumpFlowRatesCommand = value; OnPropertyChanged(() => ImportPumpFlowRatesCommand); }
        }

        public DataUnitsType Units
        {
            get { return m_Units; }
            private set { m_Units = value; OnPropertyChanged(() => Units); }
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

        public double D1A
        {
            get { return m_D1A; }
            set
            {
                m_D1A = value;
                // Convert.ToSingle does not throw on overflow: 1e40 becomes positive infinity in
                // the configuration. The other rate setters follow the same order of field,
                // configuration, then notification.
                m_Command.D1A.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D1A);
            }
        }
        public double D1B
        {
            get { return m_D1B; }
            set
            {
                m_D1B = value;
                m_Command.D1B.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D1B);
            }
        }
        public double D1A_D1B
        {
            get { return m_D1A_D1B; }
            set
            {
                m_D1A_D1B = value;
                m_Command.D1A_D1B.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D1A_D1B);
            }
        }
        public double D2A
        {
            get { return m_D2A; }
            set
            {
                m_D2A = value;
                m_Command.D2A.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D2A);
            }
        }
        public double D1A_D2A
        {
            get { return m_D1A_D2A; }
            set
            {
                m_D1A_D2A = value;
                m_Command.D1A_D2A.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D1A_D2A);
            }
        }
        public double D1B_D2A
        {
            get { return m_D1B_D2A; }
            set
            {
                m_D1B_D2A = value;
                m_Command.D1B_D2A.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D1B_D2A);
            }
        }
        public double D1A_D1B_D2A
        {
            get { return m_D1A_D1B_D2A; }
            set
            {
                m_D1A_D1B_D2A = value;
                m_Command.D1A_D1B_D2A.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D1A_D1B_D2A);
            }
        }
        public double D2B
        {
            get { return m_D2B; }
            set
            {
                m_D2B = value;
                m_Command.D2B.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D2B);
            }
        }
        public double D2B_D1A
        {
            get { return m_D2B_D1A; }
            set
            {
                m_D2B_D1A = value;
                m_Command.D2B_D1A.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D2B_D1A);
            }
        }
        public double D2B_D1B
        {
            get { return m_D2B_D1B; }
            set
            {
                m_D2B_D1B = value;
                m_Command.D2B_D1B.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D2B_D1B);
            }
        }
        public double D2B_D1B_D1A
        {
            get { return m_D2B_D1B_D1A; }
            set
            {
                m_D2B_D1B_D1A = value;
                m_Command.D2B_D1B_D1A.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D2B_D1B_D1A);
            }
        }
        public double D2B_D2A
        {
            get { return m_D2B_D2A; }
            set
            {
                m_D2B_D2A = value;
                m_Command.D2B_D2A.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D2B_D2A);
            }
        }
        public double D2B_D2A_D1A
        {
            get { return m_D2B_D2A_D1A; }
            set
            {
                m_D2B_D2A_D1A = value;
                m_Command.D2B_D2A_D1A.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D2B_D2A_D1A);
            }
        }
        public double D2B_D2A_D1B
        {
            get { return m_D2B_D2A_D1B; }
            set
            {
                m_D2B_D2A_D1B = value;
                m_Command.D2B_D2A_D1B.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D2B_D2A_D1B);
            }
        }
        public double D2B_D2A_D1B_D1A
        {
            get { return m_D2B_D2A_D1B_D1A; }
            set
            {
                m_D2B_D2A_D1B_D1A = value;
                m_Command.D2B_D2A_D1B_D1A.Value = Convert.ToSingle(value);
                OnPropertyChanged(() => D2B_D2A_D1B_D1A);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Does not call Populate, so the properties read 0 and Units keeps its default until
        /// Populate runs; a null logger fails at logger.Config.
        /// </summary>
        public EditPumpFlowRatesViewModel(DeltaLogger logger)
        {
            this.m_Command = logger.Config.PumpFlowRates;
            this.m_Logger = logger;
        }
        #endregion
        /// <summary>
        /// Assigns through the setters, so each value is also written back to its configuration
        /// field as a float and every property raises a change notification.
        /// </summary>
        public void Populate()
        {
            this.D1A = this.m_Command.D1A.Value;
            this.D1B = this.m_Command.D1B.Value;
            this.D1A_D1B = this.m_Command.D1A_D1B.Value;
            this.D2A = this.m_Command.D2A.Value;
            this.D2B = this.m_Command.D2B.Value;
            this.D1A_D2A = this.m_Command.D1A_D2A.Value;
            this.D1B_D2A = this.m_Command.D1B_D2A.Value;
            this.D1A_D1B_D2A = this.m_Command.D1A_D1B_D2A.Value;
            this.D2B_D1A = this.m_Command.D2B_D1A.Value;
            this.D2B_D1B = this.m_Command.D2B_D1B.Value;
            this.D2B_D1B_D1A = this.m_Command.D2B_D1B_D1A.Value;
            this.D2B_D2A = this.m_Command.D2B_D2A.Value;
            this.D2B_D2A_D1A = this.m_Command.D2B_D2A_D1A.Value;
            this.D2B_D2A_D1B = this.m_Command.D2B_D2A_D1B.Value;
            this.D2B_D2A_D1A = this.m_Command.D2B_D2A_D1A.Value;
            this.D2B_D2A_D1B_D1A = this.m_Command.D2B_D2A_D1B_D1A.Value;
            // Pairs each digital channel with its A and then its B extended event setting and
            // keeps the first whose sensor type is Flow. Channel order decides, with A before B
            // within a channel, e.g. a flow sensor on channel 1 B wins over one on channel 2 A.
            var extendedConfig = Logger.Config.DigitalChannels.SelectMany(d => new[] { d.ExtendedEventConfigurationA, d.ExtendedEventConfigurationB }, (d, ext) => new { d, ext }).Where(a => a.ext.SensorType.Value == ExtendedEventSensorType.Flow).Select(a => a.ext).FirstOrDefault();
            // With no flow sensor, Units keeps whatever value it had before.
            if (extendedConfig != null)
                this.Units = new DataUnitsType(extendedConfig.LoggingUnits.Value);
        }

        /// <summary>
        /// Writes the rates to a plain text file, one "name=rate" a line (D1A=1.5) in the logger's
        /// own number format.
        /// </summary>
        public void Export(string fileName)
        {
            // Lines follow the order of m_Command.Fields, and File.WriteAllLines replaces any
            // existing file.
            File.WriteAllLines(fileName, this.m_Command.Fields.Select(f => f.ToString(true)).ToArray());
        }

        /// <summary>
        /// Takes the rates of a file Export wrote into the configuration; lines naming no rate, or
        /// giving one that is no number, are passed over, and rates the file leaves out keep their value.
        /// </summary>
        public void Import(string fileName)
        {
            // Trace for "D1A = 2.5": '=' is at index 4, the trimmed name "D1A" matches a field by
            // exact, case-sensitive comparison, and "2.5" goes to that field's Parse.
            foreach (string line in File.ReadAllLines(fileName))
            {
                // A line with no '=' gives -1, which leaves field null, so the line is skipped.
                int equals = line.IndexOf('=');
                FieldBase field = equals < 0 ? null : this.m_Command.Fields.FirstOrDefault(f => f.Name == line.Substring(0, equals).Trim());
                // Only FormatException is swallowed; any other exception ends the import with
                // earlier lines already applied to the configuration.
                try
                {
                    if (field != null)
                        field.Parse(line.Substring(equals + 1).Trim());
                }
                catch (FormatException)
                {
                }
            }
            // Parse writes to the configuration fields without going through the rate setters, so
            // the properties and Units are refreshed from the configuration here.
            Populate();
        }
    }
}
