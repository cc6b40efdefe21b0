/*
 * Edits the setup of one control output of a DeltaLogger and lists the digital channels that can
 * gate it. The constructor finds the output's ControlOutputConfig by index and wraps its regular
 * and automatic parts in child view models. Populate then copies the setup command's values into
 * the properties while IsPopulating is set, so the setters do not write them back, and it builds
 * the event-gate list. After that, each setter writes its value straight into
 * OutputConfig.SetupCommand, and OutputMode switches the two child configs on or off.
 * TriggerEventChannel is one entry in the event-gate list, and TriggerOutputCommand sends an
 * immediate trigger for this output.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.MVVM;
using Valmebex.MVVM.Threading;
using System;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// One entry in the event-gate list: either a digital channel's sub-channel or, with a null
    /// channel, the always-on choice.
    /// </summary>
    public class TriggerEventChannel : ViewModelSlim
    {
        public int Index { get; set; }
        public SubChannel SubChannel { get; set; }
        public DigitalChannel Channel { get; set; }

        public TriggerEventChannel(DigitalChannel channel, SubChannel subchannel)
        {
            if (channel != null)
            {
                Channel = channel;
                // Index is the channel number for sub-channel A and one more for B. For example,
                // channel 3 gives 3 for A and 4 for B. BuildEventGateChannelList compares this
                // value with an event gate's EventChannel.
                Index = channel.Index.ChannelNumber;
                SubChannel = subchannel;
                if (subchannel == SubChannel.B)
                {
                    Index = Index + 1;
                }
                ChannelIndex index = new ChannelIndex(channel.Index.ChannelNumber, ChannelType.NA, subchannel);

                // The header is built from the channel number followed by the lowercase
                // sub-channel name, so channel 3 with B gives "3b".
                DisplayName = string.Format(Resources.String_DigitalChannel_ChannelHeader, channel.Index.ChannelNumber + SubChannel.ToString().ToLower());
            }
            else
            {
                // The always-on entry keeps Index at 0 and leaves Channel and SubChannel at their
                // defaults.
                DisplayName = Resources.String_ControlOutput_AlwaysOn;
            }
        }
    }

    public class ControlOutputConfigViewModel : ViewModelBase, IConfigModule, IDataErrorInfo
    {
        #region Private Members
        private ControlOutputType m_OutputType;
        private bool m_OutputState;
        private bool m_ReportOnFTP;
        private bool m_ReportOnSMS;
        private ushort m_PulseWidth;
        private ushort m_PulseInterval;
        private byte m_PulseCount;
        private ControlOutputMode m_OutputMode;
        private ControlOutputConfig m_OutputConfig;
        private RegularControlOutputConfig m_RegularConfig;
        private AutomaticControlOutputConfig m_AutomaticConfig;
        private int m_Index;
        /// <summary>
        /// True only inside Populate. While it is set, the setters still store their fields and
        /// raise notifications but leave the setup command untouched.
        /// </summary>
        private bool m_IsPopulating;
        private ContextCollection<TriggerEventChannel> m_EventGateChannels;
        private DeltaLogger m_Logger;

        #endregion

        #region Public Properties

        public ControlOutputType OutputType
        {
            get { return m_OutputType; }
            set
            {
                m_OutputType = value;
                if (!IsPopulating)
                {
                    // Only Changeover writes true into the command's OutputType flag; PulseTrain
                    // and any other value write false.
                    OutputConfig.SetupCommand.OutputType.Value = (value == ControlOutputType.Changeover);
                }
                OnPropertyChanged(() => this.OutputType);
            }
        }

        public bool OutputState
        {
            get { return m_OutputState; }
            set
            {
                m_OutputState = value;
                if (!IsPopulating)
                {
                    OutputConfig.SetupCommand.CurrentState.Value = value;
                }
                OnPropertyChanged(() => this.OutputState);
            }
        }
        public bool ReportOnFTP
        {
            get { return m_ReportOnFTP; }
            set
            {
                m_ReportOnFTP = value;
                if (!IsPopulating)
                {
                    // Slot 2 of the report-enable mask holds the FTP flag and slot 1 holds the SMS
                    // flag. Populate reads back the same two slots.
                    OutputConfig.SetupCommand.ReportEnableMask[2].Value = value;
                }
                OnPropertyChanged(() => this.ReportOnFTP);
            }
        }
        public bool ReportOnSMS
        {
            get { return m_ReportOnSMS; }
            set
            {
                m_ReportOnSMS = value;
                if (!IsPopulating)
                {
                    OutputConfig.SetupCommand.ReportEnableMask[1].Value = value;
                }
                OnPropertyChanged(() => this.ReportOnSMS);
            }
        }
        public ushort PulseWidth
        {
            get { return m_PulseWidth; }
            set
            {
                m_PulseWidth = value;
                if (!IsPopulating)
                {
                    OutputConfig.SetupCommand.PulseWidth.Value = value;
                }
                OnPropertyChanged(() => this.PulseWidth);
            }
        }
        public ushort PulseInterval
        {
            get { return m_PulseInterval; }
            set
            {
                m_PulseInterval = value;
                if (!IsPopulating)
                {
                    OutputConfig.SetupCommand.PulseInterval.Value = value;
                }
                OnPropertyChanged(() => this.PulseInterval);
            }
        }
        public byte PulseCount
        {
            get { return m_PulseCount; }
            set
            {
                m_PulseCount = value;
                if (!IsPopulating)
                {
                    OutputConfig.SetupCommand.PulseCount.Value = value;
                }
                OnPropertyChanged(() => this.PulseCount);
            }
        }

        public ControlOutputMode OutputMode
        {
            get
            {
                return m_OutputMode;
            }
            set
            {
                m_OutputMode = value;
                if (!IsPopulating)
                {
                    // Every mode except None enables the output in the setup command. The switch
                    // then enables the regular and automatic parts to match: Automatic, for
                    // example, turns Regular off and Automatic on.
                    OutputConfig.SetupCommand.Enabled.Value = !(value == ControlOutputMode.None);
                    switch (value)
                    {
                        case ControlOutputMode.None:
                            RegularConfig.Enabled = false;
                            AutomaticConfig.Enabled = false;
                            break;
                        case ControlOutputMode.Regular:
                            RegularConfig.Enabled = true;
                            AutomaticConfig.Enabled = false;
                            break;
                        case ControlOutputMode.Automatic:
                            RegularConfig.Enabled = false;
                            AutomaticConfig.Enabled = true;
                            break;
                        case ControlOutputMode.RegularAndAutomatic:
                            RegularConfig.Enabled = true;
                            AutomaticConfig.Enabled = true;
                            break;
                    }
                }

                OnPropertyChanged(() => this.OutputMode);

            }
        }

        public ControlOutputConfig OutputConfig
        {
            get { return m_OutputConfig; }
            set
            {
                m_OutputConfig = value;
                OnPropertyChanged(() => this.OutputConfig);
            }
        }

        public RegularControlOutputConfig RegularConfig
        {
            get { return m_RegularConfig; }
            set
            {
                m_RegularConfig = value;
                OnPropertyChanged(() => this.RegularConfig);
            }
        }

        public AutomaticControlOutputConfig AutomaticConfig
        {
            get { return m_AutomaticConfig; }
            set
            {
                m_AutomaticConfig = value;
                OnPropertyChanged(() => this.AutomaticConfig);
            }
        }

        public int Index
        {
            get
            {
                return m_Index;
            }
            set
            {
                m_Index = value;
                OnPropertyChanged(() => this.Index);
            }
        }

        public bool IsPopulating
        {
            get { return m_IsPopulating; }
            set
            {
                m_IsPopulating = value;
                OnPropertyChanged(() => this.IsPopulating);
            }
        }

        public ContextCollection<TriggerEventChannel> EventGateChannels
        {
            get { return m_EventGateChannels; }
            set
            {
                m_EventGateChannels = value;
                OnPropertyChanged(() => this.EventGateChannels);
            }
        }

        public DeltaLogger Logger
        {
            get { return m_Logger; }
            set { m_Logger = value; OnPropertyChanged(() => Logger); }
        }

        #endregion

        #region Commands

        private RelayCommand m_TriggerOutputCommand;
        public RelayCommand TriggerOutputCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                if (m_TriggerOutputCommand == null)
                {
                    m_TriggerOutputCommand = new RelayCommand(p => TriggerOutput());
                }
                return m_TriggerOutputCommand;
            }
        }

        #endregion

        #region Constructor
        public ControlOutputConfigViewModel(DeltaLogger logger, int outputIndex, IContext context)
        {
            DisplayName = string.Format(Resources.String_ControlOutput_OutputHeader, outputIndex);
            EventGateChannels = new ContextCollection<TriggerEventChannel>(context);
            Logger = logger;
            Index = outputIndex;

            // outputIndex must match the Index of a configured output. Otherwise FirstOrDefault
            // gives null and the next line throws a NullReferenceException.
            OutputConfig = logger.Config.ControlOutputs.FirstOrDefault(p => p.Index == outputIndex);


            RegularConfig = new RegularControlOutputConfig(OutputConfig.RegularOutput);
            AutomaticConfig = new AutomaticControlOutputConfig(OutputConfig.AutomaticOutput, context);
        }

        #endregion

        #region IConfigModule Members

        /// <summary>
        /// Forwards to both child configs; UnhookEvents undoes it for the same two children.
        /// </summary>
        public void HookEvents()
        {
            AutomaticConfig.HookEvents();
            RegularConfig.HookEvents();
        }

        public void UnhookEvents()
        {
            AutomaticConfig.UnhookEvents();
            RegularConfig.UnhookEvents();
        }

        public void Populate()
        {
            // IsPopulating is set first so that the setters below do not write the values they
            // just read back into the setup command.
            IsPopulating = true;
            OutputState = OutputConfig.SetupCommand.CurrentState.Value.Value;
            OutputType = OutputConfig.SetupCommand.OutputType.Value.Value ? ControlOutputType.Changeover : ControlOutputType.PulseTrain;

            // Flag 0 of the report-enable mask is set to true directly on the setup command. This
            // assignment does not go through a setter, so IsPopulating does not stop it and it
            // changes the configuration while loading it.
            bool x = OutputConfig.SetupCommand.ReportEnableMask.Flags[0].Value.Value;

            if (!x)
                OutputConfig.SetupCommand.ReportEnableMask.Flags[0].Value = true;

            PulseWidth = OutputConfig.SetupCommand.PulseWidth.Value;
            PulseInterval = OutputConfig.SetupCommand.PulseInterval.Value;
            PulseCount = OutputConfig.SetupCommand.PulseCount.Value;
            ReportOnSMS = OutputConfig.SetupCommand.ReportEnableMask[1].Value.Value;
            ReportOnFTP = OutputConfig.SetupCommand.ReportEnableMask[2].Value.Value;

            // The automatic config's monitor-channel list is filled from the logger's data
            // channels before its Populate runs. AddRange appends, so each further call to
            // Populate adds the channels again.
            AutomaticConfig.AvailableMonitorChannels.AddRange(Logger.Config.GetDataChannels());
            AutomaticConfig.Populate();
            RegularConfig.Populate();

            // When both child configs are enabled, the mode is RegularAndAutomatic. Otherwise the
            // raw automatic flag is checked before the regular one, so Automatic takes precedence.
            // If neither flag is set, OutputMode is never assigned and keeps its previous value.
            if (AutomaticConfig.Enabled && RegularConfig.Enabled)
            {
                OutputMode = ControlOutputMode.RegularAndAutomatic;
            }
            else
            {
                if (OutputConfig.AutomaticOutput.Enabled.Value.Value)
                {
                    OutputMode = ControlOutputMode.Automatic;
                }
                else
                {
                    if (OutputConfig.RegularOutput.Enabled.Value.Value)
                    {
                        OutputMode = ControlOutputMode.Regular;
                    }
                }
            }

            // This runs after both child configs are populated because it reads their
            // Command.EventGate.EventChannel to choose each selection.
            BuildEventGateChannelList();
            IsPopulating = false;
        }


        /// <summary>
        /// Puts the always-on entry first, then an A and a B entry for each digital channel. It
        /// then preselects, for each child config, the entry whose Index equals that config's
        /// EventChannel. The list is not cleared first, so repeated calls append more entries. The
        /// loop does not stop at a match: if two entries share an Index, the later one ends up
        /// selected. An EventChannel that matches no Index leaves the selection unchanged.
        /// </summary>
        private void BuildEventGateChannelList()
        {
            EventGateChannels.Add(new TriggerEventChannel(null, SubChannel.NA));

            foreach (DigitalChannel channel in Logger.Config.DigitalChannels)
            {
                TriggerEventChannel eventChannel = new TriggerEventChannel(channel, SubChannel.A);
                EventGateChannels.Add(eventChannel);

                eventChannel = new TriggerEventChannel(channel, SubChannel.B);
                EventGateChannels.Add(eventChannel);
            }

            foreach (TriggerEventChannel channel in EventGateChannels)
            {
                if (channel.Index == RegularConfig.Command.EventGate.EventChannel)
                {
                    RegularConfig.SelectedEventGateChannel = channel;
                }
                if (channel.Index == AutomaticConfig.Command.EventGate.EventChannel)
                {
                    AutomaticConfig.SelectedEventGateChannel = channel;
                }
            }
        }

        /// <summary>
        /// Sends a TriggerControlOutput for this output number with ImmediateFlag set, through the
        /// logger; OutputConfig is not touched.
        /// </summary>
        private void TriggerOutput()
        {
            TriggerControlOutput command = new TriggerControlOutput(Index);
            command.ImmediateFlag.Value = true;

            Logger.SendCommand(command);
        }

        #endregion
    }
}
