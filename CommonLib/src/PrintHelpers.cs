using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Valmebex.Utilities;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Prints a report page by page: each page gets the title at its top and a footer with
	/// FooterLeftText, the date and "Page n of m"; the report is drawn between them by the form's
	/// PrintReportEvent handler. PageSetupEvent comes once before the first page with the report
	/// area, where the form fits its columns (it may change the area) and counts the pages.
	/// StartItemIndex is for the form to count the items already printed; it starts at 0. Pages
	/// left out of a "some pages" print are still laid out, with MeasureOnly set, so the form's
	/// counting stays right. Page settings are kept in the user's settings by a report key.
	/// </summary>
	public class PrintHelpers
	{
		/// <summary>What PageSetupEvent handlers read and change: the report area, the page's graphics, the page count.</summary>
		public struct PageSetupEventArgs
		{
			public Rectangle Bounds;
			public Graphics Graphics;
			public int NumPages;
		}

		/// <summary>The report area and graphics of one page; with MeasureOnly nothing is to be drawn.</summary>
		public class PrintReportEventArgs : EventArgs
		{
			public Rectangle Bounds;
			public Graphics Graphics;
			public bool MeasureOnly;

			public PrintReportEventArgs(Rectangle bounds, Graphics graphics, bool measureOnly)
			{
				Bounds = bounds;
				Graphics = graphics;
				MeasureOnly = measureOnly;
			}
		}

		public delegate void PageSetupEventHandler(object sender, ref PageSetupEventArgs e);
		public delegate void PrintReportEventHandler(object sender, PrintReportEventArgs e);

		public event PageSetupEventHandler PageSetupEvent;
		public event PrintReportEventHandler PrintReportEvent;

		private const string SETTINGS_SECTION = "Print";
		private const float MIN_FONT_SIZE = 4f;

		public string Title;
		public string FooterLeftText = "";
		public bool AllowSomePagesPrint;
		public Font ReportFont = new Font("Arial", 10f);
		public Font HeaderFont = new Font("Arial", 14f, FontStyle.Bold);
		public Brush PrintBrush = Brushes.Black;
		public Pen PrintLine = new Pen(Color.Black);
		public int StartItemIndex;

		private Rectangle m_PrintBounds;
		private Rectangle m_ReportBounds;
		private int m_CurrentPage;
		private int m_NumPages;
		private int m_FromPage;
		private int m_ToPage;

		public PrintHelpers(string title)
		{
			Title = title ?? "";
		}

		/// <summary>The area of the page between the title and the footer.</summary>
		public Rectangle PrintBounds { get { return m_PrintBounds; } }

		/// <summary>The page being printed, counted from 1.</summary>
		public int CurrentPage { get { return m_CurrentPage; } }

		/// <summary>The height of a table row: a line of ReportFont with half a line to spare.</summary>
		public int GetTableRowHeight()
		{
			return ReportFont.Height * 3 / 2;
		}

		/// <summary>Makes ReportFont a tenth smaller (not below 4 points), for a table that does not fit the page.</summary>
		public void ShrinkReportFont()
		{
			ReportFont = new Font(ReportFont.FontFamily, Math.Max(ReportFont.Size * 0.9f, MIN_FONT_SIZE), ReportFont.Style);
		}

		/// <summary>
		/// Previews the report, or asks for a printer and prints it. Returns the page settings
		/// used (the ones chosen in the print dialog), or the given ones when nothing was printed.
		/// </summary>
		public PageSettings PrintReport(PageSettings settings, bool preview, Icon icon)
		{
			PrintDocument document = new PrintDocument();
			document.DocumentName = Title.Replace("\r\n", " ");
			if (settings != null)
			{
				document.DefaultPageSettings = (PageSettings)settings.Clone();
				document.PrinterSettings = document.DefaultPageSettings.PrinterSettings;
			}
			document.BeginPrint += new PrintEventHandler(OnBeginPrint);
			document.PrintPage += new PrintPageEventHandler(OnPrintPage);
			if (preview)
			{
				PrintPreviewDialog dialog = new PrintPreviewDialog();
				dialog.Document = document;
				if (icon != null)
					dialog.Icon = icon;
				dialog.WindowState = FormWindowState.Maximized;
				dialog.ShowDialog();
				return settings;
			}
			PrintDialog printDialog = new PrintDialog();
			printDialog.Document = document;
			printDialog.AllowSomePages = AllowSomePagesPrint;
			if (printDialog.ShowDialog() != DialogResult.OK)
				return settings;
			document.Print();
			return document.DefaultPageSettings;
		}

		private void OnBeginPrint(object sender, PrintEventArgs e)
		{
			PrinterSettings printer = ((PrintDocument)sender).PrinterSettings;
			bool some = AllowSomePagesPrint && printer.PrintRange == PrintRange.SomePages;
			m_FromPage = some ? Math.Max(printer.FromPage, 1) : 1;
			m_ToPage = some ? printer.ToPage : int.MaxValue;
			m_CurrentPage = 0;
			m_NumPages = -1;
			StartItemIndex = 0;
		}

		private void OnPrintPage(object sender, PrintPageEventArgs e)
		{
			if (m_NumPages < 0)
			{
				m_PrintBounds = ReportArea(e.Graphics, e.MarginBounds);
				PageSetupEventArgs setup = new PageSetupEventArgs();
				setup.Bounds = m_PrintBounds;
				setup.Graphics = e.Graphics;
				if (PageSetupEvent != null)
					PageSetupEvent(this, ref setup);
				m_ReportBounds = setup.Bounds;
				m_NumPages = Math.Max(setup.NumPages, 1);
				while (m_CurrentPage + 1 < m_FromPage && m_CurrentPage < m_NumPages)
				{
					m_CurrentPage++;
					Report(e.Graphics, true);
				}
			}
			m_CurrentPage++;
			DrawHeaderAndFooter(e.Graphics, e.MarginBounds);
			Report(e.Graphics, false);
			e.HasMorePages = m_CurrentPage < Math.Min(m_NumPages, m_ToPage);
		}

		private void Report(Graphics graphics, bool measureOnly)
		{
			if (PrintReportEvent != null)
				PrintReportEvent(this, new PrintReportEventArgs(m_ReportBounds, graphics, measureOnly));
		}

		/// <summary>The margin area less the title above and the footer below, each with half a line to spare.</summary>
		private Rectangle ReportArea(Graphics graphics, Rectangle margins)
		{
			int title = (int)graphics.MeasureString(Title, HeaderFont, margins.Width).Height + HeaderFont.Height / 2;
			int footer = ReportFont.Height * 3 / 2;
			return new Rectangle(margins.Left, margins.Top + title, margins.Width, margins.Height - title - footer);
		}

		private void DrawHeaderAndFooter(Graphics graphics, Rectangle margins)
		{
			StringFormat centre = new StringFormat();
			centre.Alignment = StringAlignment.Center;
			graphics.DrawString(Title, HeaderFont, PrintBrush, margins, centre);

			RectangleF footer = new RectangleF(margins.Left, margins.Bottom - ReportFont.Height, margins.Width, ReportFont.Height);
			StringFormat left = new StringFormat();
			left.SetTabStops(0, new float[] { margins.Width / 4f });
			graphics.DrawString(FooterLeftText, ReportFont, PrintBrush, footer, left);
			graphics.DrawString(DateTime.Now.ToString("g"), ReportFont, PrintBrush, footer, centre);
			StringFormat right = new StringFormat();
			right.Alignment = StringAlignment.Far;
			graphics.DrawString(string.Format("Page {0} of {1}", m_CurrentPage, m_NumPages), ReportFont, PrintBrush, footer, right);
			graphics.DrawLine(PrintLine, margins.Left, footer.Top - 2, margins.Right, footer.Top - 2);
		}

		/// <summary>
		/// The page settings kept for the report key, applied to settings (new ones when null):
		/// printer, orientation, paper and margins, each only where one was kept.
		/// </summary>
		public static void LoadPrinterConfig(string key, ref PageSettings settings)
		{
			if (settings == null)
				settings = new PageSettings();
			ConfigFile config = new ConfigFile();
			string section = SETTINGS_SECTION + key;
			string printer = config.GetString(section, "PrinterName", "");
			if (printer.Length > 0)
				settings.PrinterSettings.PrinterName = printer;
			settings.Landscape = config.GetBoolean(section, "Landscape", settings.Landscape);
			string paper = config.GetString(section, "PaperSize", "");
			foreach (PaperSize size in settings.PrinterSettings.PaperSizes)
			{
				if (size.PaperName == paper)
					settings.PaperSize = size;
			}
			settings.Margins = new Margins(config.GetInteger(section, "MarginLeft", settings.Margins.Left), config.GetInteger(section, "MarginRight", settings.Margins.Right),
				config.GetInteger(section, "MarginTop", settings.Margins.Top), config.GetInteger(section, "MarginBottom", settings.Margins.Bottom));
		}

		/// <summary>Keeps the page settings under the report key (new default ones when null).</summary>
		public static void SavePrinterConfig(string key, ref PageSettings settings)
		{
			if (settings == null)
				settings = new PageSettings();
			ConfigFile config = new ConfigFile();
			string section = SETTINGS_SECTION + key;
			config.SetString(section, "PrinterName", settings.PrinterSettings.PrinterName ?? "");
			config.SetBoolean(section, "Landscape", settings.Landscape);
			config.SetString(section, "PaperSize", settings.PaperSize == null ? "" : settings.PaperSize.PaperName);
			config.SetInteger(section, "MarginLeft", settings.Margins.Left);
			config.SetInteger(section, "MarginRight", settings.Margins.Right);
			config.SetInteger(section, "MarginTop", settings.Margins.Top);
			config.SetInteger(section, "MarginBottom", settings.Margins.Bottom);
		}
	}
}
