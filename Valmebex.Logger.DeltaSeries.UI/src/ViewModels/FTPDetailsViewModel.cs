/*
 * Edits a logger's FTP address, username and password, validating each value as it is set and
 * writing all three back on request. The constructor builds the apply command, stores the logger
 * and calls Populate, which loads the values from the logger's FTP configuration. Each setter
 * clears and re-records its own validation errors and marks the details as changed. Apply copies
 * the values into the configuration and, if one is given, the remote data tray, then clears the
 * changed mark so the command disables again.
 */
using System;
using System.Linq.Expressions;

using Valmebex.MVVM;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class FTPDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Edits the logger's FTP address, username and password and applies them to the
        /// configuration and data tray.
        /// </summary>
        const int MAX_PHONENUMBER_LENGTH = 30;
        const int MAX_USERNAME_LENGTH = 30;

        /// <summary>
        /// Set by each of the three setters and cleared only by Populate and Apply; the apply
        /// command's can-execute check reads it together with the error count.
        /// </summary>
        bool m_DetailsUpdated;

        bool m_IsPopulating;
        RelayCommand m_TestFTPCommand;
        RelayCommand m_ApplyToConfigCommand;
        DeltaLogger m_Logger;
        RemoteDataTray m_RemoteDataTray;

        public bool IsPopulating
        {
            get
            {
                return m_IsPopulating;
            }
            set
            {
                m_IsPopulating = value;
                OnPropertyChanged(() => IsPopulating);
            }
        }

        string m_FtpPassword = string.Empty;

        string m_FtpAddress = string.Empty;
        public string FtpAddress
        {
            get
            {
                return m_FtpAddress;
            }
            set
            {
                m_FtpAddress = value;
                // Null is stored as an empty string so the length check and prefix test always
                // have a value.
                if (m_FtpAddress == null)
                {
                    m_FtpAddress = string.Empty;
                }

                RemovePropertyErrors("FtpAddress");
                if (Validation.ValidateStringLength(this, "FtpAddress", m_FtpAddress, Resources.String_Modem_FTPUrl, 60, true))
                {
                    string URL = m_FtpAddress;
                    if (!URL.StartsWith("ftp://"))
                    {
                        URL = "ftp://" + URL;
                    }

                    Validation.ValidatetURL(this, "FtpAddress", Resources.String_Modem_FTPUrl, URL, true);
                }

                m_DetailsUpdated = true;
                OnPropertyChanged("FtpAddress");
            }
        }

        string m_FtpUsername = string.Empty;
        public string FtpUsername
        {
            get
            {
                return m_FtpUsername;
            }
            set
            {
                m_FtpUsername = value;

                RemovePropertyErrors("FtpUsername");
                // Username and password lengths are checked only when the logger reports a modem.
                if (Logger.Config.LoggerInformation.HasModem.Value.Value)
                {
                    // Unlike FtpAddress, a null username is stored as given rather than replaced
                    // with an empty string.
                    Validation.ValidateStringLength(this, "FtpUsername", m_FtpUsername, Resources.String_Modem_FTPUsername, MAX_USERNAME_LENGTH, true);
                }

                m_DetailsUpdated = true;
                OnPropertyChanged("FtpUsername");
            }
        }

        public string FtpPassword
        {
            get
            {
                return m_FtpPassword;
            }
            set
            {
                // The same name is used to clear and to record errors, so stale errors from the
                // previous value are removed before the new value is checked.
                string propertyName = GetPropertyNameFromExpression(() => FtpPassword);

                m_FtpPassword = value;

                RemovePropertyErrors(propertyName);
                if (Logger.Config.LoggerInformation.HasModem.Value.Value)
                {
                    // Passwords are limited to 20 characters.
                    Validation.ValidateStringLength(this, propertyName, m_FtpPassword, Resources.String_Modem_FTPPassword, 20, true);
                }

                m_DetailsUpdated = true;
                OnPropertyChanged(() => FtpPassword);
            }
        }

        public RelayCommand TestFTPCommand
        {
            get
            {
                return m_TestFTPCommand;
            }
            set
            {
                m_TestFTPCommand = value;
                OnPropertyChanged(() => TestFTPCommand);
            }
        }

        public RelayCommand ApplyToConfigCommand
        {
            get
            {
                return m_ApplyToConfigCommand;
            }
            private set
            {
                m_ApplyToConfigCommand = value;
                OnPropertyChanged(() => ApplyToConfigCommand);
            }
        }

        public DeltaLogger Logger
        {
            get
            {
                return m_Logger;
            }
            set
            {
                m_Logger = value;
                OnPropertyChanged(() => Logger);
            }
        }

        public RemoteDataTray RemoteDataTray
        {
            get { return m_RemoteDataTray; }
            private set
            {
                m_RemoteDataTray = value;
                OnPropertyChanged(() => RemoteDataTray);
            }
        }



        public FTPDetailsViewModel(DeltaLogger logger, RemoteDataTray dataTray)
        {
            // The data tray may be null; Apply then updates only the logger configuration.
            this.RemoteDataTray = dataTray;

            // Apply is enabled only when there are no validation errors and something has changed
            // since the last populate or apply.
            ApplyToConfigCommand = new RelayCommand((p) => { Apply(); }, (p) => { return Errors.Count == 0 && m_DetailsUpdated; });

            // Logger must be assigned before Populate, because Populate reads its configuration
            // and the username and password setters read Logger.Config to check for a modem.
            Logger = logger;
            Populate();
        }

        void Apply()
        {
            // Apply is reached only through ApplyToConfigCommand, whose check requires no
            // validation errors, so the values are written here without being checked again.
            Logger.Config.FTPConfiguration.Username.Value = m_FtpUsername;
            Logger.Config.FTPConfiguration.Password.Value = m_FtpPassword;
            Logger.Config.FTPConfiguration.FTPServerUrl.Value = m_FtpAddress;

            if (RemoteDataTray != null)
            {
                // The properties return the same fields just written to the configuration, so the
                // tray and the configuration end up holding identical values.
                RemoteDataTray.FtpAddress = FtpAddress;
                RemoteDataTray.FtpUsername = FtpUsername;
                RemoteDataTray.FtpPassword = FtpPassword;
            }

            m_DetailsUpdated = false;
        }

        /// <summary>
        /// Called when the controller wants the view to update itself
        /// </summary>
        public void Populate()
        {
            // Setting the properties below marks the details as changed, so the flag is cleared
            // again after loading.
            IsPopulating = true;

            FtpAddress = Logger.Config.FTPConfiguration.FTPServerUrl.Value;
            FtpUsername = Logger.Config.FTPConfiguration.Username.Value;
            FtpPassword = Logger.Config.FTPConfiguration.Password.Value;

            m_DetailsUpdated = false;

            IsPopulating = false;
        }

        public Uri GetFTPUri()
        {
            // The stored address may lack a scheme, since only validation adds one; ToFtpUri
            // supplies it. An address that does not form a valid URI makes the Uri constructor
            // throw UriFormatException.
            return ToFtpUri(FtpAddress);
        }

        /// <summary>
        /// Builds an ftp URI from an address, adding the ftp scheme when it is not already present.
        /// </summary>
        internal static Uri ToFtpUri(string address)
        {
            string URL = address;
            if (!URL.StartsWith("ftp://"))
            {
                URL = "ftp://" + URL;
            }

            return new Uri(URL);
        }  
        
    }
}
