/*
 * Shows a per-interval pump run report for one channel's change-of-state data in a sortable list
 * view, and prints it or copies it to the clipboard. The constructor fetches the channel's event
 * data block and sets the combo boxes. Load then fills the interval combo and selects one day,
 * which fires PopulateReportList. That method builds a derived logging function and fills each row
 * with run time, stop time, average flow, volume and event count, then writes the totals. Edits to
 * the flow rate or active state are written into the block's ExtraParameters, saved through the
 * host's "saveeventparameters" command, and the list is rebuilt. PopulateReportList writes to the
 * progress bar created in the StatusBarPanels getter, so the host must read that property before
 * the list is first populated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Valmebex.Win32;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using IWin32Window = System.Windows.Forms.IWin32Window;
using LoggingFunction = DalleRex.CommonData.LoggingFunction;
using Valmebex.Utilities;
using System.Data;
using System.Reflection;
using System.ComponentModel;
using System.Drawing.Printing;



namespace DalleRex.Reporting
{
    /// <summary>
    /// Plug-in form that hosts the report; printing is driven by PrintHelpers events, which call
    /// back into the page-setup and page-drawing methods below.
    /// </summary>
    public class PumpReportForm: Form, IPlugInForm, IPlugInFormPrinting
    {
        /// <summary>
        /// Each printed page's table has one heading row; it is subtracted from the rows per page
        /// and added back to the table height.
        /// </summary>
        private const int HEADER_ROWS = 1;
        /// <summary>
        /// Shared by all instances; the field initializer for m_objPrintHelpers reads a string from
        /// it, which works because static fields are set before instance fields.
        /// </summary>
        private static ResourceManagerEx resourceManager = new ResourceManagerEx("DalleRex.Reporting.Language", Assembly.GetExecutingAssembly());
        /// <summary>
        /// The channel's change-of-state block; its ExtraParameters carry the "activeHigh" and
        /// "FlowRate" values, and the whole block is written back with SetEventDataBlock before
        /// each save.
        /// </summary>
        private EventDataBlock m_objEventDataBlock;
        private IPlugBI m_objSourcePlugIn;
        /// <summary>
        /// The panel and the progress bar are replaced each time StatusBarPanels is read;
        /// PopulateReportList dereferences the progress bar without a null check.
        /// </summary>
        private PWStatusBarPanel m_objStatusBarPanel = null;
        private PWStatusBarProgressBar m_objStatusBarProgressBar = null;
        private PWStatusBarProgressBar.PWStatusBarProgressBarProperties m_objPWStatusBarProgressBarProperties;
        /// <summary>
        /// Created on the first ToolBars read and reused afterwards.
        /// </summary>
        private PWToolBar m_objToolBar = null;
        private PumpReport.ReportInfo m_objReportInfo;
        /// <summary>
        /// Filled and persisted under the "PumpReport" key by the PrinterSettings accessors.
        /// </summary>
        private PageSettings m_objPageSettings = null;

        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ListView lsvReport;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ComboBox cboTimeInterval;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ComboBox cboAverageUnits;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtTotalRunTime;
        private System.Windows.Forms.TextBox txtTotalVolume;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.TextBox txtFlowRate;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cboActive;
        private System.Windows.Forms.Label lblSiteName;
        private System.Windows.Forms.Label lblTotalRunTime;
        private System.Windows.Forms.Label lblTotalVolume;
        private System.Windows.Forms.Label lblActive;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Compared by reference in ToolStripButtonClick to recognise the copy command.
        /// </summary>
        private ToolStripButton m_btnCopy;

        // double holding the original flow rate of the pump
        private double m_dOriginalFlowRate = double.NaN;
        /// <summary>
        /// Flow rate that divides readings into run time; it stays NaN until the first population
        /// loads it from the stored parameter.
        /// </summary>
        private double m_dFlowRate = double.NaN;
        /// <summary>
        /// True while the constructor runs, so the cboActive change raised by setting its
        /// SelectedIndex does not save or rebuild the list.
        /// </summary>
        private bool m_bInitialising = true;
        private string m_strChannel = "";

        /// <summary>
        /// Built with the plain report title; the constructor replaces the title with one that
        /// includes the site name.
        /// </summary>
        private PrintHelpers m_objPrintHelpers = new PrintHelpers(resourceManager.GetString("srPumpReport"));

        /// <summary>
        /// Rebuilt from the list view columns at every page setup, so column reordering or renaming
        /// is reflected in print.
        /// </summary>
        private PrintColumnInfo[] m_arPrintColumns;
        /// <summary>
        /// One printed column: Title and Alignment come from the list view header, Index selects
        /// the sub-item to print, and Width is set by AdjustColumnWidths.
        /// </summary>
        private class PrintColumnInfo
        {
            public readonly string Title = "";
            public int Width;
            public int Index = -1;
            public HorizontalAlignment Alignment = HorizontalAlignment.Center;

            public PrintColumnInfo(string strTitle, HorizontalAlignment eAlignment, int iIndex)
            {
                Title = strTitle;
                Alignment = eAlignment;
                Index = iIndex;
            }
        }

        /// <summary>
        /// The event data block is fetched before InitializeComponent because the cboActive
        /// handler, fired by setting its SelectedIndex, writes into that block.
        /// </summary>
        public PumpReportForm(string siteName, IPlugBI objSourcePlugIn, PumpReport.ReportInfo objReportInfo)
        {
            m_strChannel = objReportInfo.Channel;

            m_objSourcePlugIn = objSourcePlugIn;
            m_objReportInfo = objReportInfo;
            m_objPrintHelpers.Title = string.Format("{0}\r\n{1}", siteName, resourceManager.GetString("srPumpReport"));

            // The constructor reads ExtraParameters from this block straight away, so the channel
            // must have a change-of-state block.
            m_objEventDataBlock = m_objReportInfo.EventData.GetEventDataBlock(EventDataBlockTypes.ChangeOfStateEventData, m_strChannel);

            InitializeComponent();

            // The site label is only set when PWObj is a PWObject; otherwise it keeps its designer
            // text.
            if (objReportInfo.PWObj is PWObject)
            {
                lblSiteName.Text = string.Format("{0} {1}", DataBase.GetAssociatedSite(objReportInfo.PWObj as PWObject).Name, objReportInfo.Channel);
            }

            // A missing "activeHigh" key counts as active high; index 0 means high and index 1
            // means low, matching the rule in cboActive_SelectedIndexChanged.
            bool bActiveHighState = m_objEventDataBlock.ExtraParameters.ContainsKey("activeHigh") ? bool.Parse(m_objEventDataBlock.ExtraParameters["activeHigh"]) : true;
            cboActive.SelectedIndex = bActiveHighState ? 0 : 1;
            m_objPrintHelpers.PageSetupEvent += m_objPrintHelpers_PageSetupEvent;
            m_objPrintHelpers.PrintReportEvent += m_objPrintHelpers_PrintReport;
            // Item 0 is cubic metres per hour and item 1 is litres per second, which starts
            // selected.
            cboAverageUnits.Items.Add(new DataUnitsType(DataUnitsEnum.kCubicMetresPerHour));
            // The SelectedIndexChanged this raises does nothing because the form is not yet
            // visible, so the column heading is set directly on the next line.
            cboAverageUnits.SelectedIndex = cboAverageUnits.Items.Add(new DataUnitsType(DataUnitsEnum.kLitresPerSecond));
            lsvReport.Columns[3].Text = string.Format("{0} ({1})", resourceManager.GetString("srAverageFlow"), cboAverageUnits.Items[cboAverageUnits.SelectedIndex]);

            // Starts with a comparer on column 0. The simulated click then sees the same column
            // and flips its direction, so the first column starts in the opposite order to the one
            // passed here.
            lsvReport.ListViewItemSorter = new ListViewItemComparer(0, true, true);
            lsvReport_ColumnClick(null, new ColumnClickEventArgs(0));
            
            // From here on, changes to the active state are saved and trigger a rebuild.
            m_bInitialising = false;
        }

        #region Windows Forms Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        #endregion

        #region IPlugInForm Members

        IPlugBI IPlugInForm.SourcePlugIn
        {
            get { return m_objSourcePlugIn; }
        }
        #region PropertyPages

        /// <summary>
        /// False keeps the form open after the host creates it.
        /// </summary>
        bool IPlugInForm.CloseAfterCreate
        {
            get
            {
                return false;
            }
        }
        #endregion

        PWStatusBarPanel[] IPlugInForm.StatusBarPanels
        {
            get
            {
                m_objStatusBarPanel = new PWStatusBarPanel();

                // Calculate the width of the status panel based on the text it is going to
                // hold
                StatusBar objStatusBar = new StatusBar();
                // The width is measured from the progress text plus a leading "W" and 4 pixels,
                // using a throwaway StatusBar for its font and graphics.
                m_objStatusBarPanel.Width = (int)objStatusBar.CreateGraphics().MeasureString("W" + resourceManager.GetString("srReportProgress"), objStatusBar.Font).Width + 4; // add on a bit extra        
                // This progress bar is the one PopulateReportList drives; it only exists after
                // this getter has run.
                m_objStatusBarProgressBar = new PWStatusBarProgressBar(m_objStatusBarPanel, ref m_objPWStatusBarProgressBarProperties);

                return new PWStatusBarPanel[] { m_objStatusBarPanel };
            }
        }

        PWToolBar[] IPlugInForm.ToolBars
        {
            get
            {
                // Built once; later reads return the same toolbar wrapped in a new array.
                if (m_objToolBar == null) {
                    m_objToolBar = new PWToolBar();

                    m_btnCopy = new ToolStripButton();

                    m_objToolBar.Items.AddRange(new ToolStripButton[] { m_btnCopy });
                    m_objToolBar.Dock = DockStyle.Top;
                    m_objToolBar.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                    m_objToolBar.ImageList = imageList1;
                    m_objToolBar.Location = new Point(0, 0);
                    m_objToolBar.Name = "tlbrPumpReport";
                    m_objToolBar.Size = new Size(0, 30);
                    m_objToolBar.TabIndex = 0;
                    // Every toolbar click goes to ToolStripButtonClick, which acts only on the
                    // copy button.
                    m_objToolBar.ItemClicked += new ToolStripItemClickedEventHandler(ToolStripButtonClick);

                    // Uses image 0 of the designer image list.
                    m_btnCopy.ImageIndex = 0;
                    m_btnCopy.ToolTipText = resourceManager.GetString("srCopy");

                }

                return new PWToolBar[] { m_objToolBar };               
            }
        }

        /// <summary>
        /// No property pages, so ApplyProperties below has nothing to apply.
        /// </summary>
        PWTabPage[] IPlugInForm.PropertyPages
        {
            get { return null; }
        }

        void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
        {
        }

        #endregion

        #region IPlugInFormPrinting Members

        bool IPlugInFormPrinting.EnableFilePrint
        {
            get { return true; }
        }

        bool IPlugInFormPrinting.EnableFilePrintPreview
        {
            get { return true; }
        }

        /// <summary>
        /// The settings returned after printing are assigned through the setter, which persists
        /// them; preview below does not save its settings.
        /// </summary>
        void IPlugInFormPrinting.Print()
        {
            ((IPlugInFormPrinting)this).PrinterSettings = m_objPrintHelpers.PrintReport(((IPlugInFormPrinting)this).PrinterSettings, false, this.Icon);
        }

        void IPlugInFormPrinting.PrintPreview()
        {
            m_objPrintHelpers.PrintReport(((IPlugInFormPrinting)this).PrinterSettings, true, this.Icon);
        }

        PageSettings IPlugInFormPrinting.PrinterSettings
        {
            // Each read reloads the saved configuration into m_objPageSettings, so it overwrites
            // any in-memory value.
            get
            {
                // Load the last print settings
                PrintHelpers.LoadPrinterConfig("PumpReport", ref m_objPageSettings);

                return m_objPageSettings;
            }
            set
            {
                // Save the latest print settings
                m_objPageSettings = value;
                // Persists the settings as soon as they are assigned.
                PrintHelpers.SavePrinterConfig("PumpReport", ref m_objPageSettings);
            }
        }
        #endregion
        
        /// <summary>
        /// Designer layout: it wires the list, combo and text box events and fills cboActive with
        /// two resource strings; cboTimeInterval stays empty until Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PumpReportForm));
            this.lsvReport = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.cboTimeInterval = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cboAverageUnits = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblTotalRunTime = new System.Windows.Forms.Label();
            this.txtTotalRunTime = new System.Windows.Forms.TextBox();
            this.txtTotalVolume = new System.Windows.Forms.TextBox();
            this.lblTotalVolume = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.txtFlowRate = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cboActive = new System.Windows.Forms.ComboBox();
            this.lblActive = new System.Windows.Forms.Label();
            this.lblSiteName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lsvReport
            // 
            this.lsvReport.AccessibleDescription = null;
            this.lsvReport.AccessibleName = null;
            resources.ApplyResources(this.lsvReport, "lsvReport");
            this.lsvReport.AllowColumnReorder = true;
            this.lsvReport.BackgroundImage = null;
            this.lsvReport.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader1,
            this.columnHeader4});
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
            // columnHeader5
            // 
            resources.ApplyResources(this.columnHeader5, "columnHeader5");
            // 
            // columnHeader6
            // 
            resources.ApplyResources(this.columnHeader6, "columnHeader6");
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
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
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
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
            // lblTotalRunTime
            // 
            this.lblTotalRunTime.AccessibleDescription = null;
            this.lblTotalRunTime.AccessibleName = null;
            resources.ApplyResources(this.lblTotalRunTime, "lblTotalRunTime");
            this.lblTotalRunTime.Font = null;
            this.lblTotalRunTime.Name = "lblTotalRunTime";
            // 
            // txtTotalRunTime
            // 
            this.txtTotalRunTime.AccessibleDescription = null;
            this.txtTotalRunTime.AccessibleName = null;
            resources.ApplyResources(this.txtTotalRunTime, "txtTotalRunTime");
            this.txtTotalRunTime.BackgroundImage = null;
            this.txtTotalRunTime.Font = null;
            this.txtTotalRunTime.Name = "txtTotalRunTime";
            this.txtTotalRunTime.ReadOnly = true;
            // 
            // txtTotalVolume
            // 
            this.txtTotalVolume.AccessibleDescription = null;
            this.txtTotalVolume.AccessibleName = null;
            resources.ApplyResources(this.txtTotalVolume, "txtTotalVolume");
            this.txtTotalVolume.BackgroundImage = null;
            this.txtTotalVolume.Font = null;
            this.txtTotalVolume.Name = "txtTotalVolume";
            this.txtTotalVolume.ReadOnly = true;
            // 
            // lblTotalVolume
            // 
            this.lblTotalVolume.AccessibleDescription = null;
            this.lblTotalVolume.AccessibleName = null;
            resources.ApplyResources(this.lblTotalVolume, "lblTotalVolume");
            this.lblTotalVolume.Font = null;
            this.lblTotalVolume.Name = "lblTotalVolume";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            // 
            // txtFlowRate
            // 
            this.txtFlowRate.AccessibleDescription = null;
            this.txtFlowRate.AccessibleName = null;
            resources.ApplyResources(this.txtFlowRate, "txtFlowRate");
            this.txtFlowRate.BackgroundImage = null;
            this.txtFlowRate.Font = null;
            this.txtFlowRate.Name = "txtFlowRate";
            this.txtFlowRate.Leave += new System.EventHandler(this.txtFlowRate_Leave);
            this.txtFlowRate.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtFlowRate_KeyPress);
            // 
            // label5
            // 
            this.label5.AccessibleDescription = null;
            this.label5.AccessibleName = null;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Font = null;
            this.label5.Name = "label5";
            // 
            // cboActive
            // 
            this.cboActive.AccessibleDescription = null;
            this.cboActive.AccessibleName = null;
            resources.ApplyResources(this.cboActive, "cboActive");
            this.cboActive.BackgroundImage = null;
            this.cboActive.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboActive.Font = null;
            this.cboActive.Items.AddRange(new object[] {
            resources.GetString("cboActive.Items"),
            resources.GetString("cboActive.Items1")});
            this.cboActive.Name = "cboActive";
            this.cboActive.SelectedIndexChanged += new System.EventHandler(this.cboActive_SelectedIndexChanged);
            // 
            // lblActive
            // 
            this.lblActive.AccessibleDescription = null;
            this.lblActive.AccessibleName = null;
            resources.ApplyResources(this.lblActive, "lblActive");
            this.lblActive.Font = null;
            this.lblActive.Name = "lblActive";
            // 
            // lblSiteName
            // 
            this.lblSiteName.AccessibleDescription = null;
            this.lblSiteName.AccessibleName = null;
            resources.ApplyResources(this.lblSiteName, "lblSiteName");
            this.lblSiteName.Font = null;
            this.lblSiteName.Name = "lblSiteName";
            // 
            // PumpReportForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.cboAverageUnits);
            this.Controls.Add(this.lblSiteName);
            this.Controls.Add(this.cboActive);
            this.Controls.Add(this.lblActive);
            this.Controls.Add(this.txtFlowRate);
            this.Controls.Add(this.txtTotalVolume);
            this.Controls.Add(this.txtTotalRunTime);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.lblTotalVolume);
            this.Controls.Add(this.lblTotalRunTime);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cboTimeInterval);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lsvReport);
            this.Font = null;
            this.Name = "PumpReportForm";
            this.Load += new System.EventHandler(this.PumpReportForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        #region PrintPreview support

        /// <summary>
        /// Runs before printing. It rebuilds the column list in the list view's column order, fits
        /// the widths to the page (this can shrink the font, or narrow and centre the bounds passed
        /// by reference), then counts pages from the adjusted bounds.
        /// </summary>
        void m_objPrintHelpers_PageSetupEvent(object sender, ref PrintHelpers.PageSetupEventArgs e)
        {
            m_arPrintColumns = new PrintColumnInfo[lsvReport.Columns.Count];

            for (int n = 0; n < lsvReport.Columns.Count; n++)
            {
                m_arPrintColumns[n] = new PrintColumnInfo(lsvReport.Columns[n].Text, lsvReport.Columns[n].TextAlign, n);
            }

            AdjustColumnWidths(e.Graphics, ref e.Bounds);

            e.NumPages = GetNumberOfPages(e.Bounds);
        }

        /// <summary>
        /// Called once per page; in measure-only passes the cell text is skipped.
        /// </summary>
        void m_objPrintHelpers_PrintReport(object sender, PrintHelpers.PrintReportEventArgs e)
        {
            DrawReportTable(e.Graphics, e.Bounds, e.MeasureOnly);
        }

        /// <summary>
        /// Integer division of the page height by the row height, minus the heading; for example
        /// 1000 / 20 − 1 gives 49 data rows.
        /// </summary>
        private int GetChannelItemsPerPage(Rectangle rcReport)
        {
            int nChannelItemsPerPage = rcReport.Height / m_objPrintHelpers.GetTableRowHeight() - HEADER_ROWS;

            return nChannelItemsPerPage;
        }

        /// <summary>
        /// Rounds up: 100 items at 49 rows per page give 2 whole pages plus a remainder of 2, so 3
        /// pages; with no items the result is 0.
        /// </summary>
        private int GetNumberOfPages(Rectangle rcReport)
        {
            int nChannelItemsPerPage = GetChannelItemsPerPage(rcReport);
            int nNumPages = lsvReport.Items.Count / nChannelItemsPerPage;

            if (decimal.Remainder(lsvReport.Items.Count, nChannelItemsPerPage) != 0)
                nNumPages++;

            return nNumPages;
        }
       
        /// <summary>
        /// Repeats until the table fits. Each column takes the widest of its title and its cell
        /// texts under the current report font; if the total is too wide the font is shrunk and
        /// everything is measured again. A narrower table is centred, for example page width 700
        /// and table width 600 move X by 50 and set the width to 600.
        /// </summary>
        private void AdjustColumnWidths(Graphics objGraphics, ref Rectangle rcReport)
        {
            // Recalculate subject column widths to make fit
            bool bColumnResize = true;

            while (bColumnResize == true)
            {
                // start with mins from locale text
                foreach (PrintColumnInfo objPrintColumn in m_arPrintColumns)
                {
                    // Appending "99" pads every measurement by roughly two digits' width.
                    objPrintColumn.Width = (int)objGraphics.MeasureString(objPrintColumn.Title + "99", m_objPrintHelpers.ReportFont).Width;
                }

                // and then check for minimums from subject name texts
                foreach (ListViewItem objListItem in lsvReport.Items)
                {
                    for (int n = 0; n < m_arPrintColumns.Length; n++)
                    {
                        // Uses the column's Index to pick the matching sub-item of each row.
                        m_arPrintColumns[n].Width = Math.Max(m_arPrintColumns[n].Width, (int)objGraphics.MeasureString(objListItem.SubItems[m_arPrintColumns[n].Index].Text + "99", m_objPrintHelpers.ReportFont).Width);
                    }
                }                      

                int nTableWidth = 0;
                foreach (PrintColumnInfo objPrintColumn in m_arPrintColumns)
                {
                    nTableWidth += objPrintColumn.Width;
                }

                bColumnResize = (nTableWidth > rcReport.Width);

                if (bColumnResize == true)
                    m_objPrintHelpers.ShrinkReportFont();
                else if (nTableWidth < rcReport.Width)
                {           
                    // center table across width of page
                    int nInset = (rcReport.Width - nTableWidth) / 2;
                    rcReport.Width = nTableWidth;
                    rcReport.X += nInset;
                }
            }
        }

        /// <summary>
        /// Sets rcReport.Width, through the reference, to the sum of the column widths. It then
        /// draws the outline over the full table height and the centred headings, with a vertical
        /// divider at the right edge of each column running to the table bottom.
        /// </summary>
        private void DrawColumnsAndTable(Graphics objGraphics, ref Rectangle rcReport)
        {
            int nTableWidth = 0;
            foreach (PrintColumnInfo objColumn in m_arPrintColumns)
            {
                nTableWidth += objColumn.Width;
            }
            rcReport.Width = nTableWidth;
           
            // Draw table outline
            objGraphics.DrawRectangle(m_objPrintHelpers.PrintLine, rcReport);

            StringFormat objCellFormat = new StringFormat();
            objCellFormat.Alignment = StringAlignment.Center;
            objCellFormat.LineAlignment = StringAlignment.Center;

            int nTableRowHeight = m_objPrintHelpers.GetTableRowHeight();                                          

            // Draw column headings
            int nCellLeft = rcReport.Left;
            foreach (PrintColumnInfo objColumn in m_arPrintColumns)
            {
                Rectangle rcCell = new Rectangle(nCellLeft, rcReport.Top, objColumn.Width, nTableRowHeight);

                nCellLeft += objColumn.Width;
                objGraphics.DrawLine(m_objPrintHelpers.PrintLine, nCellLeft, rcReport.Top, nCellLeft, rcReport.Bottom);
                
                objGraphics.DrawString(objColumn.Title, m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcCell, objCellFormat);
            }
        }

        /// <summary>
        /// Draws the rows starting at StartItemIndex. For example, with 120 items, 49 rows per page
        /// and StartItemIndex 98, the page holds 22 rows and the table is 23 rows high including
        /// the heading.
        /// </summary>
        private void DrawReportTable(Graphics objGraphics, Rectangle rcReport, bool bMeasureOnly)
        {
            int nTableRowHeight = m_objPrintHelpers.GetTableRowHeight();
            int nChannelItemsPerPage = GetChannelItemsPerPage(rcReport);
            int nCurrentPageChannelItems = Math.Min(nChannelItemsPerPage, lsvReport.Items.Count - m_objPrintHelpers.StartItemIndex);           
            // adjust the table height for the number of channels on this page
            rcReport.Height = nTableRowHeight * (nCurrentPageChannelItems + HEADER_ROWS);

            DrawColumnsAndTable(objGraphics, ref rcReport);
                                             
            StringFormat objCellFormat = new StringFormat();
            objCellFormat.LineAlignment = StringAlignment.Center;

            // Populate table

            for(int nRow = 0; nRow < nCurrentPageChannelItems; nRow++)
            {
                int nCellLeft = rcReport.Left;

                // Draw table row cells
                foreach (PrintColumnInfo objColumn in m_arPrintColumns)
                {
                    // Data rows start one row down, below the heading row.
                    Rectangle rcCell = new Rectangle(nCellLeft, rcReport.Top + nTableRowHeight * (nRow + 1), objColumn.Width, nTableRowHeight);

                    nCellLeft += objColumn.Width;

                    // Right maps to Far, Center to Center and anything else to Near; near-aligned
                    // cells are indented by 5 pixels.
                    objCellFormat.Alignment = objColumn.Alignment == HorizontalAlignment.Right ? StringAlignment.Far :
                        objColumn.Alignment == HorizontalAlignment.Center ? StringAlignment.Center : StringAlignment.Near;
                    if (objCellFormat.Alignment == StringAlignment.Near)
                    {
                        rcCell.X += 5;
                        rcCell.Width -= 5;
                    }

                    // Only the cell text depends on bMeasureOnly; grid lines and the totals text
                    // are drawn either way.
                    if(!bMeasureOnly)
                        objGraphics.DrawString(lsvReport.Items[m_objPrintHelpers.StartItemIndex + nRow].SubItems[objColumn.Index].Text,
                                                m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcCell, objCellFormat);                   
                }
                
                // Draws a horizontal line at the top of each data row, separating it from the row
                // above.
                int nLineTop = rcReport.Top + nTableRowHeight * (nRow + 1);
                objGraphics.DrawLine(m_objPrintHelpers.PrintLine, rcReport.Left, nLineTop, rcReport.Right, nLineTop);

                // show totals in last page
                if (m_objPrintHelpers.StartItemIndex + nCurrentPageChannelItems == lsvReport.Items.Count)
                {
                    string strTotalRunTime = string.Format("{0}\t{1}", lblTotalRunTime.Text, txtTotalRunTime.Text);
                    string strTotalVolume = string.Format("{0}\t{1}", lblTotalVolume.Text, txtTotalVolume.Text);
                    string strActive = string.Format("{0}\t{1}", lblActive.Text, cboActive.Items[cboActive.SelectedIndex]);

                    objGraphics.DrawString(
                        string.Format("{0}\r\n{1}\r\n{2}", strTotalRunTime, strTotalVolume, strActive),
                        m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush,
                        rcReport.Left, rcReport.Bottom + 4);
                }
            }

            // Advances the shared start index so the next page event continues after the last row
            // drawn here.
            m_objPrintHelpers.StartItemIndex += nCurrentPageChannelItems;
        }

        /// <summary>
        /// Sizes each column to the widest of its header and the texts of items from TopItem whose
        /// label bounds lie inside the control bounds. With bOnlyCheckVisibleColumns it stops at
        /// the first item outside; the first column gets 20 extra pixels when there is a small
        /// image list, and every column gets the width of "9 ". Returns the total width, or 0
        /// without changes when the list is empty.
        /// </summary>
        private int AdjustListViewColumnWidths( System.Windows.Forms.ListView objListView, bool bOnlyCheckVisibleColumns )
        {
            int nTotalColumnWidth = 0;

            if( objListView.Items.Count > 0 )
            {
                for( int nColumnIndex = 0; nColumnIndex < objListView.Columns.Count; nColumnIndex++ )
                {
                    // Get String width of the column header text
                    System.Drawing.SizeF MesWidth = objListView.CreateGraphics().MeasureString( objListView.Columns[ nColumnIndex ].Text, objListView.Font );
                    int nColumnWidth = (int)MesWidth.Width;

                    // Now check all the visible text lengths to see which is the longest
                    for( int nLineIndex = objListView.TopItem.Index; nLineIndex < objListView.Items.Count; nLineIndex++ )
                    {
                        if( objListView.Bounds.Contains( objListView.Items[ nLineIndex ].GetBounds(ItemBoundsPortion.Label ) ) == true )
                        {
                            // Item is visable - retreive the text of its subitem for the current column
                            System.Windows.Forms.ListViewItem.ListViewSubItem objListViewSubItem = objListView.Items[ nLineIndex ].SubItems[ nColumnIndex ];

                            if( objListViewSubItem != null )
                            {
                                // Get String width 
                                nColumnWidth = Math.Max( nColumnWidth, (int)objListView.CreateGraphics().MeasureString( objListViewSubItem.Text, objListView.Font ).Width );
                            }
                        }
                        else if( bOnlyCheckVisibleColumns == true )
                            break;
                    }

                    if( nColumnIndex == 0 && objListView.SmallImageList != null )
                    {
                        nColumnWidth += 20;
                    }

                    // Adjust the width of the ListView Control
                    objListView.Columns[ nColumnIndex ].Width = nColumnWidth + (int)objListView.CreateGraphics().MeasureString( "9 ", objListView.Font ).Width;

                    nTotalColumnWidth += objListView.Columns[ nColumnIndex ].Width;
                }
            }

            return nTotalColumnWidth;
        }

        #endregion PrintPreview support

        #region Private methods

        /// <summary>
        /// Rebuilds the whole list for the selected interval. Rows are collected in time order, the
        /// first and last rows are corrected for partial logging, the rows are added in one batch
        /// (which the sorter then orders), and the totals are written.
        /// </summary>
        private void PopulateReportList(PumpReport.ReportInfo objReportInfo, bool bResizeWindow, string a_strChannel)
        {
            lsvReport.Items.Clear();

            TimeSpan tTotalRunTime = new TimeSpan();
            double fTotalVolume = 0;

            ArrayList arItems = new ArrayList();

            // The selected interval combo item must be a ReadingInterval.
            TimeSpan tTimeInterval = (cboTimeInterval.SelectedItem as ReadingInterval).GetTimeSpan();
            
            string strFormat = "dd/MM/yy HH:mm";
            // Intervals under one minute use an empty format string, which gives the general date
            // and time with seconds; longer ones use the shared report format.
            if(tTimeInterval.TotalSeconds < 60)
                strFormat = "";
            else
                strFormat = ReportInterface.GetDateTimeFormat();

            LoggingFunction objDerivedFunction = null;
            // The readings this function yields are treated as flow in cubic metres per hour, as
            // the unit conversion below shows.
            objDerivedFunction = objReportInfo.EventData.CreateDerivedLoggingFunction(tTimeInterval, EventDataBlockTypes.ChangeOfStateEventData, a_strChannel);

            m_objStatusBarProgressBar.Text = resourceManager.GetString("srReportProgress");
            m_objStatusBarProgressBar.Minimum = 0;
            // The number of intervals spanned by the data, for example 7 for a week at one-day
            // intervals.
            m_objStatusBarProgressBar.Maximum = (int)((objDerivedFunction.DataFinish - objDerivedFunction.DataStart).TotalSeconds / tTimeInterval.TotalSeconds);
            m_objStatusBarProgressBar.Value = 0;

            LanguageConversion objLanguageConverter = new LanguageConversion();

            // NaN marks a flow rate not yet read. The stored parameter is used only on the first
            // population, and later runs keep the edited value. With no "FlowRate" key the rate is
            // 1, as the derived function takes it.
            if (double.IsNaN(m_dFlowRate))
            {
                double fFlowRate = m_objEventDataBlock.ExtraParameters.ContainsKey("FlowRate") ?
                    double.Parse(m_objEventDataBlock.ExtraParameters["FlowRate"], objLanguageConverter.NumberFormat) : 1;
                m_dOriginalFlowRate = fFlowRate;
                m_dFlowRate = fFlowRate;
            }

            // Always shows the current rate, so a later failed edit can be restored from it.
            txtFlowRate.Text = m_dFlowRate.ToString("F2");

            // The start is rounded down to an interval boundary. dtEndTime is one interval later,
            // and the loop keeps stepping until at least that point even after the readings run
            // out.
            DateTime dtRoundedStartTime = Valmebex.Utilities.DateTimeUtilities.RoundDateTimeDown(m_objReportInfo.PWObj.SelectedDataStart, tTimeInterval);
            DateTime dtEndTime = Valmebex.Utilities.DateTimeUtilities.RoundDateTimeDown(m_objReportInfo.PWObj.SelectedDataStart, tTimeInterval) + tTimeInterval; 

            DateTime dtDateTime;
            double fReading;
            // If there is no first reading the list stays empty and the totals are zero.
            if (objDerivedFunction.GetFirstReading(out fReading, out dtDateTime, dtRoundedStartTime))
            {
                DateTime dtCurrentReadingTime = dtDateTime;

                do
                {
                    if (LoggingFunction.IsNoValueReading(fReading) == false)
                    {
                        // Each row is labelled with the end time of its interval.
                        DateTime dtEndReadingTime = dtCurrentReadingTime + tTimeInterval;

                        ListViewItem objListItem = new ListViewItem(dtEndReadingTime.ToString(strFormat));

                        // Equals reading × interval hours × 1000; for example a reading of 2 over
                        // one day gives 48 × 1000 = 48000, which is shown and totalled after
                        // converting from millilitres to litres.
                        double fFlowRateForReadingInterval = (fReading / ((3600.0 / tTimeInterval.TotalSeconds)));
                        fFlowRateForReadingInterval *= 1000;

                        fTotalVolume += fFlowRateForReadingInterval;
                        // Run seconds = reading × interval seconds / flow rate, truncated; for
                        // example 0.5 over 3600 s at rate 1 gives 00:30:00. A rate of zero or less
                        // gives no run time.
                        TimeSpan tRunTime = new TimeSpan(0, 0, m_dFlowRate > 0 ? (int)(fReading * tTimeInterval.TotalSeconds / m_dFlowRate) : 0);
                        tTotalRunTime += tRunTime;
                        TimeSpan tStopTime = tTimeInterval - tRunTime;

                        objListItem.SubItems.Add(new ListViewItem.ListViewSubItem(objListItem, tRunTime.ToString()));
                        objListItem.SubItems.Add(new ListViewItem.ListViewSubItem(objListItem, tStopTime.ToString()));

                        // Converts the reading from cubic metres per hour to the selected unit;
                        // 3.6 m³/h becomes 1 L/s.
                        double fFlow = DataUnitsType.ConvertUnits(fReading, DataUnitsEnum.kCubicMetresPerHour, (DataUnitsEnum)(cboAverageUnits.SelectedItem as DataUnitsType));
                        objListItem.SubItems.Add(new ListViewItem.ListViewSubItem(objListItem, fFlow.ToString("F2")));
                        double fActualFlow = DataUnitsType.ConvertUnits(fFlowRateForReadingInterval, DataUnitsEnum.kMilliLitres, DataUnitsEnum.kLitres);
                        objListItem.SubItems.Add(new ListViewItem.ListViewSubItem(objListItem, fActualFlow.ToString("F2")));

                        // Counts the channel's change-of-state events that fall within this
                        // interval.
                        int iAlarmCount = objReportInfo.EventData.GetEventCountForInterval(EventDataBlockTypes.ChangeOfStateEventData,
                            ChangeOfStateEventState.kEvent, dtCurrentReadingTime, dtCurrentReadingTime + tTimeInterval, objReportInfo.Channel);
                        objListItem.SubItems.Add(new ListViewItem.ListViewSubItem(objListItem, iAlarmCount.ToString()));

                        arItems.Add(objListItem);
                    }

                    // Lets the window process clicks and redraws while a long report is built.
                    System.Windows.Forms.Application.DoEvents();

                    // jump to next full month for time intervals in the order of months
                    // (rather than incrementing by, say, multiple of 30 days for n month)
                    if (tTimeInterval.Days >= 28 && tTimeInterval.Days < 365)
                    {
                        // Steps by whole calendar months, the count being the interval divided by
                        // 28 days of seconds; for example 30 days (2592000 s) gives 1 month.
                        dtCurrentReadingTime = dtCurrentReadingTime.AddMonths((int)(tTimeInterval.TotalSeconds / 2419200));
                    }
                    else
                        dtCurrentReadingTime += tTimeInterval;
                }
                // GetNextReading is evaluated first and overwrites fReading; if it fails, the loop
                // continues only while the current time is before dtEndTime.
                while(objDerivedFunction.GetNextReading(out fReading, out dtDateTime, objReportInfo.PWObj.SelectedDataEnd.AddSeconds(-1)) ||
                    dtCurrentReadingTime < dtEndTime);
            }

            TimeSpan tRunTimeAdjust = new TimeSpan();

            if (arItems.Count > 0)
            {
                // Parses the first row's label back into a DateTime, which relies on the formatted
                // text parsing under the current culture.
                DateTime dtItemDateTime = DateTime.Parse((arItems[0] as ListViewItem).SubItems[0].Text);
                tRunTimeAdjust = dtItemDateTime.Subtract((DateTime)objDerivedFunction.CustomValues["LoggingStartTime"]);

                TimeSpan tRunTimeAsDiff = TimeSpan.Parse(((ListViewItem)arItems[0]).SubItems[1].Text);
                // When logging began less than one interval before the first row's end, the
                // stop-time cell becomes the logged part minus the run time; for example 6 h
                // logged with 2 h running shows 4 h stopped.
                if (tRunTimeAdjust < tTimeInterval)
                {
                    tRunTimeAsDiff = tRunTimeAdjust - tRunTimeAsDiff;

                    ((ListViewItem)arItems[0]).SubItems[2].Text = tRunTimeAsDiff.ToString();
                }
            }

            // Needs a second row so the first row is not corrected twice.
            if (arItems.Count > 1)
            {
                int index = arItems.Count - 1;
                DateTime dtItemDateTime = DateTime.Parse((arItems[index] as ListViewItem).SubItems[0].Text);
                DateTime dtItemDateTimeMinusInterval = dtItemDateTime.Subtract(tTimeInterval);
                // Time from the last row's interval start to LoggingEndTime; if this is shorter
                // than an interval, the stop time is again the logged part minus the run time, for
                // example 10 h − 3 h = 7 h.
                tRunTimeAdjust = ((DateTime)objDerivedFunction.CustomValues["LoggingEndTime"]).Subtract(dtItemDateTimeMinusInterval);

                TimeSpan tRunTimeAsDiff = TimeSpan.Parse(((ListViewItem)arItems[index]).SubItems[1].Text);
                if (tRunTimeAdjust < tTimeInterval)
                {
                    tRunTimeAsDiff = tRunTimeAdjust - tRunTimeAsDiff;
                    ((ListViewItem)arItems[index]).SubItems[2].Text = tRunTimeAsDiff.ToString();
                }
            }

            m_objStatusBarProgressBar.Clear();

            ListViewItem[] arListItems = new ListViewItem[arItems.Count];

            for (int i = 0; i < arItems.Count; ++i)
            {
                arListItems[i] = arItems[i] as ListViewItem;
            }

            // Adding all rows at once lets the active sorter order them a single time.
            lsvReport.Items.AddRange(arListItems);

            if (bResizeWindow && lsvReport.Items.Count > 0)
            {
                AdjustListViewColumnWidths(lsvReport, true);
                ListViewItem objLastListViewItem = lsvReport.Items[lsvReport.Items.Count - 1];
                // Grows or shrinks the form so the last row fits, and makes it as wide as a full
                // row plus the window frame, a vertical scroll bar and 4 pixels.
                this.Height = this.Height - lsvReport.Height + objLastListViewItem.Bounds.Bottom + 4;
                this.Width = lsvReport.Items[0].GetBounds(ItemBoundsPortion.Entire).Width + (this.Bounds.Width - this.ClientSize.Width)
                    + Valmebex.Win32.Win32API.GetSystemMetrics(SystemMetrics.SM_CXVSCROLL) + 4;
            }

            txtTotalRunTime.Text = tTotalRunTime.ToString();
            // The total is accumulated in the same millilitre scale as the volume column and shown
            // in litres with its unit name.
            txtTotalVolume.Text = string.Format("{0,1:F2} {1}", DataUnitsType.ConvertUnits(fTotalVolume, DataUnitsEnum.kMilliLitres, DataUnitsEnum.kLitres),
                new DataUnitsType(DataUnitsEnum.kLitres));
        }

        /// <summary>
        /// Reads the flow rate with locale-aware separators, stores it in the block as F2 text,
        /// saves through the host and rebuilds the list. Any failure shows an error and refocuses
        /// the box. The text is then rewritten from m_dFlowRate, so input that does not parse
        /// reverts to the last accepted value.
        /// </summary>
        private void UpdateParameters()
        {
            try
            {
                LanguageConversion objLanguageConverter = new LanguageConversion();
                m_dFlowRate = LanguageConversion.NumberSeparatorDouble(txtFlowRate.Text);

                m_objEventDataBlock.ExtraParameters["FlowRate"] = m_dFlowRate.ToString("F2", objLanguageConverter.NumberFormat);

                m_objReportInfo.EventData.SetEventDataBlock(m_objEventDataBlock);
                m_objSourcePlugIn.Host.Execute(new PlugCmd(m_objSourcePlugIn, "", "saveeventparameters", m_objReportInfo.EventData));
                PopulateReportList(m_objReportInfo, false, m_strChannel);
            }
            catch
            {
                ModelessMessageBox.Show(this, "Invalid value", resourceManager.GetString("srError"));
                txtFlowRate.Focus();
            }
            txtFlowRate.Text = m_dFlowRate.ToString("F2");            
        }


        #endregion Private methods

        /// <summary>
        /// Clicking the column already sorted flips its direction; any other column sorts
        /// ascending. The last argument is true only for the first column, and assigning the sorter
        /// re-sorts the list.
        /// </summary>
        private void lsvReport_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            bool bAscending = true;

            if (lsvReport.ListViewItemSorter != null && lsvReport.ListViewItemSorter.GetType() == typeof(ListViewItemComparer) &&
                (lsvReport.ListViewItemSorter as ListViewItemComparer).Column == e.Column)
            {
                bAscending = !(lsvReport.ListViewItemSorter as ListViewItemComparer).Ascending;
            }

            // Set the ListViewItemSorter property to a new ListViewItemComparer 
            // object.
            this.lsvReport.ListViewItemSorter = new ListViewItemComparer(e.Column, bAscending, lsvReport.Columns[e.Column].Index == 0);
        }

        /// <summary>
        /// Offers only intervals above 30 seconds and selects the one-day entry; setting
        /// SelectedItem fires the interval handler, which builds the first report.
        /// </summary>
        private void PumpReportForm_Load(object sender, EventArgs e)
        {
            cboTimeInterval.Items.Clear();
            ReadingInterval ssTimeInterval = null;

            Array arIntervals = ReadingInterval.GetAvailableReadingIntervals(ReadingIntervalEnum.ReadingInterval1day);
            int index = 0;
            foreach (ReadingIntervalEnum intervalEnum in arIntervals)
            {
                if (intervalEnum > ReadingIntervalEnum.ReadingInterval30Secs)
                {
                    index = cboTimeInterval.Items.Add(new ReadingInterval(intervalEnum));
                    if (ssTimeInterval == null && intervalEnum == ReadingIntervalEnum.ReadingInterval1day)
                        ssTimeInterval = (cboTimeInterval.Items[index] as ReadingInterval);
                }
            }

            cboTimeInterval.SelectedItem = ssTimeInterval;

            // Fits the columns to the rows that are visible once the list has been filled.
            AdjustListViewColumnWidths(lsvReport, true);
        }

        private void cboTimeInterval_SelectedIndexChanged(object sender, EventArgs e)
        {
            PopulateReportList(m_objReportInfo, false, m_strChannel);
        }

        /// <summary>
        /// Acts only once the form is visible, so the selection made in the constructor does not
        /// rebuild the list; column 3 is the average-flow column.
        /// </summary>
        private void cboAverageUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            int nColumn = 3;

            if (this.Visible)
            {
                lsvReport.Columns[nColumn].Text = string.Format("{0} ({1})", resourceManager.GetString("srAverageFlow"), cboAverageUnits.Items[cboAverageUnits.SelectedIndex]);
                cboTimeInterval_SelectedIndexChanged(sender, e);
            }
        }

        /// <summary>
        /// Copies the headings and every row as tab-separated lines in the list's current item
        /// order. Each row's first cell is parsed as a date and rewritten as short date plus long
        /// time.
        /// </summary>
        private void ToolStripButtonClick(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == m_btnCopy)
            {
                string strText = "";
                bool bFirstItem = true;
                foreach (ColumnHeader objColumn in lsvReport.Columns)
                {
                    if (!bFirstItem)
                        strText += '\t';

                    strText += objColumn.Text;
                    bFirstItem = false;
                }
                strText += '\n';

                foreach (ListViewItem objListItem in lsvReport.Items)
                {
                    bFirstItem = true;
                    foreach (ListViewItem.ListViewSubItem objItem in objListItem.SubItems)
                    {
                        string strEntry = objItem.Text;
                        if (bFirstItem)
                        {
                            DateTime dt = DateTime.Parse(objItem.Text);
                            strEntry = dt.ToShortDateString() + " " + dt.ToLongTimeString();
                        }
                        else
                            strText += '\t';
                        strText += strEntry;

                        bFirstItem = false;
                    }
                    strText += '\n';
                }

                Clipboard.SetDataObject(strText);
            }
        }

        /// <summary>
        /// Enter (character 13) applies the value and is marked handled so the text box does not
        /// process it.
        /// </summary>
        private void txtFlowRate_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)13)
            {
                UpdateParameters();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Leaving the box also applies the value, so every exit saves and rebuilds the report.
        /// </summary>
        private void txtFlowRate_Leave(object sender, EventArgs e)
        {
            UpdateParameters();
        }

        /// <summary>
        /// Index 1 means active low; any other index, including none, means active high. The value
        /// is stored as "True" or "False", the form the constructor's bool.Parse reads back.
        /// </summary>
        private void cboActive_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool bActiveHighState = cboActive.SelectedIndex != 1;
            m_objEventDataBlock.ExtraParameters["activeHigh"] = bActiveHighState.ToString();
            m_objReportInfo.EventData.SetEventDataBlock(m_objEventDataBlock);

            // The block is updated even while the form is initialising, but saving and rebuilding
            // wait until the constructor has finished.
            if (!m_bInitialising)
            {
                m_objSourcePlugIn.Host.Execute(new PlugCmd(m_objSourcePlugIn, "", "saveeventparameters", m_objReportInfo.EventData));
                PopulateReportList(m_objReportInfo, false, m_strChannel);
            }
        }
    }
}
