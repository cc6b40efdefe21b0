/*
 * A settings page that copies a DeltaSettings object into its controls when built, lets the user
 * pick export and alarm folders and edit alarm strings, and writes everything back when
 * ApplySettings is called. Alarm strings are edited on clones of AlarmString.Entries held in the
 * combo box; the text box handlers validate each change and copy it into the selected clone.
 * ApplySettings later copies the clones into the shared entries by ID and saves both stores.
 * SetControlStates rebuilds the combo box from AlarmString.Entries each time it runs, so clone
 * edits not yet applied are replaced whenever a checkbox is toggled or a folder is browsed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Linq;

namespace Valmebex.Logger.DeltaSeries.UI
{
  public partial class DeltaPropertiesPage : UserControl
  {
    #region Properties

    public DeltaSettings Settings { get; set; }

    #endregion Properties

    #region Construction and Destruction

    /// <summary>
    /// The settings object is kept by reference, so ApplySettings changes the caller's instance.
    /// </summary>
    public DeltaPropertiesPage(DeltaSettings settings)
    {
      Settings = settings;

      // Must run before the localizing lines and LoadSettings, which use the controls it creates.
      InitializeComponent();

      // Localize
      label_ExportLocation.Text = Resources.String_Properties_ExportLocation;
      checkBox_ExportXiLogHostFormat.Text = Resources.String_Properties_ExportEnabled;
      button_Browse.Text = Resources.String_Properties_Browse;
      checkBox_ExportCustomChannelNames.Text = Resources.String_Properties_ExportCustomChannelNames;
      
      // Setting Checked here fires the CheckedChanged handlers that InitializeComponent wired, so
      // SetControlStates can run more than once during construction.
      LoadSettings();
    }

    #endregion Construction and Destruction
    #region Methods

    /// <summary>
    /// Save the current settings, for use between restarts of the application
    /// </summary>
    public void ApplySettings()
    {
      Settings.IsExportEnabled = checkBox_ExportXiLogHostFormat.Checked;
      Settings.ExportLocation = textBox_ExportLocation.Text;
      Settings.ExportCustomChannelNames = checkBox_ExportCustomChannelNames.Checked;
      Settings.ExportAlarms = checkBox_ExportAlarms.Checked;
      Settings.AlarmExportLocation = textBox_AlarmLocation.Text;
      // Runs before Settings.Save, and saves the alarm strings separately through
      // AlarmString.Save.
      ApplyAlarmStrings();
      Settings.Save();
    }

    /// <summary>
    /// Load cached settings previously saved by the application
    /// </summary>
    public void LoadSettings()
    {
      textBox_ExportLocation.Text = Settings.ExportLocation;
      checkBox_ExportXiLogHostFormat.Checked = Settings.IsExportEnabled;
      checkBox_ExportCustomChannelNames.Checked = Settings.ExportCustomChannelNames;
      checkBox_ExportAlarms.Checked = Settings.ExportAlarms;
      textBox_AlarmLocation.Text = Settings.AlarmExportLocation;
      SetControlStates();
    }

    /// <summary>
    /// Save cached values for the alarm strings being used in the
    /// logger
    /// </summary>
    private void ApplyAlarmStrings()
    {
      // Clones with no matching ID in AlarmString.Entries are skipped without error.
      foreach (AlarmString str in comboBox_AlarmType.Items.Cast<AlarmString>())
      {
        AlarmString foundString = AlarmString.Entries.FirstOrDefault(p => p.ID == str.ID);
        if (foundString != null)
        {
          foundString.AlarmTypeText = str.AlarmTypeText;
          foundString.HighStateText = str.HighStateText;
          foundString.LowStateText = str.LowStateText;
        }
      }
      AlarmString.Save();
    }

    /// <summary>
    /// Reset the specified AlarmString
    /// </summary>
    /// <param name="str"></param>
    private void ResetAlarmString (AlarmString str)
    {
      // Each chained assignment sets the clone field first, then the box; the box change fires its
      // TextChanged handler, which validates the default text and writes it back into the same
      // clone.
      textBox_AlarmType.Text = str.AlarmTypeText = str.DefaultAlarmTypeText;
      textBox_HighState.Text = str.HighStateText = str.DefaultHighStateText;
      textBox_LowState.Text = str.LowStateText = str.DefaultLowStateText;
    }

    /// <summary>
    /// Do whatever is needed to make the new AlarmString instance active
    /// </summary>
    /// <param name="alarmString"></param>
    private void SelectNewAlarmType(AlarmString alarmString)
    {
      // These assignments fire the TextChanged handlers, which copy the same values back into the
      // selected clone.
      textBox_AlarmType.Text = alarmString.AlarmTypeText;
      // Entries flagged with DisallowTypeEditing keep their type text fixed; the high and low
      // texts stay editable.
      textBox_AlarmType.Enabled = !alarmString.DisallowTypeEditing;
      textBox_HighState.Text = alarmString.HighStateText;
      textBox_LowState.Text = alarmString.LowStateText;
    }

    #endregion Methods

    #region Event Handlers

    private void button_Browse_Click(object sender, EventArgs e)
    {
      string s = string.Empty;
      // On cancel GetFolder returns false and the text box keeps its old path; control states are
      // refreshed either way.
      if (GetFolder(out s))
        this.textBox_ExportLocation.Text = s;
      SetControlStates();
    }

    private void checkBox_ExportXiLogHostFormat_CheckedChanged(object sender, EventArgs e)
    {
      SetControlStates();
    }

    /// <summary>
    /// Modal method to select a folder.
    /// </summary>
    /// <param name="path">If successful, returns the file path the user selected.</param>
    /// <returns>True if successful.</returns>
    private bool GetFolder(out string path)
    {
      FolderBrowserDialog folderDialog = new FolderBrowserDialog();
      folderDialog.ShowNewFolderButton = true;
      // The dialog always opens at the desktop, not at the current path.
      folderDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
      if (folderDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
      {
        path = folderDialog.SelectedPath;
        return true;
      }
      else
      {
        path = string.Empty;
        return false;
      }
    }

    /// <summary>
    /// Set the UI enabled and disabled statuses based on the current state.
    /// </summary>
    private void SetControlStates()
    {
      // These three start enabled and are disabled again below when alarm export is unchecked.
      this.label_AlarmLocation.Enabled = 
        this.button_BrowseAlarmLoc.Enabled =
        this.button_OpenAlarmLocation.Enabled = true;
      checkBox_ExportCustomChannelNames.Enabled = this.button_Browse.Enabled = checkBox_ExportXiLogHostFormat.Checked;
      this.textBox_AlarmLocation.Enabled = checkBox_ExportAlarms.Enabled;
      // A path that does not exist as a folder greys out its box, for example after the folder is
      // deleted.
      this.textBox_ExportLocation.Enabled = Directory.Exists(textBox_ExportLocation.Text);
      this.textBox_AlarmLocation.Enabled = Directory.Exists(textBox_AlarmLocation.Text);
      // Turning off the export checkbox disables the whole table, including the alarm checkbox and
      // its folder controls.
      tableLayoutPanel1.Enabled = checkBox_ExportXiLogHostFormat.Checked;

      if (!this.checkBox_ExportAlarms.Checked)
      {
        this.label_AlarmLocation.Enabled = 
          this.button_BrowseAlarmLoc.Enabled =
          this.button_OpenAlarmLocation.Enabled = false;
      }

      // Clearing and refilling fires SelectedIndexChanged, and fresh clones replace any edits not
      // yet applied.
      comboBox_AlarmType.Items.Clear();
      comboBox_AlarmType.Items.AddRange(AlarmString.Entries.Select(p => p.Clone()).ToArray());
      // Assumes AlarmString.Entries has at least one entry; with an empty list, setting index 0
      // throws.
      comboBox_AlarmType.SelectedIndex = 0;
    }

    private void button_BrowseAlarmLoc_Click(object sender, EventArgs e)
    {
      string s = string.Empty;
      if (GetFolder(out s))
        this.textBox_AlarmLocation.Text = s;
      SetControlStates();
    }

    private void button_OpenExportLocation_Click(object sender, EventArgs e)
    {
      // The folder is opened with the shell's default handler only if it exists; otherwise the
      // click does nothing.
      if (Directory.Exists(textBox_ExportLocation.Text))
        System.Diagnostics.Process.Start(textBox_ExportLocation.Text);
    }

    private void button_OpenAlarmLocation_Click(object sender, EventArgs e)
    {
      if (Directory.Exists(textBox_AlarmLocation.Text))
        System.Diagnostics.Process.Start(textBox_AlarmLocation.Text);
    }

    private void checkBox_ExportAlarms_CheckedChanged(object sender, EventArgs e)
    {
      SetControlStates();
    }

    private void comboBox_AlarmType_SelectedIndexChanged(object sender, EventArgs e)
    {
      // The type check also covers a null selection, such as while the item list is cleared.
      if (comboBox_AlarmType.SelectedItem is AlarmString)
        SelectNewAlarmType(comboBox_AlarmType.SelectedItem as AlarmString);
    }

    /// <summary>
    /// Validate a text field
    /// </summary>
    /// <param name="fieldName"></param>
    /// <param name="tb"></param>
    /// <returns></returns>
    private bool ValidateAlarmText(string fieldName, TextBox tb)
    {
      // The length check runs first, so a text that is both too long and has invalid characters
      // reports only its length.
      char[] invalidChars = new char[0];
      if (!Validation.CheckLength(tb.Text, 24))
      {
        errorProvider1.SetError(tb, string.Format(Resources.String_ValidationError_StringTooLong, fieldName, 24));
        return false;
      }
      else if (!Validation.CheckGSM7Bit(tb.Text, out invalidChars))
      {
        // Appends each bad character followed by a comma and a space, then trims the last two
        // characters; for 'x' and 'y' this gives "x, y, " and then "x, y".
        string characters = invalidChars.Aggregate(new StringBuilder(), (s, a) => s.Append(a + ", "), p => { p.Length = Math.Max(0, p.Length - 2); return p.ToString(); });
        errorProvider1.SetError(tb, string.Format(Resources.String_ValidationError_InvalidCharactersFound, fieldName, characters));
        return false;
      }
      else
      {
        // Clearing the error with null removes the error icon left by an earlier failed check.
        errorProvider1.SetError(tb, null);
        return true;
      }
    }

    private void textBox_AlarmType_TextChanged(object sender, EventArgs e)
    {
      // Text that fails validation stays in the box but is not copied into the clone, so the clone
      // keeps its last valid value.
      if (ValidateAlarmText(label_AlarmType.Text, textBox_AlarmType))
        ((AlarmString)comboBox_AlarmType.SelectedItem).AlarmTypeText = textBox_AlarmType.Text;
    }

    private void textBox_HighState_TextChanged(object sender, EventArgs e)
    {
      if (ValidateAlarmText(label_StateHigh.Text, textBox_HighState))
        ((AlarmString)comboBox_AlarmType.SelectedItem).HighStateText = textBox_HighState.Text;
    }

    private void textBox_LowState_TextChanged(object sender, EventArgs e)
    {
      if (ValidateAlarmText(label_StateLow.Text, textBox_LowState))
        ((AlarmString)comboBox_AlarmType.SelectedItem).LowStateText = textBox_LowState.Text;
    }

    private void button_ResetAlarmStrings_Click(object sender, EventArgs e)
    {
      if (comboBox_AlarmType.SelectedItem is AlarmString)
        ResetAlarmString(comboBox_AlarmType.SelectedItem as AlarmString);
    }

    private void DeltaPropertiesPage_Load(object sender, EventArgs e)
    {

    }

    #endregion Event Handlers
  }
}
