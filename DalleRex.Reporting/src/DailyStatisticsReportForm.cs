/*
 * Shows a daily statistics report in a Windows Forms plug-in window, builds its rows from each
 * channel's logging functions, and prints the rows or copies them to the clipboard.
 * PopulateReportList walks each channel one day at a time from the start date to the end date. For
 * each day that has a reading, it fills a DailyStatistics through CheckRecordedValues and then
 * CheckMissingValues, and carries the last meter reading forward so later days can derive volumes.
 * Each list row keeps its DailyStatistics in Tag, and printing and copying read the values back
 * through GetColumnValue. Printing runs through PrintHelpers events: page setup sizes the columns
 * and counts the pages, then each print call draws one page and advances the shared
 * StartItemIndex.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using Valmebex.Utilities;

using DalleRex.CommonLib;
using DalleRex.CommonData;

namespace DalleRex.Reporting
{
	public class DailyStatisticsReportForm : System.Windows.Forms.Form, DalleRex.PlugIn.IPlugInForm, DalleRex.PlugIn.IPlugInFormPrinting
	{
		/// <summary>
		/// Shared by every instance, including the field initializers below that fetch column
		/// titles while the form is being constructed.
		/// </summary>
		static ResourceManagerEx resourceManager = new ResourceManagerEx("DalleRex.Reporting.Language", System.Reflection.Assembly.GetExecutingAssembly( ));

		/// <summary>
		/// Layout data for one printed column: Width is measured again on each AdjustColumnWidths
		/// pass, and Index is the ColumnID value used both to fetch cell text and to choose the
		/// header layout.
		/// </summary>
		private class PrintColumnInfo
		{
			public int Width;

			public readonly string Title = "";
			public int Index = -1;
			public StringAlignment Alignment = StringAlignment.Center;

			public PrintColumnInfo(string strTitle, StringAlignment eAlignment, int iIndex)
			{
				Title		= strTitle;
				Alignment	= eAlignment;
				Index		= iIndex;
			}
		}

		
		/// <summary>
		/// Passed to DailyStatistics.GetLoggingFunctionStatistics whenever missing values are
		/// filled from a whole logging function.
		/// </summary>
		ConfigFile				m_objConfigFile = new ConfigFile();
		
		PrintHelpers			m_objPrintHelpers = new PrintHelpers(resourceManager.GetString("srDailyStatisticsReport"));
		const DataUnitsEnum		VOLUME_UNITS = DataUnitsEnum.CubicMeters;
		
		/// <summary>
		/// The order must match ColumnID, because DrawColumnsAndTable and DrawReportTable treat
		/// Index as a ColumnID. Positions 4/5, 6/7 and 8/9 are value/second-column pairs printed
		/// beneath a shared group heading.
		/// </summary>
		PrintColumnInfo[]		m_arPrintColumns =	{ 
														new PrintColumnInfo(resourceManager.GetString("srSitename"), StringAlignment.Center, 0),
														new PrintColumnInfo(resourceManager.GetString("srDate"), StringAlignment.Near, 1), 
														new PrintColumnInfo(resourceManager.GetString("srChannel"), StringAlignment.Center, 2),
														new PrintColumnInfo(resourceManager.GetString("srAverage"), StringAlignment.Center, 3),
														new PrintColumnInfo(resourceManager.GetString("srValue"), StringAlignment.Center, 4),
														new PrintColumnInfo(resourceManager.GetString("srHour"), StringAlignment.Center, 5),
														new PrintColumnInfo(resourceManager.GetString("srValue"), StringAlignment.Center, 6),
														new PrintColumnInfo(resourceManager.GetString("srHour"), StringAlignment.Center, 7),
														new PrintColumnInfo(resourceManager.GetString("srMeterReading"), StringAlignment.Center, 8),
														new PrintColumnInfo(resourceManager.GetString("srValue"), StringAlignment.Center, 9)
													};
		/// <summary>
		/// The printed header takes two table rows: group headings (Minimum, Maximum, Volume) go on
		/// the first row and the column titles beneath them on the second.
		/// </summary>
		private const int HEADER_ROWS = 2;

		//  form controls
		private System.Windows.Forms.ImageList imageList1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.ListView lsvLegend;
		private System.Windows.Forms.Panel pnlLegend;
		private System.Windows.Forms.Splitter splitReport;
		private System.Windows.Forms.Panel pnlReport;
		private System.Windows.Forms.ListView lsvReport;
		private DalleRex.PlugIn.IPlugBI m_objSourcePlugIn;
		private System.Drawing.Printing.PageSettings m_objPageSettings;
		private DalleRex.PlugIn.PWToolBar m_objToolBar;
		private System.Windows.Forms.ToolStripButton m_btnCopy;

		/// <summary>
		/// Ordinal positions of the report columns. SetUpReportColumns, CreateDayList and
		/// CopyReportData all depend on this order.
		/// </summary>
		public enum ColumnID
		{
			SiteName = 0,
			Date,
			Channel,
			AvgFlow,
			MinValue,
			MinTime,
			MaxValue,
			MaxTime,
			MeterReading,
			Volume
		}

		/// <summary>
		/// InitializeComponent must run before PopulateReportList, because the list views it fills
		/// are created there. The print events are attached only after the rows exist.
		/// </summary>
		public DailyStatisticsReportForm(DalleRex.PlugIn.IPlugBI objSourcePlugIn, DailyStatisticsReport.ReportInfo objReportInfo)
		{
			m_objSourcePlugIn = objSourcePlugIn;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			PopulateReportList(objReportInfo);

			m_objPrintHelpers.AllowSomePagesPrint = true;
			m_objPrintHelpers.PageSetupEvent += new PrintHelpers.PageSetupEventHandler(m_objPrintHelpers_PageSetupEvent);
			m_objPrintHelpers.PrintReportEvent += new PrintHelpers.PrintReportEventHandler(m_objPrintHelpers_PrintReport);

			// lsvReport_ColumnClick flips the direction when the clicked column matches the
			// current sorter's Column. So this first sorter on the date column decides the
			// direction that the simulated click below produces.
			lsvReport.ListViewItemSorter = new ListViewItemComparer(1, true, true);
			lsvReport_ColumnClick(null, new System.Windows.Forms.ColumnClickEventArgs(1));
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region IPlugInForm Members

		DalleRex.PlugIn.IPlugBI DalleRex.PlugIn.IPlugInForm.SourcePlugIn
		{
			get { return m_objSourcePlugIn; }
		}

		bool DalleRex.PlugIn.IPlugInForm.CloseAfterCreate
		{
			get { return false; }
		}

		DalleRex.PlugIn.PWStatusBarPanel[] DalleRex.PlugIn.IPlugInForm.StatusBarPanels
		{
			get { return null; }
		}

		/// <summary>
		/// The toolbar and its copy button are built on the first request and reused afterwards.
		/// Each call still returns a new one-element array around the same toolbar.
		/// </summary>
		DalleRex.PlugIn.PWToolBar[] DalleRex.PlugIn.IPlugInForm.ToolBars
		{
			get
			{
				if (m_objToolBar == null)
				{
					this.m_objToolBar = new DalleRex.PlugIn.PWToolBar();
					this.m_btnCopy = new System.Windows.Forms.ToolStripButton();

					this.m_objToolBar.Items.AddRange(new System.Windows.Forms.ToolStripButton[] { this.m_btnCopy } );
					this.m_objToolBar.Dock = System.Windows.Forms.DockStyle.Top;
					this.m_objToolBar.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
					this.m_objToolBar.ImageList = this.imageList1;
					this.m_objToolBar.Location = new System.Drawing.Point(0, 0);
					this.m_objToolBar.Name = "tlbrDailyStatisticsReport";
					this.m_objToolBar.Size = new System.Drawing.Size(0, 30);
					this.m_objToolBar.TabIndex = 0;

					this.m_objToolBar.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ToolStripButtonClick);

					// Picks image 2 from imageList1. Image 0 marks report rows and image 1 marks
					// legend rows.
					this.m_btnCopy.ImageIndex = 2;
					this.m_btnCopy.ToolTipText = resourceManager.GetString("srCopy");
				}

				return new DalleRex.PlugIn.PWToolBar[] { m_objToolBar };		
			}
		}

		DalleRex.PlugIn.PWTabPage[] DalleRex.PlugIn.IPlugInForm.PropertyPages
		{
			get { return null; }
		}

		void DalleRex.PlugIn.IPlugInForm.ApplyProperties(object sender, DalleRex.PlugIn.PlugInPropertiesEventArgs e)
		{
		}

		#endregion

		#region IPlugInFormPrinting Members

		bool DalleRex.PlugIn.IPlugInFormPrinting.EnableFilePrint
		{
			get { return true; }
		}

		/// <summary>
		/// The settings PrintReport returns are assigned back through PrinterSettings, whose setter
		/// saves them. Preview, by contrast, leaves the stored settings unchanged.
		/// </summary>
		void DalleRex.PlugIn.IPlugInFormPrinting.Print()
		{
			((DalleRex.PlugIn.IPlugInFormPrinting)this).PrinterSettings = m_objPrintHelpers.PrintReport(((DalleRex.PlugIn.IPlugInFormPrinting)this).PrinterSettings, false, null);
		}

		bool DalleRex.PlugIn.IPlugInFormPrinting.EnableFilePrintPreview
		{
			get	{ return true; }
		}

		void DalleRex.PlugIn.IPlugInFormPrinting.PrintPreview()
		{
			m_objPrintHelpers.PrintReport(((DalleRex.PlugIn.IPlugInFormPrinting)this).PrinterSettings, true, this.Icon);
		}

		/// <summary>
		/// The getter reloads the saved configuration into m_objPageSettings on every read, so
		/// settings changed elsewhere under the same key are picked up.
		/// </summary>
		PageSettings DalleRex.PlugIn.IPlugInFormPrinting.PrinterSettings
		{
			get
			{
				PrintHelpers.LoadPrinterConfig("DailyStatisticsReport", ref m_objPageSettings);
				return m_objPageSettings;
			}
			set
			{
				m_objPageSettings = value;
				PrintHelpers.SavePrinterConfig("DailyStatisticsReport", ref m_objPageSettings);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DailyStatisticsReportForm));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.lsvReport = new System.Windows.Forms.ListView();
			this.lsvLegend = new System.Windows.Forms.ListView();
			this.pnlLegend = new System.Windows.Forms.Panel();
			this.splitReport = new System.Windows.Forms.Splitter();
			this.pnlReport = new System.Windows.Forms.Panel();
			this.pnlLegend.SuspendLayout();
			this.pnlReport.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = ((System.Drawing.Size)(resources.GetObject("imageList1.ImageSize")));
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// lsvReport
			// 
			this.lsvReport.AccessibleDescription = resources.GetString("lsvReport.AccessibleDescription");
			this.lsvReport.AccessibleName = resources.GetString("lsvReport.AccessibleName");
			this.lsvReport.Alignment = ((System.Windows.Forms.ListViewAlignment)(resources.GetObject("lsvReport.Alignment")));
			this.lsvReport.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lsvReport.Anchor")));
			this.lsvReport.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("lsvReport.BackgroundImage")));
			this.lsvReport.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lsvReport.Dock")));
			this.lsvReport.Enabled = ((bool)(resources.GetObject("lsvReport.Enabled")));
			this.lsvReport.Font = ((System.Drawing.Font)(resources.GetObject("lsvReport.Font")));
			this.lsvReport.FullRowSelect = true;
			this.lsvReport.GridLines = true;
			this.lsvReport.HideSelection = false;
			this.lsvReport.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lsvReport.ImeMode")));
			this.lsvReport.LabelWrap = ((bool)(resources.GetObject("lsvReport.LabelWrap")));
			this.lsvReport.Location = ((System.Drawing.Point)(resources.GetObject("lsvReport.Location")));
			this.lsvReport.MultiSelect = false;
			this.lsvReport.Name = "lsvReport";
			this.lsvReport.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lsvReport.RightToLeft")));
			this.lsvReport.Size = ((System.Drawing.Size)(resources.GetObject("lsvReport.Size")));
			this.lsvReport.SmallImageList = this.imageList1;
			this.lsvReport.TabIndex = ((int)(resources.GetObject("lsvReport.TabIndex")));
			this.lsvReport.Text = resources.GetString("lsvReport.Text");
			this.lsvReport.View = System.Windows.Forms.View.Details;
			this.lsvReport.Visible = ((bool)(resources.GetObject("lsvReport.Visible")));
			this.lsvReport.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lsvReport_ColumnClick);
			// 
			// lsvLegend
			// 
			this.lsvLegend.AccessibleDescription = resources.GetString("lsvLegend.AccessibleDescription");
			this.lsvLegend.AccessibleName = resources.GetString("lsvLegend.AccessibleName");
			this.lsvLegend.Alignment = ((System.Windows.Forms.ListViewAlignment)(resources.GetObject("lsvLegend.Alignment")));
			this.lsvLegend.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lsvLegend.Anchor")));
			this.lsvLegend.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("lsvLegend.BackgroundImage")));
			this.lsvLegend.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lsvLegend.Dock")));
			this.lsvLegend.Enabled = ((bool)(resources.GetObject("lsvLegend.Enabled")));
			this.lsvLegend.Font = ((System.Drawing.Font)(resources.GetObject("lsvLegend.Font")));
			this.lsvLegend.GridLines = true;
			this.lsvLegend.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lsvLegend.ImeMode")));
			this.lsvLegend.LabelWrap = ((bool)(resources.GetObject("lsvLegend.LabelWrap")));
			this.lsvLegend.Location = ((System.Drawing.Point)(resources.GetObject("lsvLegend.Location")));
			this.lsvLegend.Name = "lsvLegend";
			this.lsvLegend.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lsvLegend.RightToLeft")));
			this.lsvLegend.Size = ((System.Drawing.Size)(resources.GetObject("lsvLegend.Size")));
			this.lsvLegend.SmallImageList = this.imageList1;
			this.lsvLegend.TabIndex = ((int)(resources.GetObject("lsvLegend.TabIndex")));
			this.lsvLegend.Text = resources.GetString("lsvLegend.Text");
			this.lsvLegend.View = System.Windows.Forms.View.Details;
			this.lsvLegend.Visible = ((bool)(resources.GetObject("lsvLegend.Visible")));
			// 
			// pnlLegend
			// 
			this.pnlLegend.AccessibleDescription = resources.GetString("pnlLegend.AccessibleDescription");
			this.pnlLegend.AccessibleName = resources.GetString("pnlLegend.AccessibleName");
			this.pnlLegend.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlLegend.Anchor")));
			this.pnlLegend.AutoScroll = ((bool)(resources.GetObject("pnlLegend.AutoScroll")));
			this.pnlLegend.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("pnlLegend.AutoScrollMargin")));
			this.pnlLegend.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("pnlLegend.AutoScrollMinSize")));
			this.pnlLegend.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlLegend.BackgroundImage")));
			this.pnlLegend.Controls.Add(this.lsvLegend);
			this.pnlLegend.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlLegend.Dock")));
			this.pnlLegend.Enabled = ((bool)(resources.GetObject("pnlLegend.Enabled")));
			this.pnlLegend.Font = ((System.Drawing.Font)(resources.GetObject("pnlLegend.Font")));
			this.pnlLegend.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlLegend.ImeMode")));
			this.pnlLegend.Location = ((System.Drawing.Point)(resources.GetObject("pnlLegend.Location")));
			this.pnlLegend.Name = "pnlLegend";
			this.pnlLegend.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlLegend.RightToLeft")));
			this.pnlLegend.Size = ((System.Drawing.Size)(resources.GetObject("pnlLegend.Size")));
			this.pnlLegend.TabIndex = ((int)(resources.GetObject("pnlLegend.TabIndex")));
			this.pnlLegend.Text = resources.GetString("pnlLegend.Text");
			this.pnlLegend.Visible = ((bool)(resources.GetObject("pnlLegend.Visible")));
			// 
			// splitReport
			// 
			this.splitReport.AccessibleDescription = resources.GetString("splitReport.AccessibleDescription");
			this.splitReport.AccessibleName = resources.GetString("splitReport.AccessibleName");
			this.splitReport.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("splitReport.Anchor")));
			this.splitReport.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("splitReport.BackgroundImage")));
			this.splitReport.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("splitReport.Dock")));
			this.splitReport.Enabled = ((bool)(resources.GetObject("splitReport.Enabled")));
			this.splitReport.Font = ((System.Drawing.Font)(resources.GetObject("splitReport.Font")));
			this.splitReport.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("splitReport.ImeMode")));
			this.splitReport.Location = ((System.Drawing.Point)(resources.GetObject("splitReport.Location")));
			this.splitReport.MinExtra = ((int)(resources.GetObject("splitReport.MinExtra")));
			this.splitReport.MinSize = ((int)(resources.GetObject("splitReport.MinSize")));
			this.splitReport.Name = "splitReport";
			this.splitReport.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("splitReport.RightToLeft")));
			this.splitReport.Size = ((System.Drawing.Size)(resources.GetObject("splitReport.Size")));
			this.splitReport.TabIndex = ((int)(resources.GetObject("splitReport.TabIndex")));
			this.splitReport.TabStop = false;
			this.splitReport.Visible = ((bool)(resources.GetObject("splitReport.Visible")));
			// 
			// pnlReport
			// 
			this.pnlReport.AccessibleDescription = resources.GetString("pnlReport.AccessibleDescription");
			this.pnlReport.AccessibleName = resources.GetString("pnlReport.AccessibleName");
			this.pnlReport.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlReport.Anchor")));
			this.pnlReport.AutoScroll = ((bool)(resources.GetObject("pnlReport.AutoScroll")));
			this.pnlReport.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("pnlReport.AutoScrollMargin")));
			this.pnlReport.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("pnlReport.AutoScrollMinSize")));
			this.pnlReport.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlReport.BackgroundImage")));
			this.pnlReport.Controls.Add(this.lsvReport);
			this.pnlReport.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlReport.Dock")));
			this.pnlReport.Enabled = ((bool)(resources.GetObject("pnlReport.Enabled")));
			this.pnlReport.Font = ((System.Drawing.Font)(resources.GetObject("pnlReport.Font")));
			this.pnlReport.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlReport.ImeMode")));
			this.pnlReport.Location = ((System.Drawing.Point)(resources.GetObject("pnlReport.Location")));
			this.pnlReport.Name = "pnlReport";
			this.pnlReport.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlReport.RightToLeft")));
			this.pnlReport.Size = ((System.Drawing.Size)(resources.GetObject("pnlReport.Size")));
			this.pnlReport.TabIndex = ((int)(resources.GetObject("pnlReport.TabIndex")));
			this.pnlReport.Text = resources.GetString("pnlReport.Text");
			this.pnlReport.Visible = ((bool)(resources.GetObject("pnlReport.Visible")));
			// 
			// DailyStatisticsReportForm
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.pnlReport);
			this.Controls.Add(this.splitReport);
			this.Controls.Add(this.pnlLegend);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "DailyStatisticsReportForm";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.pnlLegend.ResumeLayout(false);
			this.pnlReport.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void m_objPrintHelpers_PageSetupEvent(object sender, ref PrintHelpers.PageSetupEventArgs e)
		{
			// Rectangle is a struct, so the width and centering offset that AdjustColumnWidths
			// writes affect only this local copy and not e.Bounds.
			Rectangle rcReport = e.Bounds;
			AdjustColumnWidths(e.Graphics, ref rcReport);

			// Adds to NumPages instead of setting it, so any pages PrintHelpers already counted
			// are kept.
			e.NumPages += GetNumberOfPages(rcReport);
		}

		private void m_objPrintHelpers_PrintReport(object sender,PrintHelpers.PrintReportEventArgs e)
		{
			Rectangle rcReport = e.Bounds;
			// Draws at e.Bounds using the column widths left by the last AdjustColumnWidths pass.
			// Each call prints the next page's worth of rows.
			DrawReportTable(e.Graphics, rcReport, e.MeasureOnly);
		}

		/// <summary>
		/// Rounds up, so a partial last page counts as a page. Example: 100 rows at 48 per page
		/// gives 100/48 = 2 with remainder 4, so 3 pages.
		/// </summary>
		int GetNumberOfPages(Rectangle rcReport)
		{
		  int iNumRows = GetChannelItemsPerPage(rcReport);
		  int iNumPages = (int)(lsvReport.Items.Count/iNumRows);
		  if(decimal.Remainder(lsvReport.Items.Count, iNumRows) != 0)
		  {
			iNumPages ++;
		  }

		  return iNumPages;
		}

		/// <summary>
		/// Whole rows that fit in the page height, minus the two header rows. Example: height 1000
		/// with row height 20 gives 50 - 2 = 48 data rows.
		/// </summary>
		int GetChannelItemsPerPage(Rectangle rcReport)
		{
		  return rcReport.Height/m_objPrintHelpers.GetTableRowHeight() - HEADER_ROWS;
		}

		/// <summary>
		/// Repeats until the columns fit: each pass measures every title and every cell (both
		/// padded with "99") at the current report font. While the total is wider than the page,
		/// the font is shrunk and the pass runs again. When the table is narrower, it is centred by
		/// narrowing rcReport and shifting it right.
		/// </summary>
		void AdjustColumnWidths(Graphics objGraphics, ref Rectangle rcReport)
		{
		  bool	bFits = true;
		  while(bFits == true)
		  {
			//  Get the preferred column widths
			foreach(PrintColumnInfo objInfo in m_arPrintColumns)
			{
			  objInfo.Width = (int)objGraphics.MeasureString(objInfo.Title + "99", m_objPrintHelpers.ReportFont).Width;
			}

			foreach (ListViewItem item in lsvReport.Items)
			{
			  for(int i = 0;i < m_arPrintColumns.Length;i++)
			  {
				// Passes the array position i as the column index; this matches because each
				// PrintColumnInfo's Index equals its position.
				string strValue = ((DailyStatistics)item.Tag).GetColumnValue(i);
				strValue += "99";
				m_arPrintColumns[i].Width = Math.Max(m_arPrintColumns[i].Width, (int)objGraphics.MeasureString(strValue, m_objPrintHelpers.ReportFont).Width);
			  }
			}

			//  Check whether the preferred column widths fit in the report
			//  lines of the same channel
			int	iTotalColumnWidths = 0;
			foreach(PrintColumnInfo objInfo in m_arPrintColumns)
			{
			  iTotalColumnWidths += objInfo.Width;
			}

			// True here means the table does not fit yet and the loop must run again. An exact fit
			// leaves rcReport unchanged and ends the loop.
			bFits = (iTotalColumnWidths > rcReport.Width);
			if(bFits == true)
			{
			  m_objPrintHelpers.ShrinkReportFont();
			}
			else if(iTotalColumnWidths < rcReport.Width)
			{
			  //  Center Report table on page
			  int	iLeftOffset = (rcReport.Width - iTotalColumnWidths)/2;

			  rcReport.Width = iTotalColumnWidths;
			  rcReport.X += iLeftOffset;
			}
		  }
		}

		/// <summary>
		/// Draws the two-row header and the vertical column lines, then the outer border. rcReport
		/// is passed by reference so the caller sees its width reset to the sum of the column
		/// widths.
		/// </summary>
		void DrawColumnsAndTable(Graphics objGraphics, ref Rectangle rcReport)
		{
		  //  string alignment
		  StringFormat aStringFormat = new StringFormat();
		  aStringFormat.Alignment = StringAlignment.Center;
		  aStringFormat.LineAlignment = StringAlignment.Center;

		  int iRowHeight = m_objPrintHelpers.GetTableRowHeight();
		  int iLeft = rcReport.Left;

		  //	Calculate actual width
		  int iWidthActual = 0;
		  foreach(PrintColumnInfo objInfo in m_arPrintColumns)
		  {
		    iWidthActual += objInfo.Width;
		  }
		  rcReport.Width = iWidthActual;

		  foreach(PrintColumnInfo objInfo in m_arPrintColumns)
		  {
			int iTop = rcReport.Top;

			// For the second column of each pair, the vertical divider starts one row lower, so
			// the group heading above the pair is not cut through.
			if(objInfo.Index == 5 || objInfo.Index == 7 || objInfo.Index == 9)
			{
			  iTop += iRowHeight;
			}

			int iTopOffset = rcReport.Top;

			// Titles from ColumnID.AvgFlow onward are shifted to the second header row. Columns 0
			// to 2 keep their titles on the first row.
			if(objInfo.Index > 3)
			{
			  iTopOffset += iRowHeight;
			}

			Rectangle rcHeader = new Rectangle(iLeft, iTopOffset, objInfo.Width, iRowHeight);

			switch(objInfo.Index)
			{
			  case (int)ColumnID.AvgFlow:
				// The average title fills both header rows because it has no group heading.
				rcHeader = new Rectangle(iLeft, iTopOffset, objInfo.Width, iRowHeight*2);
				objGraphics.DrawString(resourceManager.GetString( "srAverage" ), m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcHeader, aStringFormat);
				break;
			  case (int)ColumnID.MinValue:
				objGraphics.DrawString(objInfo.Title, m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcHeader, aStringFormat);
				// This one line runs from the minimum column to the right edge, under all three
				// group headings.
				objGraphics.DrawLine(m_objPrintHelpers.PrintLine, iLeft, iTop + iRowHeight, rcReport.Right, iTop + iRowHeight);
				// The group heading spans this column plus its pair partner and sits one row above
				// the column title.
				rcHeader = new Rectangle(iLeft, iTopOffset - iRowHeight, objInfo.Width + m_arPrintColumns[5].Width, iRowHeight);
				objGraphics.DrawString(resourceManager.GetString( "srMinimum" ), m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcHeader, aStringFormat);
				break;
			  case (int)ColumnID.MaxValue:
				objGraphics.DrawString(objInfo.Title, m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcHeader, aStringFormat);
				rcHeader = new Rectangle(iLeft, iTopOffset - iRowHeight, objInfo.Width + m_arPrintColumns[7].Width, iRowHeight);
				objGraphics.DrawString(resourceManager.GetString( "srMaximum" ), m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcHeader, aStringFormat);
				break;
			  case (int)ColumnID.MeterReading:
				  objGraphics.DrawString(objInfo.Title, m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcHeader, aStringFormat);
				  rcHeader = new Rectangle(iLeft, iTopOffset - iRowHeight, objInfo.Width + m_arPrintColumns[9].Width, iRowHeight);
				  objGraphics.DrawString(string.Format("{0} ({1})", resourceManager.GetString("srVolume"), new DataUnitsType(VOLUME_UNITS).ShortDescription), m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcHeader, aStringFormat);
				  break;
			  default:
				objGraphics.DrawString(objInfo.Title, m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcHeader, aStringFormat);
				break;
			}

			// Each vertical line starts at iTop, which is one row lower for the pair partners.
			objGraphics.DrawLine(m_objPrintHelpers.PrintLine, iLeft, iTop, iLeft, rcReport.Bottom);
			iLeft += objInfo.Width;
		  }

		  objGraphics.DrawRectangle(m_objPrintHelpers.PrintLine, rcReport);
		}

		/// <summary>
		/// Draws one page: it takes up to a page's worth of rows starting at StartItemIndex, draws
		/// the header and grid sized to exactly those rows, and then writes the cell text unless
		/// bMeasureOnly is set.
		/// </summary>
		void DrawReportTable(Graphics objGraphics, Rectangle rcReport, bool bMeasureOnly)
		{
		  int iRowHeight = m_objPrintHelpers.GetTableRowHeight();
		  int iNumRows = GetChannelItemsPerPage(rcReport);
		  // The last page gets only the rows that remain. Example: 100 items, 96 already printed
		  // and 48 per page gives 4 rows.
		  int iCurrentNumRows = Math.Min(iNumRows, lsvReport.Items.Count - m_objPrintHelpers.StartItemIndex);

		  // Shrinks the table to fit the rows actually printed, so the border and vertical lines
		  // stop below the last row.
		  rcReport.Height = iRowHeight*(iCurrentNumRows+HEADER_ROWS);

		  DrawColumnsAndTable(objGraphics, ref rcReport);

		  //  string alignment
		  StringFormat aStringFormat = new StringFormat();
		  aStringFormat.LineAlignment = StringAlignment.Center;

		  for(int j = 0;j < iCurrentNumRows;j++)
		  {
			int iLeft = rcReport.Left;

			foreach(PrintColumnInfo objInfo in m_arPrintColumns)
			{
			  Rectangle rcCell = new Rectangle(iLeft, rcReport.Top + iRowHeight*(j+HEADER_ROWS), objInfo.Width, iRowHeight);
			  iLeft += objInfo.Width;

			  aStringFormat.Alignment = objInfo.Alignment;
			  if(aStringFormat.Alignment == StringAlignment.Near)
			  {
				// Left-aligned cells get a 5-unit inset so their text does not touch the vertical
				// line.
				rcCell.X += 5;
				rcCell.Width -= 5;
			  }

			  if(bMeasureOnly == false)
			  {
				int	iStartItemIndex = m_objPrintHelpers.StartItemIndex + j;
				objGraphics.DrawString(((DailyStatistics)lsvReport.Items[iStartItemIndex].Tag).GetColumnValue(objInfo.Index), m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcCell, aStringFormat);
			  }
			}

			// This is the line above row j, because row j starts at Top + rowHeight*(j+2). The
			// line for j = 0 separates the body from the header.
			int iBottom = rcReport.Top + iRowHeight*(j+HEADER_ROWS);
			objGraphics.DrawLine(m_objPrintHelpers.PrintLine, rcReport.Left, iBottom, rcReport.Right, iBottom);
		  }

		  // Advanced whether or not text was drawn, so the next call continues after these rows in
		  // either mode.
		  m_objPrintHelpers.StartItemIndex += iCurrentNumRows;
		}

		/// <summary>
		/// Sizes each list column to fit its header and the row labels shown, then adds the width
		/// of "9 " as padding and 20 more to the first column when a small image list is set. It
		/// returns the sum of the new widths.
		/// </summary>
		int AdjustListViewColumnWidths(ListView objListView, bool bOnlyCheckVisibleColumns)
		{
			int iTotalWidth = 0;

			for (int ix = 0; ix < objListView.Columns.Count; ++ix) 
			{
				// Get the width of the header.
				int wid;
				SizeF size = objListView.CreateGraphics().MeasureString(objListView.Columns[ix].Text, objListView.Font);
				wid = (int)size.Width;

				// Starts at the top visible item. With no TopItem it starts at Count, so no rows
				// are measured and only the header decides the width.
				int iFirstItem = (objListView.TopItem != null) ? objListView.TopItem.Index : objListView.Items.Count;
				for (int jx = iFirstItem; jx < objListView.Items.Count; ++jx)
				{
					// Only rows whose label lies inside the control's bounds are measured. When
					// bOnlyCheckVisibleColumns is true, the first row outside stops the scan for
					// that column.
					if (objListView.Bounds.Contains(objListView.Items[jx].GetBounds(ItemBoundsPortion.Label)))
					{
						ListViewItem.ListViewSubItem subItem = objListView.Items[jx].SubItems[ix];
						if (subItem != null)
						{
							wid = Math.Max(wid, (int)objListView.CreateGraphics().MeasureString(subItem.Text, objListView.Font).Width + 3);
						}
					}
					else if (bOnlyCheckVisibleColumns)
					{
						break;
					}
				}

				if ((ix == 0) && (objListView.SmallImageList != null))
				{
					wid += 20;
				}

				objListView.Columns[ix].Width = wid + (int)objListView.CreateGraphics().MeasureString("9 ", objListView.Font).Width;
				iTotalWidth += objListView.Columns[ix].Width;
			}

			return iTotalWidth;
		}

		/// <summary>
		/// Column order must follow ColumnID, because CreateDayList adds subitems in the same order
		/// and CopyReportData pairs these header texts with values taken by ColumnID. The legend
		/// columns are only added here; PopulateReportList clears them first.
		/// </summary>
		void SetUpReportColumns()
		{
			this.lsvReport.Columns.Clear();
			DalleRex.CommonData.DataUnitsType dutVolumeUnits = new DalleRex.CommonData.DataUnitsType(VOLUME_UNITS);

			this.lsvReport.Columns.Add(resourceManager.GetString( "srSitename" ), 100, HorizontalAlignment.Left);
			this.lsvReport.Columns.Add(resourceManager.GetString( "srDate" ), 100, HorizontalAlignment.Center);
			this.lsvReport.Columns.Add(resourceManager.GetString( "srChannel" ), 100, HorizontalAlignment.Left);
			this.lsvReport.Columns.Add(resourceManager.GetString( "srAverage" ), 100, HorizontalAlignment.Center);
			this.lsvReport.Columns.Add(resourceManager.GetString( "srMinValue" ), 100, HorizontalAlignment.Right);
			this.lsvReport.Columns.Add(resourceManager.GetString( "srMinTime" ), 100, HorizontalAlignment.Center);
			this.lsvReport.Columns.Add(resourceManager.GetString( "srMaxValue" ), 100, HorizontalAlignment.Right);
			this.lsvReport.Columns.Add(resourceManager.GetString( "srMaxTime" ), 100, HorizontalAlignment.Center);
			this.lsvReport.Columns.Add(resourceManager.GetString( "srVolMeterReading" ), 100, HorizontalAlignment.Right);
			this.lsvReport.Columns.Add(string.Format("{0} ({1})", resourceManager.GetString( "srVolume" ), dutVolumeUnits.ShortDescription), 100, HorizontalAlignment.Right);

			this.lsvLegend.Columns.Add(resourceManager.GetString( "srSitename" ), 100, HorizontalAlignment.Left);
			this.lsvLegend.Columns.Add(resourceManager.GetString( "srChannel" ), 100, HorizontalAlignment.Left);
			this.lsvLegend.Columns.Add(resourceManager.GetString( "srUnits" ), 100, HorizontalAlignment.Left);
		}

		#region Report Population Methods

		/// <summary>
		/// Returns the first reader whose logging function has the given readings type, or null if
		/// there is none. If a channel has two functions of one type, the later one is never used.
		/// </summary>
		ReadingInfo GetReadingInfo(ArrayList a_arReadingInfo, ReadingsTypeEnum a_enReadingsTypeEnum)
		{
			foreach (ReadingInfo objReadingInfo in a_arReadingInfo)
			{
				if (objReadingInfo.CurrentLoggingFunction.ReadingsType.ReadingsTypeEnum == a_enReadingsTypeEnum)
					return objReadingInfo;
			}

			return null;
		}

		/// <summary>
		/// The first Totalized, Minimum or Maximum reader decides the units and ends the scan.
		/// Otherwise the last TotalizedVolumeCalculated or MeterReading reader seen decides them,
		/// and the result is null if there is none: such a channel has no daily statistics and is
		/// left out of the report.
		/// </summary>
		DataUnitsType GetDataUnits(ArrayList a_arReadingInfo)
		{
			DalleRex.CommonData.DataUnitsType duResult = null;
			DalleRex.CommonData.DataUnitsType duTotalized = null;
			foreach (ReadingInfo objReadingInfo in a_arReadingInfo)
			{
				switch (objReadingInfo.CurrentLoggingFunction.ReadingsType.ReadingsTypeEnum)
				{
					case ReadingsTypeEnum.Totalized:
					case ReadingsTypeEnum.Minimum:
					case ReadingsTypeEnum.Maximum:
						duResult = objReadingInfo.DataUnits;
						break;
					case ReadingsTypeEnum.TotalizedVolumeCalculated:
					case ReadingsTypeEnum.MeterReading:
						duTotalized = objReadingInfo.DataUnits;
						break;
				}

				if (duResult != null)
					break;
			}

			if (duResult == null)
				return duTotalized;
			else
				return duResult;
		}

		/// <summary>
		/// Moves the reader to its next reading only when its current reading falls on the day
		/// being built. Otherwise the reading is kept for a later day. The report end date is
		/// passed to GetNextReading.
		/// </summary>
		void GetValues(ReadingInfo objReadingInfo, DateTime dtCurrent, DateTime dtEndDate)
		{
		  if(objReadingInfo.ReadingDate >= dtCurrent && objReadingInfo.ReadingDate < dtCurrent.AddDays(1.0))
		  {
			//  if we are writing out day24 statistics, then we need to check the reading start dates
			objReadingInfo.GetNextReading(dtEndDate);
		  }
		}

		/// <summary>
		/// Fills min, max, meter reading and volume from the readers whose current reading is on
		/// this day. It returns true if any of the four readers exists, even when its reading is
		/// invalid or falls on another day.
		/// </summary>
		bool CheckRecordedValues(DailyStatisticsReport.ReportInfo objReportInfo, DailyStatistics a_dsCurrent, DateTime dtCurrent, ArrayList arReadingInfo, double a_dLastMeterReading)
		{
			bool	blnRet = false; // returns true if one or more readings were found

			ReadingInfo objReadingInfo = GetReadingInfo(arReadingInfo, ReadingsTypeEnum.Minimum);
			if(objReadingInfo != null)
			{
				DataUnitsEnum enDefaultUnits = DataUnitsType.GetDefaultUnits(objReadingInfo.CurrentLoggingFunction);

				if(objReadingInfo.ValidReading)
				{
					// The minimum is converted from the reading's own units to the logging
					// function's default units.
					a_dsCurrent.SetMin(DataUnitsType.ConvertUnits(objReadingInfo.Reading, objReadingInfo.DataUnits.DataUnitsEnum, enDefaultUnits), objReadingInfo.ReadingDate);
				}
				
				GetValues(objReadingInfo, dtCurrent, objReportInfo.EndDate);
				blnRet = true;
			}

			objReadingInfo = GetReadingInfo(arReadingInfo, ReadingsTypeEnum.Maximum);
			if(objReadingInfo != null)
			{
				DataUnitsEnum enDefaultUnits = DataUnitsType.GetDefaultUnits(objReadingInfo.CurrentLoggingFunction);

				if(objReadingInfo.ValidReading)
				{
					a_dsCurrent.SetMax(DataUnitsType.ConvertUnits(objReadingInfo.Reading, objReadingInfo.DataUnits.DataUnitsEnum, enDefaultUnits), objReadingInfo.ReadingDate);
				}
				
				GetValues(objReadingInfo, dtCurrent, objReportInfo.EndDate);
				blnRet = true;
			}

			objReadingInfo = GetReadingInfo(arReadingInfo, ReadingsTypeEnum.MeterReading);
			if(objReadingInfo != null)
			{
				if(objReadingInfo.ValidReading)
				{
					// The meter reading is converted from the logging function's units, not the
					// reading's, into cubic metres.
					a_dsCurrent.MeterReading = CommonData.DataUnitsType.ConvertUnits(objReadingInfo.Reading, objReadingInfo.CurrentLoggingFunction.DataUnits, VOLUME_UNITS);
				}

				// The volume is the rise since the previous day with a meter reading. Example:
				// last 1200 and today 1250 give 50. No volume is set while either side is a
				// no-value reading.
				if((LoggingFunction.IsNoValueReading(a_dLastMeterReading) == false) && (LoggingFunction.IsNoValueReading(a_dsCurrent.MeterReading) == false))  // 08/24/2002. Added meter reading to the formula.
				{
					a_dsCurrent.Volume = a_dsCurrent.MeterReading - a_dLastMeterReading;
				}

				GetValues(objReadingInfo, dtCurrent, objReportInfo.EndDate);
				blnRet = true;
			}

			// Runs after the meter reading step, so a calculated totalized volume replaces the
			// volume derived from meter readings.
			objReadingInfo = GetReadingInfo(arReadingInfo, ReadingsTypeEnum.TotalizedVolumeCalculated); 
			if(objReadingInfo != null)
			{
				if(objReadingInfo.ValidReading)
				{
					// The volume is set only if the function's units are among those convertible
					// to cubic metres for its function type. Otherwise Volume keeps its earlier
					// value.
					DataUnitsType[] arUnits = DataUnitsType.GetConvertableUnits(objReadingInfo.CurrentLoggingFunction.Type.LoggingFunctionEnum, VOLUME_UNITS);
					foreach(DataUnitsType dutValue in arUnits)
					{
						if(dutValue.DataUnitsEnum == objReadingInfo.CurrentLoggingFunction.DataUnits.DataUnitsEnum)
						{
							a_dsCurrent.Volume = DataUnitsType.ConvertUnits(objReadingInfo.Reading, objReadingInfo.CurrentLoggingFunction.DataUnits.DataUnitsEnum, VOLUME_UNITS);
							break;
						}
					}
				}

				GetValues(objReadingInfo, dtCurrent, objReportInfo.EndDate);
				blnRet = true;
			}

			return blnRet;
		}

		/// <summary>
		/// Fills fields that are still NO_VALUE from whole logging function statistics, then
		/// derives the meter reading or the volume from the other using the previous meter reading.
		/// </summary>
		void CheckMissingValues(DailyStatistics a_dsCurrent, DateTime dtCurrent, ArrayList arReadingInfo, double dLastMeterReading, bool a_blnRecordedFound)
		{
			ReadingInfo objReadingInfo = GetReadingInfo(arReadingInfo, ReadingsTypeEnum.Totalized);
			if(objReadingInfo != null)
			{
			  LoggingFunction objLoggingFunction = objReadingInfo.CurrentLoggingFunction;
			  DailyStatistics a_dsTemp = new DailyStatistics(dtCurrent, VOLUME_UNITS);
			  // a_dsTemp holds statistics for the whole logging function, not only this day.
			  a_dsTemp.GetLoggingFunctionStatistics(objLoggingFunction, m_objConfigFile);

			  if (objLoggingFunction.Type == LoggingFunctionEnum.Cumulative && a_dsCurrent.Average == LoggingFunction.NO_VALUE)
			  { // Also added for cumulative functions
			    a_dsCurrent.Average = a_dsTemp.Average;
			  }

			  // Added June 14, 2002 to handle the case when there were no recorded min/max or totalized values
			  // but we have the minimum or maximum value in the function and it falls within the reporting window
			  if(a_dsTemp.MinDate >= dtCurrent && a_dsTemp.MinDate < dtCurrent.AddDays(1.0))
			  {
				if (objLoggingFunction.Type == LoggingFunctionEnum.Cumulative && a_dsCurrent.Volume == LoggingFunction.NO_VALUE)
				{
					a_dsCurrent.Volume = a_dsTemp.Volume;
				}			

				if(a_dsCurrent.Min == LoggingFunction.NO_VALUE)
				{
					a_dsCurrent.SetMin(a_dsTemp.Min, a_dsTemp.MinDate);
				}
				if(a_dsCurrent.Max == LoggingFunction.NO_VALUE)
				{
					a_dsCurrent.SetMax(a_dsTemp.Max, a_dsTemp.MaxDate);
				}
			  }		  
		  
			  // When none of the recorded readers exist, this is the only step that moves the
			  // totalized reader, passing one day after its current reading date.
			  if(a_blnRecordedFound == false)
			  { // better move to the next totalized reading
				objReadingInfo.GetNextReading(objReadingInfo.ReadingDate.AddDays(1.0));
			  }
			}
			else
			{
			  // We can use the date from totalized values
			  objReadingInfo = GetReadingInfo(arReadingInfo, ReadingsTypeEnum.TotalizedVolumeCalculated);
			  // When neither a Totalized nor a TotalizedVolumeCalculated reader exists, nothing
			  // here changes the day.
			  if(objReadingInfo != null)
			  {
				LoggingFunction objLoggingFunction = objReadingInfo.CurrentLoggingFunction;
				if(objLoggingFunction != null)
				{
					// Let's assume that there is no min and max
					DailyStatistics a_dsTemp = new DailyStatistics(dtCurrent, VOLUME_UNITS);
					a_dsTemp.GetLoggingFunctionStatistics(objLoggingFunction, m_objConfigFile);

					if (objLoggingFunction.Type == LoggingFunctionEnum.Cumulative && a_dsCurrent.Average == LoggingFunction.NO_VALUE)
					{ // Also added for cumulative functions
						a_dsCurrent.Average = a_dsTemp.Average;
					}
				} 
			  }
			  if(a_blnRecordedFound == false && objReadingInfo != null)
			  { // better move to the next totalized reading
				objReadingInfo.GetNextReading(objReadingInfo.ReadingDate.AddDays(1.0));
			  }
			}

			// Where there are Totalized Volumes 
			// but there are no min & max values (and no meter readings), we should include the Totalized Volume  
			// in the Meter Reading table.
			//
			// What happens here is that we hijack the variables vaguely related to the min and max logging functions
			// if one is available. We use those to display the data in the report.
			//

			bool bContainsMinMax = false;

			// The derivation below runs only if at least one of the channel's logging functions is
			// Cumulative.
			foreach (ReadingInfo dummy in arReadingInfo)
			{
				if (dummy.CurrentLoggingFunction.Type.LoggingFunctionEnum == LoggingFunctionEnum.Cumulative)
				{
					bContainsMinMax = true;
					break;
				}
			}

			if (bContainsMinMax)
			{
				// Example: previous meter reading 1200 and volume 30 give a meter reading of 1230.
				// When that happens, Volume is already set, so the next step is skipped.
				if (a_dsCurrent.MeterReading == LoggingFunction.NO_VALUE && a_dsCurrent.Volume != LoggingFunction.NO_VALUE && LoggingFunction.IsNoValueReading(dLastMeterReading) == false)
				{ 
					a_dsCurrent.MeterReading = dLastMeterReading + a_dsCurrent.Volume;
				}

				if (a_dsCurrent.Volume == LoggingFunction.NO_VALUE && a_dsCurrent.MeterReading != LoggingFunction.NO_VALUE && LoggingFunction.IsNoValueReading(dLastMeterReading) == false) // 08/24/2002. Added meter reading to the formula.
				{
					a_dsCurrent.Volume = a_dsCurrent.MeterReading - dLastMeterReading;
				}
			}
		}

		/// <summary>
		/// Adds the subitems in ColumnID order and keeps the DailyStatistics in Tag, because
		/// printing and copying read the values from Tag and not from the subitems.
		/// </summary>
		ListViewItem CreateDayList(DailyStatistics a_dsCurrent)
        {
			ListViewItem item = new ListViewItem(a_dsCurrent.SiteName);
			item.ImageIndex = 0;
			item.StateImageIndex = 0;
			item.SubItems.Add(a_dsCurrent.Date);
			item.SubItems.Add(a_dsCurrent.Channel);
			item.SubItems.Add(a_dsCurrent.AverageValue);
			item.SubItems.Add(a_dsCurrent.MinValue);
			item.SubItems.Add(a_dsCurrent.MinDateValue);
			item.SubItems.Add(a_dsCurrent.MaxValue);
			item.SubItems.Add(a_dsCurrent.MaxDateValue);
			item.SubItems.Add(a_dsCurrent.MeterValue);
			item.SubItems.Add(a_dsCurrent.VolumeValue);

			item.Tag = a_dsCurrent;
			return item;
        }
		
		ListViewItem AddLegendItem(DataUnitsType a_dutUnits, string a_strSiteName, string a_strChannel)
		{
			ListViewItem item = new ListViewItem(a_strSiteName);
			item.ImageIndex = 1;
			item.StateImageIndex = 0;
			item.SubItems.Add(a_strChannel);
			item.SubItems.Add(a_dutUnits.ShortDescription);

			return item;
		}

		/// <summary>
		/// Rebuilds both lists from scratch. Rows are collected for all channels and added in one
		/// AddRange. With no channels, only the columns are set up and sized.
		/// </summary>
		void PopulateReportList(DailyStatisticsReport.ReportInfo objReportInfo)
		{		  
			lsvReport.Columns.Clear();
			lsvReport.Items.Clear();
			lsvLegend.Items.Clear();
			lsvLegend.Columns.Clear();

			SetUpReportColumns();

			ArrayList arReportList = new ArrayList();
			ArrayList arLegendList = new ArrayList();

			if (objReportInfo.Channels.Count > 0)
			{
				foreach (DailyStatisticsReport.ChannelInfo objChannelInfo in objReportInfo.Channels)
				{
					ArrayList arReadingInfo = new ArrayList();
					foreach (LoggingFunction objLoggingFunction in objChannelInfo.LoggingFunctions)
					{
						if (objLoggingFunction != null)
						{
							//  find the earliest reading
							ReadingInfo objReadingInfo = new ReadingInfo(objLoggingFunction);
							// Each reader starts at its first reading from the report start date.
							// The readers then advance only through CheckRecordedValues and
							// CheckMissingValues.
							objReadingInfo.GetFirstReading(objReportInfo.StartDate);
							arReadingInfo.Add(objReadingInfo);
						}
					}

					DataUnitsType duData = GetDataUnits(arReadingInfo);
					// Channels with no usable readers get neither a legend entry nor report rows.
					if (duData == null)
						continue;
		
					arLegendList.Add(AddLegendItem(duData, objChannelInfo.SiteName, objChannelInfo.ChannelDesc));

					// Starts at midnight, so each day covers [midnight, next midnight). The loop
					// includes every day whose midnight is not after EndDate.
					DateTime dtCurrent = new DateTime(objReportInfo.StartDate.Year, objReportInfo.StartDate.Month, objReportInfo.StartDate.Day, 0, 0, 0, 0);
					// Reset for each channel; no volume is given until a previous meter reading is known.
					double dLastMeterReading = LoggingFunction.NO_VALUE;
					for (; dtCurrent <= objReportInfo.EndDate; dtCurrent = dtCurrent.AddDays(1.0))
					{
						bool	blnDayFound = false;
						foreach(ReadingInfo objReadingInfo in arReadingInfo)
						{
							// A day gets a row only if at least one reader's current reading falls
							// inside it. Days without readings are skipped entirely.
							if(objReadingInfo.ReadingDate >= dtCurrent && objReadingInfo.ReadingDate < dtCurrent.AddDays(1.0))
							{
								blnDayFound = true;
								break;
							}
						}

						if(blnDayFound == true)
						{
							//  get the readings for this day
							DailyStatistics dsCurrent = new DailyStatistics(objChannelInfo.SiteName, objChannelInfo.ChannelDesc, dtCurrent, VOLUME_UNITS);
							bool	blnRecordedFound = CheckRecordedValues(objReportInfo, dsCurrent, dtCurrent, arReadingInfo, dLastMeterReading);
							CheckMissingValues(dsCurrent, dtCurrent, arReadingInfo, dLastMeterReading, blnRecordedFound);
							// The last meter reading moves forward only on days that produced one,
							// so a gap day does not reset it.
							if(dsCurrent.MeterReading != LoggingFunction.NO_VALUE)
							{
								dLastMeterReading = dsCurrent.MeterReading;
							}

							arReportList.Add(CreateDayList(dsCurrent));
						}
					}
				}

				lsvReport.Items.AddRange((ListViewItem[])arReportList.ToArray(typeof(System.Windows.Forms.ListViewItem)));
				lsvLegend.Items.AddRange((ListViewItem[])arLegendList.ToArray(typeof(System.Windows.Forms.ListViewItem)));
			}
			AdjustListViewColumnWidths(lsvReport, true);
		}

		#endregion

		/// <summary>
		/// Builds tab-separated text: one line of list view headers, then one line per row with
		/// values taken by ColumnID. Lines end with "\n". The result replaces the clipboard
		/// contents.
		/// </summary>
		void CopyReportData()
		{
			string strCopyData = "";
		  
			bool bFirst = true;
			int[] aIDValues = (int[])System.Enum.GetValues(typeof(ColumnID));
			foreach (ColumnHeader header in lsvReport.Columns)
			{
				if (!bFirst)
					strCopyData += "\t";
				strCopyData += header.Text;
				bFirst = false;
			}
			strCopyData += "\n";
			foreach (ListViewItem item in lsvReport.Items)
			{
				foreach (int iColumnID in aIDValues)
				{
					string strColumnValue = ((DailyStatistics)item.Tag).GetColumnValue(iColumnID); 
					// A tab goes before every value except SiteName, which has value 0, so each
					// line starts without a separator.
					if (iColumnID > (int)ColumnID.SiteName)
						strCopyData += "\t";
					if (iColumnID == (int)ColumnID.Date)
					{
						// The date text is parsed back and rewritten as a short date plus a long
						// time in the current culture.
						DateTime dtValue = DateTime.Parse(((DailyStatistics)item.Tag).GetColumnValue((int)iColumnID));
						strColumnValue = string.Format("{0} {1}", dtValue.ToShortDateString(), dtValue.ToLongTimeString());
					}
					strCopyData += strColumnValue;				
				}
				strCopyData += "\n";
			}

			System.Windows.Forms.Clipboard.SetDataObject( strCopyData );
		}

		/// <summary>
		/// Clicking the column already sorted reverses its direction, and any other column starts
		/// ascending. The last comparer argument is true only for the date column.
		/// </summary>
		private void lsvReport_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			bool bAscending = true;
			if (lsvReport.ListViewItemSorter != null)
			{
				if (((ListViewItemComparer)lsvReport.ListViewItemSorter).Column == e.Column)
					bAscending = !((ListViewItemComparer)lsvReport.ListViewItemSorter).Ascending;
			}

			// Sort the selected column. 
			lsvReport.ListViewItemSorter = new ListViewItemComparer(e.Column, bAscending, lsvReport.Columns[e.Column].Index == 1);
		}

		private void ToolStripButtonClick(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
			if (e.ClickedItem == this.m_btnCopy)
				CopyReportData();
		}
	}
}
