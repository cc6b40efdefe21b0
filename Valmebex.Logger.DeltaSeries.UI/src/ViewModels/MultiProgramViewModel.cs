/*
 * Holds the state for programming several loggers at once: a collection of per-logger view models,
 * a chosen source logger, the auto-program and auto-zero flags, an enabled flag and a program-all
 * command. Every property stores its value and raises a change notification. HasCompatibleLoggers
 * is the only derived value, and it is recalculated from the Loggers collection whenever that
 * collection changes.
 */
using Valmebex.Logger.DeltaSeries.UI;
using System.Linq;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class MultiProgramViewModel : MVVM.ViewModelBase
    {
        private bool m_AutoProgram;
        private MVVM.ContextCollection<MultiProgramLoggerViewModel> m_Loggers;
        private MultiProgramLoggerViewModel m_Source;
        private MVVM.RelayCommand m_ProgramAllCommand;
        private bool m_Enabled;
        private bool m_HasCompatibleLoggers;
        private bool m_AutoZero;

        public bool HasCompatibleLoggers
        {
            get { return m_HasCompatibleLoggers; }
            set
            {
                m_HasCompatibleLoggers = value;
                OnPropertyChanged("HasCompatibleLoggers");
            }
        }
        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                OnPropertyChanged("Enabled");
            }
        }
        public MVVM.RelayCommand ProgramAllCommand
        {
            get { return m_ProgramAllCommand; }
            set
            {
                m_ProgramAllCommand = value;
                OnPropertyChanged("ProgramAllCommand");
            }
        }

        public MVVM.ContextCollection<MultiProgramLoggerViewModel> Loggers
        {
            get { return m_Loggers; }
            private set
            {
                m_Loggers = value;
                OnPropertyChanged("Loggers");
            }
        }

        public bool AutoProgram
        {
            get { return m_AutoProgram; }
            set
            {
                m_AutoProgram = value;
                OnPropertyChanged("AutoProgram");
            }
        }

        public bool AutoZero
        {
            get { return m_AutoZero; }
            set
            {
                m_AutoZero = value;
                // This uses the expression overload of OnPropertyChanged, so the property name is
                // taken from the lambda rather than from a string.
                OnPropertyChanged(() => AutoZero);
            }
        }

        public MultiProgramLoggerViewModel Source
        {
            get { return m_Source; }
            set
            {
                m_Source = value;
                OnPropertyChanged("Source");
            }
        }

        public MultiProgramViewModel(MVVM.Threading.IContext context)
        {
            Loggers = new MVVM.ContextCollection<MultiProgramLoggerViewModel>(context);
            // The setter is private and the collection is assigned here just before subscribing.
            // As a result, the handler is attached to the collection that Loggers returns.
            Loggers.CollectionChanged += m_Loggers_CollectionChanged;
        }

        void m_Loggers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // This is recalculated from scratch on every add, remove or reset, and it is true when
            // at least one logger has IsCompatible set. A change to IsCompatible on an item
            // already in the collection raises no CollectionChanged, so it does not update this
            // flag.
            HasCompatibleLoggers = Loggers.FirstOrDefault(p => p.IsCompatible) != null;
        }

        ~MultiProgramViewModel()
        {
        }
    }
}
