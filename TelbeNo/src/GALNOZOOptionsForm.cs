using System;
using System.Windows.Forms;

using DalleRex.CommonData;

namespace TelbeNo
{
    /// <summary>
    /// The advanced export options of the GALNOZO format: the units flow and pressure are written
    /// in, the days each file covers, whether earlier windows back to the first reading are
    /// exported too and whether file names carry a time stamp. OK writes them into the settings.
    /// </summary>
    public class GALNOZOOptionsForm : Form
    {
        private GALNOZOFormatPluginSettings m_Settings;
        private ComboBox m_cboFlowUnit = new ComboBox();
        private ComboBox m_cboPressureUnit = new ComboBox();
        private NumericUpDown m_nudDayCount = new NumericUpDown();
        private CheckBox m_chkExportAllData = new CheckBox();
        private CheckBox m_chkTimestamp = new CheckBox();

        public GALNOZOOptionsForm(GALNOZOFormatPluginSettings settings)
        {
            m_Settings = settings;
            Text = Language.String_DisplayName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(330, 210);
            AddRow("Flow unit:", m_cboFlowUnit, 12);
            AddRow("Pressure unit:", m_cboPressureUnit, 44);
            AddRow("Days per file:", m_nudDayCount, 76);
            FillUnits(m_cboFlowUnit, LoggingFunctionEnum.FLOW, settings.FlowUnit);
            FillUnits(m_cboPressureUnit, LoggingFunctionEnum.PRESSURE, settings.PressureUnit);
            m_nudDayCount.Minimum = 1;
            m_nudDayCount.Maximum = 366;
            m_nudDayCount.Value = Math.Max(1, Math.Min(366, settings.DayCount));
            m_chkExportAllData.Text = "Export all data, not only the last days";
            m_chkExportAllData.SetBounds(12, 108, 300, 22);
            m_chkExportAllData.Checked = settings.ExportAllData;
            m_chkTimestamp.Text = "Time stamp in the file names";
            m_chkTimestamp.SetBounds(12, 134, 300, 22);
            m_chkTimestamp.Checked = settings.IsFilenameTimestamp;
            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.SetBounds(158, 172, 75, 26);
            btnOK.Click += new EventHandler(OK_Click);
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.SetBounds(242, 172, 75, 26);
            btnCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { m_chkExportAllData, m_chkTimestamp, btnOK, btnCancel });
        }

        private void AddRow(string text, Control control, int top)
        {
            Label label = new Label();
            label.Text = text;
            label.SetBounds(12, top + 3, 110, 20);
            control.SetBounds(130, top, 188, 22);
            Controls.Add(label);
            Controls.Add(control);
        }

        private static void FillUnits(ComboBox comboBox, LoggingFunctionEnum type, DataUnitsType selected)
        {
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (DataUnitsType units in DataUnitsType.UnitsFromDataType(type))
            {
                comboBox.Items.Add(units);
                if (units.DataUnitsEnum == selected.DataUnitsEnum)
                    comboBox.SelectedItem = units;
            }
        }

        private void OK_Click(object sender, EventArgs e)
        {
            if (m_cboFlowUnit.SelectedItem != null)
                m_Settings.FlowUnit = (DataUnitsType)m_cboFlowUnit.SelectedItem;
            if (m_cboPressureUnit.SelectedItem != null)
                m_Settings.PressureUnit = (DataUnitsType)m_cboPressureUnit.SelectedItem;
            m_Settings.DayCount = (int)m_nudDayCount.Value;
            m_Settings.ExportAllData = m_chkExportAllData.Checked;
            m_Settings.IsFilenameTimestamp = m_chkTimestamp.Checked;
            DialogResult = DialogResult.OK;
        }
    }
}
