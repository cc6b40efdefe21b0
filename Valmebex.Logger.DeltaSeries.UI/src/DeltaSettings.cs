using System;
using System.Text;
using System.IO;
using Valmebex.Utilities;

namespace Valmebex.Logger.DeltaSeries.UI
{
  /// <summary>
  /// Export options, stored in the "DeltaSeries" section of the config file.
  /// </summary>
  public class DeltaSettings
  {
    #region Constants

    private const string SECTION_NAME = "DeltaSeries";

    #endregion Constants

    /// <summary>
    /// Local accessor for this value, as it was previously accessed via
    /// the GlobalSettings instance of the ISettings interface
    /// </summary>
    public bool IsExportEnabled { get; set; }

    /// <summary>
    /// Local accessor for this value, as it was previously accessed via
    /// the GlobalSettings instance of the ISettings interface
    /// </summary>
    public string ExportLocation { get; set; }

    /// <summary>
    /// Local accessor for this value, as it was previously accessed via
    /// the GlobalSettings instance of the ISettings interface
    /// </summary>
    public bool ExportCustomChannelNames { get; set; }

    /// <summary>
    /// Option for alarm export.
    /// </summary>
    public bool ExportAlarms { get; set; }

    /// <summary>
    /// Option for alarm export.  This holds the folder the alarm data
    /// is exported to.
    /// </summary>
    public string AlarmExportLocation { get; set; }

    /// <summary>
    /// Load uses the current boolean values as fallbacks, so these are the results when keys are
    /// missing.
    /// </summary>
    public DeltaSettings()
    {
      ExportAlarms = false;
      IsExportEnabled = false;
    }

    /// <summary>
    /// Key names must match those read in Load. The enabled flag is stored as "ExportEnabled", not
    /// under the property name.
    /// </summary>
    public void Save()
    {
      ConfigFile cf = new ConfigFile();
      cf.SetString(SECTION_NAME, "ExportLocation", ExportLocation);
      cf.SetBoolean(SECTION_NAME, "ExportEnabled", IsExportEnabled);
      cf.SetBoolean(SECTION_NAME, "ExportCustomChannelNames", ExportCustomChannelNames);
      cf.SetBoolean(SECTION_NAME, "ExportAlarms", ExportAlarms);
      cf.SetString(SECTION_NAME, "AlarmExportLocation", AlarmExportLocation);
    }

    public void Load()
    {
      ConfigFile cf = new ConfigFile();
      ExportLocation = cf.GetString(SECTION_NAME, "ExportLocation", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), Path.Combine("DalleRex", "XilogPlusExport")));
      IsExportEnabled = cf.GetBoolean(SECTION_NAME, "ExportEnabled", IsExportEnabled);
      ExportCustomChannelNames = cf.GetBoolean(SECTION_NAME, "ExportCustomChannelNames", ExportCustomChannelNames);
      ExportAlarms = cf.GetBoolean(SECTION_NAME, "ExportAlarms", ExportAlarms);
      string tempAlarmExportLocation = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), Path.Combine("DalleRex", "XilogPlusAlarmsData"));
      AlarmExportLocation = cf.GetString(SECTION_NAME, "AlarmExportLocation", tempAlarmExportLocation);
      // The Uri constructor throws on a relative, empty or malformed path. Such a stored value
      // turns alarm export off and restores the default alarm folder.
      try
      {
        if (!(new Uri ( AlarmExportLocation)).IsAbsoluteUri)
        {
          // Clear the location, as the save which created 
          // this file restricted the string length which may have 
          // broken the directory name.
          AlarmExportLocation = String.Empty;
        }
      } catch
      {
        ExportAlarms = false;
        AlarmExportLocation = tempAlarmExportLocation;
      }
    }
  }
}
