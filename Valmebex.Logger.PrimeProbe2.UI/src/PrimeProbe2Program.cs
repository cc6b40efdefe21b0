#region Using Directives

using System;
using System.Windows.Forms;
using Valmebex.Logger.PrimeProbe2;
using System.Threading;
using Valmebex.CommonStuff;
using Valmebex.Logger.PrimeMag.UI;
using Valmebex.Utilities;
using CommonLib;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using System.Collections.Generic;
using System.Reflection;
using Valmebex.Measure;
using PlugIn = DalleRex.PlugIn;

#endregion

namespace Valmebex.Logger.PrimeProbe2.UI
{
    public partial class PrimeProbe2Program : Form, PlugIn.IPlugInForm
    {
        #region Variables

        private static ResourceManagerEx resourceManager = new ResourceManagerEx("Valmebex.Logger.PrimeProbe2.UI.Language", Assembly.GetExecutingAssembly());
        public const double PROGRAMMED_VELOCITY = 5.0;
        private PlugIn.IPlugBI m_SourcePlugIn;
        private PrimeProbe2Logger m_PP2Logger;
        private Thread objThread;
        private bool bReadbackSuccessful;
        private bool bProgramSuccessful;
        private bool bIsUpdatingValues = false;
        private Progress m_frmProgress;
        private UpdateUI UI = new UpdateUI();
        #endregion
        #region Ininitializations

        /// <summary>
        /// Initializes a new instance of the <see cref="PrimeProbe2Program"/> class.
        /// </summary>
        /// <param name="a_PP2Logger">The PrimeProbe 2 logger.</param>
        /// <param name="a_Source">The source plug-in.</param>
        public PrimeProbe2Program(PrimeProbe2Logger a_PP2Logger, PlugIn.IPlugBI a_Source)
        {
            m_SourcePlugIn = a_Source;
            // Must be set before PopulateControl. Binding the combo data sources raises
            // SelectedIndexChanged, and those handlers write into m_PP2Logger.Properties.
            m_PP2Logger = a_PP2Logger;
            InitializeComponent();
            // Progress events from the logger are routed to the progress form. They are dropped
            // while no operation has opened one.
            m_PP2Logger.UpdateProgress += new ProgressUpdateEvent(PrimeProbe2Program_UpdateProgress);
            PopulateControl();
        }

        /// <summary>
        /// The logger raises progress from the worker thread. Updates are queued onto the progress
        /// form's thread and applied there.
        /// </summary>
        void PrimeProbe2Program_UpdateProgress(object sender, ProgressUpdate e)
        {
            if (m_frmProgress != null)
            {
                if (m_frmProgress.InvokeRequired)
                {
                    UpdateDelegate a = new UpdateDelegate(PrimeProbe2Program_UpdateProgress);
                    m_frmProgress.BeginInvoke(a, new object[] { sender, e });
                }
                else
                {
                    switch (e.Type)
                    {
                        case ProgressUpdate.UpdateType.SetText:
                            SetTextDelegate((string)e.Value);
                            break;
                        case ProgressUpdate.UpdateType.SetFooter:
                            SetFooterDelegate((string)e.Value);
                            break;
                        case ProgressUpdate.UpdateType.SetValue:
                            SetValueDelegate(Convert.ToInt32(e.Value));
                            break;
                        case ProgressUpdate.UpdateType.SetMaxValue:
                            SetMaxValueDelegate(Convert.ToInt32(e.Value));
                            break;
                        case ProgressUpdate.UpdateType.Increment:
                            IncrementDelegate();
                            break;
                        case ProgressUpdate.UpdateType.Clear:
                            ClearDelegate();
                            break;
                    }
                }

            }
        }

        private void PopulateControl()
        {

            cmbFlowUnits.DataSource = FlowUnit.GetUnits();
            // L/s is the default, matching the unit CalculateFlow returns.
            cmbFlowUnits.SelectedItem = FlowUnit.GetUnit(FlowUnit.Units.L_S);

            cmbMode.DataSource = MeasureProfile.GetCharacteristics();
            cmbMode.DisplayMember = "Name";
            cmbMode.ValueMember = "Value";

            cmbOutput1.DataSource = Outputs.GetOutputs3_40();
            cmbOutput1.DisplayMember = "Description";
            cmbOutput1.ValueMember = "Funct";

            cmbOutput2.DataSource = Outputs.GetOutputs3_40();
            cmbOutput2.DisplayMember = "Description";
            cmbOutput2.ValueMember = "Funct";

            cmbPulseDuration.DataSource = (new PulseDuration()).GetUnits();
            cmbPulseDuration.DisplayMember = "Info";
            cmbPulseDuration.ValueMember = "Index";

            cmbSensorInsertion.DataSource = SensorInsertion.GetPositions();
            cmbSensorInsertion.DisplayMember = "Name";
            cmbSensorInsertion.ValueMember = "Value";

            // Items are LoggerInfo entries. The selection handler casts them back and reads
            // CurrentType.
            cmbMaxFrequency.DataSource = LoggerType.M_arLoggers;
            cmbMaxFrequency.DisplayMember = "Name";
            cmbMaxFrequency.ValueMember = "CurrentType";

            rbtnVelocity.Checked = true;

            cmbPipeDiameterUnits.Items.AddRange(new DataUnitsType[] { new DataUnitsType(DataUnitsEnum.mm), new DataUnitsType(DataUnitsEnum.inches) });
            cmbCutOffUnits.Items.AddRange(new DataUnitsType[] { new DataUnitsType(DataUnitsEnum.mm_s), new DataUnitsType(DataUnitsEnum.in_s) });
            cmbVelocityUnits.Items.AddRange(new DataUnitsType[] { new DataUnitsType(DataUnitsEnum.m_s), new DataUnitsType(DataUnitsEnum.ft_s) });
            // The index picks from the AddRange order above: 1 selects inches, in/s and ft/s, and
            // 0 selects mm, mm/s and m/s. Reordering those lists changes the defaults.
            if (ADSUtilities.IsADSVersion())
            {
                cmbPipeDiameterUnits.SelectedIndex = cmbCutOffUnits.SelectedIndex = cmbVelocityUnits.SelectedIndex = 1;
            }
            else
            {
                cmbPipeDiameterUnits.SelectedIndex = cmbCutOffUnits.SelectedIndex = cmbVelocityUnits.SelectedIndex = 0;
            }
        }

        #endregion

        #region Methods
        private delegate void SetUI();
        private void UpdateValues()
        {
            // While set, txtFlow_TextChanged skips CalculateFcal. Filling the flow box from device
            // values would otherwise replace the pulse factor read from the device with a
            // recalculated one.
            bIsUpdatingValues = true;
            try
            {
                // Readback calls this from the worker thread. BeginInvoke queues the work on the
                // UI thread without waiting, and that call sets the flag again itself, because
                // this finally has already cleared it.
                if (InvokeRequired)
                {
                    SetUI a = new SetUI(UpdateValues);
                    BeginInvoke(a);
                }
                else
                {
                    // Empty pipe detection needs firmware 3.31 or later.
                    chkEmptyPipeDetection.Enabled = m_PP2Logger.IsVersion3_31orGreater();
                    // Display units, measure profile and maximum frequency are read back only from
                    // firmware 3.40 on. A null from the device falls back to the first list entry.
                    if (m_PP2Logger.IsVersion3_40orGreater())
                    {
                        if (m_PP2Logger.Properties.PipeDiameterDisplayUnits != null)
                        {
                            cmbPipeDiameterUnits.SelectedItem = m_PP2Logger.Properties.PipeDiameterDisplayUnits;
                        }
                        else
                        {
                            cmbPipeDiameterUnits.SelectedIndex = 0;
                        }

                        pnlMode.Enabled = true;
                        cmbMode.SelectedValue = m_PP2Logger.Properties.MeasureProfile.Value;

                        if (m_PP2Logger.Properties.MaximumOutputFrequency.CurrentLogger != null)
                        {
                            cmbMaxFrequency.SelectedItem = m_PP2Logger.Properties.MaximumOutputFrequency.CurrentLogger;
                        }
                        else
                        {
                            cmbMaxFrequency.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        // Before 3.40 the energy-save and change-from-default options stay
                        // available, while the mode panel is left as it was.
                        chkEnergySaveMode.Enabled = chkChangefromDefault.Enabled = true;
                    }

                    // Written after the unit combo is set, because the text is formatted in the
                    // selected unit. Writing it raises TextChanged, which converts back to whole
                    // mm. For example, 100 mm shows as 3.94 in, and 3.94 × 25.4 = 100.076 rounds
                    // back to 100.
                    UpdatePipeDiameterTextValue();

                    cmbSensorInsertion.SelectedValue = m_PP2Logger.Properties.InsertionPosition.Value;

                    // Velocity mode must be on before the velocity text is written. UpdateFlow
                    // only recomputes the flow from the velocity in that mode.
                    rbtnVelocity.Checked = true;
                    UpdateVelocityTextValue();
                    UpdateCutOffTextValue(); 

                    cmbPulseDuration.SelectedValue = m_PP2Logger.Properties.Channel1PulseTime.Index;

                    cmbOutput1.SelectedValue = m_PP2Logger.Properties.Output1.Funct;

                    cmbOutput2.SelectedValue = m_PP2Logger.Properties.Output2.Funct;

                    txtFCal.Text = m_PP2Logger.Properties.Channel1Pulses.ToString("F1");

                    chkEmptyPipeDetection.Checked = m_PP2Logger.Properties.EmptyPipeDetection;

                    chkEnergySaveMode.Checked = m_PP2Logger.Properties.EnergySaving;

                    chkAutomatic.Checked = m_PP2Logger.Properties.AutomaticFactors;
                    txtInsertionFactor.Text = m_PP2Logger.Properties.InsertionFactor.ToString("F4");
                    txtProfileFactor.Text = m_PP2Logger.Properties.ProfileFactor.ToString("F4");
                    txtTimeConstant.Text = m_PP2Logger.Properties.TimeConstant.ToString("F3");
                    txtSkipThreshold.Text = m_PP2Logger.Properties.SkipThreshold.ToString();
                }
            } 
            finally
            {
                bIsUpdatingValues = false;
            }

        }

        private void ClearErrors()
        {
            errorProvider.SetError(txtCutOff, "");
            errorProvider.SetError(txtFlow, "");
            errorProvider.SetError(txtInsertionFactor, "");
            errorProvider.SetError(txtPipeDiameter, "");
            errorProvider.SetError(txtProfileFactor, "");
            errorProvider.SetError(txtSkipThreshold, "");
            errorProvider.SetError(txtTimeConstant, "");
            errorProvider.SetError(txtVelocity, "");
        }

        private void ClearInfo()
        {
            infoProvider.SetError(txtPipeDiameter, "");
            infoProvider.SetError(cmbSensorInsertion, "");
            infoProvider.SetError(txtFlow, "");
            infoProvider.SetError(cmbFlowUnits, "");
            infoProvider.SetError(cmbMaxFrequency, "");
            infoProvider.SetError(cmbPulseDuration, "");
            infoProvider.SetError(txtTimeConstant, "");
            infoProvider.SetError(txtSkipThreshold, "");
            infoProvider.SetError(chkEnergySaveMode, "");
            infoProvider.SetError(cmbOutput1, "");
            infoProvider.SetError(cmbOutput2, "");
            infoProvider.SetError(cmbMode, "");

        }

        private void ShowLoggerErrors()
        {
            // Nothing is shown when the logger collected no errors. Otherwise all of them appear
            // in one box, one per line.
            if (m_PP2Logger.ErrorMessages.Count > 0)
            {
                string strMessage = "";
                foreach (string strErrorMessage in m_PP2Logger.ErrorMessages)
                {
                    strMessage = strMessage + strErrorMessage + "\r\n";
                }
                UI.ShowMessageBox(this, strMessage);
            } 
        }

        /// <summary>
        /// Updates the flow text box.
        /// </summary>
        private void UpdateFlow()
        {
            if (rbtnVelocity.Checked)
            {
                double dblVelocity = 0.0;
                if (double.TryParse(txtVelocity.Text, out dblVelocity))
                {
                    // Velocity is held in m/s whatever unit is shown. For example, 3.281 ft/s ×
                    // 0.3048 is about 1.000 m/s. Text that does not parse leaves velocity and flow
                    // unchanged.
                    m_PP2Logger.Properties.Velocity = DataUnitsType.ConvertUnits(dblVelocity, (cmbVelocityUnits.SelectedItem as DataUnitsType).DataUnitsEnum, DataUnitsEnum.m_s);
                    cmbFlowUnits.SelectedItem = FlowUnit.GetUnit(FlowUnit.Units.L_S);
                    txtFlow.Text = m_PP2Logger.CalculateFlow(((double)m_PP2Logger.Properties.PipeDiameter), m_PP2Logger.Properties.Velocity).ToString("F3");
                    if (ADSUtilities.IsADSVersion())
                    {
                        // Switching afterwards converts the stored L/s value. For example, 10 L/s
                        // becomes 36.000 m³/h.
                        cmbFlowUnits.SelectedItem = FlowUnit.GetUnit(FlowUnit.Units.M3_H);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the factors.
        /// </summary>
        private void UpdateFactors()
        {
            if (chkAutomatic.Checked)
            {
                // In automatic mode the boxes mirror the factors held by the properties. Writing
                // them raises TextChanged, which parses them back. In manual mode typed values are
                // left alone.
                txtInsertionFactor.Text = m_PP2Logger.Properties.InsertionFactor.ToString();
                txtProfileFactor.Text = m_PP2Logger.Properties.ProfileFactor.ToString();
            }
        }

        /// <summary>
        /// Calculates the FCAL.
        /// </summary>
        private void CalculateFcal()
        {
            double flow = 0;
            if (rbtnVelocity.Checked)
            {
                flow = m_PP2Logger.CalculateFlow(((double)m_PP2Logger.Properties.PipeDiameter), m_PP2Logger.Properties.Velocity);
            }
            else
            {
                // Flow mode: the full scale is converted from its display unit to L/s first.
                flow = m_PP2Logger.Properties.FlowUnits.ConvertTo(m_PP2Logger.Properties.FullScale, FlowUnit.GetUnit(FlowUnit.Units.L_S));
            }
            // Both pulse channels always get the same factor, computed from the flow in L/s and
            // the selected maximum output frequency.
            m_PP2Logger.Properties.Channel1Pulses = m_PP2Logger.Properties.Channel2Pulses = m_PP2Logger.CalculateFcal(flow, m_PP2Logger.Properties.MaximumOutputFrequency.CurrentLogger);
        }

        /// <summary>
        /// Updates the velocity.
        /// </summary>
        private void UpdateVelocity()
        {
            if (rbtnFlow.Checked)
            {
                // Full scale is converted to L/s before the velocity is derived from it and the
                // diameter in mm.
                double flow = m_PP2Logger.Properties.FlowUnits.ConvertTo(m_PP2Logger.Properties.FullScale, FlowUnit.GetUnit(FlowUnit.Units.L_S));
                m_PP2Logger.Properties.Velocity = m_PP2Logger.CalculateVelocity(((double)m_PP2Logger.Properties.PipeDiameter), flow);
            }
        }

        /// <summary>
        /// Shows the info.
        /// </summary>
        /// <param name="changeList">List of reasons.</param>
        private void ShowInfo(List<ChangeInfo> changeList)
        {
            // Earlier markers are cleared first so only the latest run's changes stay flagged.
            ClearInfo();
            foreach (ChangeInfo item in changeList)
            {
                switch (item.Command)
                {
                    case PrimeProbe2Commands.Commands.CutOffThreshold:
                        infoProvider.SetError(txtCutOff, item.Message);
                        break;
                    case PrimeProbe2Commands.Commands.PipeDiameter:
                        infoProvider.SetError(txtPipeDiameter, item.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Velocity:
                        // Velocity changes are flagged on the sensor insertion box.
                        infoProvider.SetError(cmbSensorInsertion, item.Message);
                        break;
                    case PrimeProbe2Commands.Commands.FullScale:
                        infoProvider.SetError(txtFlow, item.Message);
                        break;
                    case PrimeProbe2Commands.Commands.FlowUnits:
                        infoProvider.SetError(cmbFlowUnits, item.Message);
                        break;
                    case PrimeProbe2Commands.Commands.MaximumOutputFrequency:
                        infoProvider.SetError(cmbMaxFrequency, item.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Channel1PulseTime:
                        infoProvider.SetError(cmbPulseDuration, item.Message);
                        break;
                    case PrimeProbe2Commands.Commands.TimeConstant:
                        infoProvider.SetError(txtTimeConstant, item.Message);
                        break;
                    case PrimeProbe2Commands.Commands.SkipThreshold:
                        infoProvider.SetError(txtSkipThreshold, item.Message);
                        break;
                    case PrimeProbe2Commands.Commands.EnergySaving:
                        infoProvider.SetError(chkEnergySaveMode, item.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Output1:
                        infoProvider.SetError(cmbOutput1, item.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Output2:
                        infoProvider.SetError(cmbOutput2, item.Message);
                        break;
                    case PrimeProbe2Commands.Commands.MeasureProfileType:
                        infoProvider.SetError(cmbMode, item.Message);
                        break;
                    // Changes for other commands get no marker, but they still appear in the
                    // message box shown after programming.
                    default:
                        break;
                }
            }
        }

        
        private string CheckOutput1(ref bool blnSuccess)
        {
            string strMessage = "";
            if (cmbOutput1.SelectedItem == null)
            {
                strMessage = resourceManager.GetString("srOutput1IsNotSet");
                blnSuccess = false;
            }
            return strMessage;
        }

        private string CheckOutput2(ref bool blnSuccess)
        {
            string strMessage = "";
            if (cmbOutput2.SelectedItem == null)
            {
                strMessage = resourceManager.GetString("srOutput2IsNotSet");
                blnSuccess = false;
            }
            return strMessage;
        }

        /// <summary>
        /// Checks the limits.
        /// </summary>
        /// <returns>True if values are within limits.</returns>
        private bool CheckLimits()
        {
            // blnLimit is reused and overwritten by each check, while blnReturn gathers the
            // results. Every field is therefore checked and marked, even after the first failure.
            bool blnReturn = true;
            bool blnLimit = true;
            // Checks the stored whole-mm diameter, not the text as typed in the selected unit.
            errorProvider.SetError(txtPipeDiameter, m_PP2Logger.Properties.limitPipeDiameter.CheckLimit(m_PP2Logger.Properties.PipeDiameter.ToString(), ref blnLimit));
            blnReturn &= blnLimit;
            errorProvider.SetError(txtFlow, m_PP2Logger.Properties.FullScaleLimit.CheckLimit(m_PP2Logger.Properties.FullScale, ref blnLimit));
            blnReturn &= blnLimit;
            errorProvider.SetError(cmbOutput1, CheckOutput1(ref blnLimit));
            blnReturn &= blnLimit;
            errorProvider.SetError(cmbOutput2, CheckOutput2(ref blnLimit));
            blnReturn &= blnLimit;
            // Manual factors are only range-checked when automatic factors are off and the
            // firmware is 3.10 or later.
            if (!chkAutomatic.Checked && m_PP2Logger.IsVersion3_10orGreater())
            {
                errorProvider.SetError(txtProfileFactor, m_PP2Logger.Properties.limitProfilingFactor.CheckLimit(txtProfileFactor.Text, ref blnLimit));
                blnReturn &= blnLimit;
                errorProvider.SetError(txtInsertionFactor, m_PP2Logger.Properties.limitProfilingFactor.CheckLimit(txtInsertionFactor.Text, ref blnLimit));
                blnReturn &= blnLimit;
            }
            if (chkChangefromDefault.Checked)
            {
                // Firmware 3.31 and later uses a different time-constant range.
                if (m_PP2Logger.IsVersion3_31orGreater())
                {
                    errorProvider.SetError(txtTimeConstant, m_PP2Logger.Properties.limit331TimeConstant.CheckLimit(txtTimeConstant.Text, ref blnLimit));
                    blnReturn &= blnLimit;
                }
                else
                {
                    errorProvider.SetError(txtTimeConstant, m_PP2Logger.Properties.limitTimeConstant.CheckLimit(txtTimeConstant.Text, ref blnLimit));
                    blnReturn &= blnLimit;
                }
                errorProvider.SetError(txtSkipThreshold, m_PP2Logger.Properties.limitSkipThreshold.CheckLimit(txtSkipThreshold.Text, ref blnLimit));
                blnReturn &= blnLimit;
            }
            return blnReturn;
        }

        /// <summary>
        /// Checks the channel availability.
        /// </summary>
        private void CheckChannelAvailability()
        {
            // Pulse duration and maximum frequency only apply while at least one output uses a
            // pulse channel.
            lblPulseDuration.Enabled = cmbPulseDuration.Enabled = lblMaxFrequency.Enabled = cmbMaxFrequency.Enabled =
                m_PP2Logger.Properties.Output1.IsChannelAvailable() || m_PP2Logger.Properties.Output2.IsChannelAvailable();
        }
        #endregion

        #region Threads

        delegate void UpdateBatteryEvent(List<int> batteries);

        private void UpdateBattery(List<int> batteries)
        {
            if (InvokeRequired)
            {
                UpdateBatteryEvent a = new UpdateBatteryEvent(UpdateBattery);
                BeginInvoke(a, new object[] { batteries });
            }
            else
            {
                mnuBatteries.Items.Clear();
                // Each level is a percentage and must lie between 0 and 100, or setting
                // ProgressBar.Value throws. D2 pads to two digits, so 7 shows as "07 %".
                batteries.ForEach(delegate(int bat)
                {
                    ProgressMenuItemContainer item = new ProgressMenuItemContainer();
                    (item.Control as ProgressMenuItem).ProgressBar.Maximum = 100;
                    (item.Control as ProgressMenuItem).ProgressBar.Value = bat;
                    (item.Control as ProgressMenuItem).Text = bat.ToString("D2") + " %";
                    mnuBatteries.Items.Add(item);
                });
                // The battery button is hidden when the device reported no levels.
                btnBattery.Visible = mnuBatteries.Items.Count > 0;
            }
        }

        /// <summary>
        /// Starts the readback.
        /// </summary>
        /// <returns>True if the readback succeeded.</returns>
        public bool StartReadback()
        {
            ClearErrors();
            ClearInfo();
            m_PP2Logger.Properties.ResetVelocity();
            SetupProgressForm(resourceManager.GetString("srReadback"), ReadBackThread());
            m_frmProgress.ShowDialog(this);
            // Reflects whether a readback on the worker reported ReadBackOK. The dialog blocks
            // until that worker closes it.
            return bReadbackSuccessful;
        }

        /// <summary>
        /// Creates the readback thread.
        /// </summary>
        /// <returns>The Thread.</returns>
        private Thread ReadBackThread()
        {
            objThread = new Thread(new ThreadStart(Readback));
            // A background thread does not keep the process alive when the application exits.
            objThread.IsBackground = true;
            objThread.Name = "Readback - PrimeProbe 2 v3.40";
            return objThread;
        }

        /// <summary>
        /// Readbacks this instance.
        /// </summary>
        private void Readback()
        {
            try
            {
                bReadbackSuccessful = false;
                SensorModel model = SensorModel.pp2;
                PrimeProbe2Logger.ReadBackResult result = m_PP2Logger.ReadAll(this, model);

                // Title shows the firmware version with two decimals, whatever the readback
                // result.
                UI.SetText(this, string.Format("{0} - {1:F2}", resourceManager.GetString("srPrimeProbe2"), m_PP2Logger.Version.Version));

                if (result == PrimeProbe2Logger.ReadBackResult.ReadBackOK)
                {
                    bReadbackSuccessful = true;
                    // Kept for ProgramAll, which is given the serial number of the device last
                    // read.
                    strCurrentSerialNummber = m_PP2Logger.SerialNumber;
                    UpdateValues();
                    UpdateBattery(m_PP2Logger.Properties.Batteries);
                }
                if (result == PrimeProbe2Logger.ReadBackResult.WrongSensor)
                {
                    MessageBox.Show(this, resourceManager.GetString("srWrongSensor"));
                }
            }
            catch (Exception ex)
            {
                UI.ShowMessageBox(this, ex.Message);
            }
            finally
            {
                // Runs on success, failure and exception, so the progress form always closes and
                // the blocking ShowDialog returns.
                objThread = null;
                CloseProgress();
                ShowLoggerErrors();
            }
        }


        /// <summary>
        /// Creates the program thread.
        /// </summary>
        /// <returns>The Thread.</returns>
        private Thread ProgramThread()
        {
            objThread = new Thread(new ThreadStart(Program));
            objThread.IsBackground = true;
            objThread.Name = "Program PrimeProbe 2";
            return objThread;
        }

        private string strCurrentSerialNummber = string.Empty;
        List<ChangeInfo> listChanges = new List<ChangeInfo>();

        /// <summary>
        /// Programs this instance.
        /// </summary>
        private void Program()
        {
            // Reset on every run so a failed attempt never shows changes left from an earlier one.
            listChanges = new List<ChangeInfo>();
            try
            {
                // Snapshot of the values the user asked for, taken before programming. The
                // readback below refills the logger's properties, so comparing the two gives the
                // settings the device did not take as sent.
                PP2Properties oldProperties = (PP2Properties)(m_PP2Logger.Properties.Clone());
                bProgramSuccessful = false;
                if (m_PP2Logger.ProgramAll(this, strCurrentSerialNummber))
                {
                    bProgramSuccessful = true;
                    // Readback re-reads the device so the comparison and the pulse factor in the
                    // success message reflect what the device now holds. Its own finally closes
                    // the progress form and shows logger errors before control returns here.
                    Readback();
                    listChanges = oldProperties.EqualTo(m_PP2Logger.Properties);
                    List<ChangeInfo> changes = listChanges;
                    BeginInvoke(new MethodInvoker(delegate { ShowInfo(changes); }));
                }
            }
            catch (Exception ex)
            {
                UI.ShowMessageBox(this, ex.Message);
            }
            finally
            {
                // All changed settings go into a single message box, one per line.
                if (listChanges.Count > 0)
                {
                    string strMessage = "";
                    foreach (ChangeInfo item in listChanges)
                    {
                        strMessage += item.Message + "\r\n";
                    }
                    UI.ShowMessageBox(this, strMessage);
                }
                CloseProgress();
                ShowLoggerErrors();
                if (bProgramSuccessful)
                {
                    // The pulse factor shown is the value after the readback, that is, what the
                    // device holds.
                    string strtext2 = string.Format("{0}\r\n{1} {2} {3}",
                        resourceManager.GetString("srProgramSuccess"),
                        resourceManager.GetString("strFCALisSetTo"),
                        m_PP2Logger.Properties.Channel1Pulses.ToString(),
                        resourceManager.GetString("srLitresPulses"));
                    UI.ShowMessageBox(this, strtext2);
                }
            }
        }

        /// <summary>
        /// Setups the progress.
        /// </summary>
        /// <param name="a_strTitle">The title.</param>
        /// <param name="thread">The thread.</param>
        private void SetupProgressForm(string a_strTitle, Thread thread)
        {
            m_frmProgress = new Progress(thread);
            m_frmProgress.Text = a_strTitle;
            m_frmProgress.Closing += new System.ComponentModel.CancelEventHandler(m_frmProgress_Closing);
        }

        /// <summary>
        /// Closing only drops the reference to the worker thread. It does not stop the thread.
        /// </summary>
        void m_frmProgress_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string strText = resourceManager.GetString("srOperationCancelled");
            if (objThread != null)
            {
                objThread = null;
            }
        }

        #endregion

        #region Delegates

        private delegate void CloseProgressForm();

        /// <summary>
        /// Closes the progress.
        /// </summary>
        private void CloseProgress()
        {
            // Invoke, unlike BeginInvoke, waits. The form is closed, and ShowDialog released,
            // before the worker goes on to show errors.
            if (m_frmProgress.InvokeRequired)
            {
                CloseProgressForm x = new CloseProgressForm(CloseProgress);
                this.Invoke(x);
            }
            else
            {
                m_frmProgress.Close();
            }
        }

        private delegate void UpdateDelegate(object sender, ProgressUpdate e);

        private void SetTextDelegate(string a_strMessage)
        {
            m_frmProgress.HeaderText = a_strMessage;
        }

        private void SetFooterDelegate(string a_strMessage)
        {
            m_frmProgress.FooterText = a_strMessage;
        }

        private void SetValueDelegate(int a_intValue)
        {
            m_frmProgress.Value = a_intValue;
        }

        private void SetMaxValueDelegate(int a_intMaxValue)
        {
            m_frmProgress.Max = a_intMaxValue;
        }

        private void ClearDelegate()
        {
            m_frmProgress.Value = 0;
        }

        private void IncrementDelegate()
        {
            m_frmProgress.Value++;
        }

        private void ProgressCloseDelegate()
        {
            m_frmProgress.Close();
        }

        #endregion

        #region CheckBox Events

        /// <summary>
        /// Handles the CheckedChanged event of the ckbChangefromDefault control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ckbChangefromDefault_CheckedChanged(object sender, EventArgs e)
        {
            pnlChangeDefault.Enabled = chkChangefromDefault.Checked;
        }

        /// <summary>
        /// Handles the CheckedChanged event of the ckbAutomatic control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ckbAutomatic_CheckedChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.AutomaticFactors = chkAutomatic.Checked;
            // Manual factor entry is only possible while automatic factors are off.
            pnlAutomaticFactor.Enabled = !chkAutomatic.Checked;
        }

        #endregion

        #region RadioButton Events

        /// <summary>
        /// Handles the CheckedChanged event of the rbtnVelocity control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void rbtnVelocity_CheckedChanged(object sender, EventArgs e)
        {
            txtVelocity.Enabled = lblVelocityUnits.Enabled = rbtnVelocity.Checked;
        }

        /// <summary>
        /// Handles the CheckedChanged event of the rbtnFlow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void rbtnFlow_CheckedChanged(object sender, EventArgs e)
        {
            txtFlow.Enabled = cmbFlowUnits.Enabled = rbtnFlow.Checked;
        }

        #endregion

        #region KeyPress Events

        /// <summary>
        /// Handles the KeyPress event of the txtPipeDiameter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
        private void txtPipeDiameter_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Inches are edited with decimals, which matches the two-decimal display. Millimetres
            // are edited as whole numbers, shown with F0.
            if ((cmbPipeDiameterUnits.SelectedItem as DataUnitsType).DataUnitsEnum.Equals(DataUnitsEnum.inches))
            {
                e.Handled = PWKeyPress.Validate(txtPipeDiameter.Text, e.KeyChar, true);
            }
            else
            {
                e.Handled = PWKeyPress.Validate(txtPipeDiameter.Text, e.KeyChar, false);
            }
        }

        /// <summary>
        /// Handles the KeyPress event of the txtVelocity control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
        private void txtVelocity_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtVelocity.Text, e.KeyChar, true);
        }

        /// <summary>
        /// Handles the KeyPress event of the txtFlow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
        private void txtFlow_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtFlow.Text, e.KeyChar, true);
        }

        /// <summary>
        /// Handles the KeyPress event of the txtCutOff control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
        private void txtCutOff_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtCutOff.Text, e.KeyChar, true);
        }

        /// <summary>
        /// Handles the KeyPress event of the txtInsertionFactor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
        private void txtInsertionFactor_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtInsertionFactor.Text, e.KeyChar, true);
        }

        /// <summary>
        /// Handles the KeyPress event of the txtProfileFactor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
        private void txtProfileFactor_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtProfileFactor.Text, e.KeyChar, true);
        }

        /// <summary>
        /// Handles the KeyPress event of the txtSkipThreshold control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
        private void txtSkipThreshold_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtSkipThreshold.Text, e.KeyChar, false);
        }

        /// <summary>
        /// Handles the KeyPress event of the txtTimeConstant control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
        private void txtTimeConstant_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtTimeConstant.Text, e.KeyChar, true);
        }

        #endregion

        #region TextChanged Events

        /// <summary>
        /// Handles the TextChanged event of the txtPipeDiameter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void txtPipeDiameter_TextChanged(object sender, EventArgs e)
        {
            if (txtPipeDiameter.Text.Length > 0)
            {
                double value = Convert.ToDouble(txtPipeDiameter.Text);
                // The diameter is held as whole millimetres. Convert.ToInt32 rounds to nearest,
                // with halves going to even. For example, 4 in is 101.6 mm, stored as 102.
                m_PP2Logger.Properties.PipeDiameter = Convert.ToInt32(DataUnitsType.ConvertUnits(value, (cmbPipeDiameterUnits.SelectedItem as DataUnitsType).DataUnitsEnum, DataUnitsEnum.mm));
            }
            else
            {
                // An empty box means a diameter of 0.
                m_PP2Logger.Properties.PipeDiameter = 0;
            }
            UpdateFlow();
            UpdateFactors();
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the cmbSensorInsertion control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void cmbSensorInsertion_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.InsertionPosition = (SensorInsertion)cmbSensorInsertion.SelectedItem;
            UpdateFactors();
        }

        /// <summary>
        /// Handles the CheckedChanged event of the chkEmptyPipeDetection control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void chkEmptyPipeDetection_CheckedChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.EmptyPipeDetection = chkEmptyPipeDetection.Checked;
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the cmbFlowUnits control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void cmbFlowUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            string strConvert = txtFlow.Text;
            try
            {
                if (txtFlow.Text.Length > 0)
                {
                    double flow = m_PP2Logger.Properties.FullScale;
                    // Converts the stored full scale from the previous unit into the newly
                    // selected one. For example, 36 m³/h becomes 10.000 L/s.
                    flow = m_PP2Logger.Properties.FlowUnits.ConvertTo(flow, cmbFlowUnits.SelectedItem as Unit);
                    strConvert = flow.ToString("F3");
                }
            }
            catch 
            {
                MessageBox.Show(resourceManager.GetString("srUnableToConvert"));
            }
            finally
            {
                // Runs even when the conversion failed. The new unit is stored before the text is
                // written, so txtFlow_TextChanged reads the text in the new unit. On failure the
                // old number is kept and read in the new unit.
                m_PP2Logger.Properties.FlowUnits = cmbFlowUnits.SelectedItem as Unit;
                txtFlow.Text = strConvert;
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the txtFlow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void txtFlow_TextChanged(object sender, EventArgs e)
        {
            double flow = 0.0;
            if (double.TryParse(txtFlow.Text, out flow))
            {
                // Text that does not parse keeps the previous full scale, but the pulse factor is
                // still recalculated and shown.
                m_PP2Logger.Properties.FullScale = flow;
            }
            if (!bIsUpdatingValues)
            {
                CalculateFcal();
            }
            // The pulse factor box is refreshed even while values are being filled, but then shows
            // the value read from the device.
            txtFCal.Text = m_PP2Logger.Properties.Channel1Pulses.ToString();
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the cmbPulseDuration control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void cmbPulseDuration_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both channels always share the same pulse duration.
            m_PP2Logger.Properties.Channel1PulseTime = m_PP2Logger.Properties.Channel2PulseTime = (Duration)cmbPulseDuration.SelectedItem;
        }

        /// <summary>
        /// Handles the TextChanged event of the txtTimeConstant control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void txtTimeConstant_TextChanged(object sender, EventArgs e)
        {
            double timeConstant = 0.0;
            if (double.TryParse(txtTimeConstant.Text, out timeConstant))
            {
                m_PP2Logger.Properties.TimeConstant = timeConstant;
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the txtSkipThreshold control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void txtSkipThreshold_TextChanged(object sender, EventArgs e)
        {
            if (txtSkipThreshold.Text.Length > 0)
            {
                // Empty text leaves the stored skip threshold unchanged.
                m_PP2Logger.Properties.SkipThreshold = Convert.ToInt32(txtSkipThreshold.Text);
            }
        }

        /// <summary>
        /// Handles the CheckedChanged event of the chkEnergySaveMode control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void chkEnergySaveMode_CheckedChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.EnergySaving = chkEnergySaveMode.Checked;
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the cmbOutput1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void cmbOutput1_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.Output1 = (Outputs)cmbOutput1.SelectedItem;
            CheckChannelAvailability();
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the cmbOutput2 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void cmbOutput2_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.Output2 = (Outputs)cmbOutput2.SelectedItem;
            CheckChannelAvailability();
        }

        /// <summary>
        /// Handles the TextChanged event of the txtInsertionFactor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void txtInsertionFactor_TextChanged(object sender, EventArgs e)
        {
            double insertionFactor = 0.0;
            if (double.TryParse(txtInsertionFactor.Text, out insertionFactor))
            {
                m_PP2Logger.Properties.InsertionFactor = insertionFactor;
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the txtProfileFactor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void txtProfileFactor_TextChanged(object sender, EventArgs e)
        {
            double profileFactor = 0.0;
            if (double.TryParse(txtProfileFactor.Text, out profileFactor))
            {
                m_PP2Logger.Properties.ProfileFactor = profileFactor;
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the txtVelocity control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void txtVelocity_TextChanged(object sender, EventArgs e)
        {
            UpdateFlow();
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the cmbMode control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void cmbMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.MeasureProfile = (MeasureProfile)cmbMode.SelectedItem;
            // Any profile other than Normal turns energy saving on and Normal turns it off. This
            // overrides whatever the checkbox showed before.
            chkEnergySaveMode.Checked = m_PP2Logger.Properties.EnergySaving = (m_PP2Logger.Properties.MeasureProfile.Value != MeasureProfile.Characteristic.Normal);
        }

        /// <summary>
        /// Handles the CheckedChanged event of the chkResetTotalisers control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void chkResetTotalisers_CheckedChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.ResetTotalisers = chkResetTotalisers.Checked;
        }

        /// <summary>
        /// Handles the Click event of the btnBattery control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void btnBattery_Click(object sender, EventArgs e)
        {
            mnuBatteries.Show(MousePosition);
        }

        /// <summary>
        /// Handles the TextChanged event of the txtCutOff control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void txtCutOff_TextChanged(object sender, EventArgs e)
        {
            double cutOff = 0.0;
            if (double.TryParse(txtCutOff.Text, out cutOff))
            {
                // The cut-off is always stored from mm/s. With in/s selected, the converted mm/s
                // value is rounded to three decimals first. For example, 0.123 in/s gives 3.1242
                // mm/s, stored from 3.124.
                cutOff = DataUnitsType.ConvertUnits(cutOff, ((DalleRex.CommonData.DataUnitsEnum)(cmbCutOffUnits.SelectedItem as DataUnitsType)), DalleRex.CommonData.DataUnitsEnum.mm_s);
                if (((cmbCutOffUnits.SelectedItem as DataUnitsType).DataUnitsEnum).Equals(DataUnitsEnum.in_s))
                {
                    cutOff = Math.Round(cutOff, 3);
                }
                m_PP2Logger.Properties.CutOffThreshold = m_PP2Logger.CalculateCutOffThreshold(cutOff);
            }
        }
        #endregion

        #region Button Events

        /// <summary>
        /// Handles the Click event of the btnProgram control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void btnProgram_Click(object sender, EventArgs e)
        {
            if (CheckLimits())
            {
                // In flow mode the velocity is derived from full scale and diameter here. This way
                // the device gets a velocity that matches the flow it was given. In velocity mode
                // UpdateFlow already stored it.
                UpdateVelocity();
                SetupProgressForm(resourceManager.GetString("srProgram"), ProgramThread());
                m_frmProgress.ShowDialog(this);
                // ShowDialog blocks until the worker closes the progress form. After a successful
                // run Program also shows the markers itself once the comparison is done, so they
                // describe the run that just ended.
                ShowInfo(listChanges);
            }
            else
            {
                MessageBox.Show(resourceManager.GetString("srErrorOnPages"));
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the cmbPipeDiameterUnits control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void cmbPipeDiameterUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (txtPipeDiameter.Text.Length > 0)
                {
                    UpdatePipeDiameterTextValue();
                }
            }
            catch
            {
                MessageBox.Show(resourceManager.GetString("srUnableToConvert"));
            }
            finally
            {
                // Stored even when reformatting the text failed.
                m_PP2Logger.Properties.PipeDiameterDisplayUnits = (DataUnitsType)cmbPipeDiameterUnits.SelectedItem;
            }
        }

        private void UpdatePipeDiameterTextValue()
        {
            double pipeDiameter = DataUnitsType.ConvertUnits(Convert.ToDouble(m_PP2Logger.Properties.PipeDiameter), DataUnitsEnum.mm,
                (cmbPipeDiameterUnits.SelectedItem as DataUnitsType).DataUnitsEnum);
            // Inches show two decimals and millimetres whole numbers, matching the whole-mm value
            // that is stored.
            if ((cmbPipeDiameterUnits.SelectedItem as DataUnitsType).DataUnitsEnum.Equals(DataUnitsEnum.inches))
            {
                txtPipeDiameter.Text = pipeDiameter.ToString("F2");
            }
            else
            {
                txtPipeDiameter.Text = pipeDiameter.ToString("F0");
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the cmbMaxFrequency control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void cmbMaxFrequency_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.MaximumOutputFrequency = new LoggerType((LoggerInfo.eType)((LoggerInfo)cmbMaxFrequency.SelectedItem).CurrentType);
            // Only the user type allows a typed pulse factor. Any other type recalculates it and
            // shows it read-only.
            if (LoggerInfo.eType.LoggerTypeUser.Equals(m_PP2Logger.Properties.MaximumOutputFrequency.CurrentLogger.CurrentType))
            {
                txtFCal.Enabled = true;
            }
            else
            {
                txtFCal.Enabled = false;
                CalculateFcal();
                // With txtFCal disabled, its TextChanged handler ignores this text, so the
                // computed value is not parsed back.
                txtFCal.Text = m_PP2Logger.Properties.Channel1Pulses.ToString();
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the txtFCal control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void txtFCal_TextChanged(object sender, EventArgs e)
        {
            // Typed values are only taken while the box is enabled. Empty text sets both channels
            // to 0, and text that does not parse leaves them unchanged.
            if (txtFCal.Enabled)
            {
                if (txtFCal.Text.Length > 0)
                {
                    double fcal = 0.0;
                    if (double.TryParse(txtFCal.Text, out fcal))
                    {
                        m_PP2Logger.Properties.Channel1Pulses = m_PP2Logger.Properties.Channel2Pulses = fcal;
                    }
                }
                else
                {
                    m_PP2Logger.Properties.Channel1Pulses = m_PP2Logger.Properties.Channel2Pulses = 0.0;
                }
            }
        }

        private void cmbCutOffUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (txtCutOff.Text.Length > 0)
                {
                    UpdateCutOffTextValue();
                }
            }
            catch
            {
                MessageBox.Show(resourceManager.GetString("srUnableToConvert"));
            }
        }

        private void UpdateCutOffTextValue()
        {
            // Turns the device's stored threshold back into mm/s before it is converted to the
            // display unit.
            double cutOff = m_PP2Logger.UnCalculateCutOffThreshold(m_PP2Logger.Properties.CutOffThreshold);
            cutOff = DataUnitsType.ConvertUnits(cutOff, (DalleRex.CommonData.DataUnitsEnum)(DataUnitsEnum.mm_s), (cmbCutOffUnits.SelectedItem as DataUnitsType).DataUnitsEnum);
            txtCutOff.Text = cutOff.ToString("F3");
        }

        private void cmbVelocityUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (txtVelocity.Text.Length > 0)
                {
                    UpdateVelocityTextValue();
                }
            }
            catch
            {
                MessageBox.Show(resourceManager.GetString("srUnableToConvert"));
            }
        }

        private void UpdateVelocityTextValue()
        {
            double velocity = DataUnitsType.ConvertUnits(m_PP2Logger.Properties.Velocity, (DalleRex.CommonData.DataUnitsEnum)DataUnitsEnum.m_s, ((cmbVelocityUnits.SelectedItem as DataUnitsType).DataUnitsEnum));
            txtVelocity.Text = velocity.ToString("F3");   
        }

        #endregion

        #region PlugInForm Required
        /// <summary>
        /// InitializeComponent already attaches these handlers. Adding them again without
        /// DisableEvents first would make each one fire twice.
        /// </summary>
        private void EnableEvents()
        {
            txtPipeDiameter.TextChanged += new EventHandler(txtPipeDiameter_TextChanged);
            txtVelocity.TextChanged += new EventHandler(txtVelocity_TextChanged);
            txtFlow.TextChanged += new EventHandler(txtFlow_TextChanged);
            cmbFlowUnits.SelectedIndexChanged += new EventHandler(cmbFlowUnits_SelectedIndexChanged);
            txtCutOff.TextChanged += new EventHandler(txtCutOff_TextChanged);
            cmbMaxFrequency.SelectedIndexChanged += new EventHandler(cmbMaxFrequency_SelectedIndexChanged);
            cmbPulseDuration.SelectedIndexChanged += new EventHandler(cmbPulseDuration_SelectedIndexChanged);
            chkResetTotalisers.CheckedChanged += new EventHandler(chkResetTotalisers_CheckedChanged);
            chkEmptyPipeDetection.CheckedChanged += new EventHandler(chkEmptyPipeDetection_CheckedChanged);
            chkEnergySaveMode.CheckedChanged += new EventHandler(chkEnergySaveMode_CheckedChanged);
            txtProfileFactor.TextChanged += new EventHandler(txtProfileFactor_TextChanged);
            txtInsertionFactor.TextChanged += new EventHandler(txtInsertionFactor_TextChanged);
            txtTimeConstant.TextChanged += new EventHandler(txtTimeConstant_TextChanged);
            txtSkipThreshold.TextChanged += new EventHandler(txtSkipThreshold_TextChanged);
            cmbPipeDiameterUnits.SelectedIndexChanged += new EventHandler(cmbPipeDiameterUnits_SelectedIndexChanged);
            cmbVelocityUnits.SelectedIndexChanged += new EventHandler(cmbVelocityUnits_SelectedIndexChanged);
            cmbCutOffUnits.SelectedIndexChanged += new EventHandler(cmbCutOffUnits_SelectedIndexChanged);
            txtFCal.TextChanged += new EventHandler(txtFCal_TextChanged);
        }

        private void DisableEvents()
        {
            // Removing with a new delegate works because delegates compare equal by target and
            // method.
            txtPipeDiameter.TextChanged -= new EventHandler(txtPipeDiameter_TextChanged);
            txtVelocity.TextChanged -= new EventHandler(txtVelocity_TextChanged);
            txtFlow.TextChanged -= new EventHandler(txtFlow_TextChanged);
            cmbFlowUnits.SelectedIndexChanged -= new EventHandler(cmbFlowUnits_SelectedIndexChanged);
            txtCutOff.TextChanged -= new EventHandler(txtCutOff_TextChanged);
            cmbMaxFrequency.SelectedIndexChanged -= new EventHandler(cmbMaxFrequency_SelectedIndexChanged);
            cmbPulseDuration.SelectedIndexChanged -= new EventHandler(cmbPulseDuration_SelectedIndexChanged);
            chkResetTotalisers.CheckedChanged -= new EventHandler(chkResetTotalisers_CheckedChanged);
            chkEmptyPipeDetection.CheckedChanged -= new EventHandler(chkEmptyPipeDetection_CheckedChanged);
            chkEnergySaveMode.CheckedChanged -= new EventHandler(chkEnergySaveMode_CheckedChanged);
            txtProfileFactor.TextChanged -= new EventHandler(txtProfileFactor_TextChanged);
            txtInsertionFactor.TextChanged -= new EventHandler(txtInsertionFactor_TextChanged);
            txtTimeConstant.TextChanged -= new EventHandler(txtTimeConstant_TextChanged);
            txtSkipThreshold.TextChanged -= new EventHandler(txtSkipThreshold_TextChanged);
            cmbPipeDiameterUnits.SelectedIndexChanged -= new EventHandler(cmbPipeDiameterUnits_SelectedIndexChanged);
            cmbVelocityUnits.SelectedIndexChanged -= new EventHandler(cmbVelocityUnits_SelectedIndexChanged);
            cmbCutOffUnits.SelectedIndexChanged -= new EventHandler(cmbCutOffUnits_SelectedIndexChanged);
            txtFCal.TextChanged -= new EventHandler(txtFCal_TextChanged);
        }

        public PlugIn.IPlugBI SourcePlugIn
        {
            get
            {
                return m_SourcePlugIn;
            }
        }

        /// <summary>
        /// False keeps this form open after the plug-in host creates it.
        /// </summary>
        public bool CloseAfterCreate
        {
            get { return false; }
        }

        public PlugIn.PWStatusBarPanel[] StatusBarPanels
        {
            get
            {
                // Null means no status bar panels, tool bars or property pages are supplied to the
                // host.
                return null;
            }
        }

        public PlugIn.PWToolBar[] ToolBars
        {
            get
            {
                return null;
            }
        }

        public PlugIn.PWTabPage[] PropertyPages
        {
            get
            {
                return null;
            }
        }

        public void ApplyProperties(object sender, PlugIn.PlugInPropertiesEventArgs e)
        {
        }
        #endregion
    }
}
