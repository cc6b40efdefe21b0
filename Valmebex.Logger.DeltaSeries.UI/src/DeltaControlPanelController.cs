using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DalleRex.PlugIn;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.Logger.DeltaSeries.UI.ViewModels;
using Valmebex.MVVM;
using Valmebex.MVVM.Threading;

namespace Valmebex.Logger.DeltaSeries.UI
{
    /// <summary>
    /// Drives the control panel: keeps a view model for each logger on the cable (and each one the
    /// user opens), selects one, shows dialogs, and carries out the panel's commands (readback,
    /// program, multi-program, create site, the tests, the command overview) on the selected logger.
    /// </summary>
    public class DeltaControlPanelController
    {
        private IPlugBI m_Plugin;
        private DeltaManager m_Manager;
        private IContext m_Context;
        private bool m_DisplayCustomWINSName;

        public DeltaControlPanelController(IPlugBI plugin, DeltaManager manager, IContext context)
        {
            m_Plugin = plugin;
            m_Manager = manager;
            m_Context = context;
            SiteIDMask = string.Empty;
            ControlPanelViewModel = new DeltaControlPanelViewModel(context);
            DeltaControlPanelViewModel panel = ControlPanelViewModel;
            Predicate<object> hasLogger = p => panel.CurrentLogger != null;
            Predicate<object> idle = p => panel.CurrentLogger != null && !panel.CurrentLogger.Logger.Process.IsProcessing;
            panel.QuickReadBackCommand = new RelayCommand(p => panel.CurrentLogger.ReadBack(new ReadbackOptions(ReadbackOptions.ReadbackType.LastModemCall, CurrentLogger.Config.HostBlock.LastRead.Value, DateTime.Now)), idle);
            panel.ReadBackCommand = new RelayCommand(p => panel.CurrentLogger.ReadbackViewModel.ReadbackCommand.Execute(p), idle);
            panel.CancelCommand = new RelayCommand(p => CurrentLogger.Process.IsCancelled = true, p => panel.CurrentLogger != null && CurrentLogger.Process.IsProcessing);
            panel.CreateSiteCommand = new RelayCommand(p => ThreadPool.QueueUserWorkItem(s => OpenCreateSiteDialog()));
            panel.ShowCommandOverviewCommand = new RelayCommand(p => ShowDialog(Resources.String_CommandOverview, new CommandOverviewViewModel(CurrentLogger.Config, m_Context)), hasLogger);
            panel.MultiProgramProgramCommand = new RelayCommand(p => ShowMultiProgram(), hasLogger);
            panel.SaveConfigurationCommand = new RelayCommand(p => { if (Validate()) CurrentLogger.RequestSaveConfig(); }, hasLogger);
            panel.ShowSignalTestViewCommand = new RelayCommand(p => ShowDialog(Resources.String_SignalStrength, panel.CurrentLogger.InstallationTray.SignalTestViewModel), hasLogger);
            panel.ShowNetworkTestViewCommand = new RelayCommand(p => ShowDialog(Resources.String_NetworkTest, panel.CurrentLogger.NetworkTest), hasLogger);
            panel.ShowInstallationViewCommand = new RelayCommand(p => ShowDialog(Resources.String_Installation, panel.CurrentLogger.InstallationTray), hasLogger);
            panel.ProgramAllCommmand = new RelayCommand(p => Program(new ProgramArgs(true, false, true)), idle);
            panel.ProgramChangesCommand = new RelayCommand(p => Program(new ProgramArgs(false, false, false)), idle);

            m_Manager.LocalLoggerDetected += Manager_LocalLoggerDetected;
            m_Manager.LocalLoggerDisconnected += Manager_LocalLoggerDisconnected;
            m_Manager.LoggerErrorsOccurred += Manager_LoggerErrorsOccurred;
            foreach (DeltaLogger logger in m_Manager.AttachedLoggers)
                FindOrAddViewModel(logger);
        }

        public DeltaControlPanelViewModel ControlPanelViewModel { get; private set; }

        /// <summary>The mask site IDs must match (empty for none), given to each logger's information tray.</summary>
        public string SiteIDMask { get; set; }

        public bool IsSiteIDMaskEnabled { get; set; }

        /// <summary>Whether the channels show the custom names that go with their WINS export.</summary>
        public bool DisplayCustomWINSName
        {
            get { return m_DisplayCustomWINSName; }
            set
            {
                m_DisplayCustomWINSName = value;
                foreach (DeltaLoggerViewModel vm in ControlPanelViewModel.Loggers)
                    foreach (ChannelViewModel channel in vm.ChannelsConfigTray.ChannelModules)
                        channel.DisplayCustomName = value;
            }
        }

        private DeltaLogger CurrentLogger
        {
            get { return ControlPanelViewModel.CurrentLogger.Logger; }
        }

        /// <summary>Shows a logger (adding it to the panel's list when new) with its configuration.</summary>
        public void SelectLogger(DeltaLogger logger)
        {
            DeltaLoggerViewModel vm = FindOrAddViewModel(logger);
            vm.LoggerInformationTray.SiteIDMask = IsSiteIDMaskEnabled ? SiteIDMask : string.Empty;
            m_Context.Invoke(() =>
            {
                vm.Populate();
                foreach (ChannelViewModel channel in vm.ChannelsConfigTray.ChannelModules)
                    channel.DisplayCustomName = m_DisplayCustomWINSName;
                ControlPanelViewModel.CurrentLogger = vm;
            });
        }

        public void ShowDialog(DialogViewModel dialog)
        {
            ControlPanelViewModel.DisplayDialog(dialog);
        }

        /// <summary>Shows content under a header with an OK button; gives the dialog shown.</summary>
        public DialogViewModel ShowDialog(object header, object content)
        {
            DialogViewModel dialog = new DialogViewModel(content, header, DialogButtonFactory.GetOk());
            ShowDialog(dialog);
            return dialog;
        }

        /// <summary>
        /// Asks for a new site (name, serial number, model, phone number) and, unless the site
        /// clashes with one in the database or the user cancels, makes a logger for it, saves it to
        /// the database and selects it. Blocks until answered: not for the panel's own thread.
        /// </summary>
        public void OpenCreateSiteDialog()
        {
            CreateSiteViewModel site = new CreateSiteViewModel(m_Context, m_Manager);
            DialogViewModel dialog = new DialogViewModel(site, Resources.String_CreateSite, DialogButtonFactory.GetOkCancel());
            ShowDialog(dialog);
            if (!DialogResult.Ok.Equals(dialog.Wait()) || !site.IsValid)
                return;
            NewLoggerArguments args = site.GetSiteArgs();
            DeltaSaveResponseArgs conflict = m_Manager.CheckConflicts(args);
            if (conflict.Status != DeltaSaveResponse.None)
            {
                ShowDialog(Resources.String_CreateSite, string.Format(Resources.String_SiteExists, conflict.ConflictingSiteName));
                return;
            }
            DeltaLogger logger = m_Manager.CreateNewLogger(args);
            m_Manager.AddLoggerToCache(logger);
            logger.RequestSaveConfig();
            SelectLogger(logger);
        }

        /// <summary>Shows the errors a logger reported.</summary>
        public void LoggerErrorsOccured(DeltaLogger logger, List<EventReport> errors)
        {
            ShowDialog(Resources.String_LoggerErrors, new LoggerErrorListViewModel(m_Context, logger.Config.SiteName, FilterErrors(errors)));
        }

        /// <summary>Stops listening to the manager and the loggers' live values.</summary>
        public void Stop()
        {
            m_Manager.LocalLoggerDetected -= Manager_LocalLoggerDetected;
            m_Manager.LocalLoggerDisconnected -= Manager_LocalLoggerDisconnected;
            m_Manager.LoggerErrorsOccurred -= Manager_LoggerErrorsOccurred;
            foreach (DeltaLoggerViewModel vm in ControlPanelViewModel.Loggers)
                vm.Logger.RequestImmediateValuesStop();
        }

        /// <summary>The reports worth showing the user: errors and warnings, each text once.</summary>
        public static List<EventReport> FilterErrors(List<EventReport> reports)
        {
            return reports.Where(r => r.ReportType != EventReportType.Information).GroupBy(r => r.ReportText).Select(g => g.First()).ToList();
        }

        private DeltaLoggerViewModel FindOrAddViewModel(DeltaLogger logger)
        {
            DeltaLoggerViewModel vm = ControlPanelViewModel.Loggers.FirstOrDefault(l => l.Logger == logger);
            if (vm == null)
            {
                m_Context.Invoke(() => vm = new DeltaLoggerViewModel(logger, ControlPanelViewModel, m_Context));
                ControlPanelViewModel.Loggers.Add(vm);
            }
            return vm;
        }

        /// <summary>True when every tray of the selected logger is valid; otherwise shows what is wrong.</summary>
        private bool Validate()
        {
            DeltaLoggerViewModel vm = ControlPanelViewModel.CurrentLogger;
            if (vm.IsValid())
                return true;
            ShowDialog(Resources.String_ValidationErrors, new ValidationErrorListViewModel { Errors = vm.GetValidationErrors().ToList() });
            return false;
        }

        private void Program(ProgramArgs args)
        {
            if (Validate())
                CurrentLogger.Program(args);
        }

        /// <summary>Shows multi-programming with the selected logger as the source; it stops when the dialog closes.</summary>
        private void ShowMultiProgram()
        {
            MultiProgramController multi = new MultiProgramController(m_Manager, m_Context);
            multi.SetSource(CurrentLogger);
            multi.Enabled = true;
            DialogViewModel dialog = new DialogViewModel(multi.ViewModel, Resources.String_MultiProgram, DialogButtonFactory.GetOk());
            dialog.RequestingClose += (s, e) => multi.Close();
            ShowDialog(dialog);
        }

        private void Manager_LocalLoggerDetected(object sender, LoggerConnectedEventArgs e)
        {
            FindOrAddViewModel(e.ChangedLogger);
            if (ControlPanelViewModel.CurrentLogger == null)
                SelectLogger(e.ChangedLogger);
        }

        private void Manager_LocalLoggerDisconnected(object sender, ConnectionChangedEventArgs e)
        {
            DeltaLoggerViewModel vm = ControlPanelViewModel.Loggers.FirstOrDefault(l => l.Logger == e.ChangedLogger);
            if (vm != null)
                m_Context.Invoke(() => vm.ReadbackViewModel.UpdateStatus());
        }

        private void Manager_LoggerErrorsOccurred(object sender, ErrorEventArgs e)
        {
            LoggerErrorsOccured(e.Logger, e.Errors);
        }
    }
}
