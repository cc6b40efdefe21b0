/*
 * Reads and writes the settings of a PrimeProbe 2 logger through five settings pages, with a
 * factors page kept apart from them. Each readback or program run happens on a background worker
 * thread while a modal progress dialog is shown. A button click builds the worker and hands it to
 * a Progress form, whose Load starts it. The logger's UpdateProgress events are then marshalled
 * onto that dialog. Readback refreshes the pages and stores the serial number that Program later
 * writes with. Program reuses Readback on the same thread, using blnInProgram to keep the dialog
 * open, and leaves listChanges for the click handler to show on the pages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DalleRex.CommonLib;
using DalleRex.PlugIn;
using Valmebex.Logger.PrimeProbe2;

namespace Valmebex.Logger.PrimeMag.UI
{
    public class ProgramAdv : Form, IPlugInForm
    {
        /// <summary>
        /// Looks up localized titles and messages by key from the Language resources of this
        /// assembly; shared by every instance.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("Valmebex.Logger.PrimeMag.UI.Language",
                            Assembly.GetExecutingAssembly());

        /// <summary>
        /// Called from the worker thread to set the form caption and to show message boxes.
        /// </summary>
        UpdateUI UI = new UpdateUI();

        #region IPlugInForm Members

        public DalleRex.PlugIn.IPlugBI SourcePlugIn
        {
            get { return m_SourcePlugIn; }
        }

        public bool CloseAfterCreate
        {
            get { return false; }
        }

        public DalleRex.PlugIn.PWStatusBarPanel[] StatusBarPanels
        {
            get { return null; }
        }

        public DalleRex.PlugIn.PWToolBar[] ToolBars
        {
            get { return null; }
        }

        public DalleRex.PlugIn.PWTabPage[] PropertyPages
        {
            get { return null; }
        }

        public void ApplyProperties(object sender, DalleRex.PlugIn.PlugInPropertiesEventArgs e)
        {

        }

        #endregion

        private DalleRexHeader dalleRexHeader1;
        private PropertiesControl m_objPropertiesControl;
        private DalleRexHeader dalleRexHeader2;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private Button btnProgram;
        private Button btnReadback;
        /// <summary>
        /// Worker for the current operation; set by ReadBackThread or ProgramThread, cleared in
        /// Readback's finally and when the dialog closes.
        /// </summary>
        private Thread objThread;
        /// <summary>
        /// Created anew on each click, so progress events raised before the first click find it
        /// null and are dropped.
        /// </summary>
        private Progress m_frmProgress;
        private IPlugBI m_SourcePlugIn;
        private PrimeProbe2Logger m_PP2Logger;
        private Container components = null;
        private ProfileFactors m_FactorsPage;
        private TreeNode trnPrimeProbe2;
        /// <summary>
        /// Serial number from the last successful readback, passed to ProgramAll; stays empty until
        /// a readback succeeds.
        /// </summary>
        private string strCurrentSerialNummber = string.Empty;
        /// <summary>
        /// Differences found by the last Program run, read by btnProgram_Click once the dialog has
        /// closed.
        /// </summary>
        private List<ChangeInfo> listChanges = new List<ChangeInfo>(); 
        /// <summary>
        /// Set while Program runs, so the nested Readback leaves the progress dialog open.
        /// </summary>
        private bool blnInProgram = false;
        /// <summary>
        /// Settings pages in tree order; each must implement AdvInterface, since the loops cast
        /// every element to it, and the factors page is not among them.
        /// </summary>
        private List<UserControl> usercontrols = new List<UserControl>();




        #region Constructors

        public ProgramAdv(IPlugBI a_Source, PrimeProbe2Logger a_PP2Logger)
        {
            InitializeComponent();

            m_SourcePlugIn = a_Source;
            m_PP2Logger = a_PP2Logger;
            // The logger raises this event from the worker thread; the handler forwards it to the
            // UI thread.
            m_PP2Logger.UpdateProgress += new ProgressUpdateEvent(m_PP2Logger_UpdateProgress);

            // The pages take the logger in their constructors, so they are built only after
            // m_PP2Logger is assigned.
            PopulateControl();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgramAdv));
            this.dalleRexHeader1 = new DalleRex.CommonLib.DalleRexHeader();
            this.m_objPropertiesControl = new DalleRex.CommonLib.PropertiesControl();
            this.dalleRexHeader2 = new DalleRex.CommonLib.DalleRexHeader();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.btnProgram = new System.Windows.Forms.Button();
            this.btnReadback = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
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
            // m_objPropertiesControl
            // 
            this.m_objPropertiesControl.AccessibleDescription = null;
            this.m_objPropertiesControl.AccessibleName = null;
            resources.ApplyResources(this.m_objPropertiesControl, "m_objPropertiesControl");
            this.m_objPropertiesControl.BackgroundImage = null;
            this.m_objPropertiesControl.DockFillPages = false;
            this.m_objPropertiesControl.Font = null;
            this.m_objPropertiesControl.Name = "m_objPropertiesControl";
            this.m_objPropertiesControl.SelectedPage = null;
            this.m_objPropertiesControl.TreeWidth = 160;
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
            // btnReadback
            // 
            this.btnReadback.AccessibleDescription = null;
            this.btnReadback.AccessibleName = null;
            resources.ApplyResources(this.btnReadback, "btnReadback");
            this.btnReadback.BackgroundImage = null;
            this.btnReadback.Font = null;
            this.btnReadback.Name = "btnReadback";
            this.btnReadback.Click += new System.EventHandler(this.btnReadback_Click);
            // 
            // ProgramAdv
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.btnReadback);
            this.Controls.Add(this.dalleRexHeader1);
            this.Controls.Add(this.m_objPropertiesControl);
            this.Controls.Add(this.btnProgram);
            this.Controls.Add(this.dalleRexHeader2);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Font = null;
            this.Name = "ProgramAdv";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region UI Thread Methods

        private Thread ReadBackThread()
        {
            // The thread is not started here; Progress_Load starts it, so work begins only once
            // the dialog exists to receive progress updates.
            objThread = new Thread(new ThreadStart(Readback));
            // A background thread does not keep the process alive if the host closes during a
            // transfer.
            objThread.IsBackground = true;
            objThread.Name = "Readback PrimeProbe 2 Advanced";

            return objThread;
        }

        private Thread ProgramThread()
        {
            objThread = new Thread(new ThreadStart(Program));
            objThread.IsBackground = true;
            objThread.Name = "Program PrimeProbe 2 Advanced";

            return objThread;
        }

        private void SetupProgressForm(string a_strTitle, Thread thread)
        {
            m_frmProgress = new Progress(thread);

            m_frmProgress.Text = a_strTitle;
            m_frmProgress.Closing += new CancelEventHandler(m_frmProgress_Closing);
        }

        private void PopulateControl()
        {

            usercontrols.Add(new Sensor(m_PP2Logger));
            usercontrols.Add(new Scales(m_PP2Logger));
            usercontrols.Add(new Measure(m_PP2Logger));
            usercontrols.Add(new OutputsCtrl(m_PP2Logger));
            usercontrols.Add(new Display(m_PP2Logger));
            m_FactorsPage = new ProfileFactors(m_PP2Logger);


            // All five pages are placed under this single category node, and AddFactorsPage later
            // uses the same node.
            trnPrimeProbe2 = m_objPropertiesControl.AddCategory(resourceManager.GetString("srAdvOptions"));

            foreach (UserControl control in usercontrols)
                m_objPropertiesControl.AddPage(trnPrimeProbe2, control);


            // Opens on the Sensor page, the first one added.
            m_objPropertiesControl.SelectedPage = usercontrols[0];
        }

        private delegate void CloseProgressForm();

        private void CloseProgress()
        {
            // Invoke waits for the UI thread, so the worker continues only once the dialog is
            // closed; Program relies on this to show its messages afterwards.
            if (m_frmProgress.InvokeRequired)
            {
                CloseProgressForm parms = new CloseProgressForm(CloseProgress);

                this.Invoke(parms);

                return;
            }

            m_frmProgress.Close();
        }

        private delegate void SetEnabled(bool blnEnabled);

        private void SetProgramButton(bool blnEnabled)
        {
            if (btnProgram.InvokeRequired)
            {
                SetEnabled parms = new SetEnabled(SetProgramButton);

                // BeginInvoke queues the change without blocking the worker.
                this.BeginInvoke(parms, blnEnabled);

                return;
            }

            btnProgram.Enabled = blnEnabled;
        }

        private void Readback()
        {
            try
            {
                // Reads every setting for the primary sensor model, passing this form as the
                // owner.
                PrimeProbe2Logger.ReadBackResult result = m_PP2Logger.ReadAll(this, SensorModel.PRIMAIR);

                // Builds the caption, e.g. a logger type "PP2" with version 2.1 gives "<title> -
                // PP2 2.10", because F2 keeps two decimals.
                this.UI.SetText(this, string.Format("{0} - {1} {2:F2}", resourceManager.GetString("srPrimeProbe2"), 
                                                                        m_PP2Logger.Version.LoggerType, 
                                                                        m_PP2Logger.Version.Version));

                if (result == PrimeProbe2Logger.ReadBackResult.Success)
                {
                    strCurrentSerialNummber = m_PP2Logger.SerialNumber;

                    // The pages are refreshed and Program is enabled only on Success; any other
                    // result leaves the pages as they were.
                    foreach (AdvInterface control in usercontrols)
                        control.Update(m_PP2Logger);

                    SetProgramButton(true);
                }

                if (result == PrimeProbe2Logger.ReadBackResult.WrongSensor)
                {
                    // On another model of sensor the pages are not updated; the warning shows
                    // once the progress dialog is closed.
                    WrongSensorWarning();
                }
            }
            catch (Exception e)
            {
                UI.ShowMessageBox(this, e.Message);
            }
            finally
            {
                // Cleared before the dialog closes, so the Closing handler finds no worker.
                objThread = null;

                // When Readback runs nested in Program, the dialog stays open and the logger
                // errors are left for Program to show, so they appear only once.
                if (!blnInProgram)
                {
                    CloseProgress();
                    ShowLoggerErrors();
                }
            }
        }

        private delegate void WrongSensorWarningDelegate();
        /// <summary>
        /// Marshals to the UI thread. The progress dialog is closed once the user dismisses the
        /// message (a close posted while the message shows leaves it open), and the form stays
        /// open for another readback.
        /// </summary>
        private void WrongSensorWarning()
        {
            if (this.InvokeRequired)
            {
                WrongSensorWarningDelegate update = new WrongSensorWarningDelegate(WrongSensorWarning);
                // Queued rather than waited for, so the worker reaches its finally without
                // blocking on the message box.
                this.BeginInvoke(update);
            }
            else
            {
                MessageBox.Show(this, resourceManager.GetString("srWrongSensor"));

                CloseProgress();
            }
        }

        private delegate void UpdateFactorsDelegate();
        private void RemoveFactorsPage()
        {
            if (m_objPropertiesControl.InvokeRequired)
            {
                UpdateFactorsDelegate remove = new UpdateFactorsDelegate(RemoveFactorsPage);
                // Re-posts itself to the UI thread, then removes the page there; AddFactorsPage
                // uses the same pattern.
                this.BeginInvoke(remove);
            }
            else
            {
                m_objPropertiesControl.RemovePage(m_FactorsPage);
            }
        }

        private void AddFactorsPage()
        {
            if (m_objPropertiesControl.InvokeRequired)
            {
                UpdateFactorsDelegate add = new UpdateFactorsDelegate(AddFactorsPage);
                this.BeginInvoke(add);
            }
            else
            {
                m_objPropertiesControl.AddPage(trnPrimeProbe2, m_FactorsPage);
            }
        }

        private void Program()
        {
            // A fresh list ensures that a failed or aborted run shows no changes left over from an
            // earlier one.
            listChanges = new List<ChangeInfo>();
            blnInProgram = true;
            bool blnSuccess = false;

            try
            {
                // This snapshot is taken before writing and compared after the readback, so
                // listChanges lists settings whose read-back value differs from the value held
                // beforehand.
                PP2Properties a_Properties = (PP2Properties)m_PP2Logger.Properties.Clone();
                
                // When ProgramAll returns false, nothing is read back, no success message appears,
                // and listChanges stays empty.
                if (m_PP2Logger.ProgramAll(this, strCurrentSerialNummber))
                {
                    Readback();
                    listChanges = a_Properties.EqualTo(m_PP2Logger.Properties);
                    blnSuccess = true;
                }
            }
            catch (Exception e)
            {
                UI.ShowMessageBox(this, e.Message);
            }
            finally
            {
                // The progress dialog closes before any message is shown.
                blnInProgram = false;
                CloseProgress();
                if (blnSuccess)
                    UI.ShowMessageBox(this, resourceManager.GetString("srProgramSuccess"));
                // Each change message goes on its own line of a single message box.
                if (listChanges.Count > 0)
                {
                    string strMsg = "";
                    foreach (ChangeInfo change in listChanges)
                        strMsg += change.Message + "\r\n";
                    UI.ShowMessageBox(this, strMsg);
                }
                ShowLoggerErrors();
            }
        }

        private void ShowLoggerErrors()
        {
            // Only shown when the logger collected errors; e.g. "A" and "B" become "A\r\nB\r\n" in
            // one box.
            if (m_PP2Logger.ErrorMessages.Count > 0)
            {
                string strMessage = "";

                foreach (string strError in m_PP2Logger.ErrorMessages)
                    strMessage += strError + "\r\n";

                UI.ShowMessageBox(this, strMessage);
            }            
        }

        #endregion

        #region Event Handlers

        private void btnReadback_Click(object sender, EventArgs e)
        {
            // Old limits, info and reset marks are cleared first, so the pages show only what the
            // new readback produces.
            foreach (AdvInterface control in usercontrols)
            {
                control.ClearLimits();
                control.ClearInfo();
                control.ClearResets();
            }

            SetupProgressForm(resourceManager.GetString("srReadback"), ReadBackThread());

            // ShowDialog blocks here until the worker closes the dialog; the dialog's Load starts
            // the thread.
            m_frmProgress.ShowDialog(this);
        }

        private void btnProgram_Click(object sender, EventArgs e)
        {
            bool blnSuccess = true;

            // Stops at the first page whose CheckLimits fails, so later pages are not checked.
            foreach (AdvInterface control in usercontrols)
                if (!control.CheckLimits())
                {
                    blnSuccess = false;
                    break;
                }

            if (blnSuccess)
            {
                SetupProgressForm(resourceManager.GetString("srProgram"), ProgramThread());

                // Runs after Program has closed the dialog, so listChanges holds that run's
                // result.
                m_frmProgress.ShowDialog(this);


                foreach (AdvInterface control in usercontrols)
                {
                    // If several pages report changes, the last one in the list ends up selected.
                    if (control.ShowInfo(listChanges))
                    {
                        m_objPropertiesControl.SelectedPage = (UserControl)control;
                    }

                    control.ClearResets();                
                }
            }
            else
            {
                MessageBox.Show(resourceManager.GetString("srErrorOnPages"));
            }            
        }

        private void m_frmProgress_Closing(object sender, CancelEventArgs e)
        {
            string strMsg = resourceManager.GetString("srOperationCancelled");

            // Only drops the reference; the worker thread itself keeps running.
            if (objThread != null)
                objThread = null;
        }

        #endregion

        #region Progress Window Event Handlers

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
            // ProgressBar throws ArgumentOutOfRangeException if this pushes Value past Max.
            m_frmProgress.Value += 1;
        }

        private void ProgressCloseDelegate()
        {
            m_frmProgress.Close();
        }

        private void m_PP2Logger_UpdateProgress(object sender, ProgressUpdate e)
        {
            // Updates that arrive before any dialog was created are ignored.
            if (m_frmProgress != null)
            {
                if (m_frmProgress.InvokeRequired)
                {
                    UpdateDelegate updateHandle = new UpdateDelegate(m_PP2Logger_UpdateProgress);
                    // Posts this same handler to the dialog's thread with the same arguments, so
                    // the worker does not wait for the UI.
                    m_frmProgress.BeginInvoke(updateHandle, sender, e);
                }
                else
                {
                    switch (e.Type)
                    {
                        case ProgressUpdate.UpdateType.Clear:
                            ClearDelegate();
                            break;
                        case ProgressUpdate.UpdateType.Footer:
                            SetFooterDelegate(e.Value);
                            break;
                        case ProgressUpdate.UpdateType.Header:
                            SetTextDelegate(e.Value);
                            break;
                        case ProgressUpdate.UpdateType.Increment:
                            IncrementDelegate();
                            break;
                        case ProgressUpdate.UpdateType.MaxValue:
                            // The text value is parsed, e.g. "250" sets Max to 250; non-numeric
                            // text makes Convert.ToInt32 throw.
                            SetMaxValueDelegate(Convert.ToInt32(e.Value));
                            break;
                        case ProgressUpdate.UpdateType.Value:
                            SetValueDelegate(Convert.ToInt32(e.Value));
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
