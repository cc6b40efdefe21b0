using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Microsoft.Win32;
using Valmebex.Communications.FTP;
using Valmebex.Logger.DeltaSeries.Additions;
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
        private const string PUMP_FLOW_RATES_FILTER = "Text files (*.txt)|*.txt|All files (*.*)|*.*";

        private bool m_IsSelected;
        private IDialogHost m_DialogHost;
        private IContext m_Context;

        public DeltaLoggerViewModel(DeltaLogger logger, IDialogHost dialogHost, IContext context)
        {
            Logger = logger;
            m_DialogHost = dialogHost;
            m_Context = context;
            LoggerInformationTray = new LoggerInformationTray(logger, context);
            ChannelsConfigTray = new ChannelsConfigTray(logger, context);
            ChannelsConfigTray.EditPumpFlowRatesCommand = new RelayCommand(p => dialogHost.Dialogs.Add(new DialogViewModel(CreatePumpFlowRatesViewModel(), Resources.String_DigiChanConfig_PumpRunningTime, DialogButtonFactory.GetOk())));
            RemoteDataTray = new RemoteDataTray(logger, context);
            ControlOutputTray = new ControlOutputTray(logger, context);
            ReadbackViewModel = new ReadbackViewModel(logger, RemoteDataTray, context);
            ReadbackViewModel.ReadbackCommand = new RelayCommand(p => ReadBack(ReadbackViewModel.GetReadBackOptions()), p => !logger.Process.IsProcessing);
            ReadbackViewModel.RequestRemoteSetupCommand = new RelayCommand(p => ReadbackViewModel.RequestRemoteSetup(), p => !logger.Process.IsProcessing);
            RemoteDataTray.TestFTPCommand = new RelayCommand(p => TestFTP(RemoteDataTray.FtpAddress, RemoteDataTray.FtpUsername, RemoteDataTray.FtpPassword), p => !RemoteDataTray.IsTestingFTP && RemoteDataTray["FtpAddress"] == null);
            FTPDetailsViewModel details = ReadbackViewModel.FtpDetails;
            details.TestFTPCommand = new RelayCommand(p => TestFTP(details.FtpAddress, details.FtpUsername, details.FtpPassword), p => !RemoteDataTray.IsTestingFTP && details["FtpAddress"] == null);
            InstallationTray = new InstallationTray(logger, this, dialogHost, context) { DisplayName = Resources.String_Installation };
            ConsoleTray = new ConsoleTray(logger, context) { DisplayName = Resources.String_TrayTitle_Console };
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

        /// <summary>Reads the logger's data as asked, on its process; the errors, if any, are shown.</summary>
        public void ReadBack(ReadbackOptions options)
        {
            Logger.Process.StartProcess(options, Resources.String_TrayTitle_ProgramReadback, Logger.Config.SiteName, null, (worker, state, output) =>
            {
                List<EventReport> reports = new List<EventReport>();
                if (!Logger.ReadBack(options, reports))
                    m_DialogHost.Dialogs.Add(new DialogViewModel(new LoggerErrorListViewModel(m_Context, Logger.Config.SiteName, DeltaControlPanelController.FilterErrors(reports)), Resources.String_LoggerErrors, DialogButtonFactory.GetOk()));
            });
        }

        /// <summary>
        /// Logs in to the FTP server at the address with the user name and password, off the
        /// panel's thread (the modem tray's IsTestingFTP meanwhile), and tells whether it could.
        /// </summary>
        private void TestFTP(string address, string username, string password)
        {
            RemoteDataTray.IsTestingFTP = true;
            ThreadPool.QueueUserWorkItem(s =>
            {
                string error = null;
                FtpClient client = new FtpClient(new FtpClientSettings(address, new NetworkCredential(username, password)));
                client.MessageLog += (settings, state, time, message) => { if (state == FtpClient.MessageState.ERROR) error = message; };
                bool connected = client.Connect(0);
                client.Close();
                RemoteDataTray.IsTestingFTP = false;
                m_DialogHost.Dialogs.Add(new DialogViewModel(connected ? string.Format(Resources.String_TestFTP_Succeeded, address) : string.Format(Resources.String_TestFTP_Failed, address, error), Resources.String_TestFTP, DialogButtonFactory.GetOk()));
            });
        }

        /// <summary>The pump flow rates dialog's content, filled from the configuration, importing and exporting the rates by a file the user picks.</summary>
        private EditPumpFlowRatesViewModel CreatePumpFlowRatesViewModel()
        {
            EditPumpFlowRatesViewModel rates = new EditPumpFlowRatesViewModel(Logger);
            rates.Populate();
            rates.ImportPumpFlowRatesCommand = new RelayCommand(p =>
            {
                OpenFileDialog dialog = new OpenFileDialog { Filter = PUMP_FLOW_RATES_FILTER };
                if (dialog.ShowDialog() == true)
                    rates.Import(dialog.FileName);
            });
            rates.ExportPumpFlowRatesCommand = new RelayCommand(p =>
            {
                SaveFileDialog dialog = new SaveFileDialog { Filter = PUMP_FLOW_RATES_FILTER, FileName = Logger.Config.SiteName + " pump flow rates.txt" };
                if (dialog.ShowDialog() == true)
                    rates.Export(dialog.FileName);
            });
            return rates;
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
