/*
 * View model for one logger in a multi-logger programming list: it exposes the logger, a
 * ProcessViewModel built from the logger's Process, a programming state, a program command and
 * several status flags, each setter raising a property change. Populate, which the constructor
 * runs, disposes any existing ProcessViewModel before creating a new one and sets the display name
 * from the logger's configuration; the finalizer disposes whichever one is current.
 */
using Valmebex.MVVM;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class MultiProgramLoggerViewModel : Valmebex.MVVM.ViewModelBase
    {
        #region Properties
        public bool DisconnectedWhileProgramming
        {
            get { return m_DisconnectedWhileProgramming; }
            set
            {
                m_DisconnectedWhileProgramming = value;
                OnPropertyChanged("DisconnectedWhileProgramming");
            }
        }
        /// <summary>
        /// Gets the logger.
        /// </summary>
        public DeltaLogger Logger { get { return m_Logger; } set { m_Logger = value; OnPropertyChanged("Logger"); } }

        public ProcessViewModel ProcessModel
        {
            get { return m_ProcessModel; }
            // Private setter, so only Populate replaces the process view model and disposal of the
            // old one stays in one place.
            private set
            {
                m_ProcessModel = value;
                OnPropertyChanged("ProcessModel");
            }
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        public ProgramState State
        {
            get { return m_State; }
            set { m_State = value; OnPropertyChanged(() => this.State); }
        }

        /// <summary>
        /// Gets or sets the program command.
        /// </summary>
        public RelayCommand ProgramCommand
        {
            get { return m_ProgramCommand; }
            set
            {
                m_ProgramCommand = value;
                OnPropertyChanged("ProgramCommand");
            }
        }

        public bool DisconnectedWhileBusy
        {
            get { return m_DisconnectedWhileBusy; }
            set
            {
                m_DisconnectedWhileBusy = value;
                OnPropertyChanged("DisconnectedWhileBusy");
            }
        }

        public bool IsCompatible
        {
            get { return m_IsCompatible; }
            set
            {
                m_IsCompatible = value;
                OnPropertyChanged("IsCompatible");
            }
        }
        #endregion

        #region MultiProgramLoggerViewModel

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiProgramLoggerViewModel"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public MultiProgramLoggerViewModel(DeltaLogger logger)
        {
            // Logger must be set before Populate, which reads its Process and Config; a null
            // logger makes Populate throw.
            this.Logger = logger;

            Populate();
        }

        #endregion

        ~MultiProgramLoggerViewModel()
        {
            // Runs on the finalizer thread at an unpredictable time, disposing whichever
            // ProcessViewModel is current then.
            if (ProcessModel != null)
                ProcessModel.Dispose();
        }

        #region IConfigModule Members
        /// <summary>
        /// Populates this instance.
        /// </summary>
        public void Populate()
        {
            // Disposing first means repeated Populate calls do not leave earlier process view
            // models undisposed.
            if (ProcessModel != null)
                ProcessModel.Dispose();

            ProcessModel = new ProcessViewModel(Logger.Process);

            // Description and serial number joined by a space, e.g. "Logger A" and "42" give
            // "Logger A 42".
            this.DisplayName = Logger.Config.LoggerDescription + " " + Logger.Config.SerialNumber;
        }

        #endregion

        private DeltaLogger m_Logger;
        private bool m_DisconnectedWhileProgramming;
        private ProgramState m_State;
        private RelayCommand m_ProgramCommand;
        private bool m_DisconnectedWhileBusy;
        private bool m_IsCompatible;
        private ProcessViewModel m_ProcessModel;
    }

}
