/*
 * Backs a form that creates a new logger site, holding the site name, serial number, phone number
 * and chosen logger type. Each setter first clears its own entry in the base Errors collection,
 * then revalidates through the Validation helpers, then raises IsValid and its own change
 * notification. IsValid combines those errors with the required-field checks. Choosing a logger
 * type reruns phone validation, because the phone number only matters when the type has a modem.
 * GetSiteArgs packages the current values for site creation.
 */
using System;
using System.Collections.Generic;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class CreateSiteViewModel : MVVM.ViewModelBase
    {
        private const int MAX_NAME_LENGTH = 30;
        private const int MAX_PHONENUMBER_LENGTH = 30;
        
		private DeltaManager m_Manager;

        private string m_SiteName = string.Empty;
        private string m_PhoneNumber = string.Empty;
        private string m_SerialNumber = string.Empty;
        private MVVM.ContextCollection<LoggerType> m_AvaliableLoggerTypes;
        private LoggerType m_SelectedLoggerType;

        /// <summary>
        /// A phone number is required only when the selected type has a modem. The site name and
        /// serial number must be non-empty, and no validation error may be recorded. This reads
        /// SelectedLoggerType first, so a type must already be selected, which the constructor
        /// ensures.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (PhoneNumber.Length == 0 && SelectedLoggerType.HasModem )
                    return false;
                if (SiteName.Length == 0 || SerialNumber.Length == 0 || base.Errors.Count > 0)
                    return false;

                return true;
            }
        }
        public LoggerType SelectedLoggerType
        {
            get
            {
                return m_SelectedLoggerType;
            }
            set
            {
                m_SelectedLoggerType = value;
                OnPropertyChanged("IsValid");
                // Assigning the phone number to itself reruns its setter. That clears the old
                // phone error and revalidates against the new HasModem value. Switching to a type
                // without a modem therefore leaves no phone error behind.
                PhoneNumber = PhoneNumber;
                base.OnPropertyChanged("SelectedLoggerType");

            }
        }

        public MVVM.ContextCollection<LoggerType> AvaliableLoggerTypes
        {
            get
            {
                return m_AvaliableLoggerTypes;
            }
            set
            {
                m_AvaliableLoggerTypes = value;
                base.OnPropertyChanged("AvaliableLoggerTypes");
            }
        }

        public string SerialNumber
        {
            get
            {
                return m_SerialNumber;
            }
            set
            {
                m_SerialNumber = value;
                bool _doStandardValidation = true;
                // The old error is removed before revalidating, so an error from a previous value
                // does not linger once the value is corrected.
                Errors.Remove("SerialNumber");
                List<char> _invalidChars = new List<char>();
                // Every non-digit is collected. For example, "12A4B" yields ['A','B'], and all of
                // them are passed to the error message.
                foreach ( char _char in m_SerialNumber )
                {
                    if (!Char.IsDigit(_char))
                    {
                        _invalidChars.Add(_char);
                    }
                }

                if (_invalidChars.Count > 0)
                {
                    Validation.SetInvalidCharacterError(this, "SerialNumber", _invalidChars, Resources.String_LoggerInformation_SerialNumber);
                    _doStandardValidation = false;
                }

                // The length check runs only when every character is a digit, so at most one
                // serial-number error is reported at a time.
                if (_doStandardValidation == true)
                {
                    Validation.ValidateStringLength(this, "SerialNumber", m_SerialNumber, Resources.String_LoggerInformation_SerialNumber, 6, false);
                }
                OnPropertyChanged("IsValid");
                base.OnPropertyChanged("SerialNumber");
            }
        }

        public string PhoneNumber
        {
            get
            {
                return m_PhoneNumber;
            }
            set
            {
                m_PhoneNumber = value;
                Errors.Remove("PhoneNumber");
                // Validation runs only for modem types. Because of the short-circuit, the phone
                // format check runs only when the length check returns true, so an over-long
                // number reports just the length error.
                if (SelectedLoggerType.HasModem &&  Validation.ValidateStringLength(this, "PhoneNumber", m_PhoneNumber, Resources.String_LoggerInformation_PhoneNumber, MAX_PHONENUMBER_LENGTH, false))
                {
                    Validation.ValidatePhoneNumber(this, "PhoneNumber", PhoneNumber, MAX_PHONENUMBER_LENGTH, false);
                }
                OnPropertyChanged("IsValid");
                base.OnPropertyChanged("PhoneNumber");
            }
        }

        public string SiteName
        {
            get
            {
                return m_SiteName;
            }
            set
            {

                // Trailing whitespace is trimmed before storing and validating, so it never counts
                // toward the length. The value must not be null, because TrimEnd is called on it.
                m_SiteName = value.TrimEnd();
                Errors.Remove("SiteName");
                // The GSM 7-bit character check runs only after the length check returns true.
                if (Validation.ValidateStringLength(this, "SiteName", this.m_SiteName, Resources.String_SiteName, MAX_NAME_LENGTH, false))
                {
                    Validation.ValidateGSM7Bit(this, "SiteName", Resources.String_SiteName, m_SiteName);
                }
                OnPropertyChanged("IsValid");
                base.OnPropertyChanged("SiteName");
            }
        }

        public CreateSiteViewModel( MVVM.Threading.IContext context, DeltaManager manager)
        {
            m_Manager = manager;

            // LoggerType.AllTypes must contain at least one entry, because the first one is
            // selected by index. Selecting it runs the PhoneNumber setter, which relies on
            // m_PhoneNumber already being an empty string.
            AvaliableLoggerTypes = new MVVM.ContextCollection<LoggerType>(context);
            AvaliableLoggerTypes.AddRange(LoggerType.AllTypes);
            SelectedLoggerType = AvaliableLoggerTypes[0];
        }

        /// <summary>
        /// Each property is reassigned to itself so its setter revalidates. This lets fields the
        /// user never touched show their errors. SiteName is trimmed again in the process.
        /// </summary>
        public void ForceValidation()
        {
            SiteName = SiteName;
            PhoneNumber = PhoneNumber;
            SerialNumber = SerialNumber;
        }

        public NewLoggerArguments GetSiteArgs()
        {
            // The phone number is passed on only for modem types, and an empty string is passed
            // otherwise.
            return new NewLoggerArguments(SiteName, SerialNumber, SelectedLoggerType.HasModem ? PhoneNumber : string.Empty, SelectedLoggerType);
        }
    }
}
