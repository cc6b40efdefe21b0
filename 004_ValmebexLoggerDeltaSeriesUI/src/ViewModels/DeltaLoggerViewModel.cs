using System.Collections.Generic;
using System.Linq;
using Valmebex.MVVM;
using Valmebex.MVVM.Threading;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// One logger in the control panel: its trays (information, channels, modem, control outputs,
    /// readback, installation, console) and its GSM network test. The trays are populated from the
    /// logger's configuration and validated together before it is programmed.
    /// </summary>
    public class DeltaLoggerViewModel : ViewModelBase
    {
        private bool m_IsSelected;

        public DeltaLoggerViewModel(DeltaLogger logger, IDialogHost dialogHost, IContext context)
        {
            Logger = logger;
            LoggerInformationTray = new LoggerInformationTray(logger, context);
            ChannelsConfigTray = new ChannelsConfigTray(logger, context);
            ChannelsConfigTray.EditPumpFlowRatesCommand = new RelayCommand(p => dialogHost.Dialogs.Add(new DialogViewModel(new EditPumpFlowRatesViewModel(logger), Resources.String_DigiChanConfig_PumpRunningTime, DialogButtonFactory.GetOk())));
            RemoteDataTray = new RemoteDataTray(logger, context);
            ControlOutputTray = new ControlOutputTray(logger, context);
            ReadbackViewModel = new ReadbackViewModel(logger, RemoteDataTray, context);
            InstallationTray = new InstallationTray(logger, this, dialogHost, context);
            ConsoleTray = new ConsoleTray(logger, context);
            NetworkTest = new GSMNetworkTestViewModel(logger, context, dialogHost);
            DisplayName = logger.ToString();
        }

        public DeltaLogger Logger { get; private set; }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set { m_IsSelected = value; OnPropertyChanged("IsSelected"); }
        }

        public LoggerInformationTray LoggerInformationTray { get; private set; }
        public ChannelsConfigTray ChannelsConfigTray { get; private set; }
        public RemoteDataTray RemoteDataTray { get; private set; }
        public ControlOutputTray ControlOutputTray { get; private set; }
        public ReadbackViewModel ReadbackViewModel { get; private set; }
        public InstallationTray InstallationTray { get; private set; }
        public ConsoleTray ConsoleTray { get; private set; }
        public GSMNetworkTestViewModel NetworkTest { get; private set; }

        /// <summary>The trays whose settings are programmed, in screen order.</summary>
        public IEnumerable<TrayModuleViewModelBase> Trays
        {
            get { return new TrayModuleViewModelBase[] { LoggerInformationTray, ChannelsConfigTray, RemoteDataTray, ControlOutputTray, ReadbackViewModel, InstallationTray, ConsoleTray }; }
        }

        /// <summary>Fills every tray from the logger's configuration and listens to it.</summary>
        public void Populate()
        {
            foreach (TrayModuleViewModelBase tray in Trays)
            {
                tray.UnhookEvents();
                tray.Populate();
                tray.HookEvents();
            }
            DisplayName = Logger.ToString();
        }

        public bool IsValid()
        {
            return Trays.All(t => t.IsValid());
        }

        public IEnumerable<ValidationErrorViewModel> GetValidationErrors()
        {
            return Trays.SelectMany(t => t.GetValidationErrors()).ToList();
        }

        protected override void OnDispose()
        {
            foreach (TrayModuleViewModelBase tray in Trays)
                tray.Dispose();
            base.OnDispose();
        }
    }
}
