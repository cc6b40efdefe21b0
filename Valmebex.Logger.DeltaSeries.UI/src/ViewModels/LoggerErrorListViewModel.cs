/*
 * Builds a bindable list of LoggerErrorViewModel wrappers for one logger's EventReport errors,
 * held in a ContextCollection created from the given IContext, together with the logger's name.
 * The collection is created and filled once in the constructor, in the order the errors are
 * enumerated. Later changes to the source sequence do not reach this list.
 */
using System.Collections.Generic;
using Valmebex.MVVM;
using Valmebex.MVVM.Threading;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class LoggerErrorListViewModel : ViewModelBase
    {
        /// <summary>
        /// Errors
        /// </summary>
        public ContextCollection<LoggerErrorViewModel> Errors
        {
            get { return this.m_Errors; }
            set
            {
                this.m_Errors = value;
                this.OnPropertyChanged("Errors");
            }
        }

        /// <summary>
        /// Logger Name
        /// </summary>
        public string LoggerName
        {
            get { return m_LoggerName; }
            set 
            {
                m_LoggerName = value;
                this.OnPropertyChanged("LoggerName");
            }
        }

        private ContextCollection<LoggerErrorViewModel> m_Errors;
        private string m_LoggerName = string.Empty;

        /// <summary>
        /// Inits a new instance of the LoggerErrorListViewModel class.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="loggerName"></param>
        /// <param name="errors"></param>
        public LoggerErrorListViewModel(IContext context, string loggerName, IEnumerable<EventReport> errors)
        {
            // Created before the loop because Add is called on it, and assigned through the Errors
            // setter, which raises its notification.
            this.Errors = new ContextCollection<LoggerErrorViewModel>(context);
            this.LoggerName = loggerName;

            // The errors sequence is enumerated once, and each report gets its own wrapper; an
            // empty sequence leaves Errors empty.
            foreach (var error in errors)
            {
                this.Errors.Add(new LoggerErrorViewModel(error));
            }
        }
    }
}
