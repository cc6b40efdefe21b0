using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
  using System.ComponentModel;
  using Valmebex.Logger.DeltaSeries.Commands;
  using Valmebex.Logger.DeltaSeries.Fields;
  using Valmebex.MVVM;
  using Valmebex.MVVM.Threading;

  /// <summary>
  /// Sets up the <see cref="ViewModel"/> for the general tray settings.
  /// </summary>
  public class LoggerInformationTray : LoggerConfigTrayModule
  {
    #region Members

    private const int MAX_NAME_LENGTH = 30;
    private const int MAX_SITEID_LENGTH = 15;
    private const int MAX_PHONENUMBER_LENGTH = 30;
    private const int MAX_NOTES_LENGTH = 110;
    /// <summary>
    /// While true, setters still validate and raise change notices but do not write back into
    /// Logger.Config.
    /// </summary>
    private bool m_IsPopulating = false;
    bool hasBackupDates = false;
    private DateTime m_StartTimeBackup = DateTime.Now;
    private DateTime m_EndTimeBackup = DateTime.Now;

    #endregion

    #region Properties

    /// <summary>
    /// The friendly name (Tag-field) of the logger.
    /// </summary>
    private string m_Name = string.Empty;
    public string Name
    {
      get { return m_Name; }
      set
      {
        // Trim throws on null, so a null name coming from config stops Populate.
        value = value.Trim();
        m_Name = value;

        bool AfterValidation = true;
        Errors.Remove("Name");
        if (!Validation.ValidateStringLength(this, "Name", m_Name, Resources.String_SiteName, MAX_NAME_LENGTH, false))
          AfterValidation = false;
        else
        {
          List<char> InvalidCharacters = new List<char>();
          char[] invalidChars;
          // File-name characters plus '!' and ',' are rejected first; GSM-7 is checked only when
          // those pass, so each error message covers one kind of fault.
          if (Validation.ValidateInvalidCharacters(this, "Name", Resources.String_SiteName, value, Path.GetInvalidFileNameChars().Concat(new char[] { '!', ',' })))
          {
            //Only launch GSM7 validation if there are no other invalid characters
            if (!DeltaValidation.ValidateForGSM7(value, out invalidChars))
              InvalidCharacters.AddRange(invalidChars);
            if (InvalidCharacters.Count > 0)
            {
              string InvalidCharsString = InvalidCharacters.Aggregate(new StringBuilder(),
               (sb, v) => sb.Append(v).Append(", "),
               sb =>
               {
                 // Removes the trailing ", " of the last item; for "a, b, " the result is "a, b".
                 if (0 < sb.Length) sb.Length -= 2; // remove last ", "
                 return sb.ToString();
               });
              AddError("Name", string.Format(Resources.String_ValidationError_InvalidCharactersFound,
                Resources.String_SiteName, InvalidCharsString), false);
              AfterValidation = false;
            }
          }
          else
            AfterValidation = false;
        }
        if (!m_IsPopulating)
        {
          // The trimmed value is what is stored, so leading and trailing spaces never reach the
          // config.
          if (AfterValidation)
            Logger.Config.SiteName = value;
        }
        OnPropertyChanged("Name");
      }
    }

    /// <summary>
    /// The site id of the logger.
    /// </summary>
    private string m_SiteID = string.Empty;
    public string SiteID
    {
      get { return m_SiteID; }
      set
      {
        // Only trailing space is removed; leading spaces count toward the length and mask checks.
        m_SiteID = value.TrimEnd();
        Errors.Remove("SiteID");
        MaskedTextProvider provider = null;
        if (ValidateSiteID(out provider))
        {
          if (!m_IsPopulating)
          {
            // With a mask the masked text is stored, otherwise the trimmed entry.
            if (provider != null)
              //Store the site id using the text entered in a mask, if the mask is empty the text typed in will be stored
              Logger.Config.SiteID = provider.ToString();
            else
              Logger.Config.SiteID = m_SiteID;
          }
        }
        OnPropertyChanged("SiteID");
      }
    }

    /// <summary>
    /// The phone number of the connected modem.
    /// </summary>
    private string m_PhoneNumber = string.Empty;
    public string PhoneNumber
    {
      get { return m_PhoneNumber; }
      set
      {
        m_PhoneNumber = value;
        Errors.Remove("PhoneNumber");

        // While populating, the phone number is neither validated nor saved, so a stored bad
        // number shows without an error.
        if (!m_IsPopulating)
        {
          if (Validation.ValidatePhoneNumber(this, "PhoneNumber", m_PhoneNumber, MAX_PHONENUMBER_LENGTH, false))
          {
            Logger.Config.HostBlock.PhoneNumber.Value = value;
          }
        }

        OnPropertyChanged("PhoneNumber");
      }
    }

    /// <summary>
    /// The logger's serial number.
    /// </summary>
    private string m_SerialNumber = string.Empty;
    public string SerialNumber
    {
      get { return m_SerialNumber; }
      private set { m_SerialNumber = value; OnPropertyChanged("SerialNumber"); }
    }

    /// <summary>
    /// The logger's model name.
    /// </summary>
    private string m_LoggerModel = string.Empty;
    public string LoggerModel
    {
      get { return m_LoggerModel; }
      private set { m_LoggerModel = value; OnPropertyChanged("LoggerModel"); }
    }

    /// <summary>
    /// The start time of the logging period.
    /// </summary>
    private DateTime m_LoggingStartTime = DateTime.Now;
    public DateTime LoggingStartTime
    {
      get { return m_LoggingStartTime; }
      set
      {
        m_LoggingStartTime = value;
        // ValidateDates runs only outside Populate; it checks the combined date and time of all
        // four fields, not just this one.
        if (!m_IsPopulating && ValidateDates())
        {
          Logger.Config.LoggingControl.StartTime.Value = value;
        }
        OnPropertyChanged("LoggingStartTime");
      }
    }

    /// <summary>
    /// The start date of the logging period.
    /// </summary>
    private DateTime m_LoggingStartDate = DateTime.Now;
    public DateTime LoggingStartDate
    {
      get { return m_LoggingStartDate; }
      set
      {
        m_LoggingStartDate = value;
        if (!m_IsPopulating && ValidateDates())
        {
          Logger.Config.LoggingControl.StartDate.Value = value;
        }
        OnPropertyChanged("LoggingStartDate");
      }
    }

    /// <summary>
    /// The end date of the logging period.
    /// </summary>
    private DateTime m_LoggingEndDate = DateTime.Now;
    public DateTime LoggingEndDate
    {
      get { return m_LoggingEndDate; }
      set
      {
        m_LoggingEndDate = value;
        if (!m_IsPopulating && ValidateDates())
        {
          Logger.Config.LoggingControl.EndDate.Value = value;
        }
        OnPropertyChanged("LoggingEndDate");
      }
    }

    /// <summary>
    /// The end time of the logging period.
    /// </summary>
    private DateTime m_LoggingEndTime = DateTime.Now;
    public DateTime LoggingEndTime
    {
      get { return m_LoggingEndTime; }
      set
      {
        m_LoggingEndTime = value;
        if (!m_IsPopulating && ValidateDates())
        {
          Logger.Config.LoggingControl.EndTime.Value = value;
        }
        OnPropertyChanged("LoggingEndTime");
      }
    }

    /// <summary>
    /// Used to check whether the siteID is within required guidelines
    /// </summary>
    private string m_SiteIDMask = string.Empty;
    public string SiteIDMask
    {
      get { return m_SiteIDMask; }
      set
      {
        m_SiteIDMask = value;
        //Check whether the SiteID still correctly matches the new SiteID Mask
        ValidateSiteID();
        OnPropertyChanged("SiteIDMask");
      }
    }

    private string m_Notes = string.Empty;
    public string Notes
    {
      get { return m_Notes; }
      set
      {
        m_Notes = value;
        bool AfterValidation = true;
        Errors.Remove("Notes");

        // Notes pass the length check with true as the last argument, unlike Name which passes
        // false.
        if (!Validation.ValidateStringLength(this, "Notes", m_Notes, Resources.String_LoggerInformation_Notes, MAX_NOTES_LENGTH, true))
          AfterValidation = false;
        else
        {
          List<char> InvalidCharacters = new List<char>();
          char[] invalidChars;
          if (!Validation.CheckGSM7Bit(value, out invalidChars))
            InvalidCharacters.AddRange(invalidChars);
          // Invalid GSM-7 characters add an error but leave AfterValidation true, so the notes are
          // still saved.
          if (InvalidCharacters.Count > 0)
          {
            string InvalidCharsString = InvalidCharacters.Aggregate(new StringBuilder(),
             (sb, v) => sb.Append(v).Append(", "),
             sb =>
             {
               if (0 < sb.Length) sb.Length -= 2; // remove last ", "
               return sb.ToString();
             });
            AddError("Notes", string.Format(Resources.String_ValidationError_InvalidCharactersFound,
              Resources.String_LoggerInformation_Notes, InvalidCharsString), false);
          }
        }

        if (!m_IsPopulating)
        {
          if (AfterValidation)
          {
            Logger.Config.HostBlock.Notes.Value = m_Notes;
          }
        }

        OnPropertyChanged("Notes");
      }
    }

    /// <summary>
    /// Indicates whether the logger should start logging immediately.
    /// </summary>
    private bool m_StartImmediatly = false;
    public bool StartImmediatly
    {
      get { return m_StartImmediatly; }
      set
      {
        //We need to manipulate the dates for ValidateDates()
        m_StartImmediatly = value;
        // The current start and end are combined into full date-times and saved, so unticking
        // restores what was there before.
        if (value)
        {
          m_StartTimeBackup = (m_LoggingStartDate.Date).AddTicks(m_LoggingStartTime.TimeOfDay.Ticks);
          m_EndTimeBackup = (m_LoggingEndDate.Date).AddTicks(m_LoggingEndTime.TimeOfDay.Ticks);
          hasBackupDates = true;
          // Each setter calls ValidateDates on its own, so a mismatch may be reported between
          // these steps until all four are set.
          LoggingStartDate = DateTime.Now;
          LoggingStartTime = DateTime.Now;
          LoggingEndDate = LoggingControl.MAX_DATE;
          LoggingEndTime = LoggingControl.MAX_DATE;
        }
        else if (hasBackupDates)
        {
          // The same saved value feeds both date and time; ValidateDates reads only .Date from one
          // and .TimeOfDay from the other.
          LoggingStartDate = new DateTime(m_StartTimeBackup.Ticks);
          LoggingStartTime = new DateTime(m_StartTimeBackup.Ticks);
          LoggingEndDate = new DateTime(m_EndTimeBackup.Ticks);
          LoggingEndTime = new DateTime(m_EndTimeBackup.Ticks);
        }
        OnPropertyChanged("StartImmediatly");
      }
    }

    /// <summary>
    /// Gets the max date value used for the end date, via property binding in the UI.
    /// </summary>
    public DateTime MaxDate
    {
      get { return LoggingControl.MAX_DATE; }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="LoggerInformationTray" /> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="context">The context.</param>
    public LoggerInformationTray(DeltaLogger logger, IContext context)
      : base(logger, context)
    {
      DisplayName = Resources.String_TrayTitle_LoggerInformation;
    }

    #endregion

    #region Functions

    /// <summary>
    /// Validates the dates, including the time portion of the <see cref="DateTime"/>.
    /// </summary>
    /// <returns></returns>
    private bool ValidateDates()
    {
      // Period errors are attached only to LoggingStartTime, so that is the one key to clear
      // before re-checking.
      RemovePropertyErrors("LoggingStartTime");

      // Date and time are held in separate DateTimes; a start of 5 Mar with time 14:30 gives 5 Mar
      // 14:30.
      var Start = LoggingStartDate.Date.Add(LoggingStartTime.TimeOfDay);
      var End = LoggingEndDate.Date.Add(LoggingEndTime.TimeOfDay);

      var ReturnValue = true;

      // Equal start and end pass; only a start later than the end is an error.
      if (Start > End)
      {
        AddError("LoggingStartTime", Resources.String_ValidationError_LoggingPeriod, false);
        ReturnValue = false;
      }

      // All four are notified so a shown error on any date field refreshes, whichever one changed.
      OnPropertyChanged("LoggingStartDate");
      OnPropertyChanged("LoggingEndDate");
      OnPropertyChanged("LoggingStartTime");
      OnPropertyChanged("LoggingEndTime");

      return ReturnValue;
    }

    /// <summary>
    /// Validates the site id - a <see cref="MaskedTextProvider"/> will be null 
    /// if the mask is empty, in that case the attempted saved id is the text entered.
    /// </summary>
    /// <returns>true if the value is valid</returns>
    private bool ValidateSiteID()
    {
      MaskedTextProvider provider;
      return ValidateSiteID(out provider);
    }

    /// <summary>
    /// Validates the site id using the underlying object graph's mask - providing a mask
    /// gives the ability to control what is entered and ensures that only the intended
    /// text can be stored.
    /// </summary>
    /// <param name="Provider">The provider.</param>
    /// <returns>true if the value is valid</returns>
    private bool ValidateSiteID(out MaskedTextProvider Provider)
    {
      var ReturnValue = true;

      Provider = null;

      Errors.Remove("SiteID");

      
      // The checks run in order and stop at the first failure, so each pass reports at most one
      // SiteID error.
      if (!Validation.ValidateInvalidCharacters(this, "SiteID", Resources.String_LoggerInformation_SiteID, m_SiteID, "/\\'="))
      {
        ReturnValue = false;
      }
      else if (!Validation.ValidateStringLength(this, "SiteID", m_SiteID, Resources.String_LoggerInformation_SiteID, MAX_SITEID_LENGTH, true))
      {
        ReturnValue = false;
      }
      else if (!String.IsNullOrEmpty(this.SiteIDMask))
      {
        // '*' is the prompt character, and false means prompt characters are not accepted as
        // input.
        var mtp = new MaskedTextProvider(this.SiteIDMask, '*', false);
        mtp.Add(this.SiteID);

        //Check that the MTP is not empty AND the SiteID is not empty
        var RedundantMTP = (mtp.EditPositionCount > 0 && String.IsNullOrEmpty(SiteID));

        //Verifying the string checks without completion, complete here to be sure.
        if (!mtp.VerifyString(this.SiteID) || !mtp.MaskCompleted || RedundantMTP)
        {
          AddError("SiteID", String.Format(Resources.String_ValidationError_SiteIDMaskMismatch, this.SiteIDMask), false);

          ReturnValue = false;
        }

        // The provider is returned even when checks fail; callers must look at the return value
        // before using it.
        Provider = mtp;

      }

      OnPropertyChanged("SiteID");
      return ReturnValue;
    }
    #endregion
        
    #region LoggerConfigControl methods

    /// <summary>
    /// Hooks events - will be called by MarshalHookEvents
    /// </summary>
    public override void HookEvents()
    {
    }

    /// <summary>
    /// Unhooks events - will be called by MarshalUnhookEvents
    /// </summary>
    public override void UnhookEvents()
    {
    }

    /// <summary>
    /// Populates the viewmodel with values from the <see cref="Logger.Config"/>.
    /// </summary>
    public override void Populate()
    {
      // The flag is raised around all setters so loading config does not write values straight
      // back into it.
      this.m_IsPopulating = true;

      LoggerModel = Logger.Config.LoggerInformation.LoggerType.Value;
      SerialNumber = Logger.Config.LoggerInformation.SerialNumber.Value;
      PhoneNumber = Logger.Config.HostBlock.PhoneNumber.Value;
      Name = Logger.Config.Name.SiteName.Value;
      SiteID = Logger.Config.FTPFileDetails.SiteID.Value;
      Notes = Logger.Config.HostBlock.Notes.Value;
      // End values load before start ones, but with the flag set ValidateDates does not run, so
      // the order has no effect on errors.
      LoggingEndDate = Logger.Config.LoggingControl.EndDate.Value;
      LoggingStartDate = Logger.Config.LoggingControl.StartDate.Value;
      LoggingEndTime = Logger.Config.LoggingControl.EndTime.Value;
      LoggingStartTime = Logger.Config.LoggingControl.StartTime.Value;

      this.m_IsPopulating = false;
    }
    #endregion
  }
}
