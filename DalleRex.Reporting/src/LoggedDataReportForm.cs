/*
 * Builds a table of logged readings and shows it in a grid above a legend list, with one time
 * column and one text column per logging function, filled on a fixed time grid between the
 * report's minimum and maximum dates. The legend gives the minimum, maximum and average of each
 * function's readings over the same period. The table is also what the Copy toolbar button turns
 * into tab-separated text and what printing lays out as blocks of twelve rows on each page. Print
 * and PrintPreview first reset the printable column count; then the page-setup handler clears the
 * cached column widths, marks the first page and works out the page count, and the print-report
 * handler draws each page. The first page reserves its bottom strip for the numbered column
 * legend.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DalleRex.CommonLib;
using DalleRex.CommonData;
using System.Text;
using Valmebex.Utilities;
using System.Drawing.Printing;
using DalleRex.PlugIn;

namespace DalleRex.Reporting
{
	/// <summary>
	/// Summary description for LoggedDataReportForm.
	/// </summary>
	public class LoggedDataReportForm : System.Windows.Forms.Form, IPlugInForm, IPlugInFormPrinting
	{
		/// <summary>
		/// Localized strings with "sr" keys are read from the executing assembly's language
		/// resources.
		/// </summary>
		private static ResourceManagerEx resourceManager = 
			new ResourceManagerEx("DalleRex.Reporting.Language", 
				System.Reflection.Assembly.GetExecutingAssembly());

		/// <summary>
		/// Each printed block shows this many consecutive table rows, and it is also the step by
		/// which the start row moves from one block to the next.
		/// </summary>
		private const int NUM_READINGS_PER_BLOCK = 12;

		/// <summary>
		/// Horizontal space between printed blocks; AdjustColumnWidths also adds it as padding
		/// beside a small icon.
		/// </summary>
		private const int BLOCK_GAP_X = 20;
		private const int BLOCK_GAP_Y = 10;

		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		/// <summary>
		/// Holds one item per logging function, with its name, a description with units, and the
		/// minimum, maximum and average formatted to three decimals.
		/// </summary>
		private System.Windows.Forms.ListView lsvReportLegend;
	
		private System.Windows.Forms.DataGridView dgReport;
	
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Column 0 holds DateTime slot times and columns 1 to n hold one string column per logging
		/// function. The table is built once in PopulateReportList and read by the grid, the
		/// clipboard copy and printing.
		/// </summary>
		private System.Data.DataTable m_DataTable;
		private IPlugBI m_objSourcePlugIn;
		private DalleRex.CommonLib.PrintHelpers m_objPrintHelpers = new PrintHelpers("");
		/// <summary>
		/// Printer page settings, reloaded and saved under the "LoggedDataReport" key through the
		/// PrinterSettings property.
		/// </summary>
		private System.Drawing.Printing.PageSettings m_objPageSettings;
		/// <summary>
		/// Printed column count, including the time column, so the legend prints one line fewer
		/// than this value. It is -1 until Print or PrintPreview sets it to the table's column
		/// count, and GetBlockWidth lowers it while the columns are too wide for the page.
		/// </summary>
		private int m_iNumColumnsOnPrintout = -1;

		private DalleRex.PlugIn.PWToolBar m_objToolBar;
		private System.Windows.Forms.ToolStripButton m_btnCopy;

		Valmebex.Utilities.ConfigFile m_objConfigFile = new Valmebex.Utilities.ConfigFile();

		/// <summary>
		/// Width of each printed column; setting it to null makes GetBlockWidth allocate it again
		/// for the current column count.
		/// </summary>
		private int [] m_arColumnWidths;
		/// <summary>
		/// Legend text for each logging function; entry i-1 describes table column i and is printed
		/// as "i - text".
		/// </summary>
		private string [] m_arColumns;
		private bool m_bFirstPage = true;

		/// <summary>
		/// Any exception raised during setup is shown in a modeless message box and not rethrown,
		/// so the form can open with an incomplete table or printing setup.
		/// </summary>
		public LoggedDataReportForm(string siteName, IPlugBI objSourcePlugIn, LoggedDataReport.ReportInfo objReportInfo)
		{
			try
			{
				m_objSourcePlugIn = objSourcePlugIn;

				// Must come before PopulateReportList, because this call creates the grid and the
				// legend list that it fills.
				InitializeComponent();

				// The printed title has two lines: the site name, then the localized report
				// heading.
				m_objPrintHelpers.Title = siteName + "\r\n" + resourceManager.GetString("srLoggedDataReport");
				
				dgReport.ReadOnly = true;
				dgReport.BackgroundColor = this.BackColor;

				PopulateReportList(objReportInfo);

				m_objPrintHelpers.AllowSomePagesPrint = true;
				m_objPrintHelpers.ReportFont = new Font("Arial", 11);

				// Both handlers read m_DataTable, which PopulateReportList has filled just above.
				m_objPrintHelpers.PageSetupEvent += new PrintHelpers.PageSetupEventHandler(m_objPrintHelpers_PageSetupEvent);
				m_objPrintHelpers.PrintReportEvent += new PrintHelpers.PrintReportEventHandler(m_objPrintHelpers_PrintReport);
			}
			catch(Exception ex)
			{
				ModelessMessageBox.Show( ex.Message );
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoggedDataReportForm));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.lsvReportLegend = new System.Windows.Forms.ListView();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.dgReport = new System.Windows.Forms.DataGridView();
			((System.ComponentModel.ISupportInitialize)(this.dgReport)).BeginInit();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			// 
			// lsvReportLegend
			// 
			resources.ApplyResources(this.lsvReportLegend, "lsvReportLegend");
			this.lsvReportLegend.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader7,
            this.columnHeader8});
			this.lsvReportLegend.GridLines = true;
			this.lsvReportLegend.Name = "lsvReportLegend";
			this.lsvReportLegend.SmallImageList = this.imageList1;
			this.lsvReportLegend.UseCompatibleStateImageBehavior = false;
			this.lsvReportLegend.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader4
			// 
			resources.ApplyResources(this.columnHeader4, "columnHeader4");
			// 
			// columnHeader5
			// 
			resources.ApplyResources(this.columnHeader5, "columnHeader5");
			// 
			// columnHeader6
			// 
			resources.ApplyResources(this.columnHeader6, "columnHeader6");
			// 
			// columnHeader7
			// 
			resources.ApplyResources(this.columnHeader7, "columnHeader7");
			// 
			// columnHeader8
			// 
			resources.ApplyResources(this.columnHeader8, "columnHeader8");
			// 
			// dgReport
			// 
			this.dgReport.AllowUserToAddRows = false;
			this.dgReport.AllowUserToDeleteRows = false;
			this.dgReport.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dgReport, "dgReport");
			this.dgReport.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.dgReport.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.dgReport.Name = "dgReport";
			this.dgReport.ReadOnly = true;
			this.dgReport.RowHeadersVisible = false;
			this.dgReport.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			this.dgReport.RowTemplate.ReadOnly = true;
			this.dgReport.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.dgReport.ShowEditingIcon = false;
			// 
			// LoggedDataReportForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.dgReport);
			this.Controls.Add(this.lsvReportLegend);
			this.Name = "LoggedDataReportForm";
			this.Load += new System.EventHandler(this.LoggedDataReportForm_Load);
			this.Resize += new System.EventHandler(this.LoggedDataReportForm_Resize);
			((System.ComponentModel.ISupportInitialize)(this.dgReport)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		IPlugBI IPlugInForm.SourcePlugIn
		{
			get 
			{
				return m_objSourcePlugIn;
			}
		}//SourcePlugIn()

		bool IPlugInForm.CloseAfterCreate
		{
			get 
			{
				return false;
			}
		}//CloseAfterCreate()

		bool IPlugInFormPrinting.EnableFilePrint
		{
			get
			{
				return true;
			}
		}//EnableFilePrint

		bool IPlugInFormPrinting.EnableFilePrintPreview
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Before each print, the column count is reset to the full table width, because an earlier
		/// print may have lowered it. The settings returned by PrintReport go back through the
		/// PrinterSettings setter, which saves them.
		/// </summary>
		void IPlugInFormPrinting.Print()
		{
			m_iNumColumnsOnPrintout = m_DataTable.Columns.Count;

			((IPlugInFormPrinting)this).PrinterSettings = 
				m_objPrintHelpers.PrintReport(((IPlugInFormPrinting)this).PrinterSettings, false, this.Icon);
		}

		/// <summary>
		/// Uses the same column reset as Print, but the settings returned by PrintReport are not
		/// stored, so nothing is saved after a preview.
		/// </summary>
		void IPlugInFormPrinting.PrintPreview()
		{
			m_iNumColumnsOnPrintout = m_DataTable.Columns.Count;

			PageSettings objPageSettings = ((IPlugInFormPrinting)this).PrinterSettings;

			m_objPrintHelpers.PrintReport(objPageSettings, true, this.Icon);
		}

		PageSettings IPlugInFormPrinting.PrinterSettings
		{
			get
			{
				// Each read reloads the saved configuration into the cached field by reference
				// before returning it.
				PrintHelpers.LoadPrinterConfig("LoggedDataReport", ref m_objPageSettings);
				return m_objPageSettings;
			}
			set
			{
				m_objPageSettings = value;
				PrintHelpers.SavePrinterConfig("LoggedDataReport", ref m_objPageSettings);
			}
		}//PrinterSettings()

		PWStatusBarPanel [] IPlugInForm.StatusBarPanels
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The toolbar and its single Copy button are created on the first read and reused after
		/// that, so the click handler is subscribed only once; each read returns a new one-element
		/// array around the same toolbar.
		/// </summary>
		PWToolBar [] IPlugInForm.ToolBars
		{
			get 
			{ 
				//Copy to clipboard

				if(m_objToolBar == null)
				{
					m_objToolBar = new PWToolBar();

					m_btnCopy				= new System.Windows.Forms.ToolStripButton();

					m_objToolBar.Items.AddRange(new System.Windows.Forms.ToolStripButton[] {
						m_btnCopy});
					m_objToolBar.Dock		= System.Windows.Forms.DockStyle.Top;
					m_objToolBar.Font		= new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
					m_objToolBar.ImageList	= imageList1;
					m_objToolBar.Location	= new System.Drawing.Point(0, 0);
					m_objToolBar.Name		= "tlbrLoggedDataReport";
					m_objToolBar.Size		= new System.Drawing.Size(0, 30);
					m_objToolBar.TabIndex	= 1;

					// 
					// m_btnCopy
					// 
					this.m_btnCopy.ImageIndex = 1;
					this.m_btnCopy.ToolTipText = resourceManager.GetString("srCopy");

					m_objToolBar.ItemClicked += new ToolStripItemClickedEventHandler(ToolStripButtonClick);
				}
				
				return new PWToolBar [] { m_objToolBar };
			}
		}

		PWTabPage [] IPlugInForm.PropertyPages
		{
			get 
			{
				return null;
			}
		}
		void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e) {}

		#region Print Methods
		/// <summary>
		/// Clearing the widths makes GetBlockWidth measure again with this print job's Graphics.
		/// Resetting the flag means the next page drawn by the print-report handler gets the
		/// legend.
		/// </summary>
		private void m_objPrintHelpers_PageSetupEvent(object sender, ref PrintHelpers.PageSetupEventArgs e)
		{
			m_arColumnWidths = null;
			m_bFirstPage = true;

			e.NumPages = GetNumberOfPages(e.Graphics, e.Bounds);
		}

		/// <summary>
		/// Only the first page reserves its bottom strip for the legend. DrawLegend draws that
		/// strip at the bottom of e.Bounds, and the shortened bounds keep the blocks above it.
		/// </summary>
		private void m_objPrintHelpers_PrintReport(object sender, PrintHelpers.PrintReportEventArgs e)
		{
			Rectangle rcBounds = e.Bounds;

			if(m_bFirstPage)
			{
				rcBounds.Height -= DrawLegend(e.Graphics, e.Bounds, false);
				m_bFirstPage = false;
			}

			DrawReportTable(e.Graphics, rcBounds, e.MeasureOnly);
		}

		/// <summary>
		/// A block is one header row, twelve lines of report-font height and the vertical gap. For
		/// example, with a 20-pixel row and a 17-pixel font: 20 + 17*12 + 10 = 234.
		/// </summary>
		private int GetBlockHeight()
		{
			return m_objPrintHelpers.GetTableRowHeight() + m_objPrintHelpers.ReportFont.Height * NUM_READINGS_PER_BLOCK + BLOCK_GAP_Y;
		}

		/// <summary>
		/// Every column is measured from the same sample text, so all printed columns share one
		/// width. The block width is the sum of these widths plus the horizontal gap. If the block
		/// is wider than the page, the last column is dropped and the widths are measured again
		/// until the block fits. For example, at 60 per column, 10 columns give 620 against a
		/// 600-wide page, so 9 columns give 560.
		/// </summary>
		private int GetBlockWidth	(Graphics objGraphics, Rectangle rcBounds)
		{
			bool bShowMessage = true;
			int nWidth = 0;
			do
			{
				if(m_arColumnWidths == null)
				{
					m_arColumnWidths = new int[m_iNumColumnsOnPrintout];
				}

                String strWidestValueExpected = "21/10/2006--";

				nWidth = m_arColumnWidths[0] = 
					(int)objGraphics.MeasureString(strWidestValueExpected, m_objPrintHelpers.ReportFont).Width;
				
                for(int i = 1; i < m_arColumnWidths.Length; i++)
                {
                    m_arColumnWidths[i] = (int)objGraphics.MeasureString(strWidestValueExpected, m_objPrintHelpers.ReportFont).Width;
                    nWidth += m_arColumnWidths[i];
                }

                if(nWidth + BLOCK_GAP_X > rcBounds.Width)
				{
					m_arColumnWidths = null;
					// Columns are removed from the right, so the printout and its legend cover
					// only the leftmost logging functions.
					m_iNumColumnsOnPrintout--;

					// The warning appears at most once per call. Later calls start from the
					// lowered count, fit at once and do not warn again.
					if(bShowMessage)
					{
						ModelessMessageBox.Show(
							this, 
							resourceManager.GetString("srTooManyChannelsToPrint"), 
							resourceManager.GetString("srWarning"),
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);

						bShowMessage = false;
					}
				}

			} while(nWidth + BLOCK_GAP_X > rcBounds.Width);
			
			return nWidth + BLOCK_GAP_X;

		}

		/// <summary>
		/// The gap is added back to the width because the last block in a row needs no trailing
		/// gap. For example, with a 600 width and 200-wide blocks (gap included), (600+20)/200
		/// gives 3 blocks. The block width is computed before the legend is measured, so the legend
		/// height uses the already lowered column count.
		/// </summary>
		private int GetBlocksPerPage(Graphics objGraphics, Rectangle rcBounds, bool bIncludeLegend)
		{
			int nBlocksPerRow = (rcBounds.Width + BLOCK_GAP_X)/ GetBlockWidth(objGraphics, rcBounds);
			int nHeightLeft = rcBounds.Height;

			if(bIncludeLegend)
			{
				nHeightLeft -= DrawLegend(objGraphics, rcBounds, true);
			}

			int nHt = GetBlockHeight();
			// Rows of blocks are counted the same way as blocks per row, with the vertical gap
			// standing for the last block's unused trailing gap.
			int nBlocksPerColumn = (nHeightLeft + BLOCK_GAP_Y)/ nHt;
			
			return nBlocksPerRow * nBlocksPerColumn;
		}

		/// <summary>
		/// The first page holds fewer readings because of the legend, and every later page holds
		/// the full-page amount. For example, with 120 readings on the first page, 144 on later
		/// pages and 400 rows, the extra pages are (400-120)/144 + 1 = 2, so the total is 3.
		/// </summary>
		private int GetNumberOfPages(Graphics objGraphics, Rectangle rcBounds)
		{
			ulong nReadingsPerPage = (ulong)GetBlocksPerPage(objGraphics, rcBounds, true) * (ulong)NUM_READINGS_PER_BLOCK;
			int nNumPages = 1;

			if(m_DataTable.Rows.Count > (int)nReadingsPerPage)
			{
				ulong nReadingsPerMiddlePage = (ulong)GetBlocksPerPage(objGraphics, rcBounds, false) * (ulong)NUM_READINGS_PER_BLOCK;
				nNumPages += (m_DataTable.Rows.Count - (int)nReadingsPerPage) / (int)nReadingsPerMiddlePage + 1;
			}

			return nNumPages;
		}

		/// <summary>
		/// The "F" format always writes exactly iDecimalPlaces digits after the separator and pads
		/// with zeros, so 1.5 with 3 gives "1.500", using the current culture's separator.
		/// </summary>
		private string ConvertDoubleWithNoMoreThanXDecimalPlaces(double dValue, int iDecimalPlaces)
		{
			return dValue.ToString("F" + iDecimalPlaces.ToString());
		}

		/// <summary>
		/// Draws one block at iStartItem. The header row shows the date of the block's first row
		/// and the numbers 1 to n-1 for the value columns, with a vertical rule at the left edge of
		/// each value column. Below it come up to twelve rows, each with the time of day on the
		/// left and the values right-aligned.
		/// </summary>
		private void DrawBlock(Graphics objGraphics, Rectangle rcBounds, int iStartItem)
		{
			LanguageConversion languageConversion = new LanguageConversion();

			// Blocks past the last row are left blank, so the rest of the last page prints empty.
			if(iStartItem >= m_DataTable.Rows.Count)
			{
				return;
			}

			//Draw Box
			objGraphics.DrawRectangle(m_objPrintHelpers.PrintLine, rcBounds);

			//Draw Header
			Rectangle rcCell = new Rectangle(rcBounds.Left, rcBounds.Top, rcBounds.Width, m_objPrintHelpers.GetTableRowHeight());
			objGraphics.DrawLine(
				m_objPrintHelpers.PrintLine, 
				rcBounds.Left,
				rcCell.Bottom, 
				rcBounds.Right, 
				rcCell.Bottom);
			
			
			StringFormat objFormat = new StringFormat();
			objFormat.LineAlignment = StringAlignment.Center;
		
			string strText = "";

			// The DateTime cell is turned into text and parsed back, so this depends on the
			// current culture reading its own format.
			DateTime dtReading = DateTime.Parse(m_DataTable.Rows[iStartItem][0].ToString());
			objGraphics.DrawString(dtReading.ToShortDateString(), m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcCell, objFormat);

			//Draw Titles
			objFormat.Alignment = StringAlignment.Center;
			for(int i = 1; i < m_iNumColumnsOnPrintout; i++)
			{
				// Each column's cell starts where the previous column ends, using the widths
				// measured in GetBlockWidth.
				rcCell.X += m_arColumnWidths[i-1];
				rcCell.Width = m_arColumnWidths[i];
					
				objGraphics.DrawString(
					i.ToString(), 
					m_objPrintHelpers.ReportFont, 
					m_objPrintHelpers.PrintBrush, 
					rcCell, 
					objFormat);

				objGraphics.DrawLine(
					m_objPrintHelpers.PrintLine, 
					rcCell.Left,
					rcBounds.Top, 
					rcCell.Left, 
					rcBounds.Bottom);
			}

			//Draw Details
			objFormat.LineAlignment = StringAlignment.Near;
			for(int i = 0; i < NUM_READINGS_PER_BLOCK; i++)
			{
				// Row i of the block sits below the header row at i times the font height.
				rcCell = new Rectangle(
					rcBounds.Left, 
					rcBounds.Top + m_objPrintHelpers.GetTableRowHeight() + m_objPrintHelpers.ReportFont.Height * i, 
					m_arColumnWidths[0],
					m_objPrintHelpers.ReportFont.Height);

				// When the data runs out partway through a block, the remaining lines stay empty.
				if(iStartItem + i >= m_DataTable.Rows.Count)
				{
					break;
				}

				dtReading = DateTime.Parse(m_DataTable.Rows[iStartItem + i][0].ToString());
				objFormat.Alignment = StringAlignment.Near;
				objGraphics.DrawString(" " + dtReading.ToLongTimeString(), m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcCell, objFormat);
				
				objFormat.Alignment = StringAlignment.Far;
				for(int k = 1; k < m_iNumColumnsOnPrintout; k++)
				{
					rcCell.X += m_arColumnWidths[k-1];
					rcCell.Width = m_arColumnWidths[k];
						
					strText = m_DataTable.Rows[iStartItem + i][k].ToString();

					// Empty cells, which are no-value readings or slots without a reading, draw
					// nothing.
					if(strText.Length > 0)
					{
						objGraphics.DrawString(strText, m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush, rcCell, objFormat);
					}
				}
			}
		}

		/// <summary>
		/// Works out the grid for this page from the bounds it is given. It draws blocks left to
		/// right and top to bottom, starting at the helper's StartItemIndex, with the grid centred
		/// in the leftover space. In measure-only mode nothing is drawn, but the start row still
		/// advances, just as it does for a printed page.
		/// </summary>
		private void DrawReportTable(Graphics objGraphics, Rectangle rcBounds, bool bMeasureOnly)
		{
			int nBlockWidth = GetBlockWidth(objGraphics, rcBounds);
			int nBlockHeight = GetBlockHeight();

			// The blocks are counted as GetBlocksPerPage counts them (the last block needs no
			// trailing gap); on the first page rcBounds is already the space above the legend.
			int nBlocksPerRow = (rcBounds.Width + BLOCK_GAP_X)/ nBlockWidth;
			int nBlocksPerColumn = (rcBounds.Height + BLOCK_GAP_Y)/ nBlockHeight;

			int nReadingsPerPage = nBlocksPerRow * nBlocksPerColumn * NUM_READINGS_PER_BLOCK;
			// The page starts after the readings of the pages before it.
			int nStartItem = m_objPrintHelpers.StartItemIndex;

			// Leftover space is split evenly on both sides. For example, a 600 width with 3 blocks
			// of 200 gives (600 + 20 - 600)/2 = 10.
			Point ptOffset = new Point(
				(rcBounds.Width + BLOCK_GAP_X - nBlockWidth * nBlocksPerRow) / 2, 
				(rcBounds.Height + BLOCK_GAP_Y - nBlockHeight * nBlocksPerColumn) / 2);

		
			for(int i = 0; i < nBlocksPerColumn; i++)
			{
				for(int j = 0; j < nBlocksPerRow; j++)
				{
					// The gap is taken off the block's size so that neighbouring blocks stay
					// apart.
					Rectangle rcBlockBounds = new Rectangle ( 
						ptOffset.X + rcBounds.Left + nBlockWidth * j, 
						ptOffset.Y + rcBounds.Top + nBlockHeight * i, 
						nBlockWidth - BLOCK_GAP_X, 
						nBlockHeight - BLOCK_GAP_Y);

					if(!bMeasureOnly)
					{
						DrawBlock(objGraphics, rcBlockBounds, nStartItem);
					}
				
					// Advances on every cell, drawn or not, so block positions stay tied to row
					// indexes.
					nStartItem += NUM_READINGS_PER_BLOCK;
				}
			}

			// Moves StartItemIndex past this page, where the next page starts.
			m_objPrintHelpers.StartItemIndex += nReadingsPerPage;
		}

		/// <summary>
		/// Writes "i - legend text" for columns 1 to n-1, starting at the top of a strip at the
		/// bottom of rcBounds that is n header-font lines tall, so the last reserved line stays
		/// empty. Text starts at the helper's PrintBounds left edge. The height is returned in both
		/// modes, and both callers subtract it from the space left for blocks.
		/// </summary>
		private int DrawLegend(Graphics objGraphics, Rectangle rcBounds, bool bMeasureOnly)
		{
			Rectangle rcCell = new Rectangle(
				rcBounds.Left, 
				rcBounds.Bottom - m_objPrintHelpers.HeaderFont.Height * (m_iNumColumnsOnPrintout), 
				rcBounds.Width, 
				m_objPrintHelpers.HeaderFont.Height * (m_iNumColumnsOnPrintout));

			// Despite its name, nLeft is the vertical position of the next legend line.
			int nLeft = rcCell.Y;

			for(int i = 1; i <= (m_iNumColumnsOnPrintout - 1); i++)
			{
				if(!bMeasureOnly)
				{
					objGraphics.DrawString(
						string.Format("{0} - {1}", i, m_arColumns[i-1]), 
						m_objPrintHelpers.HeaderFont, 
						m_objPrintHelpers.PrintBrush, 
						m_objPrintHelpers.PrintBounds.Left, 
						nLeft);
				}

				nLeft += m_objPrintHelpers.HeaderFont.Height;
			}

			return rcCell.Height;
		}
		#endregion

		#region Report functions

		/// <summary>
		/// Tells apart logging functions that share a site name. Each one gets " (k)", where k is
		/// its 1-based position among entries with that site name, and a unique site name gets "".
		/// For example, with A, B, A, the first A gets " (1)", the second A gets " (2)" and B gets
		/// "". Only the first match under == sets k.
		/// </summary>
		private string GetLoggingFunctionSuffix(LoggingFunction objLoggingFunction, LoggedDataReport.ReportInfo objReportInfo)
		{
			int nLoggingFunctionNum = 0;
			int nNumLoggingFunctionsWithSameSiteName = 0;
			foreach(LoggingFunction objLoggingFunctionInList in objReportInfo.LoggingFunctions)
			{
				if(objLoggingFunctionInList.SiteName == objLoggingFunction.SiteName )
				{
					nNumLoggingFunctionsWithSameSiteName++;

					if(objLoggingFunctionInList == objLoggingFunction && nLoggingFunctionNum == 0)
					{
						nLoggingFunctionNum = nNumLoggingFunctionsWithSameSiteName;
					}
				}
			}

			if(nNumLoggingFunctionsWithSameSiteName <= 1)
			{
				return "";
			}

			return string.Format(" ({0})", nLoggingFunctionNum);		
		}

		/// <summary>
		/// Sets each column to the widest of its header text and the labels of items from TopItem
		/// onward, plus the width of "9 ", and returns the total width.
		/// </summary>
		private int AdjustColumnWidths(ListView objListView, bool bOnlyCheckVisibleColumns)
		{
            // Get longest item text total column width for column header or each individual row
			int nWidth = 0;
			for(int x = 0; x < objListView.Columns.Count; x++)
			{
				int nMaxColumnWidth;

				SizeF szf = objListView.CreateGraphics().MeasureString(objListView.Columns[x].Text, objListView.Font);
				nMaxColumnWidth = (int)szf.Width; 

				for(int y = objListView.TopItem.Index; y < objListView.Items.Count; y++)
				{
					// With bOnlyCheckVisibleColumns set, scanning stops at the first item whose
					// label lies outside the list bounds.
					if(objListView.Bounds.Contains(objListView.Items[y].GetBounds(ItemBoundsPortion.Label)))
					{
						ListViewItem.ListViewSubItem objListViewItemStyle = objListView.Items[y].SubItems[x];
						if(objListViewItemStyle !=	 null)
						{
							nMaxColumnWidth = 
								Math.Max(
								nMaxColumnWidth, 
								(int)objListView.CreateGraphics().MeasureString(objListViewItemStyle.Text, objListView.Font).Width);
						}
					}
					else if(bOnlyCheckVisibleColumns)
					{
						break;
					}
				}

				// Add a bit extra if the column holds a small icon
				if(x == 0 && objListView.SmallImageList != null)
				{
					nMaxColumnWidth += BLOCK_GAP_X;
				}

				objListView.Columns[x].Width = 
					nMaxColumnWidth + (int)objListView.CreateGraphics().MeasureString("9 ", objListView.Font).Width;
				nWidth += objListView.Columns[x].Width;
			}

			return nWidth;
		}

		private void AdjustColumnWidths(DataGridView dg)
		{
			using(Graphics objGraphics = this.CreateGraphics())
			{
				if(objGraphics != null)
				{
					SizeF szf = objGraphics.MeasureString(DateTime.Now.ToString(), dg.Font);
					int nMaxColumnWidth = (int)szf.Width + 30;

					DataGridTableStyle objDataGridTableStyle = new DataGridTableStyle();
					objDataGridTableStyle.MappingName = m_DataTable.TableName;

					objDataGridTableStyle.GridColumnStyles[0].Width = nMaxColumnWidth;

					for(int i = 1; i < m_DataTable.Columns.Count; i++)
					{
						DataColumn objColumn = m_DataTable.Columns[i];
						nMaxColumnWidth = (int)objGraphics.MeasureString(objColumn.ColumnName, dg.Font).Width + 30;
						objDataGridTableStyle.GridColumnStyles[i].Width = nMaxColumnWidth;
					}

					objDataGridTableStyle.RowHeaderWidth = 5;
				}
			}
		}

		/// <summary>
		/// Add (or update) information in the legend list for this logging function
		/// </summary>
		/// <param name="objLoggingFunction"></param>
		private void AddLoggingFunctionToLegend(LoggingFunction objLoggingFunction, string strLoggingFunctionSuffix, LoggedDataReport.ReportInfo objReportInfo)
		{
			// Add a column in the legend list for the details about this logging function

			// Iterate through the readings in the time period specified and get the max, min and average
			double dReading = 0;
			// Starting the minimum at MaxValue and the maximum at MinValue lets the first counted
			// reading replace both.
			double dMinReading = double.MaxValue;			
			double dMaxReading = double.MinValue;			
			double dSum = 0;
			double dAverage = 0;
			
			int nNumReadings = 0;
			DateTime dtActualReadingTime;

			// If logging function is not for logging raw signal units (fs,nL,counts),
			// get the default type based on the sensor type
			DataUnitsType objOutputDataUnits = null;

			// Raw-value functions are reported in their default units, and all others in their own
			// configured units. PopulateReportList uses the same rule, so the legend and the table
			// columns agree.
			if(objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.RawValues)
			{
				DataUnitsEnum objDefaultTypeEnum = DataUnitsType.GetDefaultUnits(objLoggingFunction);
				objOutputDataUnits = new DataUnitsType(objDefaultTypeEnum);
			}
			else
			{
				objOutputDataUnits = objLoggingFunction.DataUnits;
			}

			// Statistics are gathered only if a first reading exists at or after MinDate and no
			// later than MaxDate; otherwise all three values show 0.000.
			if(objLoggingFunction.GetFirstReading(
				out dReading, 
				out dtActualReadingTime, 
				objReportInfo.MinDate, 
				objOutputDataUnits, 
				true, 
				true) &&
				dtActualReadingTime <= objReportInfo.MaxDate)
			{
				bool bFirstReadingOfReport = true;

				do
				{
					// A reading counts only while bFirstReadingOfReport, which GetNextReading can
					// change through ref, is still true, and only if it is not a no-value reading.
					if(
						bFirstReadingOfReport &&
						!LoggingFunction.IsNoValueReading(dReading))
					{ 
						dMinReading = Math.Min(dMinReading, dReading);
						dMaxReading = Math.Max(dMaxReading, dReading);
						dSum += dReading;
						nNumReadings++;
					}
				} while(objLoggingFunction.GetNextReading(out dReading, out dtActualReadingTime, objReportInfo.MaxDate, ref bFirstReadingOfReport));
			}

			// Check if there were any readings
			if(nNumReadings > 0)
			{
				// With no counted readings the average stays 0, and the branch below also sets the
				// minimum and maximum to 0 instead of their starting extremes.
				dAverage = dSum/(double)nNumReadings;
			}
			else
			{
				// Avoid table containing insane values as was occuring before (Max reading showing +ve and Min reading -ve with 0 Average - Bug no longer appears) 
				dMaxReading = dMinReading = 0.0;
			}

			// Add items to control
			ListViewItem objItem = lsvReportLegend.Items.Add(new ListViewItem(objLoggingFunction.SiteName + strLoggingFunctionSuffix));
			// Image 0 of the shared image list marks each legend entry.
			objItem.ImageIndex = 0;
			objItem.StateImageIndex = 0;

			objItem.SubItems.Add(string.Format("{0} {1} ({2})", objLoggingFunction.ReadingsType, objLoggingFunction.Name, objOutputDataUnits));
			objItem.SubItems.Add(dMinReading.ToString("F3"));
			objItem.SubItems.Add(dMaxReading.ToString("F3"));
			objItem.SubItems.Add(dAverage.ToString("F3"));
		}

		/// <summary>
		/// Rebuilds the table and the legend from scratch. With no logging functions, the grid gets
		/// an empty table with no columns.
		/// </summary>
		private void PopulateReportList(LoggedDataReport.ReportInfo objReportInfo)
		{
			m_DataTable = new DataTable("Data");

			lsvReportLegend.Items.Clear();

			if(objReportInfo.LoggingFunctions.Count > 0)
			{
				// Add time column
				DataColumn objColumn = new DataColumn(resourceManager.GetString("srTime"), typeof(DateTime));
				m_DataTable.Columns.Add(objColumn);

				// Add channel readings columns
				m_arColumns = new string [objReportInfo.LoggingFunctions.Count];
				int i = 0;

				foreach(LoggingFunction objLoggingFunction in objReportInfo.LoggingFunctions)
				{
					// Each function adds one string column in list order, so function k (counting
					// from 1) fills column k.
					objColumn = m_DataTable.Columns.Add("", typeof(string));

					DataUnitsType objOutputDataUnits = null;
					if(objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.RawValues)
					{
						DataUnitsEnum objDefaultTypeEnum = DataUnitsType.GetDefaultUnits(objLoggingFunction);
						objOutputDataUnits = new DataUnitsType(objDefaultTypeEnum);
					}
					else
					{
						objOutputDataUnits = objLoggingFunction.DataUnits;
					}

					m_arColumns[i] = string.Format(
						"{0} {1}({2})", objLoggingFunction.SiteName, 
						objLoggingFunction.FullDescription, 
						objOutputDataUnits.ToString());

					// The suffix keeps column names unique when site names repeat, which DataTable
					// requires.
					string strLoggingFunctionSuffix = GetLoggingFunctionSuffix(objLoggingFunction, objReportInfo);
					objColumn.ColumnName = objLoggingFunction.SiteName + strLoggingFunctionSuffix;

					// Add a legend entry for this logging function
					AddLoggingFunctionToLegend(objLoggingFunction, strLoggingFunctionSuffix, objReportInfo);
					
					i++;
				}

				// Add rows of data
				IEnumerator objEnum = objReportInfo.LoggingFunctions.GetEnumerator();
				// The second pass walks the functions in the same order, so this index follows the
				// columns added above.
				int iLoggingFunctionColumn = 1;
			
				double dValue;
				DateTime dt, dtActual;
				DataUnitsType objOutputDataUnitsType;
				bool bFilled, bFirstReading;

				// Get reading timestamps ready to populate rows
				TimeSpan ts = objReportInfo.MaxDate - objReportInfo.MinDate;

				int iMax;
				// Number of time slots from MinDate to MaxDate inclusive. For example, one hour at
				// a 15-minute interval gives 60/15 + 1 = 5 slots, 00:00 to 01:00.
				iMax = (int)(ts.TotalMilliseconds / objReportInfo.ReadingInterval.GetTimeSpan().TotalMilliseconds) + 1;
				// Keyed by slot Ticks, so every function writes into the same row for a given
				// time. The first function to reach a time creates its row, which keeps the rows
				// in order of creation.
				Hashtable objDataRows = new Hashtable(); // used as a lookup table for DataRows, values are in the collection as well
	
				// Get readings for each logging function
				while(objEnum.MoveNext())
				{
					LoggingFunction objLoggingFunction = null;

					objLoggingFunction = (LoggingFunction)objEnum.Current;

					// Each function restarts its slot walk at MinDate.
					dt = dtActual = objReportInfo.MinDate;
					objOutputDataUnitsType = null;

					if(objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.RawValues)
					{
						objOutputDataUnitsType = 				
							new DalleRex.CommonData.DataUnitsType( 
							DalleRex.CommonData.DataUnitsType.GetDefaultUnits(objLoggingFunction) );
					}
					else
					{
						objOutputDataUnitsType = objLoggingFunction.DataUnits;
					}

					// A function with no first reading creates no rows and leaves its column unset
					// in the rows other functions create.
					if(objLoggingFunction.GetFirstReading(
						out dValue,
						out dt, 
						objReportInfo.MinDate, 
						objOutputDataUnitsType, 
						true, 
						true, 
						out bFilled))
					{
						bFirstReading = true;

						// Populate rows
						for(int j = 0; j < iMax; j++)
						{
							// Find the row that corresponds to this time (if it exists)
							DataRow objRow = objDataRows[dtActual.Ticks] as DataRow;
							// If no row is found for this time then create one
							if(objRow == null)
							{
								objRow = m_DataTable.NewRow();
								objRow[0] = dtActual;
								m_DataTable.Rows.Add(objRow);
								objDataRows[dtActual.Ticks] = objRow;
							}
							
							string strReading = "";

							// A reading is written once the slot time has reached the reading's
							// time, and then the next reading is fetched. Slots before it stay
							// empty.
							if(dtActual >= dt)
							{
								if(dValue > (double)long.MaxValue)
								{
									// Clear readings being returned as a large number instead
									// of what they actually are (in this case, LoggingFunction.NO_VALUE)
									// This is a hack as the reading has already been put through the QA 
									// algorithm by this point and we've lost the data we would require
									// to adjust it to correspond to the correct NO_VALUE.
									dValue = LoggingFunction.NO_VALUE;
								}

								// No-value readings become an empty cell, and others are written
								// with three decimals.
								strReading = LoggingFunction.IsNoValueReading(dValue) ? "" : dValue.ToString("F3");

								// A filled reading gets the localized "filled" word in parentheses
								// after its value.
								if(bFilled==true)
								{
									strReading = strReading + " (" + resourceManager.GetString("srFilled") + ")";
								}

								objLoggingFunction.GetNextReading(out dValue, out dt, objReportInfo.MaxDate, ref bFirstReading, out bFilled);
							}

							// Guards the write so it never goes past the table's last column.
							if(iLoggingFunctionColumn < m_DataTable.Columns.Count)
							{
								objRow[iLoggingFunctionColumn] = strReading;
							}
	
							// Steps to the next slot by the reading interval in milliseconds.
							dtActual = dtActual.AddMilliseconds(objReportInfo.ReadingInterval.GetTimeSpan().TotalMilliseconds);
						}
					}

					// Move up one column for next logging function
					iLoggingFunctionColumn++;
				}
			}

			// Binding happens even when the table is empty, so the grid always shows the latest
			// build.
			dgReport.DataSource = m_DataTable;
		}

#endregion

		#region Control Event Handling
		/// <summary>
		/// Copy writes a header line of column names and then one line per table row, with cells
		/// separated by tabs and lines ending in "\n". Clicks on other items do nothing.
		/// </summary>
		private void ToolStripButtonClick(object sender, ToolStripItemClickedEventArgs e)
		{
			try
			{
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

				if(e.ClickedItem == m_btnCopy)
				{
					StringBuilder objValues = new StringBuilder();

					string strRow = "";
					for(int i = 0; i < m_DataTable.Columns.Count; i++)
					{
						if(i > 0)
						{
							strRow += "\t";
						}

						strRow += m_DataTable.Columns[i].ColumnName;
					}

					strRow += "\n";
					objValues.Append(strRow);

					foreach(DataRow objRow in m_DataTable.Rows)
					{
						strRow = "";
						for(int i = 0; i < objRow.Table.Columns.Count; i++)
						{
							if(i > 0)
							{
								strRow += "\t";
							}

							// DateTime cells are written in the current culture's default format,
							// and unset cells become empty text.
							strRow += objRow[i].ToString();
						}

						strRow += "\n";
						objValues.Append(strRow);
					}

					Clipboard.SetDataObject(objValues.ToString());
				}
			}
			catch(Exception ex)
			{
				ModelessMessageBox.Show(ex.Message);
			}

			// Runs after the catch, so the wait cursor is cleared even when the copy fails.
			System.Windows.Forms.Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// The grid fills the top of the form with a 5-pixel margin, and the legend keeps its
		/// height and sits directly below. The grid's height is set before the legend's Top is read
		/// from dgReport.Bottom.
		/// </summary>
		private void LoggedDataReportForm_Resize(object sender, System.EventArgs e)
		{
			dgReport.Left = 5;
			dgReport.Top = 5;
			dgReport.Height = this.Height - lsvReportLegend.Height - 35;
			lsvReportLegend.Left = 5;
			lsvReportLegend.Top = dgReport.Bottom;
			dgReport.Width = this.Width - 15;
			lsvReportLegend.Width = this.Width - 15;
		}

		private void LoggedDataReportForm_Load(object sender, System.EventArgs e)
		{
			// Applies the resize layout once when the form loads, before any resize event.
			LoggedDataReportForm_Resize(this, null);
		}


		#endregion
	}
}
