/*
 * A wizard form reads a logger's settings over its serial port and writes new ones. The user moves
 * through a setup-type page, a pipe page and a flow page, which share one panel. Read-back and
 * programming each run on a worker thread handed to a modal Progress dialog, and closing that
 * dialog aborts whatever thread objThread still holds. Worker code raises UpdateProgress, which
 * ProgramBasic_UpdateProgress posts to the UI thread, and it changes controls only through
 * UpdateUI or methods that marshal themselves. Programming checks the serial number from the last
 * read-back, then reads the device back before ProgramComplete shows success and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DalleRex.PlugIn;
using DalleRex.CommonLib;
using Valmebex.Logger.PrimeProbe2.UI.Basic;
using Valmebex.Utilities;
using Valmebex.Measure;
using Valmebex.CommonStuff;
using Valmebex.Logger.PrimeMag.UI;
using System.Threading;

namespace Valmebex.Logger.PrimeProbe2.UI
{
    public class ProgramBasic : Form, IPlugInForm
    {
        /// <summary>
        /// Owns components created with it, such as mnuBatteries, so Dispose can release them
        /// together.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DalleRexHeader dalleRexHeader1;
        private Button btnProgram;
        private Button btnRead;
        private PictureBox pictureBox2;
        private PictureBox pictureBox1;
        private DalleRexHeader dalleRexHeader2;
        private Button btnNext;
        private Panel pnlOptions;
        private Button btnBack;
        private Button btnBatteries;
        private ContextMenuStrip mnuBatteries;

        /// <summary>
        /// Releases the container only on an explicit Dispose (disposing true), then lets the base
        /// form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes, positions and text mostly come from the resource file, keyed by control name,
        /// through ApplyResources. Note that btnRead is wired to btnReadback_Click and btnNext to
        /// buttonNext_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgramBasic));
            this.btnProgram = new System.Windows.Forms.Button();
            this.btnRead = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.dalleRexHeader1 = new DalleRex.CommonLib.DalleRexHeader();
            this.dalleRexHeader2 = new DalleRex.CommonLib.DalleRexHeader();
            this.pnlOptions = new System.Windows.Forms.Panel();
            this.btnBatteries = new System.Windows.Forms.Button();
            this.mnuBatteries = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnProgram
            // 
            this.btnProgram.AccessibleDescription = null;
            this.btnProgram.AccessibleName = null;
            resources.ApplyResources(this.btnProgram, "btnProgram");
            this.btnProgram.BackgroundImage = null;
            this.btnProgram.Font = null;
            this.btnProgram.Name = "btnProgram";
            this.btnProgram.Click += new System.EventHandler(this.btnProgram_Click);
            // 
            // btnRead
            // 
            this.btnRead.AccessibleDescription = null;
            this.btnRead.AccessibleName = null;
            resources.ApplyResources(this.btnRead, "btnRead");
            this.btnRead.BackgroundImage = null;
            this.btnRead.Font = null;
            this.btnRead.Name = "btnRead";
            this.btnRead.Click += new System.EventHandler(this.btnReadback_Click);
            // 
            // btnBack
            // 
            this.btnBack.AccessibleDescription = null;
            this.btnBack.AccessibleName = null;
            resources.ApplyResources(this.btnBack, "btnBack");
            this.btnBack.BackgroundImage = null;
            this.btnBack.Font = null;
            this.btnBack.Name = "btnBack";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            this.btnNext.AccessibleDescription = null;
            this.btnNext.AccessibleName = null;
            resources.ApplyResources(this.btnNext, "btnNext");
            this.btnNext.BackgroundImage = null;
            this.btnNext.Font = null;
            this.btnNext.Name = "btnNext";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.AccessibleDescription = null;
            this.pictureBox2.AccessibleName = null;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(114)))), ((int)(((byte)(178)))));
            this.pictureBox2.BackgroundImage = null;
            this.pictureBox2.Font = null;
            this.pictureBox2.ImageLocation = null;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.AccessibleDescription = null;
            this.pictureBox1.AccessibleName = null;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Font = null;
            this.pictureBox1.ImageLocation = null;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // dalleRexHeader1
            // 
            this.dalleRexHeader1.AccessibleDescription = null;
            this.dalleRexHeader1.AccessibleName = null;
            resources.ApplyResources(this.dalleRexHeader1, "dalleRexHeader1");
            this.dalleRexHeader1.BackgroundImage = null;
            this.dalleRexHeader1.Font = null;
            this.dalleRexHeader1.LabelText = "Program";
            this.dalleRexHeader1.Name = "dalleRexHeader1";
            this.dalleRexHeader1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dalleRexHeader2
            // 
            this.dalleRexHeader2.AccessibleDescription = null;
            this.dalleRexHeader2.AccessibleName = null;
            resources.ApplyResources(this.dalleRexHeader2, "dalleRexHeader2");
            this.dalleRexHeader2.BackgroundImage = null;
            this.dalleRexHeader2.Font = null;
            this.dalleRexHeader2.LabelText = "";
            this.dalleRexHeader2.Name = "dalleRexHeader2";
            this.dalleRexHeader2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlOptions
            // 
            this.pnlOptions.AccessibleDescription = null;
            this.pnlOptions.AccessibleName = null;
            resources.ApplyResources(this.pnlOptions, "pnlOptions");
            this.pnlOptions.BackgroundImage = null;
            this.pnlOptions.Font = null;
            this.pnlOptions.Name = "pnlOptions";
            // 
            // btnBatteries
            // 
            this.btnBatteries.AccessibleDescription = null;
            this.btnBatteries.AccessibleName = null;
            resources.ApplyResources(this.btnBatteries, "btnBatteries");
            this.btnBatteries.BackgroundImage = null;
            this.btnBatteries.Name = "btnBatteries";
            this.btnBatteries.UseVisualStyleBackColor = true;
            this.btnBatteries.Click += new System.EventHandler(this.btnBatteries_Click);
            // 
            // mnuBatteries
            // 
            this.mnuBatteries.AccessibleDescription = null;
            this.mnuBatteries.AccessibleName = null;
            resources.ApplyResources(this.mnuBatteries, "mnuBatteries");
            this.mnuBatteries.BackgroundImage = null;
            this.mnuBatteries.Font = null;
            this.mnuBatteries.Name = "mnuBatteries";
            this.mnuBatteries.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.mnuBatteries.ShowImageMargin = false;
            // 
            // ProgramBasic
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.btnRead);
            this.Controls.Add(this.btnBatteries);
            this.Controls.Add(this.pnlOptions);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnProgram);
            this.Controls.Add(this.dalleRexHeader1);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.dalleRexHeader2);
            this.DoubleBuffered = true;
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "ProgramBasic";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Static, so every instance shares one lookup of the localized "sr..." strings from the
        /// Language resource in this assembly.
        /// </summary>
        private static ResourceManagerEx resMan = new ResourceManagerEx("Valmebex.Logger.PrimeProbe2.UI.Language", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Carries the values computed on the UI thread in btnProgram_Click to Program on the
        /// worker thread, passed as a plain object through the Progress dialog. Flow, Fcal and
        /// MaxVelocity are fixed at construction, while the other members can be set afterwards.
        /// </summary>
        public class BasicValues
        {
            private double dblFlow;
            private double dblFcal;
            private double dblMaxVelocity;
            private Unit currentUnit;
            private int iDVADRIndex;
            /// <summary>
            /// Setup stays Permanent unless a caller assigns another type.
            /// </summary>
            private SetupType.SetupTypes setuptype = SetupType.SetupTypes.Permanent;
            public BasicValues(double flow, double fcal, double maxVelocity)
            {
                dblFlow = flow;
                dblFcal = fcal;
                dblMaxVelocity = maxVelocity;
            }

            public SetupType.SetupTypes Setup
            {
                get { return setuptype; }
                set { setuptype = value; }
            }

            public Unit CurrentUnit
            {
                get { return currentUnit; }
                set { currentUnit = value; }
            }

            public double Flow
            {
                get { return dblFlow; }
            }

            public double Fcal
            {
                get { return dblFcal; }
            }

            public double MaxVelocity
            {
                get { return dblMaxVelocity; }
            }

            public int DVADRIndex
            {
                get { return iDVADRIndex; }
                set { iDVADRIndex = value; }
            }

        }

        private delegate void ProgramCompleteEvent();

        /// <summary>
        /// The form subscribes to this itself in the constructor, and the ProgressUpdate helpers
        /// raise it from whichever thread is working.
        /// </summary>
        public event ProgressUpdateEvent UpdateProgress;
        /// <summary>
        /// Raised only at the end of a Program run whose writes all succeeded.
        /// </summary>
        private event ProgramCompleteEvent ProgramComplete;
        /// <summary>
        /// Helper through which the worker threads change controls instead of touching them
        /// directly.
        /// </summary>
        private UpdateUI UI = new UpdateUI();
        private IPlugBI m_SourcePlugIn;
        private PrimeProbe2Logger m_logger;
        /// <summary>
        /// Serial number recorded by the last ReadBack that connected. Program refuses to write
        /// when the connected device reports a different one. It is empty until the first
        /// read-back.
        /// </summary>
        private string strCurrentSerial = string.Empty;
        /// <summary>
        /// The current progress dialog, replaced each time SetupProgressForm runs. The progress
        /// handlers ignore updates while it is null.
        /// </summary>
        private Progress progress;
        /// <summary>
        /// The worker now running. ReadBackThread or ProgramThread sets it, and the worker's
        /// finally block or the dialog's Closing handler clears it.
        /// </summary>
        private System.Threading.Thread objThread;
        /// <summary>
        /// True for the whole of a ReadBack, so FlowSettings can tell through IsReadingBack that
        /// its values are being filled from the device.
        /// </summary>
        private bool m_blnReadingBack = false;

        /// <summary>
        /// InitializeComponent must run before PopulateControl, because PopulateControl adds the
        /// first page into pnlOptions.
        /// </summary>
        public ProgramBasic(PrimeProbe2Logger logger, IPlugBI a_Source)
            : base()
        {
            m_SourcePlugIn = a_Source;
            this.m_logger = logger;

            InitializeComponent();
            this.UpdateProgress += new ProgressUpdateEvent(ProgramBasic_UpdateProgress);
            this.ProgramComplete += new ProgramCompleteEvent(ProgramBasic_ProgramComplete);
            PopulateControl();
        }

        /// <summary>
        /// The worker raises this. Off the UI thread it posts itself back with BeginInvoke and
        /// returns at once, so the worker goes on to its finally block while the message box and
        /// Close run on the UI thread.
        /// </summary>
        private void ProgramBasic_ProgramComplete()
        {
            if (this.InvokeRequired)
            {
                ProgramCompleteEvent pc = new ProgramCompleteEvent(ProgramBasic_ProgramComplete);
                this.BeginInvoke(pc);
            }
            else
            {
                MessageBox.Show(this, resMan.GetString("srProgramSuccess"));
                this.Close();
            }
        }

        #region Readback
        /// <summary>
        /// Worker body for read-back. The progress maximum is 10: the success path steps nine times
        /// and the finally block steps once more.
        /// </summary>
        private void ReadBack()
        {
            // Resets the bar and clears validation errors on both pages. ClearErrors marshals to
            // the UI thread by itself.
            ProgressUpdate.SetValue(UpdateProgress, this, 0);
            ClearErrors();
            try
            {
                // The pipe and flow pages exist even when the panel does not show them, because
                // PopulateControl creates all three pages up front.
                PipeSettings pipeSetting = (PipeSettings)GetControl(typeof(PipeSettings));
                FlowSettings flowSetting = (FlowSettings)GetControl(typeof(FlowSettings));
                // Set before connecting, so it is already true for every value written into the
                // pages below.
                this.m_blnReadingBack = true;
                ProgressUpdate.SetMax(UpdateProgress, this, 10);
                ProgressUpdate.SetText(UpdateProgress, this, resMan.GetString("srConnecting"));
                // Read-back passes null as the first argument to Connect, while Program passes the
                // form.
                if (m_logger.Connect(null, m_logger.SerialPort.Settings.Port))
                {
                    // The title shows the logger type and its version with two decimals, so a
                    // version of 1.5 shows as "1.50".
                    UI.SetText(this, string.Format("{0} - {1} {2:F2}", resMan.GetString("srPrimeProbe2"), m_logger.Version.LoggerType, m_logger.Version.Version));
                    // Recorded for the serial check Program makes before writing.
                    strCurrentSerial = m_logger.SerialNumber;
                    ProgressUpdate.Step(UpdateProgress, this);
                    int pipediameter = m_logger.GetPipeDiameter();
                    ProgressUpdate.SetText(UpdateProgress, this, resMan.GetString("srReading"));
                    ProgressUpdate.Step(UpdateProgress, this);

                    // Only sensor model 16 fills the pages. Any other model shows a message and
                    // disables Back, Program and Next.
                    if (m_logger.GetSensorModel() == 16)
                    {
                        SensorInsertion insertion = m_logger.GetSensorInsertionPosition();
                        ProgressUpdate.Step(UpdateProgress, this);
                        UI.SetText(pipeSetting.PipeDiameterBox, pipediameter.ToString());
                        ProgressUpdate.Step(UpdateProgress, this);
                        UI.SetComboBoxValue(pipeSetting.SensorInsertionCombo, insertion.Value);
                        ProgressUpdate.Step(UpdateProgress, this);
                        // The max-flow box is set to 0.00 rather than to a value read from the
                        // device.
                        UI.SetText(flowSetting.MaxFlowBox, 0.0.ToString("F2"));
                        ProgressUpdate.Step(UpdateProgress, this);
                        Unit currentflowunit = m_logger.GetFlowUnits();
                        ProgressUpdate.Step(UpdateProgress, this);
                        UI.SetComboBoxValue(flowSetting.UnitsCombo, currentflowunit.Name);
                        ProgressUpdate.Step(UpdateProgress, this);
                        bool energysaving = m_logger.GetEnergySaving();
                        UI.SetChecked(pipeSetting.EnergySavingCheck, energysaving);
                        ProgressUpdate.Step(UpdateProgress, this);
                        BatteryStatusEventArgs batt = m_logger.GetBatteryStatus();
                        UpdateBattery(batt);
                        // Next and the options panel are enabled only after a successful read of
                        // model 16.
                        UI.EnableControl(btnNext, true);
                        UI.EnableControl(pnlOptions, true);
                    }
                    else
                    {
                        UI.ShowMessageBox(this, resMan.GetString("srWrongSensor"));
                        UI.EnableControl(this.btnBack, false);
                        UI.EnableControl(this.btnProgram, false);
                        UI.EnableControl(this.btnNext, false);
                    }
                }
                else
                {
                    UI.ShowMessageBox(this, resMan.GetString("srFailedToConnect"));
                }
            }
            catch (ThreadAbortException)
            {
                // Reached when the Closing handler aborts this thread. The finally block below
                // still runs.
                UI.ShowMessageBox(this, resMan.GetString("srOperationCancelled"));
            }
            catch (Exception ex)
            {
                UI.ShowMessageBox(this, ex.Message);
            }
            finally
            {
                // Runs for every outcome: the last progress step, disconnecting, clearing the
                // read-back flag, forgetting the thread and closing the dialog. When Program calls
                // this method, this is also what closes Program's dialog.
                ProgressUpdate.Step(UpdateProgress, this);
                m_logger.Disconnect();
                this.m_blnReadingBack = false;
                objThread = null;
                if (progress != null) { UI.Close(progress); }
            }
        }
        #endregion

        #region Program
        /// <summary>
        /// Worker body for programming. Its argument is the BasicValues given to the Progress
        /// dialog, and it relies on Thread(Program) matching ParameterizedThreadStart. The maximum
        /// of 8 is two opening steps, four from either switch branch, then two threshold steps.
        /// </summary>
        private void Program(object basicValues)
        {
            // Stays true only if every write succeeds. It decides both the follow-up read-back and
            // whether ProgramComplete is raised.
            bool blnReadback = true;
            try
            {
                ProgressUpdate.SetMax(UpdateProgress, this, 8);
                ProgressUpdate.SetText(UpdateProgress, this, resMan.GetString("srConnecting"));
                BasicValues values = (BasicValues)basicValues;
                if (m_logger.Connect(this, m_logger.SerialPort.Settings.Port))
                {
                    // Writes go ahead only when the connected device reports the serial recorded
                    // by the last ReadBack. Otherwise the message shows the recorded serial.
                    if (strCurrentSerial == m_logger.SerialNumber)
                    {
                        ProgressUpdate.SetText(UpdateProgress, this, resMan.GetString("srProgramming"));
                        ProgressUpdate.Step(UpdateProgress, this);

                        // Set the pipe diameter.
                        m_logger.SetPipeDiameter(m_logger.Properties.PipeDiameter).CheckReturn(resMan.GetString("srSettingPipeDiameter"));
                        ProgressUpdate.Step(UpdateProgress, this);

                        // The pipe diameter, the thresholds and the time constant come from
                        // m_logger.Properties, which btnProgram_Click filled. The writes in this
                        // switch depend on the setup type.
                        switch (values.Setup)
                        {
                            // Flow profiling writes only energy saving. Its four steps keep the
                            // bar's total at 8.
                            case SetupType.SetupTypes.FlowProfiling://Flow Profiling
                                m_logger.SetEnergySaving(m_logger.Properties.EnergySaving);
                                ProgressUpdate.Step(UpdateProgress, this);
                                ProgressUpdate.Step(UpdateProgress, this);
                                ProgressUpdate.Step(UpdateProgress, this);
                                ProgressUpdate.Step(UpdateProgress, this);
                                break;
                            case SetupType.SetupTypes.SurveyMode://Survey Mode
                            case SetupType.SetupTypes.Permanent:
                                // Set the Flow unit.
                                m_logger.SetFlowUnits(values.CurrentUnit).CheckReturn(resMan.GetString("srSettingFlowUnits"));

                                // get Flow-Unit back from device
                                Unit flowUnit = m_logger.GetFlowUnits();
                                // The device reports its flow unit after the write, and the
                                // full-scale flow is converted into that reported unit rather than
                                // into the unit that was sent.
                                ProgressUpdate.Step(UpdateProgress, this);

                                m_logger.SetSensorInsertionPosition(m_logger.Properties.InsertionPosition.Value);

                                //convert the flow
                                double fullscaleFlow = values.CurrentUnit.ConvertTo(values.Flow, flowUnit);
                                ProgressUpdate.Step(UpdateProgress, this);

                                // Set the full scale flow rate.
                                m_logger.SetFlowRateFullScale1(fullscaleFlow);
                                ProgressUpdate.Step(UpdateProgress, this);

                                // Write the channel one and two PV.
                                m_logger.SetChannel1PulseValue(values.Fcal).CheckReturn(resMan.GetString("srSettingCh1PV"));
                                // Channel 2 gets the same Fcal value as channel 1. Each write
                                // checks its result against its own message.
                                m_logger.SetChannel2PulseValue(values.Fcal).CheckReturn(resMan.GetString("srSettingCh2PV"));

                                ProgressUpdate.Step(UpdateProgress, this);
                                m_logger.SetEnergySaving(m_logger.Properties.EnergySaving);
                                break;
                        }

                        // Written for every setup type, after the branch-specific writes.
                        m_logger.SetCutOffThreshold(m_logger.Properties.CutOffThreshold);
                        ProgressUpdate.Step(UpdateProgress, this);
                        m_logger.SetSkipThreshold(m_logger.Properties.SkipThreshold);
                        ProgressUpdate.Step(UpdateProgress, this);
                        m_logger.SetTimeConstant(m_logger.Properties.TimeConstant);
                    }
                    else
                    {
                        // A mismatch skips both the read-back and the completion message.
                        blnReadback = false;
                        UI.ShowMessageBox(this, resMan.GetString("srDifferentSerialNumber") + strCurrentSerial);
                    }
                }
                else
                {
                    blnReadback = false;
                    UI.ShowMessageBox(this, resMan.GetString("srFailedToConnect"));
                }
            }
            catch (Exception ex)
            {
                // Any exception from a write or a return check ends programming. Only its message
                // is shown.
                blnReadback = false;
                UI.ShowMessageBox(this, ex.Message);
            }
            finally
            {
                // On success, ReadBack runs on this same thread, reconnecting, refreshing the
                // pages and closing the dialog in its own finally block. After that, Disconnect is
                // called again and ProgramComplete posts the success message.
                if (blnReadback) { ReadBack(); }
                m_logger.Disconnect();
                if (blnReadback && ProgramComplete != null) { ProgramComplete(); }
                // On the failure paths, these two lines are what clear the thread and close the
                // dialog.
                objThread = null;
                if (progress != null) { UI.Close(progress); }
            }
        }
        #endregion

        /// <summary>
        /// Creates one instance of each page, wires its events and registers it in controls. Only
        /// the setup page goes into the panel. GetControl depends on there being exactly one page
        /// per type.
        /// </summary>
        private void PopulateControl()
        {
            SetupType setuptype = new SetupType();
            PipeSettings pipesetting = new PipeSettings();
            FlowSettings flowsettings = new FlowSettings();
            pipesetting.UpdateMaxFlow += new PipeSettings.UpdateMaxFlowHandler(pipesettings_UpdateMaxFlow);
            flowsettings.UpdateMaxFlow += new FlowSettings.UpdateMaxFlowHandler(flowsettings_UpdateMaxFlow);
            flowsettings.IsReadingBack += new FlowSettings.IsReadingBackHandler(flowsettings_IsReadingBack);
            setuptype.TypeChanged += new SetupType.TypeChangedHandler(setuptype_TypeChanged);
            controls.Add(setuptype);
            controls.Add(pipesetting);
            controls.Add(flowsettings);
            pnlOptions.Controls.Add(setuptype);
            currentcontrol = setuptype;
        }

        private void setuptype_TypeChanged(SetupType.SetupTypes type)
        {
            SetupTypeChanged(type);
        }

        private bool flowsettings_IsReadingBack()
        {
            // Lets FlowSettings ask whether a read-back is in progress.
            return m_blnReadingBack;
        }

        /// <summary>
        /// The flow page reports only its velocity, so the current pipe text is fetched to give
        /// UpdateMaxFlow both inputs.
        /// </summary>
        private void flowsettings_UpdateMaxFlow(string strmaxVelocity)
        {
            PipeSettings pipesettings = (PipeSettings)GetControl(typeof(PipeSettings));
            UpdateMaxFlow(pipesettings.PipeDiameterBox.Text, strmaxVelocity);
        }

        /// <summary>
        /// The pipe page reports only its diameter, so the current velocity text is fetched from
        /// the flow page.
        /// </summary>
        private void pipesettings_UpdateMaxFlow(string strpipe)
        {
            FlowSettings flowsettings = (FlowSettings)GetControl(typeof(FlowSettings));
            UpdateMaxFlow(strpipe, flowsettings.MaxVelocityBox.Text);
        }

        /// <summary>
        /// Marshals to the UI thread through the argument-less Progress_Clear delegate type, then
        /// clears the errors on both input pages.
        /// </summary>
        private void ClearErrors()
        {
            if (this.InvokeRequired)
            {
                Progress_Clear pc = new Progress_Clear(ClearErrors);
                this.BeginInvoke(pc);
            }
            else
            {
                PipeSettings pipesettings = (PipeSettings)GetControl(typeof(PipeSettings));
                FlowSettings flowsettings = (FlowSettings)GetControl(typeof(FlowSettings));
                pipesettings.ClearErrors();
                flowsettings.ClearErrors();
            }
        }

        private delegate void UpdateBatteryEvent(BatteryStatusEventArgs e);
        /// <summary>
        /// Rebuilds the battery menu on the UI thread, one item per percentage. For example, 7
        /// shows as "07 %". A value outside 0–100 makes ProgressBar.Value throw. The button is
        /// visible only when there is at least one battery.
        /// </summary>
        private void UpdateBattery(BatteryStatusEventArgs e)
        {
            if (this.InvokeRequired)
            {
                UpdateBatteryEvent ub = new UpdateBatteryEvent(UpdateBattery);
                this.BeginInvoke(ub, e);
            }
            else
            {
                this.mnuBatteries.Items.Clear();
                e.Batteries.ForEach(bat =>
                    {
                        ProgressMenuItemContainer item = new ProgressMenuItemContainer();
                        (item.Control as ProgressMenuItem).ProgressBar.Maximum = 100;
                        (item.Control as ProgressMenuItem).ProgressBar.Value = bat;
                        (item.Control as ProgressMenuItem).Text = bat.ToString("D2") + " %";
                        this.mnuBatteries.Items.Add(item);
                    });
                this.btnBatteries.Visible = this.mnuBatteries.Items.Count > 0;
            }
        }

        #region Optionmethods
        /// <summary>
        /// Acts only when the flow page is in automatic mode. It computes flow in litres per second
        /// from diameter and velocity, converts it to the page's unit and shows it with two
        /// decimals. An empty input or a parse failure blanks the box, and manual mode leaves the
        /// box untouched.
        /// </summary>
        private void UpdateMaxFlow(string strPipe, string strVelocity)
        {
            FlowSettings flowsetting = (FlowSettings)GetControl(typeof(FlowSettings));
            try
            {
                if (flowsetting.IsAutomatic)
                {
                    if (strVelocity.Length > 0 && strPipe.Length > 0)
                    {
                        double dblPipe = Convert.ToDouble(strPipe);
                        double dblMaxVelocity = Convert.ToDouble(strVelocity);
                        double flow = this.m_logger.CalculateFlow(dblPipe, dblMaxVelocity);

                        Unit l_SourceUnit = FlowUnit.GetUnit(FlowUnit.Units.LitersPerSecond);
                        Unit l_TargetUnit = flowsetting.CurrentUnit;
                        double newflow = l_SourceUnit.ConvertTo(flow, l_TargetUnit);
                        flowsetting.MaxFlowBox.Text = newflow.ToString("F2");
                    }
                    else
                        flowsetting.MaxFlowBox.Text = "";
                }
            }
            catch { flowsetting.MaxFlowBox.Text = ""; }
        }

        /// <summary>
        /// Creates the thread but does not start it. The thread goes to the Progress dialog, and
        /// objThread keeps it so it can be aborted.
        /// </summary>
        private System.Threading.Thread ReadBackThread()
        {
            objThread = new Thread(ReadBack);
            objThread.Name = "Readback Basic - PrimeProbe 2";
            return objThread;
        }

        /// <summary>
        /// Same as ReadBackThread, but Program takes an object, so the thread is created with
        /// ParameterizedThreadStart.
        /// </summary>
        private System.Threading.Thread ProgramThread()
        {
            objThread = new Thread(Program);
            objThread.Name = "Program Basic - PrimeProbe 2";
            return objThread;
        }

        /// <summary>
        /// Overload for programming, which also hands the BasicValues to the dialog for the
        /// thread's argument.
        /// </summary>
        private void SetupProgressForm(string a_strTitle, System.Threading.Thread thread, object values)
        {
            progress = new Progress(thread, values);
            progress.Text = a_strTitle;
            // Every dialog gets the handler that aborts a thread still running when the dialog
            // closes.
            progress.Closing += new System.ComponentModel.CancelEventHandler(this.m_frmProgress_Closing);
        }

        private void SetupProgressForm(string a_strTitle, System.Threading.Thread thread)
        {
            progress = new Progress(thread);
            progress.Text = a_strTitle;
            progress.Closing += new System.ComponentModel.CancelEventHandler(this.m_frmProgress_Closing);
        }

        #region Events
        private void btnReadback_Click(object sender, EventArgs e)
        {
            // ShowDialog is modal, so the form stays blocked until the worker or the user closes
            // the dialog.
            SetupProgressForm(resMan.GetString("srReadback"), ReadBackThread());
            progress.ShowDialog(this);
        }
        private void btnProgram_Click(object sender, EventArgs e)
        {
            // Gathers the page inputs into m_logger.Properties and BasicValues, shows the computed
            // Fcal, then runs Program under a progress dialog.
            PipeSettings pipesetting = (PipeSettings)GetControl(typeof(PipeSettings));
            FlowSettings flowsettings = (FlowSettings)GetControl(typeof(FlowSettings));
            SetupType setuptype = (SetupType)GetControl(typeof(SetupType));

            // Both validations always run, so both pages show their errors. Flow profiling goes
            // ahead even when either fails.
            bool p_flow = pipesetting.ValidatePipeDiameter();
            bool p_diameter = flowsettings.ValidateMaxFlow(pipesetting.PipeDiameterBox.Text, m_logger);
            if ((p_flow && p_diameter != false) || setuptype.SelectedType == SetupType.SetupTypes.FlowProfiling)
            {
                setuptype.SetType(m_logger);
                m_logger.Properties.FlowUnits = flowsettings.UnitsCombo.SelectedItem as FlowUnit;
                // The diameter box is parsed only outside flow profiling. In flow profiling,
                // Properties.PipeDiameter keeps its earlier value.
                if (setuptype.SelectedType != SetupType.SetupTypes.FlowProfiling) { m_logger.Properties.PipeDiameter = Convert.ToInt32(pipesetting.PipeDiameterBox.Text); }
                m_logger.Properties.InsertionPosition = (SensorInsertion)pipesetting.SensorInsertionCombo.SelectedItem;
                if (pipesetting.EnergySavingCheck.Visible)
                {
                    m_logger.Properties.EnergySaving = pipesetting.EnergySavingCheck.Checked;
                }
                // With bytTypeOfFCal at 0, l_DisplayUnit becomes the unit chosen on the flow page.
                byte bytTypeOfFCal = 0;

                // Unconverted flow
                double dblMaxVelocity = Convert.ToDouble(flowsettings.MaxVelocityBox.Text);
                double dblFlow = 0.0;

                Unit l_DisplayUnit = bytTypeOfFCal == 0 ? m_logger.Properties.FlowUnits : FlowUnit.GetUnit(FlowUnit.Units.LitersPerSecond);

                // Get flow and Full Scale flow
                double dblFcal = this.GetFcal(m_logger.Properties.PipeDiameter, dblMaxVelocity, ref dblFlow, l_DisplayUnit);

                // Overwrites the flow returned by GetFcal through ref with the flow at a fixed
                // velocity of 5.0 for this diameter, converted from litres per second into the
                // display unit.
                dblFlow = new FlowUnit(FlowUnit.Units.LitersPerSecond).ConvertTo(m_logger.CalculateFlow(m_logger.Properties.PipeDiameter, 5.0), l_DisplayUnit);

                // Bundled for the worker thread, which reads it through its object parameter.
                BasicValues basicvalues = new BasicValues(dblFlow, dblFcal, dblMaxVelocity);
                basicvalues.CurrentUnit = l_DisplayUnit;
                basicvalues.Setup = setuptype.SelectedType;

                // The Fcal figure is shown, with two decimals, only for setup types that write
                // pulse values, before the progress dialog opens.
                if (basicvalues.Setup != SetupType.SetupTypes.FlowProfiling)
                {
                    MessageBox.Show(this, string.Format("{0} = {1:F2} {2}", resMan.GetString("srFcal"), dblFcal, resMan.GetString("srLitresPulses")));
                }

                SetupProgressForm(resMan.GetString("srProgram"), ProgramThread(), basicvalues);
                progress.ShowDialog(this);
            }
            else
            {
                MessageBox.Show(this, resMan.GetString("srNoValue"));
            }
        }

        #region gets
        /// <summary>
        /// In automatic mode the flow is computed in litres per second and converted into
        /// currentunit. In manual mode the typed max flow is taken as already in currentunit.
        /// Either way, that flow is converted back to litres per second for CalculateFcal together
        /// with the selected logger type.
        /// </summary>
        private double GetFcal(int intPipeDiameter, double dblMaxVelocity, ref double dblFlow, Unit currentunit)
        {
            FlowSettings flowsetting = (FlowSettings)GetControl(typeof(FlowSettings));
            Unit l_SourceUnit;

            if (flowsetting.IsAutomatic)
            {
                dblFlow = this.m_logger.CalculateFlow(intPipeDiameter, dblMaxVelocity);
                l_SourceUnit = FlowUnit.GetUnit(FlowUnit.Units.LitersPerSecond);
                dblFlow = l_SourceUnit.ConvertTo(dblFlow, currentunit);
            }
            else
            {
                dblFlow = Convert.ToDouble(flowsetting.MaxFlowBox.Text);
            }

            // return the calculated Fcal
            double fcal = this.m_logger.CalculateFcal(currentunit.ConvertTo(dblFlow, FlowUnit.GetUnit(FlowUnit.Units.LitersPerSecond)), (LoggerInfo)flowsetting.LoggerTypeCombo.SelectedItem);
            return fcal;
        }
        #endregion

        /// <summary>
        /// Aborts the worker only if objThread still holds it. A worker that finished clears
        /// objThread before closing the dialog, so a normal close does nothing here.
        /// </summary>
        private void m_frmProgress_Closing(System.Object sender, System.ComponentModel.CancelEventArgs e)
        {
            string strCancelMessage = resMan.GetString("srOperationCancelled");

            if (objThread != null)
            {
                objThread.Abort(strCancelMessage);
                objThread = null;
            }
        }
        #endregion
        #endregion

        #region Setup overview

        private void SetupTypeChanged(SetupType.SetupTypes type)
        {
            // Energy saving is offered only for survey mode. Flow profiling can be programmed
            // straight from the first page, while the other types must go on to the later pages
            // first.
            PipeSettings pipesetting = (PipeSettings)GetControl(typeof(PipeSettings));
            pipesetting.EnergySavingCheck.Visible = type == SetupType.SetupTypes.SurveyMode;
            this.btnNext.Enabled = type != SetupType.SetupTypes.FlowProfiling;
            this.btnProgram.Enabled = type == SetupType.SetupTypes.FlowProfiling;
        }

        // Use to navigate through the pages
        private void buttonNext_Click(object sender, EventArgs e)
        {
            // The page order is setup, then pipe, then flow, and flow profiling never leaves the
            // setup page. Reaching the flow page turns Next off and Program on.
            this.btnBack.Enabled = true;
            SetupType typecontrol = (SetupType)GetControl(typeof(SetupType));
            Type currentcontroltype = currentcontrol.GetType();
            if (currentcontroltype == typeof(SetupType))
            {
                if (typecontrol.SelectedType != SetupType.SetupTypes.FlowProfiling)
                    ChangePage(typeof(PipeSettings));
            }
            else if (currentcontroltype == typeof(PipeSettings))
            {
                ChangePage(typeof(FlowSettings));
                btnNext.Enabled = false;
                btnProgram.Enabled = true;
            }
        }

        // Back
        private void btnBack_Click(object sender, EventArgs e)
        {
            // Steps back one page. On the setup page nothing changes apart from Next being
            // enabled.
            btnNext.Enabled = true;
            Type currentcontroltype = currentcontrol.GetType();
            if (currentcontroltype == typeof(SetupType))
            {
            }
            else if (currentcontroltype == typeof(PipeSettings))
            {
                ChangePage(typeof(SetupType));
                btnBack.Enabled = false;
            }
            else if (currentcontroltype == typeof(FlowSettings))
            {
                ChangePage(typeof(PipeSettings));
                btnProgram.Enabled = false;
            }
        }
        #endregion

        #region Controlmethods
        /// <summary>
        /// Swaps the panel's content. The pages stay in controls, so values already entered survive
        /// moving between them.
        /// </summary>
        private void ChangePage(Type controltype)
        {
            currentcontrol = GetControl(controltype);
            pnlOptions.Controls.Clear();
            pnlOptions.Controls.Add(currentcontrol);
        }

        /// <summary>
        /// Holds one instance each of SetupType, PipeSettings and FlowSettings, in creation order.
        /// </summary>
        private List<Control> controls = new List<Control>();
        private Control currentcontrol;

        /// <summary>
        /// Matches on the exact runtime type and returns null if no page of that type was
        /// registered.
        /// </summary>
        private Control GetControl(Type controltype)
        {
            return controls.Find(ctrl => ctrl.GetType() == controltype);
        }
        #endregion

        /// <summary>
        /// Runs on the thread that raised the event. Each update type is posted with BeginInvoke to
        /// the matching delegate, so the dialog changes on the UI thread. Value and Max are
        /// converted to int first.
        /// </summary>
        void ProgramBasic_UpdateProgress(object sender, ProgressUpdate e)
        {
            if (progress != null)
            {
                switch (e.Type)
                {
                    case ProgressUpdate.UpdateType.Text:
                        Progress_SetText pt = new Progress_SetText(this.SetTextDelegate);
                        this.BeginInvoke(pt, e.Value);
                        break;
                    case ProgressUpdate.UpdateType.Value:
                        Progress_SetValue pv = new Progress_SetValue(this.SetValueDelegate);
                        this.BeginInvoke(pv, new object[] { System.Convert.ToInt32(e.Value) });
                        break;
                    case ProgressUpdate.UpdateType.Max:
                        Progress_SetMax psm = new Progress_SetMax(this.SetMaxValueDelegate);
                        this.BeginInvoke(psm, new object[] { System.Convert.ToInt32(e.Value) });
                        break;
                    case ProgressUpdate.UpdateType.Increment:
                        Progress_Increment pi = new Progress_Increment(this.IncrementDelegate);
                        this.BeginInvoke(pi);
                        break;
                    case ProgressUpdate.UpdateType.Clear:
                        Progress_Clear pc = new Progress_Clear(this.ClearDelegate);
                        this.BeginInvoke(pc);
                        break;
                }
            }
        }

        #region IPlugInForm

        public IPlugBI SourcePlugIn
        {
            get { return m_SourcePlugIn; }
        }

        public bool CloseAfterCreate
        {
            // The host keeps this form open after creating it.
            get { return false; }
        }

        public PWStatusBarPanel[] StatusBarPanels
        {
            // Null here, like ToolBars and PropertyPages, means the form adds nothing of that kind
            // to the host.
            get { return null; }
        }

        public PWToolBar[] ToolBars
        {
            get { return null; }
        }

        public PWTabPage[] PropertyPages
        {
            get { return null; }
        }

        /// <summary>
        /// Property changes from the host have no effect on this form.
        /// </summary>
        public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
        {
        }

        #endregion

        #region ProgressWindow

        /// <summary>
        /// These run on the UI thread through the BeginInvoke calls in ProgramBasic_UpdateProgress.
        /// </summary>
        private void SetTextDelegate(string a_strMessage)
        {
            progress.HeaderText = a_strMessage;
        }

        private void SetValueDelegate(int a_intValue)
        {
            progress.Value = a_intValue;
        }

        private void SetMaxValueDelegate(int a_intMaxValue)
        {
            progress.Max = a_intMaxValue;
        }

        private void ClearDelegate()
        {
            progress.Value = 0;
        }

        private void IncrementDelegate()
        {
            // Each step adds one, so ReadBack's ten steps fill a maximum of 10.
            progress.Value += 1;
        }

        private void ProgressCloseDelegate()
        {
            progress.Close();
        }

        #endregion

        private void btnBatteries_Click(object sender, EventArgs e)
        {
            // Opens the battery menu at the mouse position.
            this.mnuBatteries.Show(Cursor.Position);
        }
    }

}
