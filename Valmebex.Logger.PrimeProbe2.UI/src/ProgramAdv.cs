/*
 * A plug-in form that reads settings back from a PrimeProbe 2 logger, shows them on a tree of
 * property pages, and writes edited values back to the device. Readback and Program each run on a
 * background thread. Meanwhile a modal Progress dialog is shown, and the logger's UpdateProgress
 * events are relayed onto that dialog. Program snapshots the properties, writes them, runs a
 * nested Readback and diffs old against new to report changes. The Program button is switched on
 * only by a successful Readback. The serial number captured there is what ProgramAll receives.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DalleRex.CommonLib;
using DalleRex.PlugIn;
using Valmebex.CommonStuff;
using Valmebex.Logger.PrimeMag.UI;

namespace Valmebex.Logger.PrimeProbe2.UI
{
  public class ProgramAdv : System.Windows.Forms.Form, IPlugInForm {
    #region Data members
    /// <summary>
    /// Shared by all instances; supplies the localized category name, dialog titles and message
    /// texts.
    /// </summary>
    private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("Valmebex.Logger.PrimeProbe2.UI.Language", Assembly.GetExecutingAssembly());
    private DalleRexHeader dalleRexHeader1;
    private PropertiesControl m_objPropertiesControl;
    private IPlugBI m_SourcePlugIn = null;
    private PrimeProbe2Logger m_PP2Logger;
    private DalleRexHeader dalleRexHeader2;
    private PictureBox pictureBox1;
    private PictureBox pictureBox2;
    private Button btnProgram;
    private Button btnReadback;
    private Thread objThread = null;
    private Progress m_frmProgress;
    /// <summary>
    /// Set only when a readback returns Ok, and passed to ProgramAll; stays empty until then.
    /// </summary>
    private string strCurrentSerialNummber = String.Empty;
    private System.ComponentModel.IContainer components;
    private ProfileFactors factorspage;
	  UpdateUI UI = new UpdateUI();
    private Button btnBatteries;
    private ContextMenuStrip mnuBatteries;
    /// <summary>
    /// Filled by Program on the worker thread, then read by btnProgram_Click after the modal dialog
    /// returns.
    /// </summary>
    private List<ChangeInfo> listChanges = new List<ChangeInfo>();
    /// <summary>
    /// True only while Readback runs inside Program, so that Readback's finally block leaves
    /// closing the dialog and showing errors to Program.
    /// </summary>
    private bool blnNestedReadback = false;
    /// <summary>
    /// Kept so the factors page can later be added under the same category node.
    /// </summary>
    private TreeNode trnPrimeProbe2;

    /// <summary>
    /// Every entry is cast to AdvInterface in the loops below, so each page must implement it.
    /// </summary>
    private List<UserControl> usercontrols = new List<UserControl>();
    #endregion

    /// <summary>
    /// The handler is subscribed before the pages are built, so progress events can arrive at any
    /// time after construction.
    /// </summary>
    public ProgramAdv(IPlugBI a_Source, PrimeProbe2Logger a_PP2Logger) {
      InitializeComponent();
      m_SourcePlugIn = a_Source;
      m_PP2Logger = a_PP2Logger;
      m_PP2Logger.UpdateProgress += new ProgressUpdateEvent(m_PP2Logger_UpdateProgress);
      PopulateControl();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgramAdv));
      this.dalleRexHeader1 = new DalleRex.CommonLib.DalleRexHeader();
      this.m_objPropertiesControl = new DalleRex.CommonLib.PropertiesControl();
      this.dalleRexHeader2 = new DalleRex.CommonLib.DalleRexHeader();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.pictureBox2 = new System.Windows.Forms.PictureBox();
      this.btnProgram = new System.Windows.Forms.Button();
      this.btnReadback = new System.Windows.Forms.Button();
      this.btnBatteries = new System.Windows.Forms.Button();
      this.mnuBatteries = new System.Windows.Forms.ContextMenuStrip(this.components);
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
      // btnBatteries
      // 
      this.btnBatteries.AccessibleDescription = null;
      this.btnBatteries.AccessibleName = null;
      resources.ApplyResources(this.btnBatteries, "btnBatteries");
      this.btnBatteries.BackgroundImage = null;
      this.btnBatteries.Font = null;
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
      this.mnuBatteries.ShowImageMargin = false;
      // 
      // ProgramAdv
      // 
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      resources.ApplyResources(this, "$this");
      this.BackgroundImage = null;
      this.Controls.Add(this.btnProgram);
      this.Controls.Add(this.btnBatteries);
      this.Controls.Add(this.btnReadback);
      this.Controls.Add(this.dalleRexHeader1);
      this.Controls.Add(this.m_objPropertiesControl);
      this.Controls.Add(this.dalleRexHeader2);
      this.Controls.Add(this.pictureBox2);
      this.Controls.Add(this.pictureBox1);
      this.Font = null;
      this.Name = "ProgramAdv";
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    #region support for IPlugInForm

    public DalleRex.PlugIn.IPlugBI SourcePlugIn {
      get {
        return m_SourcePlugIn;
      }
    }
    public bool CloseAfterCreate {
      get {
        return false;
      }
    }
    public DalleRex.PlugIn.PWStatusBarPanel[] StatusBarPanels {
      get {
        return null;
      }
    }
    public DalleRex.PlugIn.PWToolBar[] ToolBars {
      get {
        return null;
      }
    }
    public DalleRex.PlugIn.PWTabPage[] PropertyPages {
      get {
        return null;
      }
    }
    public void ApplyProperties(object sender, DalleRex.PlugIn.PlugInPropertiesEventArgs e) {
    }

    #endregion support for IPlugInForm

    /// <summary>
    /// Both thread factories overwrite the shared objThread. They mark the thread as background, so
    /// it does not keep the process alive.
    /// </summary>
    Thread ReadBackThread()
    {
      this.objThread = new Thread(new ThreadStart(Readback));
      objThread.IsBackground = true;
      objThread.Name = "Readback PrimeProbe 2 Advanced";
      return objThread;
    }

    Thread ProgramThread()
    {
      this.objThread = new Thread(new ThreadStart(Program));
      objThread.IsBackground = true;
      objThread.Name = "Program PrimeProbe 2 Advanced";
      return objThread;
    }

    /// <summary>
    /// A new dialog is made for each operation and is given the worker thread.
    /// </summary>
    private void SetupProgressForm(string a_strTitle, System.Threading.Thread thread)
    {
      this.m_frmProgress = new Progress(thread);
      this.m_frmProgress.Text = a_strTitle;
      this.m_frmProgress.Closing += new System.ComponentModel.CancelEventHandler(this.m_frmProgress_Closing);
    }

    /// <summary>
    /// Five pages are added at once, with Sensor first and selected. The factors page is created
    /// here but is attached only after a readback reports firmware 3.10 or later.
    /// </summary>
    private void PopulateControl()
    {
      usercontrols.Add(new Sensor(m_PP2Logger));
      usercontrols.Add(new Scales(m_PP2Logger));
      usercontrols.Add(new PrimeMag.UI.Measure(m_PP2Logger));
      usercontrols.Add(new OutputsCtrl(m_PP2Logger));
      usercontrols.Add(new Display(m_PP2Logger));
      factorspage = new ProfileFactors(m_PP2Logger);
      trnPrimeProbe2 = m_objPropertiesControl.AddCategory(resourceManager.GetString("srAdvOptions"));
    
      foreach(UserControl uc in usercontrols)
      {
        m_objPropertiesControl.AddPage(trnPrimeProbe2,uc);
      }
      m_objPropertiesControl.SelectedPage = this.usercontrols[0] as UserControl;
    }

    delegate void CloseProgressForm();
    /// <summary>
    /// Invoke is synchronous, so the worker waits until the dialog has closed before it shows any
    /// message.
    /// </summary>
    private void CloseProgress()
    {
      if(this.m_frmProgress.InvokeRequired)
      {
        CloseProgressForm method = new CloseProgressForm(CloseProgress);
        Invoke(method);
      }
      else
      {
        this.m_frmProgress.Close();
      }
    }

    delegate void SetEnabled(bool blnEnabled);
    /// <summary>
    /// BeginInvoke is asynchronous, so the worker continues without waiting for the button to
    /// change.
    /// </summary>
    private void SetProgramButton(bool blnEnabled)
    {
      if(btnProgram.InvokeRequired)
      {
        SetEnabled method = new SetEnabled(SetProgramButton);
        BeginInvoke(method,blnEnabled);
      }
      else
      {
        btnProgram.Enabled = blnEnabled;
      }
    }

    private void Readback()
    {
      try 
      {
        // No particular sensor model is requested from ReadAll.
        SensorModel sensor = SensorModel.NONE;

        PrimeProbe2Logger.ReadBackResult result = m_PP2Logger.ReadAll(this,sensor);
        UI.SetText(this,string.Format("{0} - {1} {2:F2}",resourceManager.GetString("srPrimeProbe2"),this.m_PP2Logger.Version.LoggerType,this.m_PP2Logger.Version.Version));
        if(result == PrimeProbe2Logger.ReadBackResult.Ok)
        {
          if(m_PP2Logger.IsVersion3_10orGreater())
          {
            // The Contains checks keep the page from being added or removed twice over repeated
            // readbacks.
            if(!this.usercontrols.Contains(factorspage))
            {
              this.usercontrols.Add(factorspage);
              AddFactorsPage();
            }
          }
          else
          {
            if(this.usercontrols.Contains(factorspage))
            {
              this.usercontrols.Remove(factorspage);
              RemoveFactorsPage();
            }
          }

          this.strCurrentSerialNummber = this.m_PP2Logger.SerialNumber;
          foreach(AdvInterface p in usercontrols)
          {
            p.Update(this.m_PP2Logger);
          }
          SetProgramButton(true);
        }

        // The battery menu is refreshed whatever the result, even when the readback did not
        // succeed.
        UpdateBattery(m_PP2Logger.Properties.Batteries);

        if(result == PrimeProbe2Logger.ReadBackResult.WrongSensor)
        {
          WrongSensorWarning();
        }

      }
      catch(Exception e)
      {
        UI.ShowMessageBox(this,e.Message);
      }
      finally
      {
        this.objThread = null;
        // For a nested readback, Program's own finally block closes the dialog and reports errors
        // once.
        if(!this.blnNestedReadback)
        {
          CloseProgress();
          ShowLoggerErrors();
        }
      }
    }

    delegate void WrongSensorWarningDelegate();
    /// <summary>
    /// After a wrong-sensor result, both Program and Readback stay disabled for this form's
    /// lifetime.
    /// </summary>
    private void WrongSensorWarning()
    {
      if(this.InvokeRequired)
      {
        this.BeginInvoke(new WrongSensorWarningDelegate(WrongSensorWarning));
      }
      else
      {
        MessageBox.Show(this,resourceManager.GetString("srWrongSensor"));
        btnProgram.Enabled = false;
        btnReadback.Enabled = false;
      }

    }

    delegate void UpdateFactorsDelegate();
    /// <summary>
    /// The page list has already been changed on the worker; only the control update is marshalled
    /// to the UI thread.
    /// </summary>
    private void RemoveFactorsPage() {
      if(m_objPropertiesControl.InvokeRequired) {
        this.BeginInvoke(new UpdateFactorsDelegate(RemoveFactorsPage));
      } else {
        m_objPropertiesControl.RemovePage(factorspage);
      }
    }
    private void AddFactorsPage() {
      if(m_objPropertiesControl.InvokeRequired) {
        this.BeginInvoke(new UpdateFactorsDelegate(AddFactorsPage));
      } else {
        m_objPropertiesControl.AddPage(trnPrimeProbe2, factorspage);
      }
    }


    private void Program()
    {
      listChanges = new List<ChangeInfo>();
      bool blnSuccess = false;
      try
      {
        // The snapshot is taken before writing, so that after the nested readback EqualTo can
        // compare old values against what the device now holds.
        PP2Properties backup_properties = this.m_PP2Logger.Properties.Clone() as PP2Properties;

        // If ProgramAll returns false, there is no readback, no success message, and listChanges
        // stays empty.
        if(this.m_PP2Logger.ProgramAll(this,this.strCurrentSerialNummber))
        {
          this.blnNestedReadback = true;
          Readback();
          listChanges = backup_properties.EqualTo(m_PP2Logger.Properties);
          blnSuccess = true;
        }
      }
      catch(Exception e)
      {
        UI.ShowMessageBox(this,e.Message);
      }
      finally
      {
        // The progress dialog closes before any message is shown.
        this.blnNestedReadback = false;
        CloseProgress();
        if(blnSuccess)
        {
          UI.ShowMessageBox(this,resourceManager.GetString("srProgramSuccess"));
        }
        // Each change message is followed by CRLF. For example, two changes give "A\r\nB\r\n" in a
        // single box.
        if(listChanges.Count > 0)
        {
          string strMessage = "";
          foreach(ChangeInfo o in listChanges)
          {
            strMessage += o.Message + "\r\n";
          }
          UI.ShowMessageBox(this,strMessage);
        }
        ShowLoggerErrors();
      }
    }

    delegate void UpdateBatteryEvent(List<int> batteries);
    /// <summary>
    /// The menu is rebuilt from scratch, with one bar per battery. A level of 7 gives the label "07
    /// %". Each level must lie within the bar's 0–100 range. The button is hidden when the list is
    /// empty.
    /// </summary>
    private void UpdateBattery(List<int> batteries) {
      if(InvokeRequired) {
        UpdateBatteryEvent method = new UpdateBatteryEvent(UpdateBattery);
        BeginInvoke(method, batteries);
      } else {
        mnuBatteries.Items.Clear();
        batteries.ForEach(delegate(int bat) {
          ProgressMenuItemContainer mnu = new ProgressMenuItemContainer();
          (mnu.Control as ProgressMenuItem).ProgressBar.Maximum = 100;
          (mnu.Control as ProgressMenuItem).ProgressBar.Value = bat;
          (mnu.Control as ProgressMenuItem).Text = bat.ToString("D2") + " %";
          mnuBatteries.Items.Add(mnu);
          });
        btnBatteries.Visible = mnuBatteries.Items.Count > 0;
      }
    }
    
    /// <summary>
    /// The logger's errors are joined with CRLF and shown in one box. Nothing is shown when the
    /// list is empty.
    /// </summary>
    private void ShowLoggerErrors() {
      if(m_PP2Logger.ErrorMessages.Count > 0) {
        string errMsg = "";
        foreach(string err in m_PP2Logger.ErrorMessages) {
          errMsg += err + "\r\n";
        }
		    UI.ShowMessageBox(this, errMsg);
      }
    }

    private void btnReadback_Click(object sender, System.EventArgs e)
    {
      // Clearing old limits, info and resets first keeps results from the previous operation from
      // showing during the new readback.
      foreach(AdvInterface p in usercontrols)
      {
        p.ClearLimits();
        p.ClearInfo();
        p.ClearResets();
      }

      SetupProgressForm(resourceManager.GetString("srReadback"),this.ReadBackThread());
      // ShowDialog blocks until the dialog closes.
      this.m_frmProgress.ShowDialog(this);
    }

    private void btnProgram_Click(object sender, System.EventArgs e)
    {
      bool ok = true;
      // The loop stops at the first page whose limits fail, and then nothing is programmed.
      foreach(AdvInterface p in usercontrols)
      {
        if(!p.CheckLimits())
        {
          ok = false;
          break;
        }
      }

      if(ok)
      {
        SetupProgressForm(resourceManager.GetString("srProgram"),this.ProgramThread());
        this.m_frmProgress.ShowDialog(this);
        // Runs only after the dialog has closed. Each page reviews listChanges; the last page that
        // returns true ends up selected.
        foreach(AdvInterface p in usercontrols)
        {
          if(p.ShowInfo(listChanges))
          {
            m_objPropertiesControl.SelectedPage = p as UserControl;
          }
          p.ClearResets();
        }
      }
      else
      {
        MessageBox.Show(resourceManager.GetString("srErrorOnPages"));
      }
    }

    /// <summary>
    /// Only the reference is dropped; the worker thread itself keeps running.
    /// </summary>
    private void m_frmProgress_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      resourceManager.GetString("srOperationCancelled");
      if(objThread != null){
        objThread = null;
      }
    }
    
    #region Progress Form events...
    private void SetTextDelegate(string a_strMessage)
    {
      this.m_frmProgress.HeaderText = a_strMessage;
    }
    private void SetFooterDelegate(string a_strMessage)
    {
      this.m_frmProgress.FooterText = a_strMessage;
    }

    private void SetValueDelegate(int a_intValue)
    {
      this.m_frmProgress.Value = a_intValue;
    }

    private void SetMaxValueDelegate(int a_intMaxValue)
    {
      this.m_frmProgress.Max = a_intMaxValue;
    }

    private void ClearDelegate()
    {
      this.m_frmProgress.Value = 0;
    }

    private void IncrementDelegate()
    {
      this.m_frmProgress.Value ++;
    }

    private void ProgressCloseDelegate()
    {
      this.m_frmProgress.Close();
    }


    /// <summary>
    /// Events that arrive before any dialog exists are dropped. Calls from other threads are
    /// re-posted to the dialog's thread with BeginInvoke. Update types not listed in the switch are
    /// ignored.
    /// </summary>
    private void m_PP2Logger_UpdateProgress(object sender, ProgressUpdate e)
    {
      if(this.m_frmProgress != null){
      if(this.m_frmProgress.InvokeRequired)
      {
        UpdateDelegate d = new UpdateDelegate(m_PP2Logger_UpdateProgress);
        this.m_frmProgress.BeginInvoke(d,sender,e);
      }
      else
      {
        switch(e.Type)
        {
          case ProgressUpdate.UpdateType.headertext:
            SetTextDelegate((string)e.Value);
            break;
          case ProgressUpdate.UpdateType.footertext:
            SetFooterDelegate((string)e.Value);
            break;
          case ProgressUpdate.UpdateType.setvalue:
            SetValueDelegate(Convert.ToInt32(e.Value));
            break;
          case ProgressUpdate.UpdateType.setmax:
            SetMaxValueDelegate(Convert.ToInt32(e.Value));
            break;
          case ProgressUpdate.UpdateType.increment:
            IncrementDelegate();
            break;
          case ProgressUpdate.UpdateType.clear:
            ClearDelegate();
            break;
        }
      }
    }
    }

    #endregion

    /// <summary>
    /// Has the same signature as m_PP2Logger_UpdateProgress, so the handler can re-post itself.
    /// </summary>
    delegate void UpdateDelegate(object sender, ProgressUpdate e);

    /// <summary>
    /// The battery menu opens at the current cursor position.
    /// </summary>
    private void btnBatteries_Click(object sender, EventArgs e) {
      mnuBatteries.Show(MousePosition);
    }

  }
}
