/*
 * Shows a rain gauge's tip events as a table of rainfall per time bucket, and prints, previews or
 * copies that table. The constructor fills the interval and unit combo boxes and copies the list
 * view columns into print column descriptors. Loading starts only once the Shown handler clears
 * the initialising flag; after that, each change of interval, unit or height per tip restarts a
 * BackgroundWorker. The worker buckets events, turns tip counts into rainfall and intensity, and
 * hands each row to the UI thread through Invoke, reporting progress through the State enum.
 * Printing runs through PrintHelpers events: page setup sizes the columns and shrinks the font
 * until the table fits, then each page call draws rows from StartItemIndex onward.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using DalleRex.CommonLib;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using System.ComponentModel;

using Valmebex.Utilities;

namespace DalleRex.Reporting
{
	public class RainGaugeReportForm : System.Windows.Forms.Form, IPlugInForm, IPlugInFormPrinting
	{
        #region Internal Support Classes
        /// <summary>
        /// One printed column: title, alignment, the sub-item index it reads, and a Width that
        /// AdjustColumnWidths recomputes on every page setup and the drawing methods then use.
        /// </summary>
        private class PrintColumnInfo
        {
            public int Width = 0;
            public string Title = "";
            public int Index = -1;
            public HorizontalAlignment Alignment = HorizontalAlignment.Center;
            public PrintColumnInfo(string strTitle, HorizontalAlignment eAlignment, int iIndex)
            {
                this.Title = strTitle;
                this.Alignment = eAlignment;
                this.Index = iIndex;
            }
        }
        /// <summary>
        /// Used with BeginInvoke to run progress and enable-state updates on the UI thread when the
        /// call comes from the worker thread.
        /// </summary>
        private delegate void ProgressChangedCallback(object sender, ProgressChangedEventArgs e);
        private delegate void SetEnabledCallback(Boolean enabled);
        #endregion
        #region Data Members
        /// <summary>
        /// Position of the intensity column in m_arPrintColumns. It is the third text
        /// PopulateReportList adds to each row, after the bucket time and the rainfall. Print and
        /// PrintPreview add the chosen unit to its title only for the duration of the print call.
        /// </summary>
        private const int AVERAGE_COLUMN_INDEX = 2;
        private const int HEADER_ROWS = 1;
		/// <summary>
		/// The title given here is replaced in the constructor by the site name plus the report
		/// string.
		/// </summary>
		private CommonLib.PrintHelpers m_objPrintHelpers = new CommonLib.PrintHelpers(RainGaugeReportForm.resourceManager.GetString("srRainGaugeReport"));
		private RainGaugeReport.ReportInfo m_objReportInfo;
		private DalleRex.CommonData.EventDataBlock m_objEventDataBlock;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ListView lsvReport;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cboTimeInterval;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ComboBox cboAverageUnits;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtTotalRainfall;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtHeightPerTip;
		/// <summary>
		/// Stays NaN until UpdateParameters parses the text box; the last parsed value is what
		/// UpdateParameters writes back into the box.
		/// </summary>
		private double m_dHeightPerTip = double.NaN;
        private string m_strChannel = "";
		private System.Windows.Forms.Label lblSiteName;
		/// <summary>
		/// The plug-in that created this form. It is returned by IPlugInForm.SourcePlugIn and used
		/// to reach the host's database and command execution.
		/// </summary>
		IPlugBI m_objSourcePlugIn = null;
		private System.ComponentModel.BackgroundWorker bwLoadListView;
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button buttonUpdate;
        /// <summary>
        /// While true, RunWorker does nothing. Combo box selections made in the constructor raise
        /// SelectedIndexChanged, and this flag stops them from starting a load before the form is
        /// shown.
        /// </summary>
        private bool initialising = true;
        #region Printing Support
        /// <summary>
        /// Loaded and saved under the "RainGaugeReport" key by the PrinterSettings property.
        /// </summary>
        private System.Drawing.Printing.PageSettings m_objPageSettings = null;
        /// <summary>
        /// One entry per list view column, in the same order, built once in the constructor.
        /// </summary>
        PrintColumnInfo[] m_arPrintColumns = null;
        #region Tool Bar
        /// <summary>
        /// Created on the first read of IPlugInForm.ToolBars and reused after that.
        /// </summary>
        PWToolBar m_objToolBar = null;
        private System.Windows.Forms.ToolStripButton m_btnCopy;
        #endregion
        #region Status Bar
        PWStatusBarPanel m_objStatusBarPanel = null;
        PWStatusBarProgressBar m_objStatusBarProgressBar = null;
        PWStatusBarProgressBar.PWStatusBarProgressBarProperties m_objPWStatusBarProgressBarProperties;
        #endregion
        #endregion
        #endregion
        #region UI Event Handling
        #region Constructors / Destructors
        /// <summary>
        /// Stores the report info and fetches this channel's change-of-state block before
        /// InitializeComponent. After the controls exist, it fills the combo boxes and print
        /// columns and installs the sorter; no rows are loaded here.
        /// </summary>
        public RainGaugeReportForm( String siteName, IPlugBI objSourcePlugIn, RainGaugeReport.ReportInfo objReportInfo )
		{
			m_objSourcePlugIn = objSourcePlugIn;
			this.m_objReportInfo = objReportInfo;
			this.m_objPrintHelpers.Title = siteName + "\r\n" + RainGaugeReportForm.resourceManager.GetString("srReport");
            this.m_strChannel = objReportInfo.Channel;
            // UpdateParameters edits and stores back this block. PopulateReportList fetches the
            // block again on every run.
            this.m_objEventDataBlock = m_objReportInfo.EventData.GetEventDataBlock(EventDataBlockTypes.ChangeOfStateEvents, m_strChannel);
			
			InitializeComponent();
            
            // The site label is set only when PWObj is a PWObject; otherwise it keeps its designer
            // text.
            if (objReportInfo.PWObj is DalleRex.CommonData.PWObject)
            {
                this.lblSiteName.Text = String.Format("{0} {1}",
                    DataBase.GetAssociatedSite((DalleRex.CommonData.PWObject)objReportInfo.PWObj).Name,
                    m_strChannel);
            }
            
			#region Handle Print
            // PrintHelpers raises PageSetupEvent to size the table and count pages, and
            // PrintReportEvent to draw each page.
            this.m_objPrintHelpers.PageSetupEvent += new PrintHelpers.PageSetupEventHandler(this.m_objPrintHelpers_PageSetupEvent);
			this.m_objPrintHelpers.PrintReportEvent += new PrintHelpers.PrintReportEventHandler(this.m_objPrintHelpers_PrintReport);
			#endregion

            // populate list of average units
            cboAverageUnits.Items.Add( new DataUnitsType(DataUnitsEnum.mmph) );
            // Items.Add returns the new index, so mm per day becomes the default. Selecting it
            // raises SelectedIndexChanged, which RunWorker ignores because initialising is still
            // true.
            cboAverageUnits.SelectedIndex = cboAverageUnits.Items.Add(new DataUnitsType(DataUnitsEnum.mmperday));

            // setup print columns
            m_arPrintColumns = new PrintColumnInfo[this.lsvReport.Columns.Count];
            for (int c = 0; c < lsvReport.Columns.Count; c++)
                m_arPrintColumns[c] = new PrintColumnInfo(this.lsvReport.Columns[c].Text, lsvReport.Columns[c].TextAlign, c);

            // populate available time intervals
            cboTimeInterval.Items.Clear();
            ReadingInterval objDefaultReadingInterval = null;
            // Only intervals longer than 30 seconds are offered, and the daily interval is the one
            // preselected.
            Array arReadingIntervals = ReadingInterval.GetAvailableReadingIntervals(ReadingIntervalEnum.daily);
            foreach (ReadingIntervalEnum readingIntervalEnum in arReadingIntervals)
            {
                if (readingIntervalEnum > ReadingIntervalEnum.seconds_30)
                {
                    int iIndex = this.cboTimeInterval.Items.Add(new ReadingInterval(readingIntervalEnum));
                    if (objDefaultReadingInterval == null &&
                        readingIntervalEnum == ReadingIntervalEnum.daily)
                        objDefaultReadingInterval = cboTimeInterval.Items[iIndex] as ReadingInterval;
                }
            }
            this.cboTimeInterval.SelectedItem = objDefaultReadingInterval;
            
            // The simulated click on column 0 finds a comparer already set to column 0, so it
            // reverses that comparer's Ascending flag when installing the new one.
            this.lsvReport.ListViewItemSorter = new ListViewItemComparer(0, true, true);
            this.lsvReport_ColumnClick(null, new ColumnClickEventArgs(0));

            // The list is still empty here, and AdjustListViewColumnWidths changes nothing when
            // there are no items.
            AdjustListViewColumnWidths(this.lsvReport, true);
        }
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
		#endregion
		#region IPlugInForm Properties
		IPlugBI IPlugInForm.SourcePlugIn
		{
			get { return m_objSourcePlugIn; }
		}
		/// <summary>
		/// The host keeps this form open after it is created.
		/// </summary>
		bool IPlugInForm.CloseAfterCreate
		{ get { return false; } }
        /// <summary>
        /// Each read creates a new panel and progress bar. The panel is sized to the progress text
        /// plus one "W" and 4 pixels, measured with a temporary StatusBar's font.
        /// </summary>
        PWStatusBarPanel[] IPlugInForm.StatusBarPanels
        {
            get
            {
                this.m_objStatusBarPanel = new PWStatusBarPanel();
                System.Windows.Forms.StatusBar sb = new StatusBar();
                this.m_objStatusBarPanel.Width = (int)sb.CreateGraphics().MeasureString("W" + RainGaugeReportForm.resourceManager.GetString("srReportProgress"), sb.Font).Width + 4;
                this.m_objStatusBarProgressBar = new PWStatusBarProgressBar(this.m_objStatusBarPanel, ref this.m_objPWStatusBarProgressBarProperties);
                return new PWStatusBarPanel[] { this.m_objStatusBarPanel };
            }
        }
        /// <summary>
        /// Builds a single Copy button that uses image 0 of imageList1. Its clicks go to
        /// ToolStripButtonClick.
        /// </summary>
        PWToolBar[] DalleRex.PlugIn.IPlugInForm.ToolBars
        {
            get
            {
                if (this.m_objToolBar == null)
                {
                    this.m_objToolBar = new PWToolBar();
                    this.m_btnCopy = new System.Windows.Forms.ToolStripButton();
                    this.m_objToolBar.Items.AddRange(new System.Windows.Forms.ToolStripButton[] {
            this.m_btnCopy});
                    this.m_objToolBar.Dock = System.Windows.Forms.DockStyle.Top;
                    this.m_objToolBar.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                    this.m_objToolBar.ImageList = this.imageList1;
                    this.m_objToolBar.Location = new System.Drawing.Point(0, 0);
                    this.m_objToolBar.Name = "tlbrLoggedDataReport";
                    this.m_objToolBar.Size = new System.Drawing.Size(0, 30);
                    this.m_objToolBar.TabIndex = 1;
                    this.m_objToolBar.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ToolStripButtonClick);

                    this.m_btnCopy.ImageIndex = 0;
                    this.m_btnCopy.ToolTipText = RainGaugeReportForm.resourceManager.GetString("srCopy");
                }
                return new PWToolBar[] { this.m_objToolBar };
            }
        }
		/// <summary>
		/// The form has no property pages, and ApplyProperties does nothing.
		/// </summary>
		PWTabPage[] DalleRex.PlugIn.IPlugInForm.PropertyPages
		{ get { return null; } }
		void DalleRex.PlugIn.IPlugInForm.ApplyProperties(object sender, DalleRex.PlugIn.PlugInPropertiesEventArgs e)
		{}
        #endregion
        #region IPlugInFormPrinting
        bool IPlugInFormPrinting.EnableFilePrint
        {
            get { return true; }
        }

        bool IPlugInFormPrinting.EnableFilePrintPreview
        {
            get { return true; }
        }

        /// <summary>
        /// Adds the current unit to the intensity title, for example " (mm/day)", while printing
        /// and then restores the plain title. Assigning the returned settings to PrinterSettings
        /// also saves them.
        /// </summary>
        void IPlugInFormPrinting.Print()
        {
            string strOldTitle = m_arPrintColumns[AVERAGE_COLUMN_INDEX].Title;
            m_arPrintColumns[AVERAGE_COLUMN_INDEX].Title += String.Format(" ({0})", (this.cboAverageUnits.SelectedItem as DataUnitsType).ToString());
            (this as IPlugInFormPrinting).PrinterSettings = this.m_objPrintHelpers.PrintReport((this as IPlugInFormPrinting).PrinterSettings, false, Icon);
            m_arPrintColumns[AVERAGE_COLUMN_INDEX].Title = strOldTitle;
        }

        /// <summary>
        /// Same title handling as Print, but the settings are not assigned back, so preview leaves
        /// the saved printer config unchanged.
        /// </summary>
        void IPlugInFormPrinting.PrintPreview()
        {
            string strOldTitle = m_arPrintColumns[AVERAGE_COLUMN_INDEX].Title;
            m_arPrintColumns[AVERAGE_COLUMN_INDEX].Title += String.Format(" ({0})", (this.cboAverageUnits.SelectedItem as DataUnitsType).ToString());
            this.m_objPrintHelpers.PrintReport((this as IPlugInFormPrinting).PrinterSettings, true, Icon);
            m_arPrintColumns[AVERAGE_COLUMN_INDEX].Title = strOldTitle;
        }

        /// <summary>
        /// The getter reloads the saved config into the cached field on every read. The setter
        /// caches the value and saves it under the same key.
        /// </summary>
        System.Drawing.Printing.PageSettings IPlugInFormPrinting.PrinterSettings
        {
            get
            {
                PrintHelpers.LoadPrinterConfig("RainGaugeReport", ref this.m_objPageSettings);
                return this.m_objPageSettings;
            }
            set
            {
                this.m_objPageSettings = value;
                PrintHelpers.SavePrinterConfig("RainGaugeReport", ref this.m_objPageSettings);
            }
        }
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// The four list view columns are added in the same order as the four texts each row
        /// receives in PopulateReportList. WorkerReportsProgress must be true, because the worker
        /// calls ReportProgress throughout.
        /// </summary>
        private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RainGaugeReportForm));
            this.lsvReport = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.cboTimeInterval = new System.Windows.Forms.ComboBox();
            this.cboAverageUnits = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtTotalRainfall = new System.Windows.Forms.TextBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.txtHeightPerTip = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.lblSiteName = new System.Windows.Forms.Label();
            this.bwLoadListView = new System.ComponentModel.BackgroundWorker();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lsvReport
            // 
            this.lsvReport.AccessibleDescription = null;
            this.lsvReport.AccessibleName = null;
            resources.ApplyResources(this.lsvReport, "lsvReport");
            this.lsvReport.AllowColumnReorder = true;
            this.lsvReport.BackgroundImage = null;
            this.lsvReport.CausesValidation = false;
            this.lsvReport.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader1,
            this.columnHeader5});
            this.lsvReport.Font = null;
            this.lsvReport.GridLines = true;
            this.lsvReport.Name = "lsvReport";
            this.lsvReport.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lsvReport.UseCompatibleStateImageBehavior = false;
            this.lsvReport.View = System.Windows.Forms.View.Details;
            this.lsvReport.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lsvReport_ColumnClick);
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader5
            // 
            resources.ApplyResources(this.columnHeader5, "columnHeader5");
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            // 
            // cboTimeInterval
            // 
            this.cboTimeInterval.AccessibleDescription = null;
            this.cboTimeInterval.AccessibleName = null;
            resources.ApplyResources(this.cboTimeInterval, "cboTimeInterval");
            this.cboTimeInterval.BackgroundImage = null;
            this.cboTimeInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTimeInterval.Font = null;
            this.cboTimeInterval.Name = "cboTimeInterval";
            this.cboTimeInterval.SelectedIndexChanged += new System.EventHandler(this.cboTimeInterval_SelectedIndexChanged);
            // 
            // cboAverageUnits
            // 
            this.cboAverageUnits.AccessibleDescription = null;
            this.cboAverageUnits.AccessibleName = null;
            resources.ApplyResources(this.cboAverageUnits, "cboAverageUnits");
            this.cboAverageUnits.BackgroundImage = null;
            this.cboAverageUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAverageUnits.Font = null;
            this.cboAverageUnits.Name = "cboAverageUnits";
            this.cboAverageUnits.SelectedIndexChanged += new System.EventHandler(this.cboAverageUnits_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Font = null;
            this.label3.Name = "label3";
            // 
            // txtTotalRainfall
            // 
            this.txtTotalRainfall.AccessibleDescription = null;
            this.txtTotalRainfall.AccessibleName = null;
            resources.ApplyResources(this.txtTotalRainfall, "txtTotalRainfall");
            this.txtTotalRainfall.BackgroundImage = null;
            this.txtTotalRainfall.Font = null;
            this.txtTotalRainfall.Name = "txtTotalRainfall";
            this.txtTotalRainfall.ReadOnly = true;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            // 
            // txtHeightPerTip
            // 
            this.txtHeightPerTip.AccessibleDescription = null;
            this.txtHeightPerTip.AccessibleName = null;
            resources.ApplyResources(this.txtHeightPerTip, "txtHeightPerTip");
            this.txtHeightPerTip.BackgroundImage = null;
            this.txtHeightPerTip.Font = null;
            this.txtHeightPerTip.Name = "txtHeightPerTip";
            this.txtHeightPerTip.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtHeightPerTip_KeyPress);
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Font = null;
            this.label4.Name = "label4";
            // 
            // lblSiteName
            // 
            this.lblSiteName.AccessibleDescription = null;
            this.lblSiteName.AccessibleName = null;
            resources.ApplyResources(this.lblSiteName, "lblSiteName");
            this.lblSiteName.Font = null;
            this.lblSiteName.Name = "lblSiteName";
            // 
            // bwLoadListView
            // 
            this.bwLoadListView.WorkerReportsProgress = true;
            this.bwLoadListView.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwLoadListView_DoWork);
            this.bwLoadListView.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwLoadListView_RunWorkerCompleted);
            this.bwLoadListView.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bwLoadListView_ProgressChanged);
            // 
            // progressBar1
            // 
            this.progressBar1.AccessibleDescription = null;
            this.progressBar1.AccessibleName = null;
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.BackgroundImage = null;
            this.progressBar1.Font = null;
            this.progressBar1.Name = "progressBar1";
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.AccessibleDescription = null;
            this.buttonUpdate.AccessibleName = null;
            resources.ApplyResources(this.buttonUpdate, "buttonUpdate");
            this.buttonUpdate.BackgroundImage = null;
            this.buttonUpdate.Font = null;
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // RainGaugeReportForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.txtHeightPerTip);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lblSiteName);
            this.Controls.Add(this.txtTotalRainfall);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cboAverageUnits);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cboTimeInterval);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lsvReport);
            this.Font = null;
            this.Name = "RainGaugeReportForm";
            this.Shown += new System.EventHandler(this.RainGaugeReportForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        #endregion
        #region Printing Functions
        /// <summary>
        /// AdjustColumnWidths runs first so the page count uses the final font and the narrowed,
        /// centred bounds.
        /// </summary>
        private void m_objPrintHelpers_PageSetupEvent(object sender, ref PrintHelpers.PageSetupEventArgs e)
        {
            this.AdjustColumnWidths(e.Graphics, ref e.Bounds);
            e.NumPages = this.GetNumberOfPages(e.Bounds);
        }

        /// <summary>
        /// Print report table
        /// </summary>
        void m_objPrintHelpers_PrintReport(object sender, PrintHelpers.PrintReportEventArgs e)
        {
            // In measure-only mode, DrawReportTable still draws the frame and lines and advances
            // StartItemIndex; it only skips the cell text.
            this.DrawReportTable(e.Graphics, e.Bounds, e.MeasureOnly);
        }

        /// <summary>
        /// Get number of channel items to print per page
        /// </summary>
        /// <param name="rcReport"></param>
        /// <returns></returns>
        private int GetChannelItemsPerPage(Rectangle rcReport)
        {
            // Rows per page are the whole number of rows that fit, minus one for the header. For
            // example, 1000 px with 20 px rows gives 50 − 1 = 49 data rows.
            return rcReport.Height / m_objPrintHelpers.GetTableRowHeight() - 1;
        }

        /// <summary>
        /// Get number of pages to print
        /// </summary>
        /// <param name="rcReport"></param>
        /// <returns></returns>
        private int GetNumberOfPages(Rectangle rcReport)
        {
            // Rounds up: 100 items at 49 per page is 2 full pages with a remainder of 2, so 3
            // pages.
            int iChannelItemsPerPage = this.GetChannelItemsPerPage(rcReport);
            int iNumPages = this.lsvReport.Items.Count / iChannelItemsPerPage;
            if (decimal.Remainder(this.lsvReport.Items.Count, iChannelItemsPerPage) != 0)
                iNumPages++;
            return iNumPages;
        }
        /// <summary>
        /// adjust column widths to fit on page
        /// </summary>
        /// <param name="objGraphics"></param>
        /// <param name="rcReport"></param>
        private void AdjustColumnWidths(Graphics objGraphics, ref Rectangle rcReport)
        {
            // Each pass measures every title and every cell at the current report font, each
            // padded with "99", and adds up the column widths. If the total is wider than the
            // bounds, the font shrinks one step and the pass repeats. Otherwise the bounds are
            // narrowed to the table and centred: with 800 px bounds and a 600 px table, X moves by
            // 100 and Width becomes 600.
            bool bGoOn;
            do
            {
                bGoOn = true;

                foreach (PrintColumnInfo objPrintColumnInfo in this.m_arPrintColumns)
                    objPrintColumnInfo.Width = (int)objGraphics.MeasureString(objPrintColumnInfo.Title + "99", m_objPrintHelpers.ReportFont).Width;

                // The column's Index selects the matching sub-item, so each width covers the
                // widest cell in that column.
                foreach (ListViewItem item in this.lsvReport.Items)
                    for (int i = 0; i < m_arPrintColumns.Length; i++)
                        m_arPrintColumns[i].Width = System.Math.Max(m_arPrintColumns[i].Width,
                            (int)objGraphics.MeasureString(item.SubItems[m_arPrintColumns[i].Index].Text + "99", m_objPrintHelpers.ReportFont).Width);

                // figure out total report width
                int iTotalWidth = 0;
                foreach (PrintColumnInfo objPrintColumnInfo in this.m_arPrintColumns)
                    iTotalWidth += objPrintColumnInfo.Width;
                bGoOn = iTotalWidth > rcReport.Width;

                // if the width is larger than the page rectangle, adjust the report font by 1
                if (bGoOn)
                    m_objPrintHelpers.ShrinkReportFont();
                else
                    // center report
                    if (iTotalWidth < rcReport.Width)
                    {
                        int iOffset = (rcReport.Width - iTotalWidth) / 2;
                        rcReport.Width = iTotalWidth;
                        rcReport.X += iOffset;
                    }
            }
            while (bGoOn);
        }
        /// <summary>
        /// Sets the report width to the sum of the column widths and draws the outer frame. For
        /// each column it then draws a full-height line at the right edge and the centred title in
        /// the header row.
        /// </summary>
        private void DrawColumnsAndTable(Graphics objGraphics, ref Rectangle rcReport)
        {
            // figure out total report width
            int iTotalWidth = 0;
            foreach( PrintColumnInfo objPrintColumnInfo in this.m_arPrintColumns )
                iTotalWidth += objPrintColumnInfo.Width;
            rcReport.Width = iTotalWidth;
            objGraphics.DrawRectangle( m_objPrintHelpers.PrintLine, rcReport );
            // Rectangle for column titles
            Rectangle rcColumn = new Rectangle();

            StringFormat objStringFormat = new StringFormat();
            objStringFormat.Alignment = StringAlignment.Center;
            objStringFormat.LineAlignment = StringAlignment.Center;
            int iRowHeight = m_objPrintHelpers.GetTableRowHeight();
            int iX = rcReport.Left;

            foreach(PrintColumnInfo objPrintColumnInfo in this.m_arPrintColumns)
            {
                rcColumn = new Rectangle( iX, rcReport.Top, objPrintColumnInfo.Width, iRowHeight );

                // Save right coordinate to draw column line
                iX += objPrintColumnInfo.Width;

                objGraphics.DrawLine( m_objPrintHelpers.PrintLine, iX, rcReport.Top, iX, rcReport.Bottom );
                objGraphics.DrawString( objPrintColumnInfo.Title, m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcColumn, objStringFormat );
            }
        }
        /// <summary>
        /// Draws the next page's rows, starting at StartItemIndex. The row count is the smaller of
        /// the rows per page and the rows left. The height is cut to those rows plus the header, so
        /// the frame on the last page ends at its last row. For example, with 100 items, 49 per
        /// page and StartItemIndex 98, it draws 2 rows in a frame 3 rows tall.
        /// </summary>
        private void DrawReportTable(Graphics objGraphics, Rectangle rcReport, bool bMeasureOnly)
        {
            int iRowHeight = m_objPrintHelpers.GetTableRowHeight();
            // subtract 1 for the header
            int iChannelItemsPerPage = this.GetChannelItemsPerPage(rcReport);
            int iReportItems = System.Math.Min(iChannelItemsPerPage, this.lsvReport.Items.Count - m_objPrintHelpers.StartItemIndex);

            // set the height of the report
            rcReport.Height = iRowHeight * (iReportItems + 1);

            this.DrawColumnsAndTable(objGraphics, ref rcReport);

            StringFormat objStringFormat = new StringFormat();
            objStringFormat.LineAlignment = StringAlignment.Center;
            for (int i = 0; i < iReportItems; i++)
            {
                // for left to right language
                int iX = rcReport.Left;
                Rectangle rcColumn;
                foreach (PrintColumnInfo objPrintColumnInfo in this.m_arPrintColumns)
                {
                    rcColumn = new Rectangle(iX, rcReport.Top + iRowHeight * (i + 1), objPrintColumnInfo.Width, iRowHeight);
                    // modify iX 
                    iX += objPrintColumnInfo.Width;
                    objStringFormat.Alignment = (StringAlignment)(int)objPrintColumnInfo.Alignment;
                    // Left-aligned columns map to Near and are inset 5 px so the text does not
                    // touch the column line.
                    if (objStringFormat.Alignment == StringAlignment.Near)
                    {
                        rcColumn.X += 5;
                        rcColumn.Width -= 5;
                    }
                    if (!bMeasureOnly)
                        objGraphics.DrawString(this.lsvReport.Items[m_objPrintHelpers.StartItemIndex + i].SubItems[objPrintColumnInfo.Index].Text,
                            m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcColumn, objStringFormat);
                }
                // draw report line
                int iY = rcReport.Top + iRowHeight * (i + 1);
                // The line goes along the top of each data row. The bottom of the last row is the
                // frame drawn by DrawColumnsAndTable.
                objGraphics.DrawLine(m_objPrintHelpers.PrintLine, rcReport.Left, iY, rcReport.Right, iY);
            }
            // Advancing the shared StartItemIndex makes the next page start at the first row not
            // yet drawn.
            m_objPrintHelpers.StartItemIndex += iReportItems;
        }

        /// <summary>
        /// Adjust Column Widths based upon their contents
        /// </summary>
        /// <param name="objListView">ListView to adjust</param>
        private int AdjustListViewColumnWidths(ListView objListView, bool bOnlyCheckVisibleColumns)
        {
            // Sets each column to the wider of its header text and its cell texts, plus the width
            // of "9 ", and adds 20 px to the first column when a small image list is set. The scan
            // starts at TopItem. When bOnlyCheckVisibleColumns is true, it stops at the first item
            // whose label lies outside the control's bounds. Returns the sum of the new widths, or
            // 0 for an empty list.
            int iTotalWidth = 0;
            if (objListView.Items.Count > 0)
                for (int i = 0; i < objListView.Columns.Count; i++)
                {
                    SizeF sfSize = objListView.CreateGraphics().MeasureString(objListView.Columns[i].Text, objListView.Font);
                    int iWidth = (int)sfSize.Width;
                    for (int iItemIndex = objListView.TopItem.Index; iItemIndex < objListView.Items.Count; iItemIndex++)
                    {
                        if (objListView.Bounds.Contains(objListView.Items[iItemIndex].GetBounds(ItemBoundsPortion.Label)))
                        {
                            ListViewItem.ListViewSubItem objListViewSubItem = objListView.Items[iItemIndex].SubItems[i];
                            if (objListViewSubItem != null)
                                iWidth = Math.Max(iWidth, (int)objListView.CreateGraphics().MeasureString(objListViewSubItem.Text, objListView.Font).Width);
                        }
                        else
                            if (bOnlyCheckVisibleColumns)
                            break;
                    }
                    if (i == 0 && objListView.SmallImageList != null)
                        iWidth += 20;

                    objListView.Columns[i].Width = iWidth + (int)objListView.CreateGraphics().MeasureString("9 ", objListView.Font).Width;
                    iTotalWidth += objListView.Columns[i].Width;
                }
            return iTotalWidth;
        }

        #endregion
        #endregion
        #region Event Helpers
        /// <summary>
        /// Runs on the worker thread. It reads the height per tip from the block's "heightpertip"
        /// parameter, groups events into buckets, and counts InitialState events in each bucket as
        /// tips. Rainfall is tips times height, and intensity follows the chosen unit. For example,
        /// in hourly buckets, 3 tips at 0.20 mm give 0.60 mm, which is 0.60 × 24 / 1 = 14.40 mm/day
        /// or 0.60 / 1 = 0.600 mm/h.
        /// </summary>
        private void PopulateReportList(TimeSpan tsInterval, DataUnitsType averageUnits, RainGaugeReport.ReportInfo objReportInfo)
		{
            int iProgress = 0;
            // Sets the bar's value to 0 before its maximum is set to the number of raw entries.
            bwLoadListView.ReportProgress(iProgress, State.Update);

            double dTotalRainfall = 0;
            IDatabase ipDatabase = (this as IPlugInForm).SourcePlugIn.Host.GetAppInfo().Database;
            EventDataBlock newBlock = objReportInfo.EventData.GetEventDataBlock(EventDataBlockTypes.ChangeOfStateEvents, objReportInfo.Channel);
            bwLoadListView.ReportProgress(newBlock.EventDataEntries.Count, State.Set);

            double dHeightPerTip = Convert.ToDouble(newBlock.ExtraParameters["heightpertip"], new CommonLib.LanguageConversion().NumberFormat);

            // iProgress is passed by value, so the counting inside GroupEventsByInterval does not
            // change it here. It is reset to 0 just after anyway.
            List<List<EventEntry>> eventsByInterval = GroupEventsByInterval(tsInterval, newBlock,
                objReportInfo.PWObj.SelectedDataStart, objReportInfo.PWObj.SelectedDataEnd, iProgress);

            bwLoadListView.ReportProgress(iProgress = 0, State.Update);
            // In the second phase, the maximum is the bucket count, and each row added by
            // UpdateItem moves the bar by 1.
            bwLoadListView.ReportProgress(eventsByInterval.Count, State.Set);
            foreach (List<EventEntry> events in eventsByInterval)
            {
                // The row label is the bucket start. Placeholder entries for empty buckets sit
                // exactly on that start, so rounding down leaves it unchanged.
                ListViewItem newItem = new ListViewItem(DateTimeUtilities.RoundDateTimeDown(events[0].EventTime, tsInterval).ToString());
                int iTipCount = 0;
                // Placeholder entries have state None and count no tips, so an empty bucket shows
                // 0.00 mm and 0 tips.
                foreach (ChangeOfStateEventEntry eventEntry in events)
                    if (eventEntry.EventState == ChangeOfStateEventState.InitialState)
                        iTipCount++;
                double dRainfall = dHeightPerTip * iTipCount;
                dTotalRainfall += dRainfall;
                newItem.SubItems.Add(dRainfall.ToString("F2"));
                // The unit combo box holds only these two units, so each row ends up with exactly
                // four texts, matching the four columns.
                double dReportedIntensity = 0.0;
                if (averageUnits.DataUnitsEnum == DataUnitsEnum.mmperday)
                {
                    dReportedIntensity = dRainfall * (24.0 / tsInterval.TotalHours);
                    newItem.SubItems.Add(dReportedIntensity.ToString("F2"));
                }
                if (averageUnits.DataUnitsEnum == DataUnitsEnum.mmph)
                {
                    dReportedIntensity = dRainfall / tsInterval.TotalHours;
                    newItem.SubItems.Add(dReportedIntensity.ToString("F3"));
                }
                newItem.SubItems.Add(iTipCount.ToString());
                // The running total is passed with each row, so the total box always shows the sum
                // of the rows loaded so far.
                UpdateItem(newItem, dTotalRainfall, dHeightPerTip);
            }
        }

        /// <summary>
        /// When called from the worker, Invoke blocks the worker until the row has been added on
        /// the UI thread. On the UI thread it adds the row, updates the two text boxes and moves
        /// the progress bar by one. DoEvents lets the window repaint between rows.
        /// </summary>
        private void UpdateItem(ListViewItem item, double totalRainfall, double heightPerTip)
        {
            if (this.InvokeRequired)
            {
                UpdateItemCallback callback = new UpdateItemCallback(UpdateItem);
                this.Invoke(callback, new object[] { item, totalRainfall, heightPerTip });
            }
            else
            {
                lsvReport.Items.Add( item );
                this.txtTotalRainfall.Text = totalRainfall.ToString("F2") + " mm"; //$NON-NLS-2$
                // This overwrites whatever the user typed with the height-per-tip value read from
                // the event block.
                this.txtHeightPerTip.Text = heightPerTip.ToString("0.00");
                bwLoadListView.ReportProgress(1, State.Increment);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Copies the block's entries and drops those outside the selected range. It then walks
        /// consecutive buckets, each covering [time, time + interval) and starting from the
        /// rounded-down start. Each bucket takes the remaining entries that fall inside it. A
        /// bucket with no entries gets one None placeholder, so every bucket yields a row. A block
        /// with no entries returns an empty list, and no rows are shown. Each bucket scans all
        /// remaining entries.
        /// </summary>
        private List<List<EventEntry>> GroupEventsByInterval(TimeSpan tsInterval, EventDataBlock newBlock,
            DateTime selectedStartDate, DateTime selectedEndDate, int intProgress)
        {
            List<List<EventEntry>> eventsByInterval = new List<List<EventEntry>>();
            if (newBlock.EventDataEntries.Count > 0)
            {
                List<EventEntry> remainingEvents = new List<EventEntry>();
                remainingEvents.AddRange((EventEntry[])newBlock.EventDataEntries.ToArray(typeof(EventEntry)));
                TrimEventsByDate(remainingEvents, selectedStartDate, selectedEndDate);
                // Buckets are aligned to interval boundaries. For example, with 1-hour buckets, a
                // start of 09:20 and an end of 11:00 give 09:00–10:00, 10:00–11:00 and 11:00–12:00,
                // so an event at exactly 11:00, which trimming keeps, has its bucket.
                DateTime time = DateTimeUtilities.RoundDateTimeDown(selectedStartDate, tsInterval);
                DateTime endTime;
                do
                {
                    endTime = time.Add(tsInterval);
                    List<EventEntry> eventsInInterval = new List<EventEntry>();

                    // Removing from a List while enumerating it with foreach throws, so the loop
                    // enumerates a copy and removes from the original.
                    List<EventEntry> tempEvents = new List<EventEntry>(remainingEvents); // have to copy list to allow deletes
                    foreach (ChangeOfStateEventEntry eventEntry in tempEvents)
                        if (eventEntry.EventTime >= time && eventEntry.EventTime < endTime)
                        {
                            eventsInInterval.Add(eventEntry);
                            remainingEvents.Remove(eventEntry);
                            // Counts one step per bucketed entry, against a maximum set to the raw
                            // entry count. Entries dropped by trimming are never counted.
                            bwLoadListView.ReportProgress(intProgress++, State.Update);
                        }
                    // The placeholder uses the bucket start as its time, which gives the row its
                    // label.
                    if (eventsInInterval.Count == 0)
                    {
                        eventsInInterval.Add(new ChangeOfStateEventEntry(time,
                            ChangeOfStateEventState.None, "", false));
                    }
                    eventsByInterval.Add(eventsInInterval);
                    time = endTime;
                }
                while (endTime <= selectedEndDate);
            }
            return eventsByInterval;            
        }

        /// <summary>
        /// Keeps only entries whose time lies within the range, both ends included. It works over a
        /// copy so it can remove from the list it was given.
        /// </summary>
        private static void TrimEventsByDate(List<EventEntry> remainingEvents, DateTime selectedStartDate, DateTime selectedEndDate)
        {
            List<EventEntry> tempEvents = new List<EventEntry>(remainingEvents);
            foreach (EventEntry eventEntry in tempEvents)
                if ((eventEntry.EventTime >= selectedStartDate && eventEntry.EventTime <= selectedEndDate) == false)
                    remainingEvents.Remove(eventEntry);
        }

        /// <summary>
        /// Starts a load only after the form is shown and when no load is running; a request made
        /// while the worker is busy is dropped, not queued. It shows the progress bar, disables the
        /// form and clears the rows. Then it passes the interval's TimeSpan and the unit, in the
        /// order bwLoadListView_DoWork unpacks them.
        /// </summary>
        private void RunWorker()
        {
            lock (bwLoadListView)
            {
                if ((!initialising) && (!bwLoadListView.IsBusy))
                {
                    progressBar1.Visible = true;
                    this.Enabled = false;
                    lsvReport.Items.Clear();
                    bwLoadListView.RunWorkerAsync(new object[] { 
                        (cboTimeInterval.SelectedItem as ReadingInterval).GetTimeSpan(),
                        cboAverageUnits.SelectedItem as DataUnitsType
                    });
                }
            }
        }

        #region UpdateParameters
        /// <summary>
        /// Parses the text box with the current culture and stores the value in the block's
        /// "HeightPerTip" parameter, formatted F2 with LanguageConversion's number format. It then
        /// puts the block back into the event data and asks the host to run "saveeventparameters".
        /// Any failure along the way shows an error and returns focus to the box.
        /// </summary>
        private void UpdateParameters()
        {
            try
            {
                this.m_dHeightPerTip = double.Parse(this.txtHeightPerTip.Text);
                CultureInfo previousCI = System.Threading.Thread.CurrentThread.CurrentCulture;
                try
                {
                    this.m_objEventDataBlock.ExtraParameters["HeightPerTip"] = this.m_dHeightPerTip.ToString("F2", new CommonLib.LanguageConversion().NumberFormat);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = previousCI;
                }

                m_objReportInfo.EventData.SetEventDataBlock(m_objEventDataBlock);
                (this as IPlugInForm).SourcePlugIn.Host.Execute(new PlugCmd((this as IPlugInForm).SourcePlugIn, "", "saveeventparameters", m_objReportInfo.EventData));
            }
            catch 
			{
				string msg = RainGaugeReportForm.resourceManager.GetString("srInvalidValue");
                ModelessMessageBox.Show(this, "Invalid value", RainGaugeReportForm.resourceManager.GetString("srError")); //$NON-NLS-1$
                this.txtHeightPerTip.Focus();
            }
            // Runs after both success and failure, so the box always shows the last successfully
            // parsed value, for example "0.2" becomes "0.20".
            this.txtHeightPerTip.Text = this.m_dHeightPerTip.ToString("F2");
        }
        #endregion

        /// <summary>
        /// Marshals itself with BeginInvoke when called off the UI thread. Re-enabling the form
        /// hides the progress bar; disabling it shows the bar.
        /// </summary>
        void SetEnabled(Boolean enabled)
        {
            if (this.InvokeRequired)
            {
                SetEnabledCallback callback = new SetEnabledCallback(SetEnabled);
                this.BeginInvoke(callback, new object[] { enabled });
            }
            else
            {
                this.Enabled = enabled;
                progressBar1.Visible = !enabled;
            }
        }
        #endregion
        #region General Event Handling
        /// <summary>
        /// Clicking the sorted column again reverses the order; clicking another column sorts it
        /// ascending. The third argument is true only for column 0, the bucket time. Setting
        /// ListViewItemSorter makes the ListView re-sort right away.
        /// </summary>
        private void lsvReport_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            bool bAscending = true;
            if (lsvReport.ListViewItemSorter != null)
                if (lsvReport.ListViewItemSorter.GetType() == typeof(ListViewItemComparer))
                    if ((lsvReport.ListViewItemSorter as ListViewItemComparer).Column == e.Column)
                        bAscending = !(lsvReport.ListViewItemSorter as ListViewItemComparer).Ascending;
            lsvReport.ListViewItemSorter = new ListViewItemComparer(e.Column, bAscending, lsvReport.Columns[e.Column].Index == 0);
        }

        /// <summary>
        /// Reloads with the new interval; RunWorker ignores the change during construction or while
        /// a load is running.
        /// </summary>
        private void cboTimeInterval_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.RunWorker();
        }

        /// <summary>
        /// The first load starts here, once the form is visible and both combo box defaults are in
        /// place.
        /// </summary>
        private void RainGaugeReportForm_Shown(object sender, EventArgs e)
        {
            this.initialising = false;
            this.RunWorker();
        }

        private void cboAverageUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.RunWorker();
        }

        /// <summary>
        /// Copies the table as tab-separated text: a header line, then one line per row, each
        /// ending in "\n". The first column is parsed back to a DateTime and rewritten as short
        /// date plus long time, in the current culture.
        /// </summary>
        private void ToolStripButtonClick(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == this.m_btnCopy)
            {
                string strValue = "";
                // Column Headers
                bool bFirstColumn = true;
                foreach (ColumnHeader columnHeader in this.lsvReport.Columns)
                {
                    if (!bFirstColumn)
                        strValue += "\t"; //$NON-NLS-2$
                    strValue += columnHeader.Text;
                    bFirstColumn = false;
                }
                strValue += "\n"; //$NON-NLS-2$
                // Data
                foreach (ListViewItem item in this.lsvReport.Items)
                {
                    bFirstColumn = true;
                    foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
                    {
                        string str = subItem.Text;
                        
                        // Ignore time portion
                        if (bFirstColumn)
                        {
                            // The text being parsed was produced by DateTime.ToString in
                            // PopulateReportList, in the same culture.
                            DateTime time = DateTime.Parse(subItem.Text);
                            str = string.Format("{0} {1}", time.ToShortDateString(), time.ToLongTimeString());
                        }
                        else
                            strValue += "\t";

                        strValue += str;
                        bFirstColumn = false;
                    }
                    strValue += "\n"; //$NON-NLS-2$
                }
                Clipboard.SetDataObject(strValue);
            }
        }

        /// <summary>
        /// Enter saves the height per tip and reloads. Handled stops the Enter character from
        /// reaching the text box. RunWorker returns right after starting the worker, so the box is
        /// disabled only briefly.
        /// </summary>
        private void txtHeightPerTip_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                UpdateParameters();
                txtHeightPerTip.Enabled = false;
                RunWorker();
                e.Handled = true;
                txtHeightPerTip.Enabled = true;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The argument is the two-element array built by RunWorker.
        /// </summary>
        private void bwLoadListView_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] parameters = e.Argument as object[];
            PopulateReportList((TimeSpan)parameters[0], (DataUnitsType)parameters[1], m_objReportInfo);
        }

        /// <summary>
        /// Runs whether the work succeeded or threw, so the form is re-enabled and the bar hidden
        /// either way.
        /// </summary>
        private void bwLoadListView_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.SetEnabled(true);
        }
        /// <summary>
        /// ProgressPercentage carries a count here, not a percentage; UserState decides how it is
        /// used. Set makes it the bar's Maximum, Update sets the bar's Value, and Increment adds it
        /// to Value.
        /// </summary>
        private void bwLoadListView_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                ProgressChangedCallback callback = new ProgressChangedCallback(bwLoadListView_ProgressChanged);
                this.BeginInvoke(callback, new object[] { sender, e });
            }
            else
            {
                State state = (State)e.UserState;
                switch (state)
                {
                    case State.Update:
                        this.progressBar1.Value = e.ProgressPercentage;
                        break;
                    case State.Set:
                        this.progressBar1.Maximum = e.ProgressPercentage;
                        break;
                    case State.Increment:
                        this.progressBar1.Value += e.ProgressPercentage;
                        break;
                }
            }
        }

        /// <summary>
        /// Tells bwLoadListView_ProgressChanged what each ReportProgress call means.
        /// </summary>
        internal enum State { Set, Update, Increment }

        /// <summary>
        /// Same steps as pressing Enter in the height-per-tip box: save, then reload.
        /// </summary>
        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            UpdateParameters();
            txtHeightPerTip.Enabled = false;
            RunWorker();
            txtHeightPerTip.Enabled = true;
        }
        #endregion
        // Resource Manager to access strings.
        private static Valmebex.Utilities.ResourceManagerEx resourceManager = new Valmebex.Utilities.ResourceManagerEx("DalleRex.Reporting.Language", Assembly.GetExecutingAssembly());
        /// <summary>
        /// Used by UpdateItem to call itself again on the UI thread through Invoke.
        /// </summary>
        private delegate void UpdateItemCallback(ListViewItem item, double totalRainfall, double heightPerTip);
    }
}
