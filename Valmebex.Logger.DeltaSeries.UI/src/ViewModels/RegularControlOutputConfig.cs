/*
 * Edits one RegularControlOutput command. The constructor stores the command and takes its Number
 * as Index. The base Populate sets IsPopulating while OnPopulate copies the command's values into
 * the view model, so the setters only refresh bindings. After that, each setter writes its value
 * back to the matching command field. Enabled also re-runs validation, which keeps the base event
 * gate check in step with it.
 */
using System;
using System.ComponentModel;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.MVVM;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// View model for a regular control output; setters write through to the command except while
    /// populating, so loading values does not change the command.
    /// </summary>
    public class RegularControlOutputConfig : ControlOutputConfigBase
    {
        #region Fields

        private bool m_Enabled;
        /// <summary>
        /// Unpopulated window ends are DateTime.MinValue, which equals the default(DateTime) the
        /// base WindowAlwaysEnabled assigns, so an always-on window and an unloaded one hold the
        /// same value.
        /// </summary>
        private DateTime m_WindowStart = DateTime.MinValue;
        private DateTime m_WindowEnd = DateTime.MinValue;
        private bool m_EventGateTriggerState;
        private TimeInterval m_RepeatInterval;
        private RegularControlOutput m_Command;

        #endregion

        #region Properties

        public override bool Enabled
        {
            get
            {
                return m_Enabled;
            }
            set
            {
                m_Enabled = value;
                
                // The command keeps its stored value during Populate; validation still runs
                // because the event gate check depends on Enabled.
                if (!IsPopulating)
                {
                    Command.Enabled.Value = value;
                }
                
                Validate();

                OnPropertyChanged<bool>(() => this.Enabled);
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
                {
                    // Unlike the other setters, which assign a field's Value, this writes the
                    // event gate's TriggerState property directly.
                    Command.EventGate.TriggerState = value;
                }

                OnPropertyChanged<bool>(() => this.EventGateTriggerState);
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
                // When WindowAlwaysEnabled toggles outside population, this writes
                // default(DateTime) or the restored start straight into the command.
                if (!IsPopulating)
                {
                    Command.WindowStart.Value = value;
                }
                OnPropertyChanged(() => this.WindowStart);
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
                {
                    Command.WindowEnd.Value = value;
                }

                OnPropertyChanged(() => this.WindowEnd);
            }
        }

        public TimeInterval RepeatInterval
        {
            get
            {
                return m_RepeatInterval;
            }
            set
            {
                m_RepeatInterval = value;
                if (!IsPopulating)
                {
                    // RepeatInterval is stored as given; no range check against the logger's
                    // allowed intervals happens here.
                    Command.RepeatInterval.Value = value;
                }
                OnPropertyChanged(() => this.RepeatInterval);
            }
        }

        public RegularControlOutput Command
        {
            get
            {
                return m_Command;
            }
            set
            {
                m_Command = value;

                OnPropertyChanged(() => this.Command);
            }
        }

        #endregion

        #region Methods

        public RegularControlOutputConfig(RegularControlOutput regularCommand)
        {
            DisplayName = Resources.String_ControlOutput_RegularOutput;
            // Command must be assigned before Index, because Index reads Command.Number; a null
            // command throws at that read.
            Command = regularCommand;
            // Index is copied once, so assigning a different Command later leaves Index unchanged.
            Index = Command.Number;
        }

        public override void HookEvents()
        {
            
        }

        /// <summary>
        /// This override does not call the base UnhookEvents, so the gate channel's value-changed
        /// handlers stay attached.
        /// </summary>
        public override void UnhookEvents()
        {
            
        }

        /// <summary>
        /// Runs with IsPopulating set, so these setters only refresh the view model;
        /// EventGateTriggerState is read from the command's event gate.
        /// </summary>
        protected override void OnPopulate()
        {
            // Enabled.Value.Value throws if the command's enabled value is null.
            Enabled = Command.Enabled.Value.Value;

            // The trigger state comes from the command's event gate, but the gate channel itself
            // is not chosen here.
            EventGateTriggerState = Command.EventGate.TriggerState;
            WindowStart = Command.WindowStart.Value;
            WindowEnd = Command.WindowEnd.Value;
            RepeatInterval = Command.RepeatInterval.Value;
        }

        protected override void OnEventGateChannelChanged()
        {
            if (!IsPopulating)
            {
                // Only the gate channel's index is written to the command. The base setter calls
                // this after validating the new channel.
                Command.EventGate.EventChannel = SelectedEventGateChannel.Index;
            }
        }

        #endregion
    }
}
