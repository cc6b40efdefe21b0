/*
 * Presents an AutomaticControlOutput command for editing. Each property keeps a local copy and,
 * unless IsPopulating is set, writes its value straight into the matching command field.
 * OnPopulate runs the other way: it loads the command's values into the properties and resolves
 * the stored trigger channel ID to a channel in AvailableMonitorChannels. Choosing a trigger
 * source subscribes to that channel's Updated event, so its sample interval keeps flowing into the
 * command. Validation requires an enabled output to have an enabled trigger source, and otherwise
 * attaches an error to SelectedTriggerSource.
 */
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.MVVM.Threading;
using System;
using System.Linq;
using Valmebex.Logger.DeltaSeries.Fields;
using Valmebex.MVVM;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class AutomaticControlOutputConfig : ControlOutputConfigBase
    {
        private bool m_Enabled;
        private DateTime m_WindowStart = DateTime.MinValue;
        private DateTime m_WindowEnd = DateTime.MinValue;
        private bool m_EventGateTriggerState;
        private double m_HighThreshold;
        private double m_LowThreshold;
        private double m_Deadband;
        private TimeInterval m_DebounceDelay;
        private AutomaticControlOutput m_Command;
        /// <summary>
        /// Channels offered as trigger sources. The collection starts empty, and OnPopulate
        /// searches it for the channel whose index matches the command's stored trigger ID.
        /// </summary>
        private ContextCollection<DataChannelBase> m_AvailableMonitorChannels;
        public IContext Context { get; set; }

        public AutomaticControlOutputConfig(AutomaticControlOutput regularCommand, IContext context)
        {
            Context = context;
            AvailableMonitorChannels = new ContextCollection<DataChannelBase>(context);
            DisplayName = Resources.String_ControlOutput_AutomaticOutput;

            // Command has to be assigned before Index, because Index reads Command.Number.
            Command = regularCommand;
            Index = Command.Number;
        }

        public override bool Enabled
        {
            get
            {
                return m_Enabled;
            }
            set
            {
                m_Enabled = value;

                // Skipped while populating, so values loaded from the command are not written
                // straight back into it.
                if (!IsPopulating)
                    Command.Enabled.Value = value;

                // The trigger-source rule applies only while enabled. Turning the output off
                // clears that error, and turning it on may add one.
                Validate();
                OnPropertyChanged(() => Enabled);
            }
        }

        public bool EventGateTriggerState
        {
            get
            {
                return m_EventGateTriggerState;
            }
            set
            {
                m_EventGateTriggerState = value;
                if (!IsPopulating)
                    Command.EventGate.TriggerState = value;

                OnPropertyChanged(() => EventGateTriggerState);
            }
        }

        public override DateTime WindowStart
        {
            get
            {
                return m_WindowStart;
            }
            set
            {
                m_WindowStart = value;
                if (!IsPopulating)
                    Command.WindowStart.Value = value;
                                    
                OnPropertyChanged(() => WindowStart);
            }
        }

        public override DateTime WindowEnd
        {
            get
            {
                return m_WindowEnd;
            }
            set
            {
                m_WindowEnd = value;
                if (!IsPopulating)
                    Command.WindowEnd.Value = value;

                OnPropertyChanged(() => WindowEnd);
            }
        }

        public double HighThreshold
        {
            get
            {
                return m_HighThreshold;
            }
            set
            {
                m_HighThreshold = value;
                if (!IsPopulating)
                    Command.HighThreshold.Value = Convert.ToSingle(value);

                OnPropertyChanged(() => HighThreshold);
            }
        }

        public double LowThreshold
        {
            get
            {
                return m_LowThreshold;
            }
            set
            {
                m_LowThreshold = value;
                if (!IsPopulating)
                    Command.LowThreshold.Value = Convert.ToSingle(value);

                OnPropertyChanged(() => LowThreshold);
            }
        }

        public double Deadband
        {
            get
            {
                return m_Deadband;
            }
            set
            {
                m_Deadband = value;
                if (!IsPopulating)
                    Command.Deadband.Value = Convert.ToSingle(value);

                OnPropertyChanged(() => Deadband);
            }
        }

        public TimeInterval DebounceDelay
        {
            get
            {
                return m_DebounceDelay;
            }
            set
            {
                m_DebounceDelay = value;
                if (!IsPopulating)
                    Command.DebounceDelay.Value = value;

                OnPropertyChanged(() => DebounceDelay);
            }
        }

        public AutomaticControlOutput Command
        {
            get
            {
                return m_Command;
            }
            set
            {
                m_Command = value;
                OnPropertyChanged(() => Command);
            }
        }

        public ContextCollection<DataChannelBase> AvailableMonitorChannels
        {
            get
            {
                return m_AvailableMonitorChannels;
            }
            set
            {
                m_AvailableMonitorChannels = value;
                OnPropertyChanged(() => AvailableMonitorChannels);
            }
        }

        private DataChannelBase m_SelectedTriggerSource;

        public DataChannelBase SelectedTriggerSource
        {
            get => m_SelectedTriggerSource;
            set
            {
                // Detach from the previous channel first, so updates from a replaced channel no
                // longer change this command's sample interval.
                if (null != m_SelectedTriggerSource)
                {
                    m_SelectedTriggerSource.Updated -= m_SelectedDataSourceChannel_Updated;
                }

                m_SelectedTriggerSource = value;
                ValidateSourceChannel(m_SelectedTriggerSource);

                if (null != m_SelectedTriggerSource)
                {
                    m_SelectedTriggerSource.Updated += m_SelectedDataSourceChannel_Updated;

                    if (!IsPopulating)
                    {
                        // Outside population, the new channel's sample interval is copied at once
                        // rather than on its next Updated event. Its index is then stored as a
                        // byte-sized ID.
                        OnDataSourceChannelUpdated();
                        Command.TriggerChannelID.Value = (int) SelectedTriggerSource.Index.ToByte();
                    }
                }

                OnPropertyChanged(() => SelectedTriggerSource);
            }
        }

        public override void HookEvents()
        {
        }

        public override void UnhookEvents()
        {
        }

        protected override void OnPopulate()
        {
            // Enabled is loaded before the trigger source, so the Validate it triggers still sees
            // the previous selection. The SelectedTriggerSource assignment below revalidates with
            // the loaded channel.
            Enabled = Command.Enabled.Value.Value;
            // Unlike the property loads, this line writes into the command during loading. It sets
            // the event gate value to 0 before the trigger state is read.
            Command.EventGate.Value = 0;
            EventGateTriggerState = Command.EventGate.TriggerState;
            HighThreshold = Command.HighThreshold.Value;
            LowThreshold = Command.LowThreshold.Value;
            Deadband = Command.Deadband.Value;
            DebounceDelay = Command.DebounceDelay.Value;

            // Convert.ToByte throws OverflowException if the stored ID lies outside 0 to 255.
            ChannelIndex triggerIndex = ChannelIndex.FromByte(Convert.ToByte(Command.TriggerChannelID.Value));

            // No match yields null. That leaves no trigger source and, for an enabled output, a
            // validation error.
            DataChannelBase channel = AvailableMonitorChannels.FirstOrDefault(p => p.Index.Equals(triggerIndex));
            SelectedTriggerSource = channel;

            // Every threshold trigger flag is set to true on each population, whatever the command
            // held before.
            foreach (FieldFlag flag in Command.ThresholdTriggerMask.Flags)
            {
                flag.Value = true;
            }
        }

        protected override void OnEventGateChannelChanged()
        {
            if (!IsPopulating)
            {
                Command.EventGate.EventChannel = SelectedEventGateChannel.Index;
            }
        }

        public override void Validate()
        {
            base.Validate();

            ValidateSourceChannel(SelectedTriggerSource);
        }

        /// <summary>
        /// Earlier errors for SelectedTriggerSource are cleared first, so errors do not pile up
        /// across calls. A disabled output always passes; an enabled one needs a non-null, enabled
        /// channel.
        /// </summary>
        private bool ValidateSourceChannel(DataChannelBase sourceChannel)
        {
            string propertyName = GetPropertyNameFromExpression(() => SelectedTriggerSource);
            RemovePropertyErrors(propertyName);

            bool valid = true;

            if (Enabled)
            {
                valid = null != sourceChannel && sourceChannel.Enabled;
            }

            if (!valid)
                AddError(propertyName, Resources.String_ControlOutput_InvalidSourceChannel, false);

            // Raised even when nothing changed, so bound views re-read the property's error state.
            OnPropertyChanged(() => SelectedTriggerSource);

            return valid;
        }

        private void OnDataSourceChannelUpdated()
        {
            // Both callers run only while a non-null source is selected. Each update from that
            // channel recopies its interval and rechecks whether it is enabled.
            Command.SampleInterval.Value = SelectedTriggerSource.SampleInterval;
            ValidateSourceChannel(SelectedTriggerSource);
        }

        private void m_SelectedDataSourceChannel_Updated(object sender, EventArgs e)
        {
            OnDataSourceChannelUpdated();
        }
    }
}
