/*
 * Abstract base for control output configuration view models. Derived classes supply Enabled and
 * the window start and end times. This class adds a window-always-enabled toggle that stores and
 * restores those times, an event gate channel selection validated through IDataErrorInfo, and a
 * populating flag. Selecting a gate channel moves ValueChanged subscriptions for the channel's
 * sensor type and enabled fields from the old channel to the new one, so edits on the gated
 * channel revalidate the selection. Populate sets IsPopulating around the derived OnPopulate.
 */
using System;
using Valmebex.MVVM;
using Valmebex.Logger.DeltaSeries.Commands;
using DalleRex.CommonData;
using System.ComponentModel;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public abstract class ControlOutputConfigBase : ViewModelBase, IConfigModule, IDataErrorInfo
    {
        #region Fields

        private DateTime m_TempWindowStart;
        private DateTime m_TempWindowEnd;
        private bool m_WindowAlwaysEnabled;
        private TriggerEventChannel m_SelectedEventGateChannel;
        private bool m_IsPopulating;
        private int m_Index;

        #endregion

        #region Abstract Properties

        public abstract bool Enabled { get; set; }
        public abstract DateTime WindowStart { get; set; }
        public abstract DateTime WindowEnd { get; set; }

        #endregion

        #region Properties

        public bool WindowAlwaysEnabled
        {
            get
            {
                return m_WindowAlwaysEnabled;
            }
            set
            {
                m_WindowAlwaysEnabled = value;
                // Turning the toggle on stores the current window and resets both ends to
                // default(DateTime). Turning it off writes the stored values back. So on followed
                // by off restores the earlier times, while off without a prior on writes default
                // values.
                if (value)
                {
                    m_TempWindowEnd = WindowEnd;
                    m_TempWindowStart = WindowStart;
                    WindowEnd = WindowStart = default(DateTime);
                }
                else
                {
                    WindowEnd = m_TempWindowEnd;
                    WindowStart = m_TempWindowStart;
                }

                OnPropertyChanged<bool>(() => WindowAlwaysEnabled);
            }
        }

        public TriggerEventChannel SelectedEventGateChannel
        {
            get
            {
                return m_SelectedEventGateChannel;
            }
            set
            {
                // The order matters. The old channel still equals SelectedEventGateChannel here,
                // so it is unsubscribed; the new value does not equal it yet, so it is subscribed.
                // Selecting the same channel again unsubscribes it and then subscribes it.
                ToggleChannelEvents(m_SelectedEventGateChannel);
                ToggleChannelEvents(value);

                m_SelectedEventGateChannel = value;

                ValidateEventGateChannel();

                OnEventGateChannelChanged();

                OnPropertyChanged<TriggerEventChannel>(() => SelectedEventGateChannel);
            }
        }

        public bool IsPopulating
        {
            get
            {
                return m_IsPopulating;
            }
            set
            {
                m_IsPopulating = value;

                OnPropertyChanged<bool>(() => IsPopulating);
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

                OnPropertyChanged<int>(() => Index);
            }
        }

        #endregion

        #region Methods

        public virtual void HookEvents()
        {
            
        }

        public virtual void UnhookEvents()
        {
            // The argument is the current selection, so this unsubscribes it.
            ToggleChannelEvents(SelectedEventGateChannel);
        }

        /// <summary>
        /// Unsubscribes when the given channel is the current selection and subscribes it
        /// otherwise. Callers must call it before m_SelectedEventGateChannel changes. A null
        /// channel, or one whose Channel is null, is ignored.
        /// </summary>
        private void ToggleChannelEvents(TriggerEventChannel triggerChan)
        {
            if (triggerChan != null && triggerChan.Channel != null)
            {
                if (triggerChan == SelectedEventGateChannel)
                {
                    triggerChan.Channel.DigitalCommand.SensorType.ValueChanged -= EventChannel_ValueChanged;
                    triggerChan.Channel.DigitalCommand.Enabled.ValueChanged -= EventChannel_ValueChanged;
                }
                else
                {
                    triggerChan.Channel.DigitalCommand.SensorType.ValueChanged += EventChannel_ValueChanged;
                    triggerChan.Channel.DigitalCommand.Enabled.ValueChanged += EventChannel_ValueChanged;
                }
            }
        }

        public void Populate()
        {
            // If OnPopulate throws, IsPopulating stays true.
            IsPopulating = true;

            OnPopulate();

            IsPopulating = false;
        }

        protected abstract void OnPopulate();

        #endregion

        #region Validation

        protected abstract void OnEventGateChannelChanged();

        public virtual void Validate()
        {
            ValidateEventGateChannel();
        }

        /// <summary>
        /// Existing errors on the property are cleared first, so a selection that is now valid
        /// loses its old error. An error is added only when the output is enabled and a channel is
        /// set. It is added when the sensor type reports no events for the chosen sub-channel, or
        /// when the channel's configuration is disabled.
        /// </summary>
        private bool ValidateEventGateChannel()
        {
            bool isValid = true;

            RemovePropertyErrors(GetPropertyNameFromExpression<TriggerEventChannel>(() => SelectedEventGateChannel));

            if (Enabled && (SelectedEventGateChannel != null) && (SelectedEventGateChannel.Channel != null))
            {
                EventType eventGateEvents = EventType.None;

                // A sub-channel other than A or B leaves eventGateEvents at None, so validation
                // fails.
                switch (SelectedEventGateChannel.SubChannel)
                {
                    case SubChannel.A:
                        {
                            eventGateEvents = SelectedEventGateChannel.Channel.DigitalCommand.SensorType.DigitalEventsA;
                            bool enabled = SelectedEventGateChannel.Channel.ExtendedEventConfigurationA.Enabled.Value.Value;
                            break;
                        }
                    case SubChannel.B:
                        {
                            eventGateEvents = SelectedEventGateChannel.Channel.DigitalCommand.SensorType.DigitalEventsB;
                            bool enabled = SelectedEventGateChannel.Channel.ExtendedEventConfigurationB.Enabled.Value.Value;
                            break;
                        }
                }

                isValid = (eventGateEvents != EventType.None);

                if (isValid)
                {
                    isValid = SelectedEventGateChannel.Channel.Configuration.Enabled.Value.Value;
                }

                if (!isValid)
                {
                    AddError(GetPropertyNameFromExpression<TriggerEventChannel>(() => SelectedEventGateChannel), Resources.String_ControlOutput_NotEventChannel, false);
                }
            }

            // The change is raised even when the selection is unchanged, so bindings query
            // IDataErrorInfo again for the new error state.
            OnPropertyChanged<TriggerEventChannel>(() => SelectedEventGateChannel);

            return isValid;
        }

        /// <summary>
        /// Runs when the subscribed channel's sensor type or enabled value changes.
        /// </summary>
        private void EventChannel_ValueChanged(object sender, Fields.ValueChangedEventsArgs<object> e)
        {
            ValidateEventGateChannel();
        }

        #endregion
    }
}
