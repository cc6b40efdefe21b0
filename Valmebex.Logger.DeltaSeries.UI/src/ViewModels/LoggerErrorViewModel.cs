using System;
using Valmebex.MVVM;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// Wrapper class for an EventReport
    /// </summary>
    public class LoggerErrorViewModel : ViewModelSlim
    {
        /// <summary>
        /// Timestamp
        /// </summary>
        public DateTime TimeStamp
        {
            get { return m_TimeStamp; }
            set
            {
                this.m_TimeStamp = value;
                this.OnPropertyChanged("TimeStamp");
            }
        }

        /// <summary>
        /// Type of error
        /// </summary>
        public string ErrorTypeDescription
        {
            get { return this.m_ErrorTypeDescription; }
            set
            {
                this.m_ErrorTypeDescription = value;
                this.OnPropertyChanged("ErrorTypeDescription");
            }
        }

        /// <summary>
        /// Description of the Error
        /// </summary>
        public string ErrorText
        {
            get { return this.m_ErrorText; }
            set
            {
                this.m_ErrorText = value;
                this.OnPropertyChanged("ErrorText");
            }
        }

        private string m_ErrorText = string.Empty;
        private string m_ErrorTypeDescription = string.Empty;
        /// <summary>
        /// The constructor always overwrites this with the report's time, so DateTime.Now never
        /// shows.
        /// </summary>
        private DateTime m_TimeStamp = DateTime.Now;

        /// <summary>
        /// Inits a new instance of a LoggerErrorViewModel object
        /// 
        /// </summary>
        /// <param name="error"></param>
        public LoggerErrorViewModel(EventReport error)
        {
            // Values are copied once. Later changes to the EventReport are not reflected, and a
            // null report throws here.
            this.ErrorText = error.ReportText;
            this.ErrorTypeDescription = error.ErrorCategory;
            this.TimeStamp = error.TimeStamp;
        }
    }
}
