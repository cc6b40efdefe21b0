/*
 * Channel configuration tray. It builds one view model for each digital or analogue channel in the
 * logger config and tracks the selected channel, plus the last digital and last analogue
 * selection, for binding. It also combines validity and validation errors across all channels.
 * Populate rebuilds the list only while m_ChannelsPopulated is false and the config has channels,
 * but it calls Populate on every channel view model on each call. Each digital channel's A and B
 * extended event logging view models are wired to this tray's handlers. This lets pump
 * sub-channels with combined flows share one unit selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.MVVM;
using Valmebex.MVVM.Threading;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class ChannelsConfigTray : LoggerConfigTrayModule
    {
        #region Fields

        IContext m_Context;
        ContextCollection<ChannelViewModel> m_ChannelModules;
        ChannelIndex _LastSelectedChannel;
        ChannelViewModel m_SelectedChannel;
        bool m_SelectedChannelNotNull;
        bool m_ChannelsPopulated;
        bool m_SelectChannelIsDigital;
        DigitalChannelViewModel m_LastDigitalChannel;
        AnalogueChannelViewModel m_LastAnalogueChannel;

        #endregion

        #region Constructors
        /// <summary>
        /// Populate copies this command into the A and B extended event logging view models of each
        /// digital channel. A value assigned after Populate does not reach view models that were
        /// already built.
        /// </summary>
        public RelayCommand EditPumpFlowRatesCommand { get; set; }

        public AnalogueChannelViewModel LastAnalogueChannel
        {
            get
            {
                return m_LastAnalogueChannel;
            }
            set
            {
                m_LastAnalogueChannel = value;
                OnPropertyChanged("LastAnalogueChannel");
            }
        }
        public DigitalChannelViewModel LastDigitalChannel
        {
            get
            {
                return m_LastDigitalChannel;
            }
            set
            {
                m_LastDigitalChannel = value;
                OnPropertyChanged("LastDigitalChannel");
            }
        }

        #endregion
        public bool SelectChannelIsDigital
        {
            get
            {
                return m_SelectChannelIsDigital;
            }
            set
            {
                m_SelectChannelIsDigital = value;
                
                OnPropertyChanged("SelectChannelIsDigital");
            }
            

        }
        public bool SelectedChannelNotNull
        {
            get
            {
                return m_SelectedChannelNotNull;
            }
            set
            {
                m_SelectedChannelNotNull = value;

                OnPropertyChanged("SelectedChannelNotNull");
            }


        }
        #region Properties

        public ChannelViewModel SelectedChannel
        {
            get
            {
                return m_SelectedChannel;
            }
            set
            {
                m_SelectedChannel = value;
                // The assignment inside the condition sets SelectChannelIsDigital. A digital
                // selection updates LastDigitalChannel and leaves LastAnalogueChannel as it was.
                // Any other selection sets LastAnalogueChannel to the analogue cast, which is null
                // for a null selection, and SetMaxBoostTime runs only when that cast is non-null.
                if (SelectChannelIsDigital = (SelectedChannel is DigitalChannelViewModel))
                {
                    LastDigitalChannel = SelectedChannel as DigitalChannelViewModel;
                }
                else if ((LastAnalogueChannel = SelectedChannel as AnalogueChannelViewModel)!=null)
                {
                    LastAnalogueChannel.SetMaxBoostTime();
                }

                // Populate reads this flag before dereferencing SelectedChannel to save its index.
                SelectedChannelNotNull = (!(value==null));
                SelectChannelIsDigital = (SelectedChannel is DigitalChannelViewModel);

                OnPropertyChanged("SelectedChannel");
            }
        }

        public ContextCollection<ChannelViewModel> ChannelModules
        {
            get
            {
                return m_ChannelModules;
            }
            private set
            {
                m_ChannelModules = value;
                OnPropertyChanged("ChannelModules");
            }
        }
        #endregion

        #region Methods

        public ChannelsConfigTray(DeltaLogger logger, IContext context)
            : base(logger, context)
        {
            DisplayName = Resources.String_TrayTitle_Channels;
            ChannelModules = new ContextCollection<ChannelViewModel>(context);
        }

        public override void HookEvents()
        {
           
        }

        public override void UnhookEvents()
        {
            
        }

        public override void Populate()
        {
            if (!m_ChannelsPopulated && Logger.Config.Channels.Length > 0)
            {
                //save selected index of current selected channel, to restore when finished
                ChannelIndex selectedIndex = null;
                // The index is saved because the rebuild creates new view model instances. The
                // matching channel is found again by index, not by reference.
                if (SelectedChannelNotNull)
                {
                    selectedIndex = SelectedChannel.Channel.Index;
                }
                
                ChannelViewModel channelToReSelect = null;
                // Clearing first discards the old view models. Their event subscriptions are not
                // undone here.
                ChannelModules.Clear();
                foreach (Channel channel in Logger.Config.Channels)
                {
                    ChannelViewModel viewModel = null;

                    List<TimeInterval> validTimeIntervals = new List<TimeInterval>();
                    // Every channel's interval list starts with 0, ahead of the logger's intervals
                    // for that channel type.
                    validTimeIntervals.Add(0);

                    if (channel is DigitalChannel)
                    {
                        viewModel = new DigitalChannelViewModel(Context, Logger, (DigitalChannel)channel);
                        //hook up delegates for editing pump flow rates in FlowRateEditor dialog
                        (viewModel as DigitalChannelViewModel).EventLoggingAModel.ExtendedEventLoggingVM.EditPumpFlowRatesCommand = EditPumpFlowRatesCommand;
                        //hook up change detection for units
                        (viewModel as DigitalChannelViewModel).EventLoggingAModel.ExtendedEventLoggingVM.UnitsChanged += ExtendedEventLoggingVM_UnitsChanged;
                        (viewModel as DigitalChannelViewModel).EventLoggingAModel.ExtendedEventLoggingVM.CombineChanged += ExtendedEventLoggingVM_CombineChanged;
                        (viewModel as DigitalChannelViewModel).EventLoggingBModel.ExtendedEventLoggingVM.EditPumpFlowRatesCommand = EditPumpFlowRatesCommand;
                        (viewModel as DigitalChannelViewModel).EventLoggingBModel.ExtendedEventLoggingVM.UnitsChanged += ExtendedEventLoggingVM_UnitsChanged;
                        (viewModel as DigitalChannelViewModel).EventLoggingBModel.ExtendedEventLoggingVM.CombineChanged += ExtendedEventLoggingVM_CombineChanged;

                        viewModel.Init();
                        
                        // digital log intervals. calc if not populated
                        if (Logger.DigitalLogIntervals == null)
                        {
                            // Digital intervals are built on first use. Analogue intervals are
                            // read directly, without a null check.
                            Logger.BuildLogIntervals();
                        }

                        validTimeIntervals.AddRange(Logger.DigitalLogIntervals);
                    }
                    else if (channel is AnalogueChannel)
                    {
                        viewModel = new AnalogueChannelViewModel(Context, Logger, (AnalogueChannel)channel);

                        viewModel.Init();
                        validTimeIntervals.AddRange(Logger.AnalogueLogIntervals);

                    }
                    else
                    {
                        // A channel of any other type gets no view model and is left out of
                        // ChannelModules.
                        continue;
                    }

                    // wire up property changed 
                    viewModel.UpdateTimeIntervals(validTimeIntervals);
                    viewModel.HookEvents();

                    ChannelModules.Add(viewModel);

                    // When nothing was selected, selectedIndex is null and the result depends on
                    // how ChannelIndex.Equals treats null.
                    if (channel.Index.Equals(selectedIndex))
                    {
                        channelToReSelect = viewModel;
                    }
                }

                // With no previous selection or no match, the first view model is selected.
                // Indexing [0] requires that at least one channel was digital or analogue.
                if (channelToReSelect == null)
                {
                    SelectedChannel = ChannelModules[0];
                }
                else
                {
                    SelectedChannel = channelToReSelect;
                }

                OnPropertyChanged("SelectedChannel");
            }

            // ToArray iterates a snapshot of the list, so the loop does not run over the live
            // collection while each channel populates.
            foreach (ChannelViewModel channelVM in ChannelModules.ToArray())
            {
                channelVM.Populate();
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            foreach (ChannelViewModel channelVM in ChannelModules)
            {
                channelVM.Dispose();
            }
        }

        /// <summary>
        /// Stops at the first invalid channel. The base check runs only when every channel is
        /// valid.
        /// </summary>
        public override bool IsValid()
        {
            foreach (ChannelViewModel module in ChannelModules)
            {
                if (!module.IsValid())
                {
                    return false;
                }
            }

            return base.IsValid();
        }

        /// <summary>
        /// Base errors come first, followed by each channel's errors in list order.
        /// </summary>
        public override IEnumerable<ValidationErrorViewModel> GetValidationErrors()
        {
            List<ValidationErrorViewModel> errors = new List<ValidationErrorViewModel>();
            
            foreach (ChannelViewModel module in ChannelModules)
            {
                errors.AddRange(module.GetValidationErrors());
            }

            return base.GetValidationErrors().Concat(errors);
        }
        /// <summary>
        /// When a pump sub-channel with combined flows changes its units, copies those units to
        /// every other combined-flow pump sub-channel across all digital channels. Senders that are
        /// not pumps or not combined are ignored.
        /// </summary>
        void ExtendedEventLoggingVM_UnitsChanged(object sender, EventArgs e)
        {

            if (sender is ExtendedEventLoggingViewModel)
            {
                ExtendedEventLoggingViewModel vm = sender as ExtendedEventLoggingViewModel;
                if (!vm.CombinePumpFlows || !vm.IsPump)
                {
                    return;
                }

                // Each digital channel contributes both its A and its B extended view model. The
                // sender itself is excluded.
                var others = from model in ChannelModules.OfType<DigitalChannelViewModel>()
                             from ext in new[] { model.EventLoggingAModel.ExtendedEventLoggingVM, model.EventLoggingBModel.ExtendedEventLoggingVM }
                             let a = new { model, ext }
                             where a.ext.CombinePumpFlows && a.ext.IsPump && !(a.ext == vm)
                             select a.ext;

                foreach (var other in others)
                {
                    // The handler is detached around each assignment, so any UnitsChanged that the
                    // assignment raises does not re-enter this method for the other pumps.
                    other.UnitsChanged -= ExtendedEventLoggingVM_UnitsChanged;
                    other.UnitsView.SelectedUnits = vm.UnitsView.SelectedUnits;
                    other.UnitsChanged += ExtendedEventLoggingVM_UnitsChanged;
                }
            }
        }
        /// <summary>
        /// When a sub-channel's combine setting changes, the sender adopts the units of the first
        /// other combined-flow pump, so it joins the group with matching units. The sender's own
        /// IsPump and CombinePumpFlows are not checked here.
        /// </summary>
        void ExtendedEventLoggingVM_CombineChanged(object sender, EventArgs e)
        {

            if (sender is ExtendedEventLoggingViewModel)
            {
                ExtendedEventLoggingViewModel vm = sender as ExtendedEventLoggingViewModel;

                var others = from model in ChannelModules.OfType<DigitalChannelViewModel>()
                             from ext in new[] { model.EventLoggingAModel.ExtendedEventLoggingVM, model.EventLoggingBModel.ExtendedEventLoggingVM }
                             let a = new { model, ext }
                             where a.ext.CombinePumpFlows && a.ext.IsPump && !(a.ext == vm)
                             select a.ext;

                // If no other combined-flow pump exists, the sender keeps its current units.
                var first = others.FirstOrDefault();
                if (first != null)
                {
                    vm.UnitsView.SelectedUnits = first.UnitsView.SelectedUnits;
                }
            }
        }
        #endregion
    }
}
