/*
 * Shows the events of an events report in a sortable list view, filtered by four event-type check
 * boxes, and lets the user copy the list as tab-separated text or print it as a paginated table.
 * The constructor fills the list once and sizes the window to it, then restores the check-box
 * states from the config file, and any later check-box change refills the list from the same
 * report info. Printing runs through a PrintHelpers instance: its page-setup event fits column
 * widths and counts pages, and its print event draws one page per call. Each print call advances
 * the helper's StartItemIndex so the next call continues where the last one stopped. Printer page
 * settings and filter choices are stored under the EventDataReport config section.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DalleRex.PlugIn;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using Valmebex.Win32;
using System.Collections;
using System.Drawing.Printing;
using Valmebex.Utilities;
using System.Reflection;

namespace DalleRex.Reporting
{
	public class EventsReportForm : System.Windows.Forms.Form, IPlugInForm, IPlugInFormPrinting
	{
		/// <summary>
		/// Number of table rows on each printed page that hold column titles instead of events; it
		/// is subtracted when counting items per page.
		/// </summary>
		private const int HEADER_ROWS = 1;

        static private ResourceManagerEx resourceManager = new ResourceManagerEx(typeof(EventsReportForm).Namespace + ".Language", Assembly.GetExecutingAssembly());

		private EventsReport.ReportInfo m_objReportInfo;
		private System.Windows.Forms.ColumnHeader columnSite;
		private System.Windows.Forms.ColumnHeader columnDateTime;
		private System.Windows.Forms.ColumnHeader columnEvent;
		private System.Windows.Forms.ColumnHeader columnChannel;
		private System.Windows.Forms.ColumnHeader columnThreshold;
		private System.Windows.Forms.ColumnHeader columnValue;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ListView lsvReport;
		private System.Windows.Forms.CheckBox chkDataLoggingEvents;
		private System.Windows.Forms.CheckBox chkThresholdEvents;
		private System.Windows.Forms.CheckBox chkChangeOfState;
		private System.Windows.Forms.CheckBox chkSystemEvents;
        private System.ComponentModel.IContainer components;
        private IPlugBI m_objSourcePlugIn = null;
        /// <summary>
        /// Created with the plain report title; the constructor then sets Title to the site name on
        /// a line above that title.
        /// </summary>
        private PrintHelpers m_objPrintHelpers = new PrintHelpers(resourceManager.GetString("srEventReport"));
        private PageSettings m_objPageSettings = null;

        /// <summary>
        /// Layout of one printed column: its title, its alignment, which list sub-item it prints
        /// (Index), and a Width that is recomputed on each page setup.
        /// </summary>
        private class PrintColumnInfo
        {
            public readonly string Title = "";
            public int Width = 0;
            public int Index = -1;
            public StringAlignment Alignment = StringAlignment.Center;

            public PrintColumnInfo(string strTitle, StringAlignment eAlignment, int iIndex)
            {
                this.Title = strTitle;
                this.Alignment = eAlignment;
                this.Index = iIndex;
            }
        }

        /// <summary>
        /// Index selects the sub-item of each list item, so entries 0 to 5 follow the order
        /// PopulateReportList adds them: site, date/time, description, channel, threshold, value.
        /// </summary>
        private PrintColumnInfo[] m_arPrintColumns = new PrintColumnInfo[]
        {
            new PrintColumnInfo(resourceManager.GetString("srSite"), StringAlignment.Center, 0),
            new PrintColumnInfo(resourceManager.GetString("srDateTime"), StringAlignment.Center, 1),
            new PrintColumnInfo(resourceManager.GetString("srEventAlarm"), StringAlignment.Center, 2),
            new PrintColumnInfo(resourceManager.GetString("srChannel"), StringAlignment.Center, 3),
            new PrintColumnInfo(resourceManager.GetString("srThreshold"), StringAlignment.Center, 4),
            new PrintColumnInfo(resourceManager.GetString("srEventValue"), StringAlignment.Center, 5)
        };

        private PWToolBar m_objToolBar = null;
        private ToolStripButton m_btnCopy;

        public EventsReportForm(string siteName, IPlugBI objSourcePlugIn, EventsReport.ReportInfo objReportInfo)
		{
            m_objSourcePlugIn = objSourcePlugIn;
			m_objReportInfo = objReportInfo;
            m_objPrintHelpers.Title = siteName + "\r\n" + resourceManager.GetString("srEventReport");

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Fills the list while every check box still has its designer default of checked, and
			// sizes the window to the rows.
			PopulateReportList(m_objReportInfo, true);

            m_objPrintHelpers.AllowSomePagesPrint = true;
            m_objPrintHelpers.PageSetupEvent += new PrintHelpers.PageSetupEventHandler(this.m_objPrintHelpers_PageSetupEvent);
            m_objPrintHelpers.PrintReportEvent += new PrintHelpers.PrintReportEventHandler(this.m_objPrintHelpers_PrintReport);

            ConfigFile objConfigFile = new ConfigFile();
            // Setting Checked raises VisibleEventsCheckedChanged whenever the saved value differs
            // from the default, so the list may be refilled here without resizing the window.
            chkChangeOfState.Checked = objConfigFile.GetBoolean("EventDataReport", "showChangeOfStateEvents", chkChangeOfState.Checked);
            chkDataLoggingEvents.Checked = objConfigFile.GetBoolean("EventDataReport", "showDataLoggingEvents", chkDataLoggingEvents.Checked);
            chkSystemEvents.Checked = objConfigFile.GetBoolean("EventDataReport", "showSystemEvents", chkSystemEvents.Checked);
            chkThresholdEvents.Checked = objConfigFile.GetBoolean("EventDataReport", "showThresholdEvents", chkThresholdEvents.Checked);

            // The sorter starts on column 1 ascending, so the simulated click on that same column
            // toggles it: bOldAscending becomes false and the list opens sorted descending on
            // date/time.
            lsvReport.ListViewItemSorter = new ListViewItemComparer(1, true, true);
            lsvReport_ColumnClick(null, new ColumnClickEventArgs(1));
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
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

        #region Implementation of IPlugInForm
        IPlugBI IPlugInForm.SourcePlugIn
        {
            get { return m_objSourcePlugIn; }
        }

        bool IPlugInForm.CloseAfterCreate
        {
            get { return false; }
        }

        PWStatusBarPanel[] IPlugInForm.StatusBarPanels
        {
            get { return null; }
        }

        /// <summary>
        /// The tool bar and its copy button are built on the first request and the same instance is
        /// returned afterwards; clicks go to ToolStripButtonClick.
        /// </summary>
        PWToolBar[] IPlugInForm.ToolBars
        {
            get
            {
                if (m_objToolBar == null)
                {
                    m_objToolBar = new PWToolBar();
                    m_btnCopy = new ToolStripButton();

                    //m_objToolBar
                    this.m_objToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.m_btnCopy });
                    this.m_objToolBar.Dock = System.Windows.Forms.DockStyle.Top;
                    this.m_objToolBar.Font = new System.Drawing.Font("Tahoma", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
                    this.m_objToolBar.ImageList = this.imageList1;
                    this.m_objToolBar.Location = new System.Drawing.Point(0, 0);
                    this.m_objToolBar.Name = "tlbrEventsReport";
                    this.m_objToolBar.Size = new System.Drawing.Size(0, 30);
                    this.m_objToolBar.TabIndex = 0;
                    this.m_objToolBar.ItemClicked += new ToolStripItemClickedEventHandler(this.ToolStripButtonClick);

                    // m_btnCopy
                    this.m_btnCopy.ImageIndex = 4;
                    this.m_btnCopy.ToolTipText = resourceManager.GetString("srCopy");
                }

                PWToolBar[] arToolBars = new PWToolBar[1];
                arToolBars[0] = m_objToolBar;
                return arToolBars;
            }
        }

        PWTabPage[] IPlugInForm.PropertyPages
        {
            get { return null; }
        }

        void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
        {
        }
        #endregion
        #region Implementation of IPlugInFormPrinting
        bool IPlugInFormPrinting.EnableFilePrint
        {
            get { return true; }
        }

        bool IPlugInFormPrinting.EnableFilePrintPreview
        {
            get { return true; }
        }

        /// <summary>
        /// The settings returned by PrintReport go back through the PrinterSettings setter, which
        /// saves them to the config file; PrintPreview below does not store what it returns.
        /// </summary>
        void IPlugInFormPrinting.Print()
        {
            ((IPlugInFormPrinting)this).PrinterSettings = m_objPrintHelpers.PrintReport(((IPlugInFormPrinting)this).PrinterSettings, false, this.Icon);
        }

        void IPlugInFormPrinting.PrintPreview()
        {
            m_objPrintHelpers.PrintReport(((IPlugInFormPrinting)this).PrinterSettings, true, this.Icon);
        }

        /// <summary>
        /// Each read reloads the stored EventDataReport page settings into the cached field; each
        /// write replaces the field and saves it under the same section.
        /// </summary>
        PageSettings IPlugInFormPrinting.PrinterSettings
        {
            get
            {
                PrintHelpers.LoadPrinterConfig("EventDataReport", ref m_objPageSettings);
                return m_objPageSettings;
            }
            set
            {
                m_objPageSettings = value;
                PrintHelpers.SavePrinterConfig("EventDataReport", ref m_objPageSettings);
            }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EventsReportForm));
            this.lsvReport = new System.Windows.Forms.ListView();
            this.columnSite = new System.Windows.Forms.ColumnHeader();
            this.columnDateTime = new System.Windows.Forms.ColumnHeader();
            this.columnEvent = new System.Windows.Forms.ColumnHeader();
            this.columnChannel = new System.Windows.Forms.ColumnHeader();
            this.columnThreshold = new System.Windows.Forms.ColumnHeader();
            this.columnValue = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.chkDataLoggingEvents = new System.Windows.Forms.CheckBox();
            this.chkThresholdEvents = new System.Windows.Forms.CheckBox();
            this.chkChangeOfState = new System.Windows.Forms.CheckBox();
            this.chkSystemEvents = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lsvReport
            // 
            this.lsvReport.AllowColumnReorder = true;
            resources.ApplyResources(this.lsvReport, "lsvReport");
            this.lsvReport.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnSite,
            this.columnDateTime,
            this.columnEvent,
            this.columnChannel,
            this.columnThreshold,
            this.columnValue});
            this.lsvReport.GridLines = true;
            this.lsvReport.Name = "lsvReport";
            this.lsvReport.SmallImageList = this.imageList1;
            this.lsvReport.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lsvReport.UseCompatibleStateImageBehavior = false;
            this.lsvReport.View = System.Windows.Forms.View.Details;
            this.lsvReport.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lsvReport_ColumnClick);
            // 
            // columnSite
            // 
            resources.ApplyResources(this.columnSite, "columnSite");
            // 
            // columnDateTime
            // 
            resources.ApplyResources(this.columnDateTime, "columnDateTime");
            // 
            // columnEvent
            // 
            resources.ApplyResources(this.columnEvent, "columnEvent");
            // 
            // columnChannel
            // 
            resources.ApplyResources(this.columnChannel, "columnChannel");
            // 
            // columnThreshold
            // 
            resources.ApplyResources(this.columnThreshold, "columnThreshold");
            // 
            // columnValue
            // 
            resources.ApplyResources(this.columnValue, "columnValue");
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "");
            this.imageList1.Images.SetKeyName(3, "");
            this.imageList1.Images.SetKeyName(4, "");
            // 
            // chkDataLoggingEvents
            // 
            resources.ApplyResources(this.chkDataLoggingEvents, "chkDataLoggingEvents");
            this.chkDataLoggingEvents.Checked = true;
            this.chkDataLoggingEvents.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDataLoggingEvents.Name = "chkDataLoggingEvents";
            this.chkDataLoggingEvents.CheckedChanged += new System.EventHandler(this.VisibleEventsCheckedChanged);
            // 
            // chkThresholdEvents
            // 
            resources.ApplyResources(this.chkThresholdEvents, "chkThresholdEvents");
            this.chkThresholdEvents.Checked = true;
            this.chkThresholdEvents.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkThresholdEvents.Name = "chkThresholdEvents";
            this.chkThresholdEvents.CheckedChanged += new System.EventHandler(this.VisibleEventsCheckedChanged);
            // 
            // chkChangeOfState
            // 
            resources.ApplyResources(this.chkChangeOfState, "chkChangeOfState");
            this.chkChangeOfState.Checked = true;
            this.chkChangeOfState.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkChangeOfState.Name = "chkChangeOfState";
            this.chkChangeOfState.CheckedChanged += new System.EventHandler(this.VisibleEventsCheckedChanged);
            // 
            // chkSystemEvents
            // 
            resources.ApplyResources(this.chkSystemEvents, "chkSystemEvents");
            this.chkSystemEvents.Checked = true;
            this.chkSystemEvents.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSystemEvents.Name = "chkSystemEvents";
            this.chkSystemEvents.CheckedChanged += new System.EventHandler(this.VisibleEventsCheckedChanged);
            // 
            // EventsReportForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.chkSystemEvents);
            this.Controls.Add(this.chkChangeOfState);
            this.Controls.Add(this.chkThresholdEvents);
            this.Controls.Add(this.chkDataLoggingEvents);
            this.Controls.Add(this.lsvReport);
            this.Name = "EventsReportForm";
            this.Closed += new System.EventHandler(this.EventsReportForm_Closed);
            this.ResumeLayout(false);

        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Fits the table into e.Bounds first, which can shrink the report font, move the bounds or
        /// make them narrower, and only then counts pages for those final bounds.
        /// </summary>
        private void m_objPrintHelpers_PageSetupEvent(object sender, ref PrintHelpers.PageSetupEventArgs e)
        {
            AdjustColumnWidths(e.Graphics, ref e.Bounds);
            e.NumPages = GetNumberOfPages(e.Bounds);
        }

        private void m_objPrintHelpers_PrintReport(object sender, PrintHelpers.PrintReportEventArgs e)
        {
            DrawReportTable(e.Graphics, e.Bounds, e.MeasureOnly);
        }
        #endregion

        private int GetChannelItemsPerPage(Rectangle rcReport)
        {
            // Example: a 1000-pixel-high area with 20-pixel rows holds 50 rows, minus one title
            // row, giving 49 events per page.
            return rcReport.Height / m_objPrintHelpers.GetTableRowHeight() - HEADER_ROWS;
        }

        private int GetNumberOfPages(Rectangle rcReport)
        {
            int iItemsPerPage = GetChannelItemsPerPage(rcReport);
            int iNumPages = lsvReport.Items.Count / iItemsPerPage;

            // Rounds the page count up: 100 items at 49 per page gives 2 full pages with remainder
            // 2, so 3 pages.
            if (decimal.Remainder(lsvReport.Items.Count, iItemsPerPage) != 0)
            {
                iNumPages++;
            }

            return iNumPages;
        }

        /// <summary>
        /// Repeats until the table fits the width: each pass sets every column to the widest of its
        /// title and its cells in the current report font, and shrinks the font when the sum is
        /// wider than rcReport. When it fits, a narrower table is centred by moving rcReport, which
        /// is passed by ref so the caller keeps the result.
        /// </summary>
        private void AdjustColumnWidths(Graphics objGraphics, ref Rectangle rcReport)
        {
            bool bShrinkReportFont = true;
            while (bShrinkReportFont)
            {
                foreach (PrintColumnInfo objPrintColumn in m_arPrintColumns)
                {
                    // The appended "99" adds about two characters of padding to every measured
                    // width, titles and cells alike.
                    objPrintColumn.Width = (int)objGraphics.MeasureString(objPrintColumn.Title + "99", m_objPrintHelpers.ReportFont).Width;
                }

                foreach (ListViewItem objChannelItem in lsvReport.Items)
                {
                    for (int i = 0;	i < m_arPrintColumns.Length; i++)
                    {
                        m_arPrintColumns[i].Width = Math.Max(m_arPrintColumns[i].Width,
                            (int)objGraphics.MeasureString(objChannelItem.SubItems[m_arPrintColumns[i].Index].Text + "99", m_objPrintHelpers.ReportFont).Width);
                    }
                }

                int iColsWidth = 0;

                for (int i = 0; i < m_arPrintColumns.Length; i++)
                {
                    iColsWidth += m_arPrintColumns[i].Width;
                }

                bShrinkReportFont = (iColsWidth > rcReport.Width);
                if (bShrinkReportFont)
                {
                    m_objPrintHelpers.ShrinkReportFont();
                }
                else if (iColsWidth < rcReport.Width)
                {
                    // center the table if the page width is larger than the table
                    int iDelta = (rcReport.Width - iColsWidth) / 2;
                    // Example: a 700-pixel page and 600 pixels of columns give iDelta 50, so the
                    // table spans from X+50 to X+650, and the loop ends since the sum no longer
                    // exceeds the width.
                    rcReport.Width = iColsWidth;
                    rcReport.X += iDelta;
                }
            }
        }

        /// <summary>
        /// Draws the outer frame, the column titles in the first row and a vertical line after each
        /// column; rcReport.Height must already cover the title row plus the data rows.
        /// </summary>
        private void DrawColumnsAndTable(Graphics objGraphics, ref Rectangle rcReport)
        {
            int t_iWidth = 0;

            foreach (PrintColumnInfo objPrintColumn in m_arPrintColumns)
            {
                t_iWidth += objPrintColumn.Width;
            }

            rcReport.Width = t_iWidth;

            objGraphics.DrawRectangle(m_objPrintHelpers.PrintLine, rcReport);

            StringFormat objFormat = new StringFormat();
            objFormat.Alignment = StringAlignment.Center;
            objFormat.LineAlignment = StringAlignment.Center;

            int iRowHeight = m_objPrintHelpers.GetTableRowHeight();
            int iWidth = rcReport.Left;

            foreach (PrintColumnInfo objPrintColumn in m_arPrintColumns)
            {
                RectangleF rcBounds = new RectangleF(iWidth, rcReport.Top, objPrintColumn.Width, iRowHeight);

                iWidth += objPrintColumn.Width;
                // Each vertical line sits at the right edge of its column and runs down the whole
                // table, so the last one lies on the frame's right side.
                objGraphics.DrawLine(m_objPrintHelpers.PrintLine, iWidth, rcReport.Top, iWidth, rcReport.Bottom);
                objGraphics.DrawString(objPrintColumn.Title, m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcBounds,  objFormat);
            }
        }

        /// <summary>
        /// Draws one page starting at the helper's StartItemIndex and moves that index past the
        /// rows of this page, so each call prints the following page.
        /// </summary>
        private void DrawReportTable(Graphics objGraphics, Rectangle rcReport, bool bMeasureOnly)
        {
            int iRowHeight = m_objPrintHelpers.GetTableRowHeight();
            int iChannelItemsPerPage = GetChannelItemsPerPage(rcReport);
            int iChannelItems;

            // Example: 100 items, 49 per page and a start index of 98 give min(49, 2) = 2 rows,
            // and the table height becomes 3 rows including the title row.
            iChannelItems = Math.Min(iChannelItemsPerPage, lsvReport.Items.Count - m_objPrintHelpers.StartItemIndex);
            rcReport.Height = iRowHeight * (iChannelItems + 1);

            DrawColumnsAndTable(objGraphics, ref rcReport);

            StringFormat objFormat = new StringFormat();
            objFormat.LineAlignment = StringAlignment.Center;
            RectangleF rcBounds;

            for (int i = 0; i < iChannelItems; i++)
            {
                int iWidth = rcReport.Left;

                foreach (PrintColumnInfo objPrintColumn in m_arPrintColumns)
                {
                    // Row i is placed i+1 rows below the top so that the title row stays above it.
                    rcBounds = new RectangleF(iWidth, rcReport.Top + iRowHeight * (i + 1), objPrintColumn.Width, iRowHeight);
                    iWidth += objPrintColumn.Width;
                    objFormat.Alignment = objPrintColumn.Alignment;
                    // Text in Near-aligned columns is inset 5 pixels from the cell's left line.
                    if(objFormat.Alignment == StringAlignment.Near)
                    {
                        rcBounds.X += 5;
                        rcBounds.Width -= 5;
                    }
                    // When only measuring, the cell text is skipped, but the frame, titles and row
                    // lines are still drawn and StartItemIndex still advances.
                    if (!bMeasureOnly)
                    {
                        objGraphics.DrawString(lsvReport.Items[m_objPrintHelpers.StartItemIndex + i].SubItems[objPrintColumn.Index].Text, m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, rcBounds,  objFormat);
                    }
                }

                // Draws the line along the top of each data row, separating it from the title row
                // or the row before it.
                int iY = rcReport.Top + iRowHeight * (i + 1);
                objGraphics.DrawLine(m_objPrintHelpers.PrintLine, rcReport.Left, iY, rcReport.Right, iY);
            }

            m_objPrintHelpers.StartItemIndex += iChannelItems;
        }

		/// <summary>
		/// Sizes each list column to the widest of its header text and the sub-item texts of the
		/// rows from TopItem onward whose label lies within the control's bounds, plus the width of
		/// "9 ". With bOnlyCheckVisibleColumns, scanning a column stops at the first row outside
		/// those bounds. Returns the sum of the new widths, or 0 with no width changed when the
		/// list is empty.
		/// </summary>
		private int AdjustListViewColumnWidths(ListView objListView, bool bOnlyCheckVisibleColumns)
		{
			int iReturnWidth = 0;

			if(objListView.Items.Count > 0)
			{
				for(int i = 0;i < objListView.Columns.Count;i++)
				{
					// default to column width
					int iItemWidth;
					int j;
					ListViewItem.ListViewSubItem objSubItem;

					SizeF objSizeF = objListView.CreateGraphics().MeasureString(objListView.Columns[i].Text, objListView.Font);
					iItemWidth = (int)objSizeF.Width;

					for(j = objListView.TopItem.Index;j < objListView.Items.Count;j++)
					{
						if(objListView.Bounds.Contains(objListView.Items[j].GetBounds(ItemBoundsPortion.Label)))
						{
							objSubItem = objListView.Items[j].SubItems[i];
							if(objSubItem != null)
								iItemWidth = Math.Max(iItemWidth, (int)objListView.CreateGraphics().MeasureString(objSubItem.Text, objListView.Font).Width);
						}
						else if(bOnlyCheckVisibleColumns)
							break;
					}

					// Leaves 20 extra pixels in the first column for the small image shown beside
					// each item.
					if(i == 0 && objListView.SmallImageList != null)
						iItemWidth += 20;

					objListView.Columns[i].Width = iItemWidth + (int)objListView.CreateGraphics().MeasureString("9 ", objListView.Font).Width;
					iReturnWidth += objListView.Columns[i].Width;
				}
			}

			return iReturnWidth;
		}

		/// <summary>
		/// Rebuilds the list from the report info, keeping only entries inside each event's date
		/// range whose type is checked. Every row gets the same six cells in print-column order,
		/// with channel, threshold and value left empty where the entry type gives no value. With
		/// bResizeWindow and at least one row, the columns and the window are then sized to the
		/// rows.
		/// </summary>
		private void PopulateReportList(EventsReport.ReportInfo objReportInfo, bool bResizeWindow)
		{
			lsvReport.Items.Clear();

			if (objReportInfo.Events.Count > 0)
			{
				ListViewItem objItem;
				ArrayList arRows = new ArrayList();

				foreach(EventsReport.EventInfo objEventInfo in objReportInfo.Events)
				{
					foreach (EventDataBlock objEventDataBlock in objEventInfo.EventData.EventDataBlocks)
					{
						foreach(EventEntry entry in objEventDataBlock.EventDataEntries)
						{
							// Both date limits are inclusive, so entries stamped exactly at
							// StartDate or EndDate are kept.
							if (entry.EventTime >= objEventInfo.StartDate && entry.EventTime <= objEventInfo.EndDate &&
								((this.chkDataLoggingEvents.Checked && entry.EventType == EventType.DataLogging) ||
								(this.chkThresholdEvents.Checked && entry.EventType == EventType.Threshold) ||
								(this.chkChangeOfState.Checked && entry.EventType == EventType.ChangeOfState) ||
								(this.chkSystemEvents.Checked && entry.EventType == EventType.System)))
							{
								objItem = new ListViewItem(objEventInfo.EventData.SiteName);

								ListViewItem.ListViewSubItem objChannelSubItem = new ListViewItem.ListViewSubItem(objItem, "");
								ListViewItem.ListViewSubItem objConfiguredEventValueSubItem = new ListViewItem.ListViewSubItem(objItem, "");
								ListViewItem.ListViewSubItem objEventValueSubItem = new ListViewItem.ListViewSubItem(objItem, "");

								// Tag keeps the event time as a DateTime besides its text in the
								// date/time sub-item.
								objItem.Tag = entry.EventTime;
								// The image index is the numeric value of the event type, so the
								// image list's order has to follow the EventType values.
								objItem.ImageIndex = (int)entry.EventType;
								objItem.StateImageIndex = objItem.ImageIndex;
								objItem.SubItems.Add(new ListViewItem.ListViewSubItem(objItem, entry.EventTime.ToString()));
								objItem.SubItems.Add(new ListViewItem.ListViewSubItem(objItem, entry.Description));

								switch(entry.EventType)
								{
									case EventType.Threshold:
									case EventType.ChangeOfState:
										if(entry is ThresholdEventEntry)
										{
											ThresholdEventEntry objEvent = (ThresholdEventEntry)entry;
											
											// Informational threshold entries keep their channel,
											// threshold and value cells empty.
											if(objEvent.EventState != ThresholdEventState.Informational)
											{
												// Both numbers are shown with two decimals, for
												// example 12.5 as "12.50".
												objConfiguredEventValueSubItem.Text = objEvent.ThresholdValue.ToString("F2");
												objEventValueSubItem.Text = objEvent.Value.ToString("F2");
												objChannelSubItem.Text = objEvent.Channel;
											}
										}
										else if(entry is ChangeOfStateEventEntry)
										{
                                            objChannelSubItem.Text = ((ChangeOfStateEventEntry)entry).ChannelDescription;
										}
									    break;
								    case EventType.System:
									    SystemEventEntry objSystemEventEntry = entry as SystemEventEntry;
									    if(objSystemEventEntry != null)
									    {
										    // The channel cell is replaced by a new empty one, so
										    // a System entry shows a channel only for remote
										    // output on or off.
										    objChannelSubItem = new ListViewItem.ListViewSubItem(objItem, "");
                                            if (objSystemEventEntry.EventState == SystemEventState.RemoteOutputOff
                                                || objSystemEventEntry.EventState == SystemEventState.RemoteOutputOn)
										    {
											    // Produces the localized output label followed by
											    // the output index, separated by one space.
											    objChannelSubItem.Text = string.Format("{0} {1}", resourceManager.GetString("srOutput"), objSystemEventEntry.OutputIndex);
										    }
									    }
									    break;
								}

								// Adding in this order puts channel, threshold and value at
								// sub-item indices 3, 4 and 5, which the print columns and the
								// copy command rely on.
								if(objChannelSubItem != null)
									objItem.SubItems.Add(objChannelSubItem);

								if(objConfiguredEventValueSubItem != null)
									objItem.SubItems.Add(objConfiguredEventValueSubItem);

								if(objEventValueSubItem != null)
									objItem.SubItems.Add(objEventValueSubItem);

								arRows.Add(objItem);
							}

						}

					}
				}

				// Rows are collected first and then added to the list view in one pass.
				foreach(ListViewItem objItemToAdd in arRows)
					this.lsvReport.Items.Add(objItemToAdd);
			}

			if (bResizeWindow && this.lsvReport.Items.Count > 0)
			{
				AdjustListViewColumnWidths(this.lsvReport, true);

				ListViewItem objLastItem = this.lsvReport.Items[this.lsvReport.Items.Count - 1];
				// Grows or shrinks the form so the list view ends 4 pixels below the last row.
				this.Height = Height - this.lsvReport.Height + objLastItem.Bounds.Bottom + 4;
				// Width is one full row plus the window frame (outer minus client width), a
				// vertical scroll bar and 4 pixels.
				this.Width = this.lsvReport.Items[0].GetBounds(ItemBoundsPortion.Entire).Width + (this.Bounds.Width - this.ClientSize.Width) + Win32API.GetSystemMetrics(SystemMetrics.SM_CXVSCROLL) + 4;
			}
		}

		/// <summary>
		/// Clicking the column that is already sorted flips the direction; clicking any other
		/// column sorts it ascending.
		/// </summary>
		private void lsvReport_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			bool bOldAscending = true;
			if(this.lsvReport.ListViewItemSorter != null &&
				this.lsvReport.ListViewItemSorter.GetType() == typeof(ListViewItemComparer) &&
				((ListViewItemComparer)this.lsvReport.ListViewItemSorter).Column == e.Column)
			{
				bOldAscending = !((ListViewItemComparer)this.lsvReport.ListViewItemSorter).Ascending;
			}

			// The third argument is true only for the date/time column, the second column of the
			// list.
			this.lsvReport.ListViewItemSorter = new ListViewItemComparer(e.Column, bOldAscending, this.lsvReport.Columns[e.Column].Index == 1);
		}

        private void VisibleEventsCheckedChanged(object sender, EventArgs e)
		{
			PopulateReportList(m_objReportInfo, false);
		}

        /// <summary>
        /// Saves the four filter states under the same keys the constructor reads them from.
        /// </summary>
        private void EventsReportForm_Closed(object sender, EventArgs e)
        {
            ConfigFile objConfigFile = new ConfigFile();
            objConfigFile.SetBoolean("EventDataReport", "showChangeOfStateEvents", chkChangeOfState.Checked);
            objConfigFile.SetBoolean("EventDataReport", "showDataLoggingEvents", chkDataLoggingEvents.Checked);
            objConfigFile.SetBoolean("EventDataReport", "showSystemEvents", chkSystemEvents.Checked);
            objConfigFile.SetBoolean("EventDataReport", "showThresholdEvents", chkThresholdEvents.Checked);
        }

        /// <summary>
        /// Copies the list to the clipboard as tab-separated text, with a header line of column
        /// titles followed by one line per row.
        /// </summary>
        private void ToolStripButtonClick(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == this.m_btnCopy)
            {
                string strData = "";
                bool bFirstOne = true;

                // Titles follow the Columns collection order, not the on-screen order the user may
                // have set by dragging columns.
                foreach (ColumnHeader objHeader in lsvReport.Columns)
                {
                    if (!bFirstOne)
                        strData += "\t";

                    strData += objHeader.Text;
                    bFirstOne = false;
                }

                strData += "\n";
                foreach (ListViewItem objItem in lsvReport.Items)
                {
                    int i = 1;
                    string strText;
                    
                    foreach (ListViewItem.ListViewSubItem objSubItem in objItem.SubItems)
                    {
                        strText = objSubItem.Text;
                        
                        if (i > 1)
                            strData += "\t";
                        // The second sub-item is the date/time text; it is parsed back and
                        // rewritten as short date plus long time.
                        if (i == 2)
                        {
                            DateTime objDateTime = DateTime.Parse(objSubItem.Text);
                            strText = string.Format("{0} {1}", objDateTime.ToShortDateString(), objDateTime.ToLongTimeString());
                        }
                        strData += strText;

                        i++;
                    }
                    strData += "\n";
                }
                // Only the copy button is handled, and the text is placed on the clipboard as a
                // plain string.
                Clipboard.SetDataObject(strData);
            }
        }
    }
}
