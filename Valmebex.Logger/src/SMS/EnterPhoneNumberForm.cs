/*
 * Lets the user pick a phone number either from a list of loggers or by typing it in, then reports
 * the choice to the source plug-in's host as an "executephonenumber" command. Selecting a list row
 * copies that logger's phone number into the text box, so the text box always holds the number
 * that OK uses. Toggling the check box shows one of two panels and grows or shrinks the client
 * area by the stored height difference between them. OK or a double-click sets DialogResult to OK
 * before closing, and every other close sends a command carrying an empty return object from the
 * Closing handler.
 */
using DalleRex.CommonLib;
using DalleRex.CommonData;
using DalleRex.PlugIn;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace Valmebex.Logger.SMS
{
	/// <summary>
	/// Dialog for entering a phone number or selecting it from an existing logger.
	/// </summary>
	public class EnterPhoneNumberForm : System.Windows.Forms.Form, IPlugInForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label m_lblPhoneNumber;
		private System.Windows.Forms.TextBox m_txtPhoneNumber;
		private System.Windows.Forms.Button m_btnOK;
		private DalleRex.CommonLib.DalleRexHeader dalleRexHeader1;
		private System.Windows.Forms.Label lblAvailableLoggers;
		private System.Windows.Forms.CheckBox chkUseExisting;
		private System.Windows.Forms.ListView lsvAvailableLoggers;
		private System.Windows.Forms.ImageList imglstLoggerImage;
		private System.Windows.Forms.Button m_btnCancel;
		private int m_intReturnID;
		/// <summary>
		/// Index of the row currently drawn in bold, or -1 when none; the selection handler uses it
		/// to set that row back to regular.
		/// </summary>
		private int OldSelectedIndex = -1;
		private System.Windows.Forms.Panel m_pnlOther;
		private PhoneNumberReturnObject m_objReturn;
		private System.Windows.Forms.Panel m_pnlAvailable;
		private static ResourceManager resourceManager = new ResourceManager("Valmebex.Logger.Language", Assembly.GetExecutingAssembly());
		private int m_intSortColumn = -1;
		/// <summary>
		/// Height difference between the list panel and the manual-entry panel. It is the amount
		/// AnimateFormResize adds or removes, for example 200 - 40 = 160 pixels.
		/// </summary>
		private int m_intPanelHeight;
		/// <summary>
		/// Cleared while ResizeForm runs, so the Resize events caused by the switch do not
		/// recompute m_intPanelHeight from half-switched panel sizes.
		/// </summary>
		private bool m_blnResizePanel = true;
		/// <summary>
		/// Set by KeyDown when PWKeyPress.CopyPasteTextBox reports a copy or paste key; the
		/// following KeyPress is swallowed and the flag is cleared.
		/// </summary>
		private bool controlPressed = false;
		private DalleRex.PlugIn.IPlugBI m_objSourcePlugIn;

		/// <summary>
		/// This is the phone number entered by the user from a manual
		/// entry or from an existing logger selection.
		/// </summary>
		public string PhoneNumber
		{
			get
			{
				// In list mode this holds the number copied from the selected row; otherwise it
				// holds whatever was typed.
				return this.m_txtPhoneNumber.Text;
			}
		}

		/// <summary>
		/// This is the object that was selected by the user. It is either 
		/// filled with an object or null
		/// </summary>
		public PhoneNumberReturnObject Selected
		{
			get
			{
				// Stays null until UseSelectedItem runs with non-empty text.
				return m_objReturn;
			}
		}

		/// <summary>
		/// returns true if phone number is selected from an existing logger, else false.
		/// i.e Selected.PhoneNumber will be non-null
		/// </summary>
		public bool ExistingLogger
		{
			get
			{
				return this.chkUseExisting.Checked;
			}
		}

		public EnterPhoneNumberForm(DalleRex.PlugIn.IPlugBI a_objSourcePlugIn, ArrayList a_arLoggerObjects, int a_intReturnID)
		{
			//
			// Required for Windows Form Designer support
			//
			m_intReturnID = a_intReturnID;
			m_objSourcePlugIn = a_objSourcePlugIn;

			// Must run before PopulateListView and the height measurement, because both use the
			// controls it creates.
			InitializeComponent();
			this.PopulateListView(a_arLoggerObjects);
			// Measured once the designer layout is in place; EnterPhoneNumberForm_Resize updates
			// it later whenever m_blnResizePanel allows.
			this.m_intPanelHeight = this.m_pnlAvailable.Height - this.m_pnlOther.Height;
			dalleRexHeader1.LabelText = resourceManager.GetString("srLoggerSelection");
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			// Defaults to Cancel so that closing from the title bar is handled by
			// EnterPhoneNumberForm_Closing like the Cancel button.
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnterPhoneNumberForm));
			this.m_lblPhoneNumber = new System.Windows.Forms.Label();
			this.m_txtPhoneNumber = new System.Windows.Forms.TextBox();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.lsvAvailableLoggers = new System.Windows.Forms.ListView();
			this.imglstLoggerImage = new System.Windows.Forms.ImageList(this.components);
			this.lblAvailableLoggers = new System.Windows.Forms.Label();
			this.chkUseExisting = new System.Windows.Forms.CheckBox();
			this.dalleRexHeader1 = new DalleRex.CommonLib.DalleRexHeader();
			this.m_pnlOther = new System.Windows.Forms.Panel();
			this.m_pnlAvailable = new System.Windows.Forms.Panel();
			this.m_pnlOther.SuspendLayout();
			this.m_pnlAvailable.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_lblPhoneNumber
			// 
			resources.ApplyResources(this.m_lblPhoneNumber, "m_lblPhoneNumber");
			this.m_lblPhoneNumber.Name = "m_lblPhoneNumber";
			// 
			// m_txtPhoneNumber
			// 
			resources.ApplyResources(this.m_txtPhoneNumber, "m_txtPhoneNumber");
			this.m_txtPhoneNumber.BackColor = System.Drawing.Color.GhostWhite;
			this.m_txtPhoneNumber.Name = "m_txtPhoneNumber";
			this.m_txtPhoneNumber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_txtPhoneNumber_KeyDown);
			this.m_txtPhoneNumber.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_txtPhoneNumber_KeyPress);
			// 
			// m_btnOK
			// 
			resources.ApplyResources(this.m_btnOK, "m_btnOK");
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_btnCancel
			// 
			resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
			// 
			// lsvAvailableLoggers
			// 
			this.lsvAvailableLoggers.Activation = System.Windows.Forms.ItemActivation.OneClick;
			resources.ApplyResources(this.lsvAvailableLoggers, "lsvAvailableLoggers");
			this.lsvAvailableLoggers.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lsvAvailableLoggers.FullRowSelect = true;
			this.lsvAvailableLoggers.GridLines = true;
			this.lsvAvailableLoggers.MultiSelect = false;
			this.lsvAvailableLoggers.Name = "lsvAvailableLoggers";
			this.lsvAvailableLoggers.SmallImageList = this.imglstLoggerImage;
			this.lsvAvailableLoggers.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lsvAvailableLoggers.UseCompatibleStateImageBehavior = false;
			this.lsvAvailableLoggers.View = System.Windows.Forms.View.Details;
			this.lsvAvailableLoggers.SelectedIndexChanged += new System.EventHandler(this.lsvAvailableLoggers_SelectedIndexChanged);
			this.lsvAvailableLoggers.DoubleClick += new System.EventHandler(this.lsvAvailableLoggers_DoubleClick);
			this.lsvAvailableLoggers.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lsvAvailableLoggers_ColumnClick);
			// 
			// imglstLoggerImage
			// 
			this.imglstLoggerImage.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstLoggerImage.ImageStream")));
			this.imglstLoggerImage.TransparentColor = System.Drawing.Color.Transparent;
			this.imglstLoggerImage.Images.SetKeyName(0, "");
			// 
			// lblAvailableLoggers
			// 
			resources.ApplyResources(this.lblAvailableLoggers, "lblAvailableLoggers");
			this.lblAvailableLoggers.Name = "lblAvailableLoggers";
			// 
			// chkUseExisting
			// 
			this.chkUseExisting.Checked = true;
			this.chkUseExisting.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.chkUseExisting, "chkUseExisting");
			this.chkUseExisting.Name = "chkUseExisting";
			this.chkUseExisting.CheckedChanged += new System.EventHandler(this.chkUseExisting_CheckedChanged);
			// 
			// dalleRexHeader1
			// 
			resources.ApplyResources(this.dalleRexHeader1, "dalleRexHeader1");
			this.dalleRexHeader1.LabelText = "Logger Selection";
			this.dalleRexHeader1.Name = "dalleRexHeader1";
			this.dalleRexHeader1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_pnlOther
			// 
			resources.ApplyResources(this.m_pnlOther, "m_pnlOther");
			this.m_pnlOther.Controls.Add(this.m_txtPhoneNumber);
			this.m_pnlOther.Controls.Add(this.m_lblPhoneNumber);
			this.m_pnlOther.Name = "m_pnlOther";
			// 
			// m_pnlAvailable
			// 
			resources.ApplyResources(this.m_pnlAvailable, "m_pnlAvailable");
			this.m_pnlAvailable.Controls.Add(this.lblAvailableLoggers);
			this.m_pnlAvailable.Controls.Add(this.lsvAvailableLoggers);
			this.m_pnlAvailable.Name = "m_pnlAvailable";
			// 
			// EnterPhoneNumberForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.dalleRexHeader1);
			this.Controls.Add(this.chkUseExisting);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOK);
			this.Controls.Add(this.m_pnlOther);
			this.Controls.Add(this.m_pnlAvailable);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EnterPhoneNumberForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Load += new System.EventHandler(this.EnterPhoneNumberForm_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EnterPhoneNumberForm_Closing);
			this.Resize += new System.EventHandler(this.EnterPhoneNumberForm_Resize);
			this.m_pnlOther.ResumeLayout(false);
			this.m_pnlOther.PerformLayout();
			this.m_pnlAvailable.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region popolating listview
		/// <summary>
		/// Adds a name column and a phone column, then one row per logger. Each row is tagged with
		/// its PWObject so that selection and OK can read it back later. Column 0 only ever widens,
		/// to the widest bold name plus 10 pixels plus the icon width. For example, an 80-pixel
		/// name with a 16-pixel icon gives 106 pixels.
		/// </summary>
		private void PopulateListView(System.Collections.ArrayList a_arLoggerObjects)
		{
			lsvAvailableLoggers.Columns.Add(resourceManager.GetString("srSiteName"), -2, HorizontalAlignment.Left);
			lsvAvailableLoggers.Columns.Add(resourceManager.GetString("srPhoneNumber"), -2, HorizontalAlignment.Left);

			Graphics gr = lsvAvailableLoggers.CreateGraphics();
			Font fontBold = new Font(lsvAvailableLoggers.Font.FontFamily, lsvAvailableLoggers.Font.Size, FontStyle.Bold);

			for (int i = 0; i < a_arLoggerObjects.Count; i++)
			{
				ListViewItem lvi = new ListViewItem();

				lvi.ImageIndex = 0;
				lvi.Tag = a_arLoggerObjects[i] as PWObject;
				lvi.Text = ((PWObject)(a_arLoggerObjects[i] as PWObject)).Name.ToString();
				// Lets the phone sub-item keep its own colours and font, separate from the row
				// style.
				lvi.UseItemStyleForSubItems = false;
				lvi.SubItems.Add(((PWObject)(a_arLoggerObjects[i] as PWObject)).PhoneNumber.ToString(), Color.Black, Color.GhostWhite, lsvAvailableLoggers.Font);

				// Measured in bold because the selected row is drawn bold and must still fit.
				SizeF stringSize = gr.MeasureString(lvi.Text, fontBold);

				// calculate sizes
				if (lsvAvailableLoggers.Columns[0].Width < (int)stringSize.Width + 10 + imglstLoggerImage.ImageSize.Width)
				{
					lsvAvailableLoggers.Columns[0].Width = (int)stringSize.Width + 10 + imglstLoggerImage.ImageSize.Width;
				}

				// A width of -2 lets the list view size the phone column automatically.
				lsvAvailableLoggers.Columns[1].Width = -2;
				lsvAvailableLoggers.Items.Add(lvi);
			}
		}
		#endregion


		#region private helpers
		/// <summary>
		/// grows or shrinks the client area by the height difference
		/// between m_pnlAvailable and m_pnlOther
		/// </summary>
		private void AnimateFormResize(bool a_blnIncreaseSize)
		{
			if (a_blnIncreaseSize)
			{
				// For example, a 300-pixel client height with a difference of 160 becomes 460 when
				// the list is shown, and returns to 300 when it is hidden.
				this.SetClientSizeCore(this.ClientSize.Width , this.ClientSize.Height + m_intPanelHeight);
			}
			else 
			{
				this.SetClientSizeCore(this.ClientSize.Width , this.ClientSize.Height - m_intPanelHeight);
			}
		}
		/// <summary>
		/// Shows the panel matching the check box and, when needed,
		/// resizes the form to fit it
		/// </summary>
		/// <param name="e">if the event args is null only the panels are switched,
		/// else the form is resized as well</param>
		private void ResizeForm(System.EventArgs e)
		{
			// Blocks the Resize handler while the panels and the size change.
			m_blnResizePanel = false;
			if (this.chkUseExisting.Checked)
			{
				m_pnlOther.Visible = false;
				m_pnlAvailable.Visible = true;				
				// A null argument comes from Load: the form already has its designer size, so only
				// visibility is set.
				if (e != null)
				{
					// The list layout can be resized by the user, while the manual-entry layout
					// uses a fixed dialog border.
					FormBorderStyle = FormBorderStyle.Sizable;
					AnimateFormResize(true);
				}				
			}
			else
			{
				m_pnlOther.Visible = true;
				m_pnlAvailable.Visible = false;
				if (e != null)
				{
					FormBorderStyle = FormBorderStyle.FixedDialog;
					AnimateFormResize(false);
				}
			}
			m_blnResizePanel = true;
		}


		#endregion

		#region button events

		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			UseSelectedItem();
		}

		private void UseSelectedItem()
		{
			// Empty text shows a prompt and leaves the form open with no return object.
			if (this.m_txtPhoneNumber.Text != "")
			{
				if (chkUseExisting.Checked)
				{
					PWObject obj = null;
					if (lsvAvailableLoggers.SelectedItems.Count > 0)
					{
						try
						{
							obj = lsvAvailableLoggers.SelectedItems[0].Tag as PWObject;
						}
						catch
						{
						}
					}

					// Falls back to a text-only return object when no row is selected or its Tag
					// is not a PWObject.
					m_objReturn = obj != null ? new PhoneNumberReturnObject(m_intReturnID, obj) : new PhoneNumberReturnObject(m_intReturnID, m_txtPhoneNumber.Text);
				}
				else
				{
					m_objReturn = new PhoneNumberReturnObject(m_intReturnID, m_txtPhoneNumber.Text);
				}

				// Set before Close so the Closing handler does not also send the cancel command.
				DialogResult = System.Windows.Forms.DialogResult.OK;
				m_objSourcePlugIn.Host.Execute(new PlugCmd(m_objSourcePlugIn, m_objSourcePlugIn.PlugID, "executephonenumber", m_objReturn));
				this.Close();
			}
			else
			{
				MessageBox.Show(resourceManager.GetString("srPleaseSelect"));
			}
		}

		private void m_btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// Resetting the check box raises CheckedChanged, which runs ResizeForm with non-null
			// arguments before the form closes.
			chkUseExisting.Checked = true;
			this.Close();
		}
		#endregion
	
		#region keyboard events

		private void m_txtPhoneNumber_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{			
			if(controlPressed)
			{
				e.Handled = true;
				controlPressed = false;
				return;
			}
			// A true result from ValidatePhoneNumber marks the character as handled, so it is not
			// inserted.
			e.Handled = PWKeyPress.ValidatePhoneNumber(e.KeyChar);
		}
		#endregion

		#region miscellanous eventtypes

		private void chkUseExisting_CheckedChanged(object sender, System.EventArgs e)
		{
			ResizeForm(e);
		}

		private void lsvAvailableLoggers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Sets the previously selected row back to regular before the new one is made bold.
			if (OldSelectedIndex > -1)
			{
				lsvAvailableLoggers.Items[OldSelectedIndex].Font = new Font(lsvAvailableLoggers.Font, FontStyle.Regular);
			}

			if (lsvAvailableLoggers.SelectedIndices.Count > 0)
			{
				lsvAvailableLoggers.Items[lsvAvailableLoggers.SelectedIndices[0]].Font = new Font(lsvAvailableLoggers.Font, FontStyle.Bold);
				// Sub-item 0 is also set explicitly, because UseItemStyleForSubItems is false.
				lsvAvailableLoggers.Items[lsvAvailableLoggers.SelectedIndices[0]].SubItems[0].Font = new Font(lsvAvailableLoggers.Font, FontStyle.Bold);
				OldSelectedIndex = lsvAvailableLoggers.SelectedIndices[0];

				// Copying the number into the text box is what makes PhoneNumber and
				// UseSelectedItem see the selected logger's number.
				m_txtPhoneNumber.Text = ((PWObject)(lsvAvailableLoggers.Items[lsvAvailableLoggers.SelectedIndices[0]].Tag as PWObject)).PhoneNumber;
			}
		}

		/// <summary>
		/// Clicking a new column sorts it ascending; clicking the same column again flips between
		/// ascending and descending. The comparer is then built from the clicked column and the
		/// resulting order.
		/// </summary>
		private void lsvAvailableLoggers_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			//Toggle between ascending / Descending
			if (e.Column!= m_intSortColumn)
			{
				m_intSortColumn = e.Column;
				lsvAvailableLoggers.Sorting = SortOrder.Ascending;
			}
			else
			{
				if(lsvAvailableLoggers.Sorting == SortOrder.Ascending)
				{
					lsvAvailableLoggers.Sorting = SortOrder.Descending;
				}
				else
				{
					lsvAvailableLoggers.Sorting = SortOrder.Ascending;
				}
			}
			// call ListView's sort
			lsvAvailableLoggers.Sort();

			// Set the ListViewItemSorter property to a new ListViewItemComparer
			// object.
			lsvAvailableLoggers.ListViewItemSorter = new Valmebex.Utilities.ListViewEx.ListViewItemComparer(e.Column, 
				lsvAvailableLoggers.Sorting == SortOrder.Ascending, false);
		}

		#endregion

		#region iplugin form handler

		/// <summary>
		/// Gets the source plugin associated with this form
		/// </summary>
		public IPlugBI SourcePlugIn 
		{
			get
			{
				return m_objSourcePlugIn;
			}
		}

		/// <summary>
		/// Gets the statusbarpanels for this winform
		/// </summary>
		public PWStatusBarPanel[] StatusBarPanels
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the properties pages for this winform
		/// </summary>
		public PWTabPage[] PropertyPages 
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the toolbars for this winform
		/// </summary>
		public PWToolBar[] ToolBars 
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Implemented this method to apply properties.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{

		}
		/// <summary>
		/// Returns a boolean value indicating whether the
		/// plugin envirnment should close this form after it is created
		/// </summary>
		public bool CloseAfterCreate
		{
			get
			{
				// False keeps the form open after the plug-in environment creates it.
				return false;
			}
		}

		#endregion

		/// <summary>
		/// Passing null arguments switches only the panels' visibility, without resizing the form.
		/// </summary>
		private void EnterPhoneNumberForm_Load(object sender, System.EventArgs e)
		{
			// position the panel correctly
			this.chkUseExisting_CheckedChanged(this, null);
		}

		private void EnterPhoneNumberForm_Resize(object sender, System.EventArgs e)
		{
			// When the user resizes the form in list mode, the difference is recomputed so that a
			// later switch removes the right amount.
			if (m_blnResizePanel)
			{
				m_intPanelHeight = this.m_pnlAvailable.Height - this.m_pnlOther.Height;
			}
		}

		private void EnterPhoneNumberForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Covers both the Cancel button and a title-bar close; the host receives a return
			// object with a null PWObject and an empty string.
			if (DialogResult == DialogResult.Cancel)
			{
				Valmebex.Logger.SMS.PhoneNumberReturnObject obj = new Valmebex.Logger.SMS.PhoneNumberReturnObject(m_intReturnID, (PWObject)null, "");
				m_objSourcePlugIn.Host.Execute(new PlugCmd(m_objSourcePlugIn, m_objSourcePlugIn.PlugID, "executephonenumber", obj));
			}
		}

		/// <summary>
		/// Same action as pressing OK.
		/// </summary>
		private void lsvAvailableLoggers_DoubleClick(object sender, System.EventArgs e)
		{
			UseSelectedItem();
		}

		private void m_txtPhoneNumber_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			controlPressed = PWKeyPress.CopyPasteTextBox(sender, e);			
		}
	}
}
