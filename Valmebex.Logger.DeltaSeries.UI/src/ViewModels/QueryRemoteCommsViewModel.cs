using Valmebex.MVVM;
using DalleRex.CommonData;
using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.UI.ViewModels;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// Holds the communication method chosen for a logger and the upload details, which are only
    /// checked when the method is internet.
    /// </summary>
    public class QueryRemoteCommsViewModel : Valmebex.MVVM.ViewModelBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryRemoteCommsViewModel"/> class.
        /// </summary>
        /// <param name="ftpDetails">The FTP details.</param>
        public QueryRemoteCommsViewModel(FTPDetailsViewModel ftpDetails)
        {
            this.FtpDetails = ftpDetails;
        }
        #endregion Constructor

        /// <summary>
        /// Gets or sets the comms mode.
        /// </summary>
        /// <value>The comms mode.</value>
        public CommunicationMethod CommsMode
        {
            get { return m_CommsMode; }
            set { m_CommsMode = value; OnPropertyChanged(() => this.CommsMode); }
        }
        /// <summary>
        /// Defaults to telephone, so the upload details do not count toward validity until the mode
        /// is changed.
        /// </summary>
        private CommunicationMethod m_CommsMode = CommunicationMethod.Telephone;

        /// <summary>
        /// Gets or sets the FTP details.
        /// </summary>
        /// <value>The FTP details.</value>
        public FTPDetailsViewModel FtpDetails
        {
            get { return m_FtpDetails; }
            set { m_FtpDetails = value; OnPropertyChanged(() => this.FtpDetails); }
        }
        FTPDetailsViewModel m_FtpDetails;


        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValid()
        {
            // When the mode is internet, this needs FtpDetails to be set, because it reads that
            // object's errors.
            return !(CommsMode == CommunicationMethod.Internet) || m_FtpDetails.Errors.Count == 0;
        }
    }
}
