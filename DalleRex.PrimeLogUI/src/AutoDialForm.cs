/*
 * Edits the auto-dial settings held by a PWAutoDial plug-in: the sites to dial, a daily or weekly
 * start time, and the enable, resume and clock-update flags. The constructor stops the plug-in's
 * timer and loads its saved state into the controls through PopulateControl. The tree handlers and
 * radio handlers then write changes straight into the plug-in object as the user acts. The root
 * node's children and m_objAutoDial.Objects are kept in step by the drop and remove handlers. OK
 * saves, activates and closes. Every close, OK included, passes through RestartAutoDial, which
 * resumes dialling only if it is enabled.
 */
#region using directives

using System;
using System.Drawing;
using System.Data;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;

using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.PrimeLogApplications;
using DalleRex.PlugIn;
using DalleRex.PrimeLogUI.Config;
#endregion

namespace DalleRex.PrimeLogUI
{
	public class AutoDialForm : System.Windows.Forms.Form, IPlugInForm
	{
		/// <summary>
		/// All runtime strings come from here, and the root node's text is compared against
		/// "srAutoDialSites" from this manager, so the two lookups must give the same text.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceManager = new global::System.Resources.ResourceManager("PrimeLogUI.Language", global::System.Reflection.Assembly.GetExecutingAssembly());

		private const int intHourPart = 3;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;

		private System.Windows.Forms.GroupBox grpWhenToDial;
		private System.Windows.Forms.GroupBox groupDays;
		private System.Windows.Forms.RadioButton radioSaturday;
		private System.Windows.Forms.RadioButton radioFriday;
		private System.Windows.Forms.RadioButton radioThursday;
		private System.Windows.Forms.RadioButton radioWednesday;
		private System.Windows.Forms.RadioButton radioTuesday;
		private System.Windows.Forms.RadioButton radioMonday;
		private System.Windows.Forms.RadioButton radioSunday;
		private System.Windows.Forms.RadioButton radioWeekly;
		private System.Windows.Forms.RadioButton radioDaily;
		private System.Windows.Forms.Label lblTime;
		private System.Windows.Forms.TreeView m_objAutoSitesTree;
		private System.Windows.Forms.CheckBox chkAutoUpdate;
		/// <summary>
		/// These are the intervals written to the plug-in when the daily or weekly radio is
		/// clicked.
		/// </summary>
		private System.TimeSpan m_objOneDay = new TimeSpan (1, 0, 0, 0);
		private System.TimeSpan m_objSevenDays = new TimeSpan (7, 0, 0, 0);
		/// <summary>
		/// This is the only top-level node, with image index 0. Each child is one site, in the same
		/// number and order of entry as m_objAutoDial.Objects.
		/// </summary>
		private System.Windows.Forms.TreeNode m_objRootNode;
		private PWAutoDial m_objAutoDial;
		/// <summary>
		/// This is set on every mouse-down and read by the Click, Popup and Remove handlers, which
		/// therefore rely on a MouseDown having come first.
		/// </summary>
		private System.Windows.Forms.TreeNode m_trnClickedNode;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.DateTimePicker dtpSel;
		private System.Windows.Forms.CheckBox chkEnabled;
		private System.Windows.Forms.CheckBox chkResume;
		private System.Windows.Forms.TextBox txtResumeSite;
		private DalleRexHeader dalleRexHeader1;
		private Panel pnlOptions;
		/// <summary>
		/// When false, the enable, resume and clock-update options are never switched on by this
		/// form.
		/// </summary>
		private bool m_blnModemComms;
		private DalleRex.PlugIn.IPlugBI m_objSourcePlugIn;

		/// <summary>
		/// AutoDial_DragDrop is subscribed here by the constructor, and the tree's DragDrop handler
		/// raises this event.
		/// </summary>
		public event DragEventHandler OnPublicDragDrop;

		public AutoDialForm(DalleRex.PlugIn.IPlugBI a_objSourcePlugIn, bool a_blnModemComms, bool blnHasRemoteDatabase)
		{
			// The resource strings below are looked up in the user's regional culture.
			Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
			m_objSourcePlugIn = a_objSourcePlugIn;
			InitializeComponent();

			if (blnHasRemoteDatabase)
			{
				this.Text += string.Format(" ({0})", resourceManager.GetString("srLocalOnly"));
			}
			m_objRootNode = new TreeNode(resourceManager.GetString("srAutoDialSites"), 0, 0);
			m_objAutoSitesTree.Nodes.Clear();
			m_objAutoSitesTree.Nodes.Add(m_objRootNode);
			// Drops reach AutoDial_DragDrop only through this public event, so other handlers may
			// also subscribe.
			OnPublicDragDrop += new DragEventHandler(AutoDial_DragDrop);

			// The source plug-in must be a PWAutoDial; otherwise the next line throws.
			m_objAutoDial = m_objSourcePlugIn as PWAutoDial;
			chkEnabled.Checked = m_objAutoDial.AutoDialEnabled;
			chkResume.Checked = m_objAutoDial.ResumeAutoDial;
			txtResumeSite.Text = m_objAutoDial.ResumeSite;

			m_blnModemComms = a_blnModemComms;
			// Without modem communications the enable and resume options stay read-only.
			chkEnabled.Enabled = m_blnModemComms;
			chkResume.Enabled = m_blnModemComms;
			txtResumeSite.Enabled = m_blnModemComms;

			//Disable AutoDial while editing the settings
			m_objAutoDial.NotificationStatusText = resourceManager.GetString("srAutoDialDeactivated");
			// The timer stays stopped while the dialog is open and is restarted only by
			// RestartAutoDial.
			m_objAutoDial.StopTimer();
			// This must run after the root node is in the tree, because it adds the saved sites
			// under m_objRootNode. Setting the picker and the radios there fires their handlers,
			// which write back into m_objAutoDial.
			PopulateControl();
		}
		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion Dispose

		#region Windows Form Designer generated code
		/// <summary>
		/// Builds the controls, takes layout and text from the form's resources, and wires every
		/// handler. radioDaily starts checked, so a form with no saved sites shows a daily
		/// schedule.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoDialForm));
			this.chkEnabled = new System.Windows.Forms.CheckBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.m_objAutoSitesTree = new System.Windows.Forms.TreeView();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.grpWhenToDial = new System.Windows.Forms.GroupBox();
			this.dtpSel = new System.Windows.Forms.DateTimePicker();
			this.radioWeekly = new System.Windows.Forms.RadioButton();
			this.radioDaily = new System.Windows.Forms.RadioButton();
			this.lblTime = new System.Windows.Forms.Label();
			this.groupDays = new System.Windows.Forms.GroupBox();
			this.radioSaturday = new System.Windows.Forms.RadioButton();
			this.radioFriday = new System.Windows.Forms.RadioButton();
			this.radioThursday = new System.Windows.Forms.RadioButton();
			this.radioWednesday = new System.Windows.Forms.RadioButton();
			this.radioTuesday = new System.Windows.Forms.RadioButton();
			this.radioMonday = new System.Windows.Forms.RadioButton();
			this.radioSunday = new System.Windows.Forms.RadioButton();
			this.chkAutoUpdate = new System.Windows.Forms.CheckBox();
			this.chkResume = new System.Windows.Forms.CheckBox();
			this.txtResumeSite = new System.Windows.Forms.TextBox();
			this.dalleRexHeader1 = new DalleRex.CommonLib.DalleRexHeader();
			this.pnlOptions = new System.Windows.Forms.Panel();
			this.grpWhenToDial.SuspendLayout();
			this.groupDays.SuspendLayout();
			this.pnlOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkEnabled
			// 
			this.chkEnabled.AccessibleDescription = null;
			this.chkEnabled.AccessibleName = null;
			resources.ApplyResources(this.chkEnabled, "chkEnabled");
			this.chkEnabled.BackgroundImage = null;
			this.chkEnabled.Font = null;
			this.chkEnabled.Name = "chkEnabled";
			// 
			// btnCancel
			// 
			this.btnCancel.AccessibleDescription = null;
			this.btnCancel.AccessibleName = null;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.BackgroundImage = null;
			this.btnCancel.Font = null;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOk
			// 
			this.btnOk.AccessibleDescription = null;
			this.btnOk.AccessibleName = null;
			resources.ApplyResources(this.btnOk, "btnOk");
			this.btnOk.BackgroundImage = null;
			this.btnOk.Font = null;
			this.btnOk.Name = "btnOk";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// m_objAutoSitesTree
			// 
			this.m_objAutoSitesTree.AccessibleDescription = null;
			this.m_objAutoSitesTree.AccessibleName = null;
			this.m_objAutoSitesTree.AllowDrop = true;
			resources.ApplyResources(this.m_objAutoSitesTree, "m_objAutoSitesTree");
			this.m_objAutoSitesTree.BackgroundImage = null;
			this.m_objAutoSitesTree.ContextMenu = this.contextMenu;
			this.m_objAutoSitesTree.Font = null;
			this.m_objAutoSitesTree.ItemHeight = 16;
			this.m_objAutoSitesTree.Name = "m_objAutoSitesTree";
			this.m_objAutoSitesTree.Sorted = true;
			this.m_objAutoSitesTree.DragDrop += new System.Windows.Forms.DragEventHandler(this.m_objAutoSitesTree_DragDrop);
			this.m_objAutoSitesTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_objAutoSitesTree_MouseDown);
			this.m_objAutoSitesTree.DragEnter += new System.Windows.Forms.DragEventHandler(this.m_objAutoSitesTree_DragEnter);
			this.m_objAutoSitesTree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.m_objAutoSitesTree_ItemDrag);
			this.m_objAutoSitesTree.Click += new System.EventHandler(this.m_objAutoSitesTree_Click);
			// 
			// contextMenu
			// 
			resources.ApplyResources(this.contextMenu, "contextMenu");
			this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
			// 
			// grpWhenToDial
			// 
			this.grpWhenToDial.AccessibleDescription = null;
			this.grpWhenToDial.AccessibleName = null;
			resources.ApplyResources(this.grpWhenToDial, "grpWhenToDial");
			this.grpWhenToDial.BackgroundImage = null;
			this.grpWhenToDial.Controls.Add(this.dtpSel);
			this.grpWhenToDial.Controls.Add(this.radioWeekly);
			this.grpWhenToDial.Controls.Add(this.radioDaily);
			this.grpWhenToDial.Controls.Add(this.lblTime);
			this.grpWhenToDial.Controls.Add(this.groupDays);
			this.grpWhenToDial.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpWhenToDial.Font = null;
			this.grpWhenToDial.Name = "grpWhenToDial";
			this.grpWhenToDial.TabStop = false;
			// 
			// dtpSel
			// 
			this.dtpSel.AccessibleDescription = null;
			this.dtpSel.AccessibleName = null;
			resources.ApplyResources(this.dtpSel, "dtpSel");
			this.dtpSel.BackgroundImage = null;
			this.dtpSel.CalendarFont = null;
			this.dtpSel.Font = null;
			this.dtpSel.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpSel.Name = "dtpSel";
			this.dtpSel.ShowUpDown = true;
			this.dtpSel.ValueChanged += new System.EventHandler(this.dtpSel_ValueChanged);
			// 
			// radioWeekly
			// 
			this.radioWeekly.AccessibleDescription = null;
			this.radioWeekly.AccessibleName = null;
			resources.ApplyResources(this.radioWeekly, "radioWeekly");
			this.radioWeekly.BackgroundImage = null;
			this.radioWeekly.Font = null;
			this.radioWeekly.Name = "radioWeekly";
			this.radioWeekly.Click += new System.EventHandler(this.radioWeekly_Click);
			this.radioWeekly.CheckedChanged += new System.EventHandler(this.radioWeekly_CheckedChanged);
			// 
			// radioDaily
			// 
			this.radioDaily.AccessibleDescription = null;
			this.radioDaily.AccessibleName = null;
			resources.ApplyResources(this.radioDaily, "radioDaily");
			this.radioDaily.BackgroundImage = null;
			this.radioDaily.Checked = true;
			this.radioDaily.Font = null;
			this.radioDaily.Name = "radioDaily";
			this.radioDaily.TabStop = true;
			this.radioDaily.Click += new System.EventHandler(this.radioDaily_Click);
			this.radioDaily.CheckedChanged += new System.EventHandler(this.radioDaily_CheckedChanged);
			// 
			// lblTime
			// 
			this.lblTime.AccessibleDescription = null;
			this.lblTime.AccessibleName = null;
			resources.ApplyResources(this.lblTime, "lblTime");
			this.lblTime.Font = null;
			this.lblTime.Name = "lblTime";
			// 
			// groupDays
			// 
			this.groupDays.AccessibleDescription = null;
			this.groupDays.AccessibleName = null;
			resources.ApplyResources(this.groupDays, "groupDays");
			this.groupDays.BackgroundImage = null;
			this.groupDays.Controls.Add(this.radioSaturday);
			this.groupDays.Controls.Add(this.radioFriday);
			this.groupDays.Controls.Add(this.radioThursday);
			this.groupDays.Controls.Add(this.radioWednesday);
			this.groupDays.Controls.Add(this.radioTuesday);
			this.groupDays.Controls.Add(this.radioMonday);
			this.groupDays.Controls.Add(this.radioSunday);
			this.groupDays.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupDays.Font = null;
			this.groupDays.Name = "groupDays";
			this.groupDays.TabStop = false;
			// 
			// radioSaturday
			// 
			this.radioSaturday.AccessibleDescription = null;
			this.radioSaturday.AccessibleName = null;
			resources.ApplyResources(this.radioSaturday, "radioSaturday");
			this.radioSaturday.BackgroundImage = null;
			this.radioSaturday.Font = null;
			this.radioSaturday.Name = "radioSaturday";
			this.radioSaturday.CheckedChanged += new System.EventHandler(this.radioSaturday_CheckedChanged);
			// 
			// radioFriday
			// 
			this.radioFriday.AccessibleDescription = null;
			this.radioFriday.AccessibleName = null;
			resources.ApplyResources(this.radioFriday, "radioFriday");
			this.radioFriday.BackgroundImage = null;
			this.radioFriday.Font = null;
			this.radioFriday.Name = "radioFriday";
			this.radioFriday.CheckedChanged += new System.EventHandler(this.radioFriday_CheckedChanged);
			// 
			// radioThursday
			// 
			this.radioThursday.AccessibleDescription = null;
			this.radioThursday.AccessibleName = null;
			resources.ApplyResources(this.radioThursday, "radioThursday");
			this.radioThursday.BackgroundImage = null;
			this.radioThursday.Font = null;
			this.radioThursday.Name = "radioThursday";
			this.radioThursday.CheckedChanged += new System.EventHandler(this.radioThursday_CheckedChanged);
			// 
			// radioWednesday
			// 
			this.radioWednesday.AccessibleDescription = null;
			this.radioWednesday.AccessibleName = null;
			resources.ApplyResources(this.radioWednesday, "radioWednesday");
			this.radioWednesday.BackgroundImage = null;
			this.radioWednesday.Font = null;
			this.radioWednesday.Name = "radioWednesday";
			this.radioWednesday.CheckedChanged += new System.EventHandler(this.radioWednesday_CheckedChanged);
			// 
			// radioTuesday
			// 
			this.radioTuesday.AccessibleDescription = null;
			this.radioTuesday.AccessibleName = null;
			resources.ApplyResources(this.radioTuesday, "radioTuesday");
			this.radioTuesday.BackgroundImage = null;
			this.radioTuesday.Font = null;
			this.radioTuesday.Name = "radioTuesday";
			this.radioTuesday.CheckedChanged += new System.EventHandler(this.radioTuesday_CheckedChanged);
			// 
			// radioMonday
			// 
			this.radioMonday.AccessibleDescription = null;
			this.radioMonday.AccessibleName = null;
			resources.ApplyResources(this.radioMonday, "radioMonday");
			this.radioMonday.BackgroundImage = null;
			this.radioMonday.Font = null;
			this.radioMonday.Name = "radioMonday";
			this.radioMonday.CheckedChanged += new System.EventHandler(this.radioMonday_CheckedChanged);
			// 
			// radioSunday
			// 
			this.radioSunday.AccessibleDescription = null;
			this.radioSunday.AccessibleName = null;
			resources.ApplyResources(this.radioSunday, "radioSunday");
			this.radioSunday.BackgroundImage = null;
			this.radioSunday.Font = null;
			this.radioSunday.Name = "radioSunday";
			this.radioSunday.CheckedChanged += new System.EventHandler(this.radioSunday_CheckedChanged);
			// 
			// chkAutoUpdate
			// 
			this.chkAutoUpdate.AccessibleDescription = null;
			this.chkAutoUpdate.AccessibleName = null;
			resources.ApplyResources(this.chkAutoUpdate, "chkAutoUpdate");
			this.chkAutoUpdate.BackgroundImage = null;
			this.chkAutoUpdate.Font = null;
			this.chkAutoUpdate.Name = "chkAutoUpdate";
			this.chkAutoUpdate.CheckedChanged += new System.EventHandler(this.chkAutoUpdate_CheckedChanged);
			// 
			// chkResume
			// 
			this.chkResume.AccessibleDescription = null;
			this.chkResume.AccessibleName = null;
			resources.ApplyResources(this.chkResume, "chkResume");
			this.chkResume.BackgroundImage = null;
			this.chkResume.Font = null;
			this.chkResume.Name = "chkResume";
			// 
			// txtResumeSite
			// 
			this.txtResumeSite.AccessibleDescription = null;
			this.txtResumeSite.AccessibleName = null;
			resources.ApplyResources(this.txtResumeSite, "txtResumeSite");
			this.txtResumeSite.BackgroundImage = null;
			this.txtResumeSite.Font = null;
			this.txtResumeSite.Name = "txtResumeSite";
			this.txtResumeSite.ReadOnly = true;
			// 
			// dalleRexHeader1
			// 
			this.dalleRexHeader1.AccessibleDescription = null;
			this.dalleRexHeader1.AccessibleName = null;
			resources.ApplyResources(this.dalleRexHeader1, "dalleRexHeader1");
			this.dalleRexHeader1.BackgroundImage = null;
			this.dalleRexHeader1.Font = null;
			this.dalleRexHeader1.LabelText = "";
			this.dalleRexHeader1.Name = "dalleRexHeader1";
			this.dalleRexHeader1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pnlOptions
			// 
			this.pnlOptions.AccessibleDescription = null;
			this.pnlOptions.AccessibleName = null;
			resources.ApplyResources(this.pnlOptions, "pnlOptions");
			this.pnlOptions.BackgroundImage = null;
			this.pnlOptions.Controls.Add(this.chkResume);
			this.pnlOptions.Controls.Add(this.txtResumeSite);
			this.pnlOptions.Controls.Add(this.btnCancel);
			this.pnlOptions.Controls.Add(this.chkEnabled);
			this.pnlOptions.Controls.Add(this.btnOk);
			this.pnlOptions.Controls.Add(this.chkAutoUpdate);
			this.pnlOptions.Controls.Add(this.grpWhenToDial);
			this.pnlOptions.Font = null;
			this.pnlOptions.Name = "pnlOptions";
			// 
			// AutoDialForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.pnlOptions);
			this.Controls.Add(this.dalleRexHeader1);
			this.Controls.Add(this.m_objAutoSitesTree);
			this.Font = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutoDialForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.AutoDialForm_Closing);
			this.grpWhenToDial.ResumeLayout(false);
			this.groupDays.ResumeLayout(false);
			this.pnlOptions.ResumeLayout(false);
			this.pnlOptions.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion Windows Form Designer generated code

		private void m_objAutoSitesTree_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// The format string must stay equal to the full type name of PWObject, because the
			// drop checks use GetDataPresent(typeof(PWObject)), which looks the data up by that
			// name.
			if (((TreeNode) (e.Item)).Tag == null)
			{
				// Nodes without a Tag cannot be dragged: the root and the sites loaded by
				// PopulateControl, which sets no Tag. Only sites dropped during this session carry
				// their PWObject.
				return;
			}
			DataObject objData = new DataObject("DalleRex.CommonData.PWObject", ((TreeNode) (e.Item)).Tag);
			this.DoDragDrop(objData, DragDropEffects.Copy | DragDropEffects.Move);
		}

		private void m_objAutoSitesTree_DragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(PWObject)))
			{
				PWObject objPWObject = (PWObject) e.Data.GetData(typeof(PWObject));
				// Only loggers of this family can be dropped, and only as a copy.
				if (objPWObject.LoggerFamily == PrimeLogConfig.LOGGER_FAMILY)
				{
					e.Effect = DragDropEffects.Copy;
					return;
				}
			}
			// Other data, or a logger of another family, gets no drop effect.
			e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// If nothing is subscribed, a drop does nothing.
		/// </summary>
		private void m_objAutoSitesTree_DragDrop(object sender, DragEventArgs e)
		{
			if (OnPublicDragDrop != null)
			{
				OnPublicDragDrop(sender, e);
			}
		}

		private void AutoDial_DragDrop (object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(PWObject)))
			{
				PWObject objPWObject = (PWObject) e.Data.GetData(typeof(PWObject));
				if (objPWObject.LoggerFamily != PrimeLogConfig.LOGGER_FAMILY)
				{
					return;
				}
				// Project and container types show an error. Types not listed here are ignored
				// without a message.
				switch (objPWObject.DataObjectType)
				{
				case ObjectType.Project:
				case ObjectType.ProjectContainer:
				case ObjectType.CompanyContainer:
				case ObjectType.SubGroupContainer:
					MessageBox.Show(resourceManager.GetString("srUnableToAdd"), resourceManager.GetString("srErrorExportingData"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
					break;
				// Company and SubGroup are accepted without a message, but only Logger adds
				// anything.
				case ObjectType.Company:
				case ObjectType.SubGroup:
				case ObjectType.Logger:
					if (objPWObject.DataObjectType == ObjectType.Logger)
					{
						LoggerConfig objLoggerConfig = null;
						// The site is looked up in the plug-in's database to reach its phone
						// number.
						objLoggerConfig = m_objAutoDial.Database.GetConfigData(objPWObject, false);
						// A site with no config data is ignored without a message; one with an
						// empty phone number is refused.
						if (objLoggerConfig != null)
						{
							if ("" == objLoggerConfig.PhoneNumber)
							{
								System.Windows.Forms.MessageBox.Show (this, resourceManager.GetString("srSiteHasNoPhoneNumber"), resourceManager.GetString("srAutoDial"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
							}
							else
							{
								bool blnFound = false;
								// Image index 1 marks a site node. The Tag keeps the PWObject, so
								// this node can be dragged again.
								TreeNode objChildNode = new TreeNode(objPWObject.Name, 1, 1);
								objChildNode.Tag = objPWObject;

								// The loop runs to Objects.Count and indexes the root's child
								// nodes, so the two must always hold the same number of entries.
								// Duplicates are found by display name, not by position, because
								// the tree is sorted.
								for (int i = 0; i < m_objAutoDial.Objects.Count; i++)
								{
									if (objChildNode.Text == m_objRootNode.Nodes[i].Text)
									{
										blnFound = true;
										break;
									}
								}
								if (!blnFound)
								{
									m_objRootNode.Nodes.Add(objChildNode);
									// The saved entry keeps only the name and object type.
									// Dropping the same site name a second time finds it in the
									// loop above and adds nothing.
									m_objAutoDial.Objects.Add(new AutoDialObject(objPWObject.Name, objPWObject.DataObjectType));
									m_objAutoSitesTree.ExpandAll();

									// The first site added re-enables the options that were
									// disabled while the list was empty.
									if (m_blnModemComms && !chkEnabled.Enabled)
									{
										chkEnabled.Enabled = true;
										chkAutoUpdate.Enabled = true;
									}
								}
							}
						}
					}
					break;
				}
			}
		}

		private void m_objAutoSitesTree_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The hit test is by pixel position, so a click beside a node's label may find no node
			// and fall to the root.
			if (m_objAutoSitesTree.GetNodeAt(e.X, e.Y) != null)
			{
				m_trnClickedNode = m_objAutoSitesTree.GetNodeAt(e.X, e.Y);
			}
			else
			{
				// A click on empty space counts as a click on the root, so the context menu offers
				// no Remove and the schedule stays editable.
				m_trnClickedNode = m_objAutoSitesTree.Nodes[0];
			}

			// With resume on, clicking any site makes it the resume site.
			if ((m_objRootNode != m_trnClickedNode)
                && chkResume.Checked)
			{
				txtResumeSite.Text = m_trnClickedNode.Text;
			}
		}

		private void m_objAutoSitesTree_Click(object sender, System.EventArgs e)
		{
			// The root is recognised by its text, so the schedule can be edited only after the
			// root was clicked.
			grpWhenToDial.Enabled = m_trnClickedNode.Text == resourceManager.GetString("srAutoDialSites");
		}

		/// <summary>
		/// The menu is rebuilt on every popup. Only a clicked site, never the root, gets a Remove
		/// item, and that item acts on m_trnClickedNode.
		/// </summary>
		private void contextMenu_Popup(object sender, System.EventArgs e)
		{
			//Remove Context Menu
			MenuItem menuRemove = new MenuItem(resourceManager.GetString("srRemove"), new System.EventHandler(mniRemoveNode));
			contextMenu.MenuItems.Clear();

			if (m_trnClickedNode.Text != resourceManager.GetString("srAutoDialSites") )
			{
				contextMenu.MenuItems.Add(menuRemove);
			}
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// An Interval equal to OneDay means daily; any other value is treated as weekly.
			if (m_objAutoDial.Interval == m_objAutoDial.OneDay)
			{
				//Ensure the start date is not in the past for daily interval.
				if (DateTime.Now.TimeOfDay < m_objAutoDial.StartTime.TimeOfDay)
				{
					if (m_objAutoDial.StartTime.Date > DateTime.Now.Date)
					{
						m_objAutoDial.StartTime = DateTime.Now.Date + m_objAutoDial.StartTime.TimeOfDay;
					}
				}
				// A start already passed is moved one day on, but only while sites remain. With
				// the clock at 14:00, a start of 09:00 today becomes 09:00 tomorrow.
				if ((m_objAutoDial.StartTime < DateTime.Now)
					&& (m_objRootNode.Nodes.Count != 0))
				{
					m_objAutoDial.StartTime = m_objAutoDial.StartTime.AddDays(1);
				}
			}
			// An empty site list is always saved as disabled.
			if (m_objRootNode.Nodes.Count == 0)
			{
				chkEnabled.Checked = false;
			}

			m_objAutoDial.ResumeAutoDial = chkResume.Checked;
			m_objAutoDial.ResumeSite = txtResumeSite.Text;

			// ActivateAutoDial receives the plug-in's AutoDialEnabled as read after SaveSettings,
			// not the checkbox directly.
			m_objAutoDial.SaveSettings(chkEnabled.Checked);
			m_objAutoDial.ActivateAutoDial(m_objAutoDial.AutoDialEnabled);

			// A dial already running is stopped only when auto-dialling is now off.
			if ((PWAutoDial.AutoDialInProgress)
				&& !chkEnabled.Checked)
			{
				m_objAutoDial.StopAutoDial();
			}
			// Close raises Closing, which calls RestartAutoDial once more.
			Close();
		}

		/// <summary>
		/// Nothing edited in the form is rolled back. The schedule and clock-update values were
		/// already written to the plug-in as they changed.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			RestartAutoDial();
			Close();
		}

		/// <summary>
		/// The day radios are usable only in weekly mode. Each of the two interval radios clears
		/// the other when it becomes checked.
		/// </summary>
		private void radioWeekly_CheckedChanged(object sender, System.EventArgs e)
		{
			groupDays.Enabled = radioWeekly.Checked;

			if (radioWeekly.Checked)
			{
				radioDaily.Checked = false;
			}
		}

		private void radioWeekly_Click(object sender, System.EventArgs e)
		{
			// Checking the radio for the start day fires its handler, which moves the start
			// through UpdateDateTime.
			m_objAutoDial.Interval = m_objSevenDays;

			// If the matching day radio is already checked, no CheckedChanged fires and
			// UpdateDateTime is not called.
			switch(m_objAutoDial.StartTime.DayOfWeek)
			{
			case DayOfWeek.Sunday :
				radioSunday.Checked = true;
				break;
			case DayOfWeek.Monday :
				radioMonday.Checked = true;
				break;
			case DayOfWeek.Tuesday :
				radioTuesday.Checked = true;
				break;
			case DayOfWeek.Wednesday :
				radioWednesday.Checked = true;
				break;
			case DayOfWeek.Thursday :
				radioThursday.Checked = true;
				break;
			case DayOfWeek.Friday :
				radioFriday.Checked = true;
				break;
			case DayOfWeek.Saturday :
				radioSaturday.Checked = true;
				break;
			}
		}

		/// <summary>
		/// Example: with the clock at Monday and a start of next Wednesday 09:00, the start becomes
		/// Monday 09:00. This runs only when daily becomes checked, not when it is cleared.
		/// </summary>
		private void radioDaily_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioDaily.Checked)
			{
				//Ensure the start date is not in the past when changing from weekly.
				m_objAutoDial.StartTime = DateTime.Now.Date + m_objAutoDial.StartTime.TimeOfDay;
			}

			groupDays.Enabled = !radioDaily.Checked;

			if (radioDaily.Checked)
			{
				radioWeekly.Checked = false;
			}
		}

		/// <summary>
		/// Interval changes only on a user click. The checks made in PopulateControl leave the
		/// loaded Interval as it was.
		/// </summary>
		private void radioDaily_Click(object sender, System.EventArgs e)
		{
			m_objAutoDial.Interval = m_objOneDay;
		}

		/// <summary>
		/// Each of the seven day handlers acts only for the radio that became checked. The radio
		/// being cleared in the same switch returns without a call.
		/// </summary>
		private void radioSunday_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioSunday.Checked)
			{
				m_objAutoDial.UpdateDateTime(DayOfWeek.Sunday);
			}
		}

		private void radioMonday_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioMonday.Checked)
			{
				m_objAutoDial.UpdateDateTime(DayOfWeek.Monday);
			}
		}
	
		private void radioTuesday_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioTuesday.Checked)
			{
				m_objAutoDial.UpdateDateTime(DayOfWeek.Tuesday);
			}
		}

		private void radioWednesday_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioWednesday.Checked)
			{
				m_objAutoDial.UpdateDateTime(DayOfWeek.Wednesday);
			}
		}

		private void radioThursday_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioThursday.Checked)
			{
				m_objAutoDial.UpdateDateTime(DayOfWeek.Thursday);
			}
		}

		private void radioFriday_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioFriday.Checked)
			{
				m_objAutoDial.UpdateDateTime(DayOfWeek.Friday);
			}
		}

		private void radioSaturday_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioSaturday.Checked)
			{
				m_objAutoDial.UpdateDateTime(DayOfWeek.Saturday);
			}
		}

		/// <summary>
		/// The flag is set on the plug-in at once, and Cancel does not set it back.
		/// </summary>
		private void chkAutoUpdate_CheckedChanged(object sender, System.EventArgs e)
		{
			m_objAutoDial.UpdateClock = chkAutoUpdate.Checked;
		}

		/// <summary>
		/// A true result from PWKeyPress.Validate marks the key as handled, so the character is not
		/// entered.
		/// </summary>
		private void keyFPValidate(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			e.Handled = PWKeyPress.Validate((TextBox)sender, e.KeyChar);
		}

		private void mniRemoveNode(Object a_objSender, EventArgs a_EventArgs)
		{
			// i follows the position within Objects, so RemoveAt takes out the matched entry. This
			// relies on the tree and the list holding matching names.
			int i = -1;
			foreach (AutoDialObject objAutoDialObject in m_objAutoDial.Objects)
			{
				i++;
				// Entries are matched by ToString against the node text, and only the first match
				// is removed.
				if (objAutoDialObject.ToString() == m_trnClickedNode.Text)
				{
					m_objAutoDial.Objects.RemoveAt(i);
					m_objAutoSitesTree.Nodes.Remove(m_trnClickedNode);

					// When the last site goes, the options are disabled again. The first drop
					// afterwards re-enables them.
					if (m_objRootNode.Nodes.Count == 0)
					{
						// This also resets StartTime to now, through dtpSel_ValueChanged.
						dtpSel.Value = System.DateTime.Now;
						chkEnabled.Enabled = false;
						chkAutoUpdate.Enabled = false;
					}
					// Leave straight after removing, so the enumeration does not go on over the
					// changed collection.
					break;
				}
			}
		}

		private void dtpSel_ValueChanged(object sender, System.EventArgs e)
		{
			// The picker's whole value, date included, becomes the start time.
			m_objAutoDial.StartTime = dtpSel.Value;
		}

		/// <summary>
		/// Every way of closing passes through here, OK and the title-bar close included, so
		/// auto-dialling restarts whenever it is enabled. Cancel reaches this twice.
		/// </summary>
		private void AutoDialForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			RestartAutoDial();
		}

		#region Populate AutoDial Control Box
		/// <summary>
		/// Loaded site nodes get no Tag, so they can be removed but not dragged.
		/// </summary>
		private void PopulateControl()
		{
			foreach (AutoDialObject objAutoDialObject in m_objAutoDial.Objects)
			{
				m_objRootNode.Nodes.Add(new TreeNode (objAutoDialObject.Name, 1, 1));
			}

			// With no saved sites the schedule keeps its designer defaults and the options are
			// disabled.
			if (m_objAutoDial.Objects.Count > 0)
			{
				// The picker is set before the radios, because the day radio's handler moves the
				// start from the value set here. In weekly mode, clearing radioDaily fires its
				// handler with the radio unchecked, which enables the days group.
				chkAutoUpdate.Checked = m_objAutoDial.UpdateClock;

				dtpSel.Value = m_objAutoDial.StartTime;
				m_objRootNode.ExpandAll();
				if (m_objAutoDial.Interval == m_objAutoDial.OneDay)
				{
					radioWeekly.Checked = false;
					radioDaily.Checked = true;
				}
				else
				{
					radioDaily.Checked = false;
					radioWeekly.Checked = true;

					switch(m_objAutoDial.StartTime.DayOfWeek)
					{
						case DayOfWeek.Monday :
							radioMonday.Checked = true;
							break;
						case DayOfWeek.Tuesday :
							radioTuesday.Checked = true;
							break;
						case DayOfWeek.Wednesday :
							radioWednesday.Checked = true;
							break;
						case DayOfWeek.Thursday :
							radioThursday.Checked = true;
							break;
						case DayOfWeek.Friday :
							radioFriday.Checked = true;
							break;
						case DayOfWeek.Saturday :
							radioSaturday.Checked = true;
							break;
						case DayOfWeek.Sunday :
							radioSunday.Checked = true;
							break;
					}
				}
			}
			else
			{
				// chkEnabled keeps its loaded checked state here but cannot be changed. OK then
				// saves an empty list as disabled.
				chkEnabled.Enabled = false;
				chkAutoUpdate.Enabled = false;
			}
		}
		#endregion Populate AutoDialControlBox

		#region implements IPlugInForm
		/// <summary>
		/// Property changes from the host are ignored.
		/// </summary>
		void IPlugInForm.ApplyProperties (object sender, PlugInPropertiesEventArgs e)
		{
		}

		IPlugBI IPlugInForm.SourcePlugIn
		{
			get 
			{
				return m_objSourcePlugIn;
			}
		}

		/// <summary>
		/// The host keeps this form open after creating it.
		/// </summary>
		bool IPlugInForm.CloseAfterCreate 
		{
			get
			{
				// The form stays open after it is created.
				return false;
			}
		}

		/// <summary>
		/// This form adds no status bar panels, toolbars or property pages to the host.
		/// </summary>
		PWStatusBarPanel[] IPlugInForm.StatusBarPanels 
		{
			get
			{
				return null;
			}
		}

		PWToolBar[] IPlugInForm.ToolBars
		{
			get
			{
				return null;
			}
		}

		PWTabPage[] IPlugInForm.PropertyPages 
		{
			get
			{
				return null;
			}
		}
		#endregion

		/// <summary>
		/// When auto-dialling is disabled, the timer stopped by the constructor stays stopped and
		/// the status text stays "deactivated".
		/// </summary>
		private void RestartAutoDial()
		{
			if (m_objAutoDial.AutoDialEnabled)
			{
				m_objAutoDial.ActivateAutoDial(true);
				m_objAutoDial.NotificationStatusText = resourceManager.GetString("srAutoDialActivated");
			}
		}
	}
}
