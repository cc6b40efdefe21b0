/*
 * Lists the sites of one logger family and runs two jobs on the connected logger. Power down
 * uploads the logger's setup through a properties object; when it completes, the setup is saved,
 * the list is refreshed, and the logger is reconnected and blanked. Reload takes the selected
 * site's stored setup and downloads it to the logger. Both jobs share m_LoggerProperties and
 * m_objProgressDialog: a button click creates them, the properties events advance and close the
 * dialog, and cancel sets the Cancel flag. Several handlers move themselves onto the UI thread
 * with BeginInvoke before touching controls.
 */
namespace DalleRex.Logger.XiLog.UI
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Xml;
	
	using DalleRex.CommonData;
	using DalleRex.PlugIn;
	using DalleRex.CommonLib;
	using DalleRex.Logger.XiLog.DB;
	
	using Valmebex.Logger.XiLog.HW;
	using Valmebex.Logger.XiLog.HW.Properties;
	
	/// <summary>
	/// Acts as a plug-in form and reports its owning plug-in through SourcePlugIn; it offers no
	/// status bar panels, property pages or toolbars.
	/// </summary>
	public class ModemPower : System.Windows.Forms.Form, IPlugInForm
	{
		private DalleRexHeader pwhModemPowerDown;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnPowerDown;
		private System.Windows.Forms.Button btnReloadConfig;

		private XiLogLoggerPlugIn			 m_plugin;
		private XiLogLogger					 m_Logger;
		/// <summary>
		/// Each button starts from a new properties instance (so the handlers of an earlier click
		/// are not run again), and Load fills it with the chosen site's setup.
		/// </summary>
		private XiLogProperties				 m_LoggerProperties = new XiLogProperties();
		private Valmebex.Utilities.ProgressForm	m_objProgressDialog;
		private System.Windows.Forms.ListView lvXilogSites;
		private System.Windows.Forms.ImageList lstIcons;
		/// <summary>
		/// Each PopulateList replaces this with the lookup result, and list items are placed at the
		/// same positions.
		/// </summary>
		private ArrayList arlSites = new ArrayList();

		public ModemPower(XiLogLoggerPlugIn a_plugin, XiLogLogger a_Logger)
		{
			m_plugin = a_plugin;
			m_Logger = a_Logger;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must follow InitializeComponent, since it fills lvXilogSites and selects the first
			// site.
			PopulateList();

		}
		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Generated Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModemPower));
			this.pwhModemPowerDown = new DalleRex.CommonLib.DalleRexHeader();
			this.lvXilogSites = new System.Windows.Forms.ListView();
			this.lstIcons = new System.Windows.Forms.ImageList(this.components);
			this.btnPowerDown = new System.Windows.Forms.Button();
			this.btnReloadConfig = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pwhModemPowerDown
			// 
			this.pwhModemPowerDown.AccessibleDescription = null;
			this.pwhModemPowerDown.AccessibleName = null;
			resources.ApplyResources(this.pwhModemPowerDown, "pwhModemPowerDown");
			this.pwhModemPowerDown.BackgroundImage = null;
			this.pwhModemPowerDown.Font = null;
			this.pwhModemPowerDown.LabelText = "";
			this.pwhModemPowerDown.Name = "pwhModemPowerDown";
			this.pwhModemPowerDown.TabStop = false;
			this.pwhModemPowerDown.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lvXilogSites
			// 
			this.lvXilogSites.AccessibleDescription = null;
			this.lvXilogSites.AccessibleName = null;
			resources.ApplyResources(this.lvXilogSites, "lvXilogSites");
			this.lvXilogSites.BackgroundImage = null;
			this.lvXilogSites.Font = null;
			this.lvXilogSites.FullRowSelect = true;
			this.lvXilogSites.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvXilogSites.HideSelection = false;
			this.lvXilogSites.Name = "lvXilogSites";
			this.lvXilogSites.SmallImageList = this.lstIcons;
			this.lvXilogSites.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvXilogSites.UseCompatibleStateImageBehavior = false;
			this.lvXilogSites.View = System.Windows.Forms.View.List;
			// 
			// lstIcons
			// 
			this.lstIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("lstIcons.ImageStream")));
			this.lstIcons.TransparentColor = System.Drawing.Color.Transparent;
			this.lstIcons.Images.SetKeyName(0, "");
			// 
			// btnPowerDown
			// 
			this.btnPowerDown.AccessibleDescription = null;
			this.btnPowerDown.AccessibleName = null;
			resources.ApplyResources(this.btnPowerDown, "btnPowerDown");
			this.btnPowerDown.BackgroundImage = null;
			this.btnPowerDown.Font = null;
			this.btnPowerDown.Name = "btnPowerDown";
			this.btnPowerDown.Click += new System.EventHandler(this.btnPowerDown_Click);
			// 
			// btnReloadConfig
			// 
			this.btnReloadConfig.AccessibleDescription = null;
			this.btnReloadConfig.AccessibleName = null;
			resources.ApplyResources(this.btnReloadConfig, "btnReloadConfig");
			this.btnReloadConfig.BackgroundImage = null;
			this.btnReloadConfig.Font = null;
			this.btnReloadConfig.Name = "btnReloadConfig";
			this.btnReloadConfig.Click += new System.EventHandler(this.btnReloadConfig_Click);
			// 
			// ModemPower
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.btnReloadConfig);
			this.Controls.Add(this.btnPowerDown);
			this.Controls.Add(this.lvXilogSites);
			this.Controls.Add(this.pwhModemPowerDown);
			this.Font = null;
			this.Name = "ModemPower";
			this.ResumeLayout(false);
		}
		#endregion

		#region Properties
		public IPlugBI SourcePlugIn
		{
			get { return m_plugin; }
		}

		public PWStatusBarPanel[] StatusBarPanels
		{
			get { return null; }
		}

		public PWTabPage[] PropertyPages
		{
			get { return null; }
		}

		public PWToolBar[] ToolBars
		{
			get	{ return null; }
		}
		#endregion

		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}

		public bool CloseAfterCreate
		{
			get { return false; }
		}

		private void SetPowerOff()
		{
			// Called off the UI thread, it reposts itself and returns at once, so the caller does
			// not wait for the blanking to happen.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new SetPowerOffDelegate(SetPowerOff), new object[]{});
				return;
			}

			// The powered-down message is shown only when BlankLogger returns true; a false result
			// is silent.
			if (m_Logger.BlankLogger())
			{
				MessageBox.Show(this, XiLogRes.GetResourceString("srPoweredDown"));
			}
		}

		private delegate void SetPowerOffDelegate();

		private void SaveConfig()
		{
			try
			{
				bool oOK = false;
				// oOK turns true only when a remote database is in use and SaveRemote succeeds.
				if (XiLogLoggerPlugIn.UsingRemoteDatabase())
				{
					oOK = DalleRex.CommonData.LoggerConfig.SaveRemote();
				}

				// A local database, or a remote save that fails, falls through to the local Save
				// branch.
				if (oOK)
				{
					XiLogConfig oDB = new XiLogConfig();
					XmlDocument oDoc = oDB.CreateXmlDoc(m_LoggerProperties);
					// A false result from SaveSite shows no message.
					if (XiLogLoggerPlugIn.RemoteDatabase.SaveSite(oDoc))
						MessageBox.Show(XiLogRes.GetResourceString("srSavedConfig") + m_LoggerProperties.Name);
				}
				else
				{
					XiLogConfig.Save(m_LoggerProperties, XiLogLoggerPlugIn.Database);
					MessageBox.Show(XiLogRes.GetResourceString("srSavedConfig") + m_LoggerProperties.Name);
				}
			}
			catch(Exception oEx)
			{
				// Errors are logged and not rethrown, so the upload-complete handler still goes on
				// to refresh and power off.
				XiLogLoggerPlugIn.LogError(this, oEx);
			}
		}
		
		private delegate void PopulateListDelegate();
		private void PopulateList()
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new PopulateListDelegate(PopulateList), new object[]{});
				return;
			}

			this.lvXilogSites.Items.Clear();

			// ...now refresh it
			arlSites = XiLogLoggerPlugIn.Database.Manager.LookUpFamilySites(XiLogConfig.XILOG_LOGGER_FAMILY);
			ListViewItem[] arrItems = new ListViewItem[arlSites.Count];

			foreach (PWObject oSite in arlSites)
			{
				// IndexOf puts each item at its site's position in arlSites, so arrItems lines up
				// with arlSites.
				int iIndex = arlSites.IndexOf(oSite);
				arrItems[iIndex] = new ListViewItem(oSite.Name);
				arrItems[iIndex].ImageIndex = 0;
				// The Tag keeps the site object, so the reload handler can read it back from the
				// selected item.
				arrItems[iIndex].Tag = oSite;
			}
			
			this.lvXilogSites.Items.AddRange(arrItems);
			if (this.lvXilogSites.Items.Count > 0) 
			{
				// Selecting the first site lets reload work without a click; an empty list leaves
				// nothing selected.
				this.lvXilogSites.Items[0].Selected = true;
			}
		}

		private void SetupProgressDialog()
		{
			// Each job gets a new dialog, with cancel wired to ProgressDialog_evtCancel.
			m_objProgressDialog = new Valmebex.Utilities.ProgressForm();
			m_objProgressDialog.SubTitleOnOff = false;
			m_objProgressDialog.evtCancel += new Valmebex.Utilities.ProgressForm.Cancel(ProgressDialog_evtCancel);
		}

		#region GUI Events

		private void btnReloadConfig_Click(object sender, System.EventArgs e)
		{
			try
			{
				// With nothing selected this index throws, and the catch below logs the error.
				PWObject oSite = lvXilogSites.SelectedItems[0].Tag as PWObject; 

				if (MessageBox.Show(this, XiLogRes.GetResourceString("srProgam") + " " + oSite.Name,
					XiLogRes.GetResourceString("srReload"), MessageBoxButtons.OKCancel) == DialogResult.OK)
				{
					if (XiLogLoggerPlugIn.Connect(m_Logger, this))
					{
						this.SetupProgressDialog();
						m_objProgressDialog.Title = XiLogRes.GetResourceString("srDownloading");

						m_LoggerProperties = new XiLogProperties();
						// Loading happens after the new instance is made and before the events are
						// hooked, so it fills the instance that the download will use.
						XiLogConfig.Load(m_LoggerProperties, XiLogLoggerPlugIn.Database, oSite);

						m_LoggerProperties.evtFailed += new FailEvent(m_LoggerProperties_evtFailed);
						// The download signals its end through evtUploadComplete, which is routed
						// here to the download handler and not the power-down one.
						m_LoggerProperties.evtUploadComplete += new UploadEvent(m_LoggerProperties_evtDownloadComplete);
						m_LoggerProperties.evtUploadStep += new MessageEvent(m_LoggerProperties_evtUploadStep);
				
						int iGoes = 0;
						// iGoes comes back holding the step count, which becomes MaxItems, so each
						// evtUploadStep moves the bar by one of those steps.
						m_LoggerProperties.DownloadAll(m_Logger, ref iGoes, true);
						m_objProgressDialog.MaxItems = iGoes;

						// Modal; it stays open until a complete, failed or cancel handler calls
						// CloseEx.
						m_objProgressDialog.ShowDialog();
					}
					else
					{
						MessageBox.Show(this, XiLogRes.GetResourceString("srFailedToConnect"));
					}
				}
			}
			catch(Exception oEx)
			{
				XiLogLoggerPlugIn.LogError(this, oEx);
			}
		}

		private void btnPowerDown_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (XiLogLoggerPlugIn.Connect(m_Logger, this))
				{
					this.SetupProgressDialog();
					m_objProgressDialog.Title = XiLogRes.GetResourceString("srUploading");

					m_LoggerProperties = new XiLogProperties();
					m_LoggerProperties.evtFailed += new FailEvent(m_LoggerProperties_evtFailed);
					m_LoggerProperties.evtUploadComplete += new UploadEvent(m_LoggerProperties_evtUploadComplete);
					m_LoggerProperties.evtUploadStep += new MessageEvent(m_LoggerProperties_evtUploadStep);
				
					int iGoes = 0;
					// Uploads with the same progress wiring; completion goes to
					// m_LoggerProperties_evtUploadComplete, which saves and powers down.
					m_LoggerProperties.Upload(m_Logger, true, ref iGoes);
					m_objProgressDialog.MaxItems = iGoes;

					m_objProgressDialog.ShowDialog();
				}
				else
				{
					MessageBox.Show(this, XiLogRes.GetResourceString("srFailedToConnect"));
				}
			}
			catch(Exception oEx)
			{
				XiLogLoggerPlugIn.LogError(this, oEx);
			}
		}

		private void ProgressDialog_evtCancel()
		{
			if (m_objProgressDialog != null)
			{
				// The Cancel flag is set before the dialog closes, and the reference is then
				// cleared, so later step or complete events skip the dialog.
				m_LoggerProperties.Cancel = true;
				m_objProgressDialog.evtCancel		-= new Valmebex.Utilities.ProgressForm.Cancel(ProgressDialog_evtCancel);
				m_objProgressDialog.CloseEx();
				m_objProgressDialog = null;
			}
		}

		#region Properties Events

		private void m_LoggerProperties_evtFailed(Exception ex)
		{
			try
			{
				// The logger is disconnected first; the finally block closes the dialog even if
				// the disconnect or the logging throws.
				XiLogLoggerPlugIn.Disconnect(m_Logger);

				if(ex != null)
				{
					XiLogLoggerPlugIn.LogError(m_Logger, ex);
				}
			}
			finally
			{
				if (m_objProgressDialog != null)
				{
					m_objProgressDialog.evtCancel    -= new Valmebex.Utilities.ProgressForm.Cancel(ProgressDialog_evtCancel);
					m_objProgressDialog.CloseEx();
				}
				m_objProgressDialog = null;
			}
		}

		private delegate void m_LoggerProperties_evtUploadCompleteDelegate();
		private void m_LoggerProperties_evtUploadComplete()
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new m_LoggerProperties_evtUploadCompleteDelegate(m_LoggerProperties_evtUploadComplete), new object[]{});
				return;
			}

			try
			{
				// The steps run in this order: save the uploaded setup, refresh the list,
				// reconnect and blank the logger, then disconnect. Disconnect runs even when the
				// reconnect fails.
				SaveConfig();

				// We need to refresh
				this.PopulateList();

				// Lock down the logger..
				if (XiLogLoggerPlugIn.Connect(m_Logger, this))
				{
					// This handler already runs on the UI thread, so SetPowerOff blanks the logger
					// inline, before the Disconnect below.
					SetPowerOff();
				}
				XiLogLoggerPlugIn.Disconnect(m_Logger);
			}
			finally
			{
				if (m_objProgressDialog != null)
				{
					m_objProgressDialog.evtCancel    -= new Valmebex.Utilities.ProgressForm.Cancel(ProgressDialog_evtCancel);
					m_objProgressDialog.CloseEx();
				}
				m_objProgressDialog = null;
			}
		}

		private void m_LoggerProperties_evtUploadStep(string message)
		{
			try
			{
				// The reference is null once the job is cancelled or finished, so late steps are
				// ignored.
				if (m_objProgressDialog != null)
				{
					m_objProgressDialog.Increment(message);
				}
			}
			catch(Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void m_LoggerProperties_evtDownloadComplete()
		{
			try
			{
				XiLogLoggerPlugIn.Disconnect(m_Logger);

				if (m_objProgressDialog != null)
				{
					m_objProgressDialog.evtCancel    -= new Valmebex.Utilities.ProgressForm.Cancel(ProgressDialog_evtCancel);
					m_objProgressDialog.CloseEx();
				}
				m_objProgressDialog = null;
				// The success message appears only after the dialog has closed; a failure in the
				// steps above skips it and is logged.
				MessageBox.Show(this, XiLogRes.GetResourceString("srProgramSuccess")); 
			}
			catch(Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		#endregion

		#endregion
	}
}
