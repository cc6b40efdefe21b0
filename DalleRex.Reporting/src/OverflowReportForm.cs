/*
 * Shows a per-interval overflow table for one channel of an event-data source, lets the user
 * choose the reporting interval and whether the input is active high or low, and prints or copies
 * the table. The constructor fetches the OFR event-data block for the channel and wires up the
 * print helper. Choosing an interval in Load raises the combo's change event, which rebuilds the
 * list through PopulateReportList from a derived logging function. Printing runs as two callbacks
 * from PrintHelpers: page setup sizes the columns and counts the pages, then DrawReportTable is
 * called for each page and advances the helper's StartItemIndex. PopulateReportList uses the
 * progress bar made in the StatusBarPanels getter, so that getter must run before any population.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Valmebex.Utilities;
using DalleRex.PlugIn;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using DalleRex.CommonData;

namespace DalleRex.Reporting
{
	/// <summary>
	/// Hosted as a plug-in form: the IPlugInForm members supply the status bar panel and toolbar,
	/// and IPlugInFormPrinting routes File Print and Print Preview into PrintHelpers.
	/// </summary>
	public class OverflowReportForm : System.Windows.Forms.Form, IPlugInForm, IPlugInFormPrinting
	{
		#region Member Variables

		/// <summary>
		/// One header row is reserved at the top of each printed page, and row counts and table
		/// heights add it to the data rows.
		/// </summary>
		private const int	HEADER_ROWS	= 1;

		private PWStatusBarPanel							m_objStatusBarPanel	= null;
		/// <summary>
		/// Created anew each time StatusBarPanels is read; PopulateReportList sets its text and
		/// range.
		/// </summary>
		private PWStatusBarProgressBar						m_objStatusBarProgressBar;
		private PWStatusBarProgressBar.PWStatusBarProgressBarProperties	m_objPWStatusBarProgressBarProperties;

		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ListView lsvReport;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ComboBox cboTimeInterval;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;



		private static ResourceManagerEx resourceManager = new ResourceManagerEx( "DalleRex.Reporting.Language" , System.Reflection.Assembly.GetExecutingAssembly( ) ) ;
		private OverflowReport.ReportInfo 	m_objReportInfo;
		private EventDataBlock m_objEventDataBlock;

		/// <summary>
		/// Print-time view of one list column: Index selects the SubItem to print, Alignment comes
		/// from the column header, and Width is recomputed by AdjustColumnWidths before each print.
		/// </summary>
		private class PrintColumnInfo
		{
			public int						Width	= 0;
			public readonly string			Title	= "";
			public int						Index	= -1;
			public System.Windows.Forms.HorizontalAlignment	Alignment	= System.Windows.Forms.HorizontalAlignment.Center;

			public PrintColumnInfo(string strTitle, System.Windows.Forms.HorizontalAlignment eAlignment, int iIndex)
			{
				Title = strTitle;
				Alignment = eAlignment;
				Index = iIndex;
			}
		}


		/// <summary>
		/// Stays true until the constructor finishes, so if the constructor's selection raises the
		/// active-state handler, that handler only updates the in-memory block and does not save or
		/// rebuild.
		/// </summary>
		private bool						m_bInitialising			= true;
		/// <summary>
		/// Set when a population finds no rows; Load clears it.
		/// </summary>
		private bool						m_blnNoData				= false;
		private System.Windows.Forms.ComboBox cboActive;
		private System.Windows.Forms.Label lblSiteName;
		private System.Windows.Forms.Label lblActive;
		private IPlugBI m_objSourcePlugIn = null;
		private System.Drawing.Printing.PageSettings		m_objPageSettings				= null;
		private PrintHelpers				m_objPrintHelpers;
		private PWToolBar		m_objToolBar;
		private ToolStripButton m_btnCopy;
		/// <summary>
		/// Captured once in the constructor from the list's columns, in their index order.
		/// </summary>
		private PrintColumnInfo[]			m_arPrintColumns;
		private string						m_strChannel = "";

		private System.TimeSpan	m_tsOneDay = new System.TimeSpan( 1 , 0 , 0 , 0 );

		#endregion

		#region Constructors and Destructors

		public OverflowReportForm(
			string					siteName,
			IPlugBI					objSourcePlugIn,
			OverflowReport.ReportInfo		objReportInfo
			)
		{
			m_objSourcePlugIn = objSourcePlugIn;
			m_objReportInfo = objReportInfo;

			m_objPrintHelpers = new PrintHelpers(((string)resourceManager.GetString("srOverflowReport")));
			// The printed title has two lines: the site name, then the localized report name.
			m_objPrintHelpers.Title = string.Format("{0}\r\n{1}", siteName, ((string)resourceManager.GetString("srOverflowReport")));
			
			m_strChannel = objReportInfo.Channel;
			// Block for OFR events on this channel; its ExtraParameters hold the "activeHigh"
			// setting read below and written back by cboActive_SelectedIndexChanged.
			m_objEventDataBlock = m_objReportInfo.EventData.GetEventDataBlock(EventDataBlockTypes.OFR, m_strChannel);

			InitializeComponent();
			// The site label is filled only when the report object is a PWObject; otherwise it
			// keeps the text set in InitializeComponent.
			if ( objReportInfo.PWObj is PWObject )
			{
				lblSiteName.Text = string.Format( "{0} {1}" , DataBase.GetAssociatedSite( objReportInfo.PWObj as PWObject ).Name , m_strChannel );
			}

			// A missing "activeHigh" key means active high, and a stored value must parse as a
			// bool, as the handler writes "True" or "False". Index 0 is high and index 1 is low.
			bool highState = m_objEventDataBlock.ExtraParameters.ContainsKey( "activeHigh" )
				? bool.Parse( m_objEventDataBlock.ExtraParameters[ "activeHigh" ] ) : true;
			cboActive.SelectedIndex = highState ? 0 : 1;
			
			m_objPrintHelpers.PageSetupEvent += new DalleRex.CommonLib.PrintHelpers.PageSetupEventHandler(m_objPrintHelpers_PageSetupEvent);
			m_objPrintHelpers.PrintReportEvent += new DalleRex.CommonLib.PrintHelpers.PrintReportEventHandler(m_objPrintHelpers_PrintReport);
			
			m_arPrintColumns = new PrintColumnInfo[lsvReport.Columns.Count];
			for(int i=0; i<lsvReport.Columns.Count; i++)
			{
				m_arPrintColumns[i] = new PrintColumnInfo(lsvReport.Columns[i].Text, lsvReport.Columns[i].TextAlign, i);
			}

			// A comparer is seeded on column 0 ascending, and a click on column 0 is then
			// simulated; the click toggles that order, so the list starts sorted on column 0
			// descending.
			lsvReport.ListViewItemSorter = new ListViewItemComparer(0, true, true);
			lsvReport_ColumnClick(null, new ColumnClickEventArgs(0));

			m_bInitialising = false;
		}

		#endregion
		#region Windows Form Designer generated code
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


		#region IPlugInForm Members

		IPlugBI

			IPlugInForm.SourcePlugIn 
		{
			get
			{
				return m_objSourcePlugIn;
			}
		}

		bool
			IPlugInForm.CloseAfterCreate
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Each read builds a new panel sized to the progress caption plus a 'W' and 4 pixels,
		/// measured with a temporary StatusBar's font, and rebinds the progress bar to it.
		/// </summary>
		PWStatusBarPanel[]

			IPlugInForm.StatusBarPanels 
		{
			get
			{
				m_objStatusBarPanel = new PWStatusBarPanel();
				StatusBar objStatusBar = new System.Windows.Forms.StatusBar();
				m_objStatusBarPanel.Width = (int)objStatusBar.CreateGraphics().MeasureString( 'W' + (string)resourceManager.GetString("srReportProgress"), objStatusBar.Font ).Width + 4;
				m_objStatusBarProgressBar = new PWStatusBarProgressBar( m_objStatusBarPanel, ref m_objPWStatusBarProgressBarProperties );

				return new PWStatusBarPanel[]{m_objStatusBarPanel};
			}
		}
		/// <summary>
		/// The toolbar and its copy button are created on the first read only; later reads return
		/// the same instance, so the ItemClicked handler is attached once.
		/// </summary>
		PWToolBar[]
			IPlugInForm.ToolBars 
		{
			get
			{
				if( m_objToolBar == null )
				{
					m_objToolBar = new PWToolBar();
					m_btnCopy = new System.Windows.Forms.ToolStripButton();
				
					m_objToolBar.Items.AddRange(new System.Windows.Forms.ToolStripButton[] { m_btnCopy });
					m_objToolBar.Dock = System.Windows.Forms.DockStyle.Top;
					m_objToolBar.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
					m_objToolBar.ImageList = this.imageList1;
					m_objToolBar.Location = new System.Drawing.Point(0, 0);
					m_objToolBar.Name = "tlbrOverflowReport";
					m_objToolBar.Size = new System.Drawing.Size(0, 30);
					m_objToolBar.TabIndex = 0;
					m_objToolBar.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(ToolStripButtonClick);
					m_btnCopy.ImageIndex = 0;
					m_btnCopy.ToolTipText = (string) resourceManager.GetString("srCopy");
				}
			
				return new PWToolBar[] { m_objToolBar };
			}
		}

		PWTabPage[]

			IPlugInForm.PropertyPages 
		{
			get
			{
				return null;
			}
		}
		void
			IPlugInForm.ApplyProperties(
			object						sender, 
			PlugInPropertiesEventArgs	e
			)
		{
		}

		bool
			IPlugInFormPrinting.EnableFilePrint
		{
			get
			{
				return true;
			}
		}

		bool
			IPlugInFormPrinting.EnableFilePrintPreview
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The footer shows the active-state label and the chosen option, and the settings returned
		/// by the print run go through the PrinterSettings setter, which saves them.
		/// </summary>
		void
			IPlugInFormPrinting.Print()
		{
			m_objPrintHelpers.FooterLeftText = string.Format("{0}\t{1}", lblActive.Text, cboActive.Items[cboActive.SelectedIndex].ToString());
			((IPlugInFormPrinting)this).PrinterSettings = m_objPrintHelpers.PrintReport(((IPlugInFormPrinting)this).PrinterSettings, false, Icon);
		}

		/// <summary>
		/// Preview uses the same footer but leaves the stored printer settings unchanged.
		/// </summary>
		void
			IPlugInFormPrinting.PrintPreview()
		{
			m_objPrintHelpers.FooterLeftText = string.Format("{0}\t{1}", lblActive.Text, cboActive.Items[cboActive.SelectedIndex].ToString());
			m_objPrintHelpers.PrintReport(((IPlugInFormPrinting)this).PrinterSettings, true, Icon);
		}

		/// <summary>
		/// Each get reloads the saved page settings under the "OverflowReport" key, and each set
		/// stores them under that same key.
		/// </summary>
		System.Drawing.Printing.PageSettings
			IPlugInFormPrinting.PrinterSettings
		{
			get
			{
				PrintHelpers.LoadPrinterConfig("OverflowReport", ref m_objPageSettings);
				return m_objPageSettings;
			}
			set
			{
				m_objPageSettings = value;
				PrintHelpers.SavePrinterConfig("OverflowReport", ref m_objPageSettings);
			}
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OverflowReportForm));
			this.lsvReport = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.cboTimeInterval = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.cboActive = new System.Windows.Forms.ComboBox();
			this.lblActive = new System.Windows.Forms.Label();
			this.lblSiteName = new System.Windows.Forms.Label();
			this.SuspendLayout();

			this.lsvReport.AccessibleDescription = null;
			this.lsvReport.AccessibleName = null;
			resources.ApplyResources(this.lsvReport, "lsvReport");
			this.lsvReport.AllowColumnReorder = true;
			this.lsvReport.BackgroundImage = null;
			this.lsvReport.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader2,
																						this.columnHeader3,
																						this.columnHeader5,
																						this.columnHeader6});
			this.lsvReport.Font = null;
			this.lsvReport.GridLines = true;
			this.lsvReport.Name = "lsvReport";
			this.lsvReport.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lsvReport.UseCompatibleStateImageBehavior = false;
			this.lsvReport.View = System.Windows.Forms.View.Details;
			this.lsvReport.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lsvReport_ColumnClick);

			resources.ApplyResources(this.columnHeader2, "columnHeader2");

			resources.ApplyResources(this.columnHeader3, "columnHeader3");

			resources.ApplyResources(this.columnHeader5, "columnHeader5");

			resources.ApplyResources(this.columnHeader6, "columnHeader6");

			this.cboTimeInterval.AccessibleDescription = null;
			this.cboTimeInterval.AccessibleName = null;
			resources.ApplyResources(this.cboTimeInterval, "cboTimeInterval");
			this.cboTimeInterval.BackgroundImage = null;
			this.cboTimeInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTimeInterval.Font = null;
			this.cboTimeInterval.Name = "cboTimeInterval";
			this.cboTimeInterval.SelectedIndexChanged += new System.EventHandler(this.cboTimeInterval_SelectedIndexChanged);

			this.label1.AccessibleDescription = null;
			this.label1.AccessibleName = null;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Font = null;
			this.label1.Name = "label1";

			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");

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

			this.lblActive.AccessibleDescription = null;
			this.lblActive.AccessibleName = null;
			resources.ApplyResources(this.lblActive, "lblActive");
			this.lblActive.Font = null;
			this.lblActive.Name = "lblActive";

			this.lblSiteName.AccessibleDescription = null;
			this.lblSiteName.AccessibleName = null;
			resources.ApplyResources(this.lblSiteName, "lblSiteName");
			this.lblSiteName.Font = null;
			this.lblSiteName.Name = "lblSiteName";

			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.lblSiteName);
			this.Controls.Add(this.cboActive);
			this.Controls.Add(this.lblActive);
			this.Controls.Add(this.cboTimeInterval);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lsvReport);
			this.Font = null;
			this.Name = "OverflowReportForm";
			this.Load += new System.EventHandler(this.OverflowReportForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// First print callback: it fits the columns to the page, which may shrink the report font
		/// and narrow and centre e.Bounds, and then counts the pages from the adjusted bounds.
		/// </summary>
		private void m_objPrintHelpers_PageSetupEvent(object sender, ref PrintHelpers.PageSetupEventArgs e)
		{
			AdjustColumnWidths(e.Graphics, ref e.Bounds);
			e.NumPages = GetNumberOfPages(e.Bounds);
		}
		/// <summary>
		/// Called once per page. With MeasureOnly the grid lines are still drawn but the cell text
		/// is not, and the start index still advances.
		/// </summary>
		private void m_objPrintHelpers_PrintReport(object sender, PrintHelpers.PrintReportEventArgs e)
		{
			DrawReportTable(e.Graphics, e.Bounds, e.MeasureOnly);
		}

		/// <summary>
		/// Data rows per page are the page height in rows, less the header. Example: 1000 px high
		/// with 20 px rows gives 50 − 1 = 49.
		/// </summary>
		private int GetChannelItemsPerPage(Rectangle rcReport)
		{
			return rcReport.Height / m_objPrintHelpers.GetTableRowHeight() - HEADER_ROWS;
		}
		/// <summary>
		/// Ceiling of items divided by rows per page. Example: 100 items at 49 per page gives 2
		/// with a remainder of 2, so 3 pages; an empty list gives 0.
		/// </summary>
		private int GetNumberOfPages(Rectangle rcReport)
		{
			int iChannelItemsPerPage = GetChannelItemsPerPage(rcReport);
			int iNumPages = lsvReport.Items.Count / iChannelItemsPerPage;
			if(decimal.Remainder(lsvReport.Items.Count, iChannelItemsPerPage) != 0)
			{
				iNumPages++;
			}
			return iNumPages;
		}
		/// <summary>
		/// Each column's width is the widest of its title and every cell, each measured with "99"
		/// appended as padding. If the total exceeds the page width the font is shrunk and
		/// everything is measured again; once it fits, a narrower table is centred. Example: 600 px
		/// of columns on an 800 px page moves X by 100 and sets the width to 600.
		/// </summary>
		private void AdjustColumnWidths(Graphics objGraphics, ref Rectangle rcReport)
		{
			// Adjust the column widths and also the scale of the fonts if necessary
			bool bNeedToShrinkFont = true;
			while(bNeedToShrinkFont)
			{
				// Update the widths of the columns
				foreach(PrintColumnInfo objColumn in m_arPrintColumns)
				{
					objColumn.Width = (int)objGraphics.MeasureString(objColumn.Title + "99", m_objPrintHelpers.ReportFont).Width;
				}
				foreach(ListViewItem objReportItem in lsvReport.Items)
				{
					for(int i=0; i<m_arPrintColumns.Length; i++)
					{
						m_arPrintColumns[i].Width = Math.Max(m_arPrintColumns[i].Width,
							(int)objGraphics.MeasureString(objReportItem.SubItems[m_arPrintColumns[i].Index].Text + "99", 
							m_objPrintHelpers.ReportFont).Width);
					}
				}
				int iTotalWidth = 0;
				foreach(PrintColumnInfo objColumn in m_arPrintColumns)
				{
					iTotalWidth += objColumn.Width;
				}
				bNeedToShrinkFont = iTotalWidth > rcReport.Width;
				if(bNeedToShrinkFont)
				{
					m_objPrintHelpers.ShrinkReportFont();
				}
				else if(iTotalWidth < rcReport.Width)
				{
					// Center the report
					int iOffset = (rcReport.Width - iTotalWidth) / 2; // Subtract the columns widths from the available space and divide by 2
					rcReport.Width = iTotalWidth;
					rcReport.X += iOffset;
				}
			}
		}
		/// <summary>
		/// The table is as wide as the summed column widths and as high as rcReport. Each column
		/// gets a centred title cell in the first row and a vertical line at its right edge running
		/// the full table height.
		/// </summary>
		private void DrawColumnsAndTable(Graphics objGraphics, ref Rectangle rcReport)
		{
			// Calc the widths of the table
			int iTotalWidth = 0;
			foreach(PrintColumnInfo objColumn in m_arPrintColumns)
			{
				iTotalWidth += objColumn.Width;
			}
			rcReport.Width = iTotalWidth;

			// Draw the entire table border
			objGraphics.DrawRectangle(m_objPrintHelpers.PrintLine, rcReport);

			Rectangle rcColumnHeader;
			StringFormat objStringFormat = new StringFormat();
			objStringFormat.Alignment = StringAlignment.Center;
			objStringFormat.LineAlignment = StringAlignment.Center;

			int iRowHeight = m_objPrintHelpers.GetTableRowHeight();
			// Draw each of the column headers
			int x = rcReport.Left;
			foreach(PrintColumnInfo objColumn in m_arPrintColumns)
			{
				rcColumnHeader = new Rectangle(x, rcReport.Top, objColumn.Width, iRowHeight);
				x += objColumn.Width;

				// Vertical line on the end of the column
				objGraphics.DrawLine(m_objPrintHelpers.PrintLine, x, rcReport.Top, x, rcReport.Bottom);

				// Column title
				objGraphics.DrawString(objColumn.Title, m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcColumnHeader, objStringFormat);
			}
		}

		/// <summary>
		/// Draws one page starting at StartItemIndex. The number of rows is the lesser of what fits
		/// and what remains, and the table height is trimmed to those rows plus the header so the
		/// border fits. Example: 49 rows fit, 120 items and StartItemIndex 98 give 22 rows and a
		/// 23-row-high table, after which StartItemIndex becomes 120.
		/// </summary>
		private void DrawReportTable(Graphics objGraphics, Rectangle rcReport, bool bMeasureOnly)
		{
			// Get the size of each row
			int iRowHeight = m_objPrintHelpers.GetTableRowHeight();

			// Calc the number of rows that can fit
			int iNumRows = GetChannelItemsPerPage(rcReport);

			// Calc the number of rows we are going to draw
			int iRowsToDraw = Math.Min(iNumRows, lsvReport.Items.Count - m_objPrintHelpers.StartItemIndex);
			
			// Correct the rowheight for the actual number of rows being drawn
			rcReport.Height = iRowHeight * (iRowsToDraw + HEADER_ROWS);

			// Draw the columns and the table
			DrawColumnsAndTable(objGraphics, ref rcReport);

			// Draw each row of data
			StringFormat objStringFormat = new StringFormat();
			objStringFormat.LineAlignment = StringAlignment.Center;
			int iColumnOffset;
			for(int iRow=0; iRow<iRowsToDraw; iRow++)
			{
				// Each column
				iColumnOffset = rcReport.Left;
				foreach(PrintColumnInfo objColumn in m_arPrintColumns)
				{
					// Text rectangle for this column
					Rectangle rcColumn = new Rectangle(iColumnOffset, rcReport.Top + (iRowHeight * (iRow + HEADER_ROWS)), objColumn.Width, iRowHeight);
					iColumnOffset += objColumn.Width;

					// Column Text
					objStringFormat.Alignment = (StringAlignment)objColumn.Alignment;
					if(objStringFormat.Alignment == StringAlignment.Near)
					{
						rcColumn.X += 5;
						rcColumn.Width -= 5;
					}
					if(!bMeasureOnly)
					{
						objGraphics.DrawString(lsvReport.Items[m_objPrintHelpers.StartItemIndex + iRow].SubItems[objColumn.Index].Text, 
							m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcColumn, objStringFormat);
					}
				}

				// Row Seperator
				int iLinePos = rcReport.Top + (iRowHeight * (iRow + HEADER_ROWS));
				// The separator runs along the top edge of each data row, so the first one
				// underlines the header.
				objGraphics.DrawLine(m_objPrintHelpers.PrintLine, rcReport.Left, iLinePos, 
					rcReport.Right, iLinePos);
			}

			// Update the item index so that when the print system calls this routine again with the next page,
			// we know which rows to print
			m_objPrintHelpers.StartItemIndex += iRowsToDraw;
		}

	


		#endregion

		#region Event Handlers and Methods

		/// <summary>
		/// Rebuilds the list for the interval selected in cboTimeInterval. Each reading of the
		/// derived logging function becomes one row labelled with the end of its interval. The
		/// third column of the first and last rows is then recomputed from the logging start and
		/// end times, and all rows are added with one AddRange.
		/// </summary>
		private void PopulateReportList(OverflowReport.ReportInfo objReportInfo, bool bResizeWindow)
		{
			int iRecordCount = 1;
			lsvReport.Items.Clear();
			ArrayList arList = new ArrayList();
			
			lock(arList)
			{
				// Get the specified reporting time interval
				TimeSpan tsInterval = ((ReadingInterval)cboTimeInterval.SelectedItem).GetTimeSpan();

				GetTimeMulitplier(tsInterval);
			
				// Need to set the datetime format to display only seconds
				string strFormat = @"dd/MM/yy HH:mm:ss";
				// Below one minute an empty format string is used, which gives the default
				// DateTime text; longer intervals use the shared report format.
				if(tsInterval.TotalSeconds < 60)
				{
					strFormat = "";
				}
				else
				{
					strFormat = ReportInterface.GetDateTimeFormat();
				}

				LoggingFunction objOverflowReport = objReportInfo.EventData.CreateDerivedLoggingFunction(tsInterval, EventDataBlockTypes.OFR, m_strChannel);

				m_objStatusBarProgressBar.Text = (string)resourceManager.GetString("srReportProgress");
				m_objStatusBarProgressBar.Minimum = 0;
				// One step per interval across the logged data. Example: seven days of data at a
				// daily interval gives a maximum of 7.
				m_objStatusBarProgressBar.Maximum = (int)((objOverflowReport.DataFinish - objOverflowReport.DataStart).TotalSeconds / tsInterval.TotalSeconds);
				m_objStatusBarProgressBar.Value = 0;

				// Calc the date/time range to be displayed
				// Round down to the reporting interval
				DateTime dtReportRangeStart = DateTimeUtilities.RoundDateTimeDown( objReportInfo.PWObj.SelectedDataStart , tsInterval );

				// The end bound is one interval after the rounded start; the loop below keeps
				// adding rows while dt is before it, even after the readings run out.
				DateTime dtReportRangeEnd = DateTimeUtilities.RoundDateTimeDown( objReportInfo.PWObj.SelectedDataStart , tsInterval ) + tsInterval;
			
				// Get the first reading
				double fValue;
				DateTime dtDateTime;
				// Reading starts at the rounded start. When there is no first reading, no rows are
				// made and the no-data path runs.
				if(objOverflowReport.GetFirstReading(out fValue, out dtDateTime, dtReportRangeStart, true))
				{
					DateTime dt = dtDateTime;
					// The loop continues while another reading exists before one second ahead of
					// SelectedDataEnd, or while dt has not yet reached dtReportRangeEnd.
					do
					{
						// The row label is the interval's end, not its start.
						DateTime rounded = dt.Add( tsInterval );
						ListViewItem objReportItem = new ListViewItem(rounded.ToString(strFormat));

						// A no-value reading still yields a row, with its three data cells blank.
						if(!LoggingFunction.IsNoValueReading(fValue))
						{
							// The reading packs two counters into one number: the upper 32 bits
							// are the overflow count and the lower 32 bits the overflow seconds.
							// Example: 4294967306 is 1·2^32 + 10, so the count is 1 and the time
							// is 10 s.
							uint iOverflowCount = (uint)((ulong)fValue >> 32);
							uint iOverflowTimeSeconds = (uint)((ulong)fValue & 0xffffffff);
							TimeSpan tsOverflowTime = new TimeSpan(0, 0, (int)iOverflowTimeSeconds);
							// Column 2 holds the rest of the interval. Example: a one-day interval
							// with 3600 s in column 1 shows 01:00:00 and 23:00:00.
							TimeSpan tsLevelHighTime = tsInterval - tsOverflowTime;
							objReportItem.SubItems.Add(new ListViewItem.ListViewSubItem(objReportItem, tsOverflowTime.ToString()));
							objReportItem.SubItems.Add(new ListViewItem.ListViewSubItem(objReportItem, tsLevelHighTime.ToString()));
							iRecordCount++;
							objReportItem.SubItems.Add(new ListViewItem.ListViewSubItem(objReportItem, iOverflowCount.ToString()));
						}
						else
						{
							objReportItem.SubItems.Add(new ListViewItem.ListViewSubItem(objReportItem, ""));
							objReportItem.SubItems.Add(new ListViewItem.ListViewSubItem(objReportItem, ""));
							objReportItem.SubItems.Add(new ListViewItem.ListViewSubItem(objReportItem, ""));
						}
						arList.Add(objReportItem);

						Application.DoEvents();

						// Intervals of 28 to 364 days step by calendar months, the count being the
						// interval's seconds divided by 2419200 and truncated; other intervals
						// step by a fixed duration.
						if(tsInterval.Days >= 28 && tsInterval.Days < 365)
						{
							dt = dt.AddMonths((int)(tsInterval.TotalSeconds / 2419200));
						}
						else
						{
							dt += tsInterval;
						}
					}
					while ( objOverflowReport.GetNextReading(out fValue, out dtDateTime , objReportInfo.PWObj.SelectedDataEnd.AddSeconds( -1 ) ) || dt < dtReportRangeEnd );
				}

				if(arList.Count > 0)
				{
					// Correct first item to readingStart
					DateTime dtOriginalItem = DateTime.Parse(((ListViewItem)(arList[0])).SubItems[0].Text);
					int iLevelHighTimeColumn = 1;
					int iLevelLowTimeColumn = 2;
					DateTime dateTime = (DateTime)objOverflowReport.CustomValues["LoggingStartTime"];
					TimeSpan timeSpan = dtOriginalItem.Subtract((DateTime)dateTime);
					TimeSpan tsTime;
					TimeSpan tsLevelLowTime;
					if(TimeSpan.TryParse(((ListViewItem)(arList[0])).SubItems[iLevelHighTimeColumn].Text, out tsTime))
					{
						// The first interval's column 2 becomes the time from logging start to
						// that row's label, minus its column 1 time. Example: label 08:00, logging
						// start 06:30 and column 1 00:20 give 01:10. Rows with a blank column 1
						// fail TryParse and are left as they are.
						tsLevelLowTime = timeSpan - tsTime; 
						((ListViewItem)(arList[0])).SubItems[iLevelLowTimeColumn].Text = tsLevelLowTime.ToString();
					}

					// Correct last item to the logging end
					dtOriginalItem = DateTime.Parse(((ListViewItem)(arList[arList.Count - 1])).SubItems[0].Text).Subtract(tsInterval);
					DateTime dtLogEnd  = (DateTime)objOverflowReport.CustomValues["LoggingEndTime"];
					TimeSpan tsPartialDuration = dtLogEnd.Subtract(dtOriginalItem);
					if(TimeSpan.TryParse(((ListViewItem)(arList[arList.Count - 1])).SubItems[iLevelHighTimeColumn].Text, out tsTime))
					{
						tsLevelLowTime = tsPartialDuration - tsTime; 
						((ListViewItem)(arList[arList.Count - 1])).SubItems[iLevelLowTimeColumn].Text = tsLevelLowTime.ToString();
					}
	
					// The progress bar is cleared only when at least one row was built.
					m_objStatusBarProgressBar.Clear();

					// Add all items to the list all at once for speed purposes
					ListViewItem[] ar = new ListViewItem[arList.Count]; 
					for(int i=0; i<arList.Count; i++)
					{
						ar[i] = (ListViewItem)arList[i];
					}
					lsvReport.Items.AddRange(ar);

					// Resize the Form to the height of the list
					if(bResizeWindow && lsvReport.Items.Count > 0)
					{
						ListViewItem objLastItem = lsvReport.Items[lsvReport.Items.Count-1];
						// Fits the form height so the last row just shows, and sets the width to
						// one row plus the window frame, a vertical scroll bar and a 4 px border;
						// every caller in this file passes false, so those calls skip it.
						Height = this.Height - lsvReport.Height + objLastItem.Bounds.Bottom + 4;  // 4 = border

						Width = lsvReport.Items[0].GetBounds(ItemBoundsPortion.Entire).Width + 
							(this.Bounds.Width - this.ClientSize.Width) + 
							Valmebex.Win32.Win32API.GetSystemMetrics( Valmebex.Win32.SystemMetrics.SM_CXVSCROLL ) + 4; // 4 = border
					}
				}
				else
				{
					// Shown when no rows were built; m_blnNoData is set here and cleared again in
					// Load.
					DalleRex.CommonLib.ModelessMessageBox.Show(string.Format("{0} {1}", (string)resourceManager.GetString("srNoDataToDisplay"), m_strChannel));
					m_blnNoData = true;
				}
			}
		}

		/// <summary>
		/// For intervals under a day, returns how many intervals fit in a day, keyed on the Hours
		/// component. Example: 6 hours gives 4. Intervals of a day or more, and those whose Hours
		/// is not listed (such as 30 minutes, where Hours is 0), give 1.
		/// </summary>
		private int GetTimeMulitplier(TimeSpan a_tsInterval)
		{
			int iMulitplier = 1;
			if(a_tsInterval < m_tsOneDay)
			{
				switch (a_tsInterval.Hours)
				{
					case 12:
						iMulitplier=2;
						break;
					case 6:
						iMulitplier=4;
						break;
					case 4:
						iMulitplier=6;
						break;
					case 3:
						iMulitplier=8;
						break;
					case 2:
						iMulitplier=12;
						break;
					case 1:
						iMulitplier=24;
						break;
					default:
						iMulitplier=1;	
						break;
				}
			}
			return iMulitplier;
		}
	
		#endregion

		/// <summary>
		/// Clicking the column already sorted on flips its direction, and any other column starts
		/// ascending. The third comparer argument is true only for column 0.
		/// </summary>
		private void lsvReport_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Determine whether the column is the same as the last column clicked.
			bool bAscending = true;
			if(lsvReport.ListViewItemSorter != null && lsvReport.ListViewItemSorter.GetType() == typeof(ListViewItemComparer) && (lsvReport.ListViewItemSorter as ListViewItemComparer).Column == e.Column)
			{
				// Reverse the current sort direction for this column.
				bAscending = !(lsvReport.ListViewItemSorter as ListViewItemComparer).Ascending;
			}
			lsvReport.ListViewItemSorter = new ListViewItemComparer(e.Column, bAscending, lsvReport.Columns[e.Column].Index == 0);
		}

	
		/// <summary>
		/// Offers the intervals returned for DAILY that are longer than THIRTYSECONDS, with DAILY
		/// preselected. Setting SelectedItem raises SelectedIndexChanged, which builds the list; if
		/// DAILY is not offered, the selection stays empty.
		/// </summary>
		private void OverflowReportForm_Load(object sender, System.EventArgs e)
		{
			lock(this)
			{
				cboTimeInterval.Items.Clear();

				// Get the available monitoring intervals for this object
				ReadingInterval defaultInterval = null;
				Array arAvailableTimeIntervals = ReadingInterval.GetAvailableReadingIntervals(ReadingIntervalEnum.DAILY);

				foreach(ReadingIntervalEnum a_readingInterval in arAvailableTimeIntervals)
				{
					if(a_readingInterval > ReadingIntervalEnum.THIRTYSECONDS)
					{
						int iPos = cboTimeInterval.Items.Add(new ReadingInterval(a_readingInterval));
						if (defaultInterval == null && a_readingInterval == ReadingIntervalEnum.DAILY)
						{
							defaultInterval = (cboTimeInterval.Items[iPos] as ReadingInterval);
						}
					}
				}
				cboTimeInterval.SelectedItem = defaultInterval;
				if (m_blnNoData)
				{
					m_blnNoData = false;
				}
			}
		}

		private void cboTimeInterval_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			PopulateReportList(m_objReportInfo, false);
		}

		/// <summary>
		/// Copies the whole list as tab-separated text: a header row of column titles, then one
		/// line per row. The first cell is reparsed and rewritten as a short date plus a long time
		/// in the current culture, and the other cells are copied as shown.
		/// </summary>
		private void ToolStripButtonClick(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
			if(e.ClickedItem == m_btnCopy)
			{
				// Build string for the clipboard
				string strRow = "";
				bool bFirstColumn = true;
				foreach(ColumnHeader objColHeader in lsvReport.Columns)
				{
					if(!bFirstColumn)
					{
						strRow += "\t";
					}
					strRow += objColHeader.Text;
					bFirstColumn = false;
				}
				strRow += "\n";
				foreach(ListViewItem objReportItem in lsvReport.Items)
				{
					bFirstColumn = true;
					foreach(ListViewItem.ListViewSubItem objSubItem in objReportItem.SubItems)
					{
						string strText = objSubItem.Text;
						if(bFirstColumn)
						{
							DateTime dt = DateTime.Parse(objSubItem.Text);
							strText = dt.ToShortDateString() + " " + dt.ToLongTimeString();
						}
						else
						{
							strRow += "\t";
						}
						strRow += strText;
						bFirstColumn = false;
					}
					strRow += "\n";
				}
				Clipboard.SetDataObject(strRow);
			}
		}

		/// <summary>
		/// Index 1 means active low, and 0 or no selection means active high. The choice is written
		/// to the block as "True" or "False" and pushed back to the event data at once. After
		/// construction it is also saved through the host's "saveeventparameters" command, and the
		/// list is rebuilt.
		/// </summary>
		private void cboActive_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			bool bHighState = ( cboActive.SelectedIndex == 1 ) ? false : true ;

			m_objEventDataBlock.ExtraParameters[ "activeHigh" ] = bHighState.ToString();
			m_objReportInfo.EventData.SetEventDataBlock(m_objEventDataBlock);
			
			if(!m_bInitialising)
			{
				((IPlugInForm)this).SourcePlugIn.Host.Execute(new PlugCmd(((IPlugInForm)this).SourcePlugIn, "", "saveeventparameters", m_objReportInfo.EventData));

				PopulateReportList(m_objReportInfo, false);
			}
		}
	}
}
