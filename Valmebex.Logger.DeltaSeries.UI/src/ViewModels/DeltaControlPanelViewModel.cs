/*
 * Tracks the connected logger view models and the open dialogs of a control panel, both held in
 * ContextCollections built on the given context. Their CollectionChanged handlers keep the
 * counters and flags bound by the view in step: HasDialogs follows the dialog count, and a rise in
 * the logger count pulses HasNewLogger and raises NewLoggerConnected. Each dialog is subscribed to
 * while it is in the list, so its RequestingClose removes it again. Setting CurrentLogger moves
 * the IsSelected flag from the previous logger to the new one, and the command properties only
 * hold what is assigned and notify on change.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

using Valmebex.MVVM;
using Valmebex.MVVM.Threading;

using IContext = Valmebex.MVVM.Threading.IContext;
using System.Windows;
using System.Windows.Threading;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class DeltaControlPanelViewModel : ViewModelBase, IConfigModule, IDataErrorInfo, IDisposable, IDialogHost
    {
        #region Event Handlers
        /// <summary>
        /// Raised after the logger count grows; the explicit add/remove keeps the delegate in a
        /// field that the collection handler can test for null and invoke directly.
        /// </summary>
        private EventHandler                            m_NewLoggerConnected;
        public event EventHandler NewLoggerConnected
        {
            add { m_NewLoggerConnected += value; }
            remove { m_NewLoggerConnected -= value; }
        }
        #endregion

        #region Fields
        /// <summary>
        /// The same context that both collections are created on.
        /// </summary>
        private IContext                                m_Context;
        private ContextCollection<DeltaLoggerViewModel>      m_ConnectedLoggers;
        private DeltaLoggerViewModel                         m_CurrentLogger;
        /// <summary>
        /// Kept equal to CurrentLogger != null by the CurrentLogger setter.
        /// </summary>
        private bool                                    m_HasSelectedLogger = false;
        private ContextCollection<DialogViewModel>      m_Dialogs;
        private bool                                    m_HasDialogs;
        private RelayCommand                            m_QuickReadBackCommand;
        private RelayCommand                            m_ReadBackCommand;
        private RelayCommand                            m_CancelCommand;
        /// <summary>
        /// Last seen logger count; the collection handler compares the new count with it to tell an
        /// addition from a removal.
        /// </summary>
        private int                                     m_NumberOfConnectedLoggers;
        private RelayCommand                            m_CreateSiteCommand;
        private RelayCommand                            m_ShowCommandOverviewCommand;
        private RelayCommand                            m_MultiProgramCommand;
        private RelayCommand                            m_SaveConfigurationCommand;
        private bool                                    m_HasNewLogger;
        private RelayCommand                            m_ShowSignalTestViewCommand;
        private RelayCommand                            m_ShowNetworkTestViewCommand;
        private RelayCommand                            m_ShowInstallationViewCommand;

        private RelayCommand                            m_ProgramCommmand;
        private RelayCommand                            m_ProgramChangesCommand;
        #endregion

        #region Properties
        /// <summary>
        /// True only for an instant: the collection handler sets it true and straight back to
        /// false, so bindings get a rising and a falling notification for each new logger, while a
        /// later read always gives false.
        /// </summary>
        public bool HasNewLogger
        {
            get { return m_HasNewLogger; }
            private set
            {
                m_HasNewLogger = value;
                OnPropertyChanged(() => HasNewLogger);
            }
        }
        public RelayCommand ShowSignalTestViewCommand
        {
            get { return m_ShowSignalTestViewCommand; }
            set { m_ShowSignalTestViewCommand = value; OnPropertyChanged(() => ShowSignalTestViewCommand); }
        }

        public RelayCommand ShowNetworkTestViewCommand
        {
            get { return m_ShowNetworkTestViewCommand; }
            set { m_ShowNetworkTestViewCommand = value; OnPropertyChanged(() => ShowNetworkTestViewCommand); }
        }
        public RelayCommand ShowInstallationViewCommand
        {
            get { return m_ShowInstallationViewCommand; }
            set { m_ShowInstallationViewCommand = value; OnPropertyChanged(() => ShowInstallationViewCommand); }
        }
        public RelayCommand SaveConfigurationCommand
        {
            get { return m_SaveConfigurationCommand; }
            set { m_SaveConfigurationCommand = value; OnPropertyChanged("SaveConfigurationCommand"); }
        }

        public RelayCommand MultiProgramProgramCommand
        {
            get { return m_MultiProgramCommand; }
            set { m_MultiProgramCommand = value; OnPropertyChanged("MultiProgramProgramCommand"); }
        }

        public RelayCommand ShowCommandOverviewCommand
        {
            get { return m_ShowCommandOverviewCommand; }
            set { m_ShowCommandOverviewCommand = value; OnPropertyChanged("ShowCommandOverviewCommand"); }
        }

        public RelayCommand ProgramAllCommmand
        {
            get { return m_ProgramCommmand; }
            set { m_ProgramCommmand = value; OnPropertyChanged(() => ProgramAllCommmand); }
        }

        public RelayCommand ProgramChangesCommand
        {
            get { return m_ProgramChangesCommand; }
            set { m_ProgramChangesCommand = value; OnPropertyChanged(() => ProgramChangesCommand); }
        }

        public RelayCommand CreateSiteCommand
        {
            get { return m_CreateSiteCommand; }
            set { m_CreateSiteCommand = value; OnPropertyChanged("CreateSiteCommand"); }
        }

        /// <summary>
        /// The public setter also moves the baseline that the collection handler compares with:
        /// setting 5 while three loggers are listed means the next addition (a count of 4) raises
        /// no new-logger signal.
        /// </summary>
        public int NumberOfConnectedLoggers
        {
            get { return m_NumberOfConnectedLoggers; }
            set { m_NumberOfConnectedLoggers = value; OnPropertyChanged("NumberOfConnectedLoggers"); }
        }

        public RelayCommand CancelCommand
        {
            get { return m_CancelCommand; }
            set { m_CancelCommand = value; OnPropertyChanged("CancelCommand"); }
        }

        public RelayCommand ReadBackCommand
        {
            get { return m_ReadBackCommand; }
            set { m_ReadBackCommand = value; OnPropertyChanged("ReadBackCommand"); }
        }
        public RelayCommand QuickReadBackCommand
        {
            get { return m_QuickReadBackCommand; }
            set { m_QuickReadBackCommand = value; OnPropertyChanged("QuickReadBackCommand"); }
        }

        public bool HasDialogs
        {
            get { return m_HasDialogs; }
            private set { m_HasDialogs = value; OnPropertyChanged("HasDialogs"); }
        }

        /// <summary>
        /// Exposed as IList, so callers may add or remove dialogs directly; that goes through the
        /// same CollectionChanged handler as DisplayDialog and RemoveDialog.
        /// </summary>
        public IList<DialogViewModel> Dialogs { get { return m_Dialogs; } }

        public bool HasSelectedLogger
        {
            get { return m_HasSelectedLogger; }
            private set
            {
                m_HasSelectedLogger = value;
                OnPropertyChanged("HasSelectedLogger");
            }
        }
        public DeltaLoggerViewModel CurrentLogger
        {
            get { return m_CurrentLogger; }
            // Marks the new logger selected before clearing the old one, then derives
            // HasSelectedLogger from whether a logger is set; assigning null just deselects the
            // current logger and sets HasSelectedLogger false.
            set
            {
                if (value != null)
                    value.IsSelected = true;
                if (m_CurrentLogger != null)
                    m_CurrentLogger.IsSelected = false;
                m_CurrentLogger = value;
                HasSelectedLogger = m_CurrentLogger != null;
                OnPropertyChanged("CurrentLogger");
            }
        }
        public ContextCollection<DeltaLoggerViewModel> Loggers
        {
            get { return m_ConnectedLoggers; }
            set
            {
                m_ConnectedLoggers = value;
                OnPropertyChanged("Loggers");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Subscribes to both collections before anything can be added, so the first dialog or
        /// logger already updates the flags and counts.
        /// </summary>
        public DeltaControlPanelViewModel(IContext context)
        {
            m_Dialogs = new ContextCollection<DialogViewModel>(context);
            m_Dialogs.CollectionChanged += m_Dialogs_CollectionChanged;

            m_Context = context;
            m_ConnectedLoggers = new ContextCollection<DeltaLoggerViewModel>(context);
            m_ConnectedLoggers.CollectionChanged += ConnectedLoggers_CollectionChanged;

        }


        #endregion
        #region Public Methods
        /// <summary>
        /// Adding runs m_Dialogs_CollectionChanged, which hooks the dialog's RequestingClose and
        /// sets HasDialogs.
        /// </summary>
        public void DisplayDialog(DialogViewModel dialog)
        {
            m_Dialogs.Add(dialog);
        }

        /// <summary>
        /// Removal runs the same handler, which unhooks RequestingClose and recomputes HasDialogs.
        /// </summary>
        public void RemoveDialog(DialogViewModel dialog)
        {
            m_Dialogs.Remove(dialog);
        }

        public void HookEvents()
        {
           
        }

        public void UnhookEvents()
        {
            
        }

        public void Populate()
        {
           
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Hooks added dialogs and unhooks removed ones, so a dialog that has left the list can no
        /// longer remove itself through this panel; HasDialogs is then recomputed from the count,
        /// e.g. removing the only dialog gives 0 and false.
        /// </summary>
        private void m_Dialogs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var d in e.NewItems)
                {
                    ((ViewModelBase)(d as DialogViewModel)).RequestingClose += OnDialogRequestClose;
                }
            }

            if (e.OldItems != null)
            {
                foreach (var d in e.OldItems)
                {
                    ((ViewModelBase)(d as DialogViewModel)).RequestingClose -= OnDialogRequestClose;
                }
            }

            HasDialogs = Dialogs.Count > 0;
        }

        /// <summary>
        /// Compares the new count with the stored one: going from 2 to 3 is an addition, so
        /// HasNewLogger pulses and NewLoggerConnected fires; going from 3 to 2 only updates
        /// NumberOfConnectedLoggers.
        /// </summary>
        private void ConnectedLoggers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var oldCount = NumberOfConnectedLoggers;
            NumberOfConnectedLoggers = m_ConnectedLoggers.Count; 
            if (m_ConnectedLoggers.Count > oldCount)
            {
                HasNewLogger = true;
                HasNewLogger = false;
                if (m_NewLoggerConnected != null)
                    m_NewLoggerConnected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The sender is the dialog that raised RequestingClose; removing it runs the collection
        /// handler, which detaches this handler from it.
        /// </summary>
        private void OnDialogRequestClose(object sender, EventArgs e)
        {
            Dialogs.Remove((DialogViewModel)sender);
        }
        #endregion

    }
}
