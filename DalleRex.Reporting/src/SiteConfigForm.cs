/*
 * Shows one logger site's configuration as a tree of property pages and prints the same
 * information as a report that can span several pages. The constructor walks the logger config and
 * adds a General category holding site details and optional logger information. It then adds one
 * category per channel that has logging functions, holding channel, function and event pages.
 * Printing goes through a PrintHelpers object: its page-setup event builds the heading font and
 * counts pages, and its print event calls PrintReport, which reads every printed value back out of
 * those page controls. Between pages, the helper's StartItemIndex carries how many channels have
 * been drawn so far.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using System.Windows.Forms;
using DalleRex.PlugIn;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;

namespace DalleRex.Reporting
{
	/// <summary>
	/// Both plug-in interfaces are implemented explicitly, so their members are reached only
	/// through casts such as ((IPlugInForm)this), as the constructor and print methods do.
	/// </summary>
	public class SiteConfigForm : System.Windows.Forms.Form, IPlugInForm, IPlugInFormPrinting
	{
		/// <summary>
		/// Holds every page the constructor builds, and it is also the printing code's only data
		/// source. The report looks up categories and pages here and prints the controls' Text
		/// values.
		/// </summary>
		private PropertiesControl propertiesControl1;
        /// <summary>
        /// Owns the print run. Its ReportFont, PrintBrush, PrintLine and StartItemIndex are read
        /// throughout the drawing methods.
        /// </summary>
        private PrintHelpers m_objPrintHelpers;
		/// <summary>
		/// Set first in the constructor, because the constructor reaches the host's database
		/// through the SourcePlugIn getter that returns this field.
		/// </summary>
		private IPlugBI m_objSourcePlugIn;

        private DalleRexHeader dalleRexHeader1;
        /// <summary>
        /// Backing store for PrinterSettings, reloaded from and saved to the stored printer config
        /// under "SiteConfigReport".
        /// </summary>
        private PageSettings m_objPageSettings;
        /// <summary>
        /// Assigned only in the page-setup handler and read by the page count and every drawing
        /// pass, so that handler must run before any of them.
        /// </summary>
        private Font m_objHeadingFont;

		#region IPlugInFormPrinting

        /// <summary>
        /// Returns the plug-in given to the constructor; it is null if read before the
        /// constructor's first line has run.
        /// </summary>
        IPlugBI IPlugInForm.SourcePlugIn
        {
            get
            {
                return m_objSourcePlugIn;
            }
        }

		bool IPlugInForm.CloseAfterCreate 
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// These three properties return null and ApplyProperties is empty, so the form supplies no
        /// panels, toolbars or property pages of its own.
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
        
        void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
        {
            return;
        }

        /// <summary>
        /// Print and print preview are both enabled.
        /// </summary>
        bool IPlugInFormPrinting.EnableFilePrint
        {
            get
            {
                return true;
            }
        }

        bool IPlugInFormPrinting.EnableFilePrintPreview
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// The settings PrintReport returns go back through the PrinterSettings setter, so a real
        /// print saves them under "SiteConfigReport". The second argument false selects printing
        /// rather than preview.
        /// </summary>
        void IPlugInFormPrinting.Print()
        {
            ((IPlugInFormPrinting)this).PrinterSettings = m_objPrintHelpers.PrintReport(((IPlugInFormPrinting)this).PrinterSettings,
                false, this.Icon);
        }
        
        /// <summary>
        /// Preview passes true and ignores the returned settings, so nothing chosen during preview
        /// is saved.
        /// </summary>
        void IPlugInFormPrinting.PrintPreview()
        {
            m_objPrintHelpers.PrintReport(((IPlugInFormPrinting)this).PrinterSettings, true, this.Icon);
        }
        
        PageSettings IPlugInFormPrinting.PrinterSettings
        {
            // Each read calls LoadPrinterConfig on the cached field by reference before returning
            // it, so the getter goes through the stored config under "SiteConfigReport".
            get
            {
                PrintHelpers.LoadPrinterConfig("SiteConfigReport", 
                    ref m_objPageSettings);
                return m_objPageSettings;
            }
            set
            {
                this.m_objPageSettings = value;
                // The setter stores the value and then saves it under the same key the getter
                // loads from.
                PrintHelpers.SavePrinterConfig("SiteConfigReport", ref m_objPageSettings);
            }
        }

		#endregion

		/// <summary>
		/// Builds the page tree in a fixed order that the printing code depends on: General first,
		/// then one category per channel, each beginning with its ChannelDetailsControl.
		/// </summary>
		public SiteConfigForm(IPlugBI objSourcePlugIn, LoggerConfig objLoggerConfig)
		{
            m_objSourcePlugIn = objSourcePlugIn;
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

            int iOldWidth = propertiesControl1.Width;
            
            // The report title is the site name, a space, then the localized site-config string.
            m_objPrintHelpers = new PrintHelpers(objLoggerConfig.SiteName + " " +
                resourceManager.GetString("srSiteConfig"));
            m_objPrintHelpers.AllowSomePagesPrint = false;
            m_objPrintHelpers.ReportFont = new Font("Arial", 10.0f);

            // The host database must be a DataBase; the as-cast would otherwise give null and the
            // next call would throw.
            DataBase objDataBase = ((IPlugInForm)this).SourcePlugIn.Host.GetAppInfo().Database as DataBase;
            PWObject objParentNode = objDataBase.FindObject(objLoggerConfig.SiteName, ObjectType.Site, null, false);

            // Prefixes the caption loaded by InitializeComponent with the site name.
            this.Text = objLoggerConfig.SiteName + " " + this.Text;

            // General is the first category added. GetNumberOfPages and PrintReport therefore
            // start their channel loops at category index 1, and DrawSiteDetails reads the site
            // details from Pages[0].
            TreeNode pgTmpCategory = propertiesControl1.AddCategory(resourceManager.GetString("srGeneral"));
            propertiesControl1.AddPage(pgTmpCategory, new SiteDetailsControl(objParentNode, objLoggerConfig));

            ArrayList fields = new ArrayList();
            // The logger-information page exists only when GetCustomLoggerInfo returns true for
            // "getreportsitedetails". DrawSiteDetails looks for it as the second entry of the
            // General pages and prints it only if found.
            if (objLoggerConfig.GetCustomLoggerInfo("getreportsitedetails", ref fields))
            {
                propertiesControl1.AddPage(pgTmpCategory, new LoggerInformation(fields));
            }

			EventDetailsControl pgEvent;
			TreeNode pgEventCategory;
			foreach (ChannelConfig objChannel in (ArrayList)objLoggerConfig.Channels)
			{
                // A channel with no logging functions gets no category, so it never appears on
                // screen or in print.
                if (objChannel.LoggingFunctions.Count > 0)
                {
				    // The category text is the channel's full description, and DrawChannelDetails
				    // finds the category again by this same text. The ChannelDetailsControl is
				    // added first, so it is control[0] there.
				    pgTmpCategory = propertiesControl1.AddCategory(objChannel.GetFullDescription());
				    propertiesControl1.AddPage(pgTmpCategory, new ChannelDetailsControl(((IPlugInForm)this).SourcePlugIn,
                        objChannel));
				    foreach (LoggingFunctionConfig function in (ArrayList)objChannel.LoggingFunctions)
				    {
					    // Functions whose DataInterval is zero or negative are left out together
					    // with all their events.
					    if (function.DataInterval.TotalSeconds > 0)
					    {
						    propertiesControl1.AddPage(pgTmpCategory, new LoggingFunctionDetailsControl(objSourcePlugIn, function));
						    // With more than one event, the events go into an srEventDetails
						    // subcategory under the channel. With exactly one, its page sits
						    // directly in the channel category. With none, no event page is made.
						    if (function.Events.Count > 1)
						    {
							    pgEventCategory = propertiesControl1.AddCategory(resourceManager.GetString("srEventDetails"), pgTmpCategory);
							    for (int i = 0; i < function.Events.Count; i++)
							    {
								    pgEvent = new EventDetailsControl(objSourcePlugIn, 
									    function.Events[i] as EventConfig);
								    // Event pages are numbered from 1; for example, i = 2 gives
								    // the title "<srEvent> 3".
								    pgEvent.Text = String.Format("{0} {1}", resourceManager.GetString("srEvent"), i + 1);
								    propertiesControl1.AddPage(pgEventCategory, pgEvent);
							    }
						    }
						    else if (function.Events.Count > 0)
						    {
							    propertiesControl1.AddPage(pgTmpCategory, new EventDetailsControl(objSourcePlugIn, 
								    function.Events[0] as EventConfig));
						    }
					    }
				    }
                }
			}
            // Example: if the properties control grew from 400 to 520 pixels while pages were
            // added, the form becomes 120 pixels wider.
            this.Width += (propertiesControl1.Width - iOldWidth);
            // A minimum width of 0 leaves the width free; the minimum height is the control's
            // height plus 15, for example 300 gives 315.
            this.MinimumSize = new Size(0, propertiesControl1.Height + 15);

            // Both handlers are attached only after all pages exist, since both read the pages
            // back out of propertiesControl1.
            m_objPrintHelpers.PageSetupEvent += new PrintHelpers.PageSetupEventHandler(
                m_objPrintHelpers_PageSetupEvent);
			m_objPrintHelpers.PrintReportEvent +=new PrintHelpers.PrintReportEventHandler(
				m_objPrintHelpers_PrintReport);
            // Replaces the false set in InitializeComponent.
            propertiesControl1.DockFillPages = true;
            // Replaces the designer's fixed header text with the localized string.
            dalleRexHeader1.LabelText = resourceManager.GetString("srSiteConfig");
		}

        #region Windows Form Designer generated code
		/// <summary>
		/// Applies control properties from the form's resource file. TreeWidth and the header's
		/// alignment are fixed here, and the constructor later overrides DockFillPages and the
		/// header text.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DalleRex.Reporting.SiteConfigForm));
            this.propertiesControl1 = new DalleRex.CommonLib.PropertiesControl();
            this.dalleRexHeader1 = new DalleRex.CommonLib.DalleRexHeader();
            this.SuspendLayout();
            // 
            // propertiesControl1
            // 
            this.propertiesControl1.AccessibleDescription = ((string)(resources.GetObject("propertiesControl1.AccessibleDescription")));
            this.propertiesControl1.AccessibleName = ((string)(resources.GetObject("propertiesControl1.AccessibleName")));
            this.propertiesControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("propertiesControl1.Anchor")));
            this.propertiesControl1.AutoScroll = ((bool)(resources.GetObject("propertiesControl1.AutoScroll")));
            this.propertiesControl1.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("propertiesControl1.AutoScrollMargin")));
            this.propertiesControl1.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("propertiesControl1.AutoScrollMinSize")));
            this.propertiesControl1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("propertiesControl1.BackgroundImage")));
            this.propertiesControl1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("propertiesControl1.Dock")));
            this.propertiesControl1.DockFillPages = false;
            this.propertiesControl1.Enabled = ((bool)(resources.GetObject("propertiesControl1.Enabled")));
            this.propertiesControl1.Font = ((System.Drawing.Font)(resources.GetObject("propertiesControl1.Font")));
            this.propertiesControl1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("propertiesControl1.ImeMode")));
            this.propertiesControl1.Location = ((System.Drawing.Point)(resources.GetObject("propertiesControl1.Location")));
            this.propertiesControl1.Name = "propertiesControl1";
            this.propertiesControl1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("propertiesControl1.RightToLeft")));
            this.propertiesControl1.SelectedPage = null;
            this.propertiesControl1.Size = ((System.Drawing.Size)(resources.GetObject("propertiesControl1.Size")));
            this.propertiesControl1.TabIndex = ((int)(resources.GetObject("propertiesControl1.TabIndex")));
            this.propertiesControl1.TreeWidth = 120;
            this.propertiesControl1.Visible = ((bool)(resources.GetObject("propertiesControl1.Visible")));
            // 
            // dalleRexHeader1
            // 
            this.dalleRexHeader1.AccessibleDescription = ((string)(resources.GetObject("dalleRexHeader1.AccessibleDescription")));
            this.dalleRexHeader1.AccessibleName = ((string)(resources.GetObject("dalleRexHeader1.AccessibleName")));
            this.dalleRexHeader1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("dalleRexHeader1.Anchor")));
            this.dalleRexHeader1.AutoScroll = ((bool)(resources.GetObject("dalleRexHeader1.AutoScroll")));
            this.dalleRexHeader1.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("dalleRexHeader1.AutoScrollMargin")));
            this.dalleRexHeader1.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("dalleRexHeader1.AutoScrollMinSize")));
            this.dalleRexHeader1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("dalleRexHeader1.BackgroundImage")));
            this.dalleRexHeader1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("dalleRexHeader1.Dock")));
            this.dalleRexHeader1.Enabled = ((bool)(resources.GetObject("dalleRexHeader1.Enabled")));
            this.dalleRexHeader1.Font = ((System.Drawing.Font)(resources.GetObject("dalleRexHeader1.Font")));
            this.dalleRexHeader1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("dalleRexHeader1.ImeMode")));
            this.dalleRexHeader1.LabelText = "Site Configuration Report";
            this.dalleRexHeader1.Location = ((System.Drawing.Point)(resources.GetObject("dalleRexHeader1.Location")));
            this.dalleRexHeader1.Name = "dalleRexHeader1";
            this.dalleRexHeader1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("dalleRexHeader1.RightToLeft")));
            this.dalleRexHeader1.Size = ((System.Drawing.Size)(resources.GetObject("dalleRexHeader1.Size")));
            this.dalleRexHeader1.TabIndex = ((int)(resources.GetObject("dalleRexHeader1.TabIndex")));
            this.dalleRexHeader1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.dalleRexHeader1.Visible = ((bool)(resources.GetObject("dalleRexHeader1.Visible")));
            // 
            // SiteConfigForm
            // 
            this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
            this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
            this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.dalleRexHeader1);
            this.Controls.Add(this.propertiesControl1);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
            this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
            this.Name = "SiteConfigForm";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
            this.Text = resources.GetString("$this.Text");
            this.ResumeLayout(false);

		}
        #endregion

        #region Print helpers
        private void m_objPrintHelpers_PageSetupEvent(object sender,
            ref PrintHelpers.PageSetupEventArgs e)
        {
            // The heading font is 1.2 times the report font, so the Arial 10 set in the
            // constructor gives a 12-point heading.
            m_objHeadingFont = new Font(m_objPrintHelpers.ReportFont.Name, 
                m_objPrintHelpers.ReportFont.Size * 1.2f);
            // The page count is computed with the same bounds that later drawing passes receive.
            e.NumPages = GetNumberOfPages(e.Bounds);
        }

        private void m_objPrintHelpers_PrintReport(object sender,
            PrintHelpers.PrintReportEventArgs e)
        {
            // MeasureOnly is passed through as bSizeOnly, so a measuring call draws nothing and
            // changes no StartItemIndex.
            PrintReport(e.Graphics, e.Bounds, e.MeasureOnly);
        }

        /// <summary>
        /// Returns at least 1, even for a site with no printable channels.
        /// </summary>
        private int GetNumberOfPages(Rectangle rcReport)
        {
            // Size pass: the channels are laid out with the same page breaks and headings that
            // PrintReport uses when drawing, counting each page that is started.
            int iPages = 1;
            // Mirrors the first page in PrintReport: top, heading row, site block (whose returned
            // size already includes its own heading), then the channel-details heading. Passing
            // null Graphics works because size-only calls never touch it.
            int height = rcReport.Top + m_objHeadingFont.Height + DrawSiteDetails(null, rcReport, true)
                + m_objHeadingFont.Height;
            ArrayList arrChannels = propertiesControl1.GetCategories();
            // Index 0 is General; each later category text is treated as a channel name.
            for (int i = 1; i < arrChannels.Count; i++)
            {
                int iChannel = DrawChannelDetails(null, rcReport, height, (string)arrChannels[i], true);
                // The first channel never starts a new page, even if it overruns. Example: Top 50,
                // Bottom 1000, heading 20, height 700 and a 350-high channel give 1050 > 1000, so
                // page 2 begins at height 70 and this channel takes it to 420.
                if (i > 1 && height + iChannel > rcReport.Bottom)
                {
                    iPages++;
                    height = rcReport.Top + m_objHeadingFont.Height;
                }
                height += iChannel;
            }
            return iPages;
        }

        /// <summary>
        /// Called once per page. With StartItemIndex 0 it draws the site block and the first
        /// heading; otherwise it draws a continued heading and resumes after the last channel
        /// drawn.
        /// </summary>
        private int PrintReport(Graphics objGraphics, Rectangle rcReport, bool bSizeOnly)
        {
            int height = rcReport.Top;
            // Site details are drawn only on the first page, but a size-only pass always counts
            // them.
            if (m_objPrintHelpers.StartItemIndex == 0 || bSizeOnly)
            {
                height += m_objHeadingFont.Height + DrawSiteDetails(objGraphics, rcReport, 
                    bSizeOnly);
            }
            if (!bSizeOnly)
            {
                if (m_objPrintHelpers.StartItemIndex == 0)
                {
                    objGraphics.DrawString(resourceManager.GetString("srChannelDetails"), 
                        m_objHeadingFont, m_objPrintHelpers.PrintBrush, rcReport.Left, height);
                }
                else if (m_objPrintHelpers.StartItemIndex > 0)
                {
                    objGraphics.DrawString(resourceManager.GetString("srChannelDetailsContinued"), 
                        m_objHeadingFont, m_objPrintHelpers.PrintBrush, rcReport.Left, height);
                }
            }
            // The heading row is reserved even in a size-only pass, so measured and drawn heights
            // agree.
            height += m_objHeadingFont.Height;
            ArrayList arrChannels = propertiesControl1.GetCategories();
            // Resumes after the channels already printed; with StartItemIndex 3, this page starts
            // at category 4.
            for (int i = m_objPrintHelpers.StartItemIndex + 1; i < arrChannels.Count; i++)
            {
                height += DrawChannelDetails(objGraphics, rcReport, height,
                    (string)arrChannels[i], bSizeOnly);
                if (!bSizeOnly)
                {
                    // Counts the channel just drawn, so the next page call starts after it.
                    m_objPrintHelpers.StartItemIndex++;
                    // Measures the next channel without drawing it and ends the page if it would
                    // cross Bottom. The last channel skips the check, and the first channel on a
                    // page is always drawn, because only the following one is tested.
                    if (i < arrChannels.Count - 1 && height +
                        DrawChannelDetails(objGraphics, rcReport, height, 
                        (string)arrChannels[i + 1], true) > rcReport.Bottom)
                    {
                        break;
                    }
                }
            }

            // This is an absolute Y from rcReport.Top, not a height. GetNumberOfPages follows the
            // same page breaks itself rather than using it.
            return height;
        }

        /// <summary>
        /// Lays out the site block as four columns of label and value pairs, followed by one
        /// full-width row per custom logger field. It returns the block height plus one heading
        /// height, whether it draws or only measures.
        /// </summary>
        private int DrawSiteDetails(Graphics objGraphics, Rectangle rcReport, 
            bool bSizeOnly)
        {
            // Relies on the SiteDetailsControl being the first page added in the constructor.
            SiteDetailsControl objSiteDetails = propertiesControl1.Pages[0] 
                as SiteDetailsControl;

            Rectangle rcSiteDetails = rcReport;
            // Five report-font rows: four rows of fixed fields plus one more.
            rcSiteDetails.Height = m_objPrintHelpers.ReportFont.Height * 5;
            
            TreeNode tnGeneral = propertiesControl1.GetCategoryNode(
                resourceManager.GetString("srGeneral"));

            ArrayList control = propertiesControl1.GetCategoryPages(resourceManager.
                GetString("srLoggerInfo"), tnGeneral);
            LoggerInformation objLoggerInformation = null;
            // Only the second entry can be the logger-information page; any other type leaves the
            // reference null.
            if (control.Count > 1)
            {
                objLoggerInformation = control[1] as LoggerInformation;
            }
            if (objLoggerInformation != null)
            {
                // Example: with a 16-pixel report font and 3 custom fields, the box is 80 + 48 =
                // 128 pixels high.
                rcSiteDetails.Height += m_objPrintHelpers.ReportFont.Height *
                    objLoggerInformation.m_arCustomLabels.Count;
            }

            if (!bSizeOnly)
            {
                // The division is done in integers before conversion, so a width of 801 gives 200.
                float fColWidth = rcSiteDetails.Width / 4;
                
                //Header
                objGraphics.DrawString(objSiteDetails.Text, m_objHeadingFont,
                    m_objPrintHelpers.PrintBrush, rcSiteDetails.Left,
                    rcSiteDetails.Top - m_objHeadingFont.Height);
                objGraphics.DrawRectangle(m_objPrintHelpers.PrintLine, rcSiteDetails);
                // Text is inset half a row from the box's left and top edges.
                int x = rcSiteDetails.Left + m_objPrintHelpers.ReportFont.Height / 2;
                int y = rcSiteDetails.Top + m_objPrintHelpers.ReportFont.Height / 2;

                objGraphics.DrawString(FormatPrintString(objGraphics, 
                    objSiteDetails.lblSiteName.Text, fColWidth), 
                    m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y);
                objGraphics.DrawString(FormatPrintString(objGraphics,
                    objSiteDetails.lblSubGroup.Text, fColWidth), m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y + m_objPrintHelpers.ReportFont.Height);
                objGraphics.DrawString(FormatPrintString(objGraphics,
                    objSiteDetails.lblGroup.Text, fColWidth), m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y + m_objPrintHelpers.ReportFont.Height * 2);
                objGraphics.DrawString(FormatPrintString(objGraphics,
                    objSiteDetails.lblNotes.Text, fColWidth), m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y + m_objPrintHelpers.ReportFont.Height * 3);

                // Each column step is (width − row height) / 4. With width 800 and row height 16
                // that is 196, so columns start 8, 204, 400 and 596 pixels from Left.
                x += (rcSiteDetails.Width - m_objPrintHelpers.ReportFont.Height) / 4;
                objGraphics.DrawString(FormatPrintString(objGraphics,
                    objSiteDetails.txtSiteName.Text, fColWidth), m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y);
                objGraphics.DrawString(FormatPrintString(objGraphics,
                    objSiteDetails.txtSubGroup.Text, fColWidth), m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y + m_objPrintHelpers.ReportFont.Height);
                objGraphics.DrawString(FormatPrintString(objGraphics,
                    objSiteDetails.txtGroup.Text, fColWidth), m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y + m_objPrintHelpers.ReportFont.Height * 2);
                // Notes get three column widths because columns three and four have only three
                // rows, leaving the rest of that row empty.
                objGraphics.DrawString(FormatPrintString(objGraphics,
                    objSiteDetails.txtNotes.Text, fColWidth * 3.0f), m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y + m_objPrintHelpers.ReportFont.Height * 3);

                x += (rcSiteDetails.Width - m_objPrintHelpers.ReportFont.Height) / 4;
                objGraphics.DrawString(FormatPrintString(objGraphics,
                    objSiteDetails.lblLoggerType.Text, fColWidth), m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y);
                objGraphics.DrawString(FormatPrintString(objGraphics,
                    objSiteDetails.lblPhoneNumber.Text, fColWidth), m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y + m_objPrintHelpers.ReportFont.Height);
                objGraphics.DrawString(FormatPrintString(objGraphics,
                    objSiteDetails.lblSerialNumber.Text, fColWidth), m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y + m_objPrintHelpers.ReportFont.Height * 2);

                x += (rcSiteDetails.Width - m_objPrintHelpers.ReportFont.Height) / 4;
                objGraphics.DrawString(FormatPrintString(objGraphics,
                    objSiteDetails.txtLoggerType.Text, fColWidth), m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y);
                objGraphics.DrawString(FormatPrintString(objGraphics,
                    objSiteDetails.txtPhoneNumber.Text, fColWidth), m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y + m_objPrintHelpers.ReportFont.Height);
                objGraphics.DrawString(FormatPrintString(objGraphics,
                    objSiteDetails.txtSerialNumber.Text, fColWidth), m_objPrintHelpers.ReportFont,
                    m_objPrintHelpers.PrintBrush, x, y + m_objPrintHelpers.ReportFont.Height * 2);

                // Fetches the same entry again, because this drawing branch is separate from the
                // sizing step above.
                if (control.Count > 1)
                {
                    objLoggerInformation = control[1] as LoggerInformation;
                }
                if (objLoggerInformation != null)
                {
                    // Custom rows start below the four fixed rows, inside the extra rows added to
                    // the box height.
                    y += m_objPrintHelpers.ReportFont.Height * 4;
                    for (int i = 0; i < objLoggerInformation.m_arCustomLabels.Count; i++)
                    {
                        // Each custom row restarts at the left edge, with its label taking two
                        // column widths and its value starting halfway across.
                        x = rcSiteDetails.Left + m_objPrintHelpers.ReportFont.Height / 2;

                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            (objLoggerInformation.m_arCustomLabels[i] as Label).Text,
                            fColWidth * 2.0f), m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, x, y);
                        
                        x += (rcSiteDetails.Width - m_objPrintHelpers.ReportFont.Height) / 2;

                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            (objLoggerInformation.m_arCustomTextBoxes[i] as TextBox).Text,
                            fColWidth * 2.0f), m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, x, y);

                        y += m_objPrintHelpers.ReportFont.Height;
                    }
                }
            }

            // Callers add this return value to their running height, and it includes one heading
            // height.
            return rcSiteDetails.Height + m_objHeadingFont.Height;
        }

        /// <summary>
        /// Sizes one channel box, and draws it when bSizeOnly is false. It returns the same height
        /// either way, so the look-ahead and page-count passes match what is drawn.
        /// </summary>
        private int DrawChannelDetails(Graphics objGraphics, Rectangle rcReport, int iYOffset,
            string strChannelDesc, bool bSizeOnly)
        {
            // Element 0 of this list is taken as the ChannelDetailsControl, because the
            // constructor adds it first to each channel category.
            ArrayList control = propertiesControl1.GetCategoryPages(strChannelDesc);
            float fColWidth = rcReport.Width / 4;
            
            TreeNode tnCategory = propertiesControl1.GetCategoryNode(strChannelDesc);

            // Multi-event functions keep their events in a subcategory each, all of one name.
            // Those events are appended after the channel's own pages, so all of a channel's
            // events are laid out together.
            foreach (TreeNode tnEventCategory in tnCategory.Nodes)
            {
                // Only child nodes whose Tag is an ArrayList and whose text is the event-details
                // name are treated as event subcategories.
                if (!(tnEventCategory.Tag is ArrayList) || tnEventCategory.Text != resourceManager.GetString("srEventDetails"))
                    continue;
                ArrayList pages = propertiesControl1.GetCategoryPages(
                    resourceManager.GetString("srEventDetails"), tnEventCategory);
                foreach(Control objControl in pages)
                {
                    control.Add(objControl);
                }
            }

            ChannelDetailsControl objChannelDetails = control[0] as ChannelDetailsControl;
            Rectangle rcChannelDetails = rcReport;
            rcChannelDetails.Y = iYOffset;
            
            // Base rows: channel title, description, a spacer, plus one row per custom channel
            // field.
            int iRows = 3 + objChannelDetails.m_arCustomLabels.Count;

            bool bFunction = false;
            bool bEvent = false;
            // Function and event pages add one row for the two column headings, then the taller of
            // the two side-by-side columns.
            if (control.Count > 1)
            {
                iRows += 1;
                int iFunctionRows = 0;
				int iEventRows = 0;
                
                LoggingFunctionDetailsControl objLoggingFunctionDetails;
                foreach (Control objControl in control)
                {
                    if (objControl.GetType() == typeof(LoggingFunctionDetailsControl))
                    {
                        objLoggingFunctionDetails = objControl as 
                            LoggingFunctionDetailsControl;
                        // Each function takes 4 rows: a leading spacer, description, data type and
                        // interval, plus its custom fields. The drawing code below advances by
                        // exactly this amount.
                        iFunctionRows += 4 + objLoggingFunctionDetails.m_arCustomLabels.Count;
                        bFunction = true;
                    }
                    else if (objControl.GetType() == typeof(EventDetailsControl))
                    {
                        EventDetailsControl objEventDetails = objControl as
                            EventDetailsControl;
                        // Each event takes 6 rows: a spacer, then type, high threshold, low
                        // threshold, deadband and alarm, plus its custom fields.
                        iEventRows += 6 + objEventDetails.m_arCustomLabels.Count;
                        bEvent = true;
                    }
                }

                // Example: 1 custom channel field, two functions with no custom fields and one
                // event with 1 custom field give 4 + 1 + max(8, 7) = 13 rows, or 208 pixels at 16
                // per row.
                iRows += Math.Max(iFunctionRows, iEventRows);
            }
            rcChannelDetails.Height = m_objPrintHelpers.ReportFont.Height * iRows;
            
            if (!bSizeOnly)
            {
                objGraphics.DrawRectangle(m_objPrintHelpers.PrintLine, rcChannelDetails);
                int x = rcChannelDetails.Left + m_objPrintHelpers.ReportFont.Height / 2;
                int y = rcChannelDetails.Top + m_objPrintHelpers.ReportFont.Height / 2;
                // The channel title uses a font 1.1 times the report font.
                Font fntChannelDesc = new Font(m_objPrintHelpers.ReportFont.Name, 
                    m_objPrintHelpers.ReportFont.Size * 1.1f); 
                objGraphics.DrawString(strChannelDesc, fntChannelDesc,
                    m_objPrintHelpers.PrintBrush, x, y);
                y += m_objPrintHelpers.ReportFont.Height;

                int iLabelX = x;
                // Channel and function values start one third of the way across the box.
                int iTextBoxX = x + rcChannelDetails.Width / 3;
                objGraphics.DrawString(objChannelDetails.lblDescription.Text,
                    m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush,
                    iLabelX, y);
                objGraphics.DrawString(objChannelDetails.txtDescription.Text,
                    m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush,
                    iTextBoxX, y);
                for (int i = 0; i < objChannelDetails.m_arCustomLabels.Count; i++)
                {
                    objGraphics.DrawString((objChannelDetails.m_arCustomLabels[i] as 
                        Label).Text,
                        m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush,
                        iLabelX, y + m_objPrintHelpers.ReportFont.Height * (i + 1));
                    objGraphics.DrawString((objChannelDetails.m_arCustomTextBoxes[i] as 
                        TextBox).Text,
                        m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush,
                        iTextBoxX, y + m_objPrintHelpers.ReportFont.Height * (i + 1));
                }

                y += m_objPrintHelpers.ReportFont.Height *
                    (objChannelDetails.m_arCustomLabels.Count + 2);

                int iFunctionY = y;
                int iEventY = y;
                // The event column starts halfway across, with its values offset by the same half
                // width. With Left 50, width 800 and a 16-pixel row: label 58, value 324, event
                // label 458, event value 724.
                int iFunctionX = iLabelX + rcChannelDetails.Width / 2;
                int iEventTextBoxX = iTextBoxX + (iFunctionX - iLabelX);

                if (bFunction)
                {
                    objGraphics.DrawString(resourceManager.GetString("srLoggingfunctions"),
                        m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush,
                        iLabelX, iFunctionY);
                }
                if (bEvent)
                {
                    objGraphics.DrawString(resourceManager.GetString("srEventConfiguration"),
                        m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush,
                        iFunctionX, iEventY);
                }

                // Function and event text is cut to half the report width. The channel's own
                // fields above are printed without shortening.
                fColWidth = rcReport.Width / 2;
                LoggingFunctionDetailsControl objLoggingFunction;
                EventDetailsControl objEvent;
                foreach (Control objControl in control)
                {
                    if (objControl.GetType() == typeof(LoggingFunctionDetailsControl))
                    {
                        objLoggingFunction = objControl as LoggingFunctionDetailsControl;
                        // Leading spacer row, the first of the four rows counted per function.
                        iFunctionY += m_objPrintHelpers.ReportFont.Height;
                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objLoggingFunction.lblDescription.Text, 
                            fColWidth), m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iLabelX, iFunctionY);
                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objLoggingFunction.lblDataType.Text, fColWidth),
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iLabelX,
                            iFunctionY + m_objPrintHelpers.ReportFont.Height);
                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objLoggingFunction.lblLoggingInterval.Text, fColWidth), 
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iLabelX,
                            iFunctionY + m_objPrintHelpers.ReportFont.Height * 2);

                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objLoggingFunction.txtDescription.Text,  fColWidth), 
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iTextBoxX, iFunctionY);
                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objLoggingFunction.txtDataType.Text, fColWidth), 
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iTextBoxX,
                            iFunctionY + m_objPrintHelpers.ReportFont.Height);
                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objLoggingFunction.txtLoggingInterval.Text,  fColWidth), 
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iTextBoxX,
                            iFunctionY + m_objPrintHelpers.ReportFont.Height * 2);
                        // Moves past the three fixed rows so custom fields follow directly
                        // underneath.
                        iFunctionY += m_objPrintHelpers.ReportFont.Height * 3;
                        for (int i = 0; i < objLoggingFunction.m_arCustomLabels.Count; i++)
                        {
                            objGraphics.DrawString(FormatPrintString(objGraphics, 
                                (objLoggingFunction.m_arCustomLabels[i] as 
                                Label).Text,
                                fColWidth), m_objPrintHelpers.ReportFont,
                                m_objPrintHelpers.PrintBrush,
                                iLabelX, iFunctionY);
                            objGraphics.DrawString(FormatPrintString(objGraphics, 
                                (objLoggingFunction.m_arCustomTextBoxes[i] as 
                                TextBox).Text, fColWidth),
                                m_objPrintHelpers.ReportFont,
                                m_objPrintHelpers.PrintBrush, iTextBoxX, iFunctionY);
                            iFunctionY += m_objPrintHelpers.ReportFont.Height;
                        }
                    }
                    else if (objControl.GetType() == typeof(EventDetailsControl))
                    {
                        objEvent = objControl as EventDetailsControl;
                        // Each event starts one row below the previous one, the first of the six
                        // rows counted per event.
                        iEventY += m_objPrintHelpers.ReportFont.Height;
                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objEvent.lblType.Text, fColWidth), 
                            m_objPrintHelpers.ReportFont, m_objPrintHelpers.PrintBrush,
                            iFunctionX, iEventY);
                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objEvent.lblHighThreshold.Text, fColWidth),
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iFunctionX,
                            iEventY + m_objPrintHelpers.ReportFont.Height);
                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objEvent.lblLowThreshold.Text, fColWidth), 
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iFunctionX,
                            iEventY + m_objPrintHelpers.ReportFont.Height * 2);
                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objEvent.lblDeadband.Text, fColWidth), 
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iFunctionX,
                            iEventY + m_objPrintHelpers.ReportFont.Height * 3);
                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objEvent.chkAlarm.Text, fColWidth), 
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iFunctionX,
                            iEventY + m_objPrintHelpers.ReportFont.Height * 4);

                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objEvent.txtType.Text, fColWidth), 
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iEventTextBoxX, iEventY);
                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objEvent.txtHighThreshold.Text, fColWidth), 
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iEventTextBoxX,
                            iEventY + m_objPrintHelpers.ReportFont.Height);
                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objEvent.txtLowThreshold.Text, fColWidth), 
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iEventTextBoxX,
                            iEventY + m_objPrintHelpers.ReportFont.Height * 2);
                        objGraphics.DrawString(FormatPrintString(objGraphics, 
                            objEvent.txtDeadband.Text, fColWidth), 
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iEventTextBoxX,
                            iEventY + m_objPrintHelpers.ReportFont.Height * 3);
                        // Prints the checkbox state as the Boolean's text, not a localized string.
                        objGraphics.DrawString(objEvent.chkAlarm.Checked.ToString(), 
                            m_objPrintHelpers.ReportFont,
                            m_objPrintHelpers.PrintBrush, iEventTextBoxX,
                            iEventY + m_objPrintHelpers.ReportFont.Height * 4);
                        // Moves past the five fixed event rows before the custom ones.
                        iEventY += m_objPrintHelpers.ReportFont.Height * 5;
                        for (int i = 0; i < objEvent.m_arCustomLabels.Count; i++)
                        {
                            objGraphics.DrawString(FormatPrintString(objGraphics, 
                                (objEvent.m_arCustomLabels[i] as 
                                Label).Text, fColWidth), 
                                m_objPrintHelpers.ReportFont,
                                m_objPrintHelpers.PrintBrush, iFunctionX, iEventY);
                            objGraphics.DrawString(FormatPrintString(objGraphics, 
                                (objEvent.m_arCustomTextBoxes[i] as 
                                TextBox).Text, fColWidth), 
                                m_objPrintHelpers.ReportFont,
                                m_objPrintHelpers.PrintBrush, iEventTextBoxX, iEventY);
                            iEventY += m_objPrintHelpers.ReportFont.Height;
                        }
                    }
                }
            }

            // The height depends only on row counts, so size-only and drawing calls return the
            // same value.
            return rcChannelDetails.Height;
        }

        /// <summary>
        /// Shortens text until MeasureString reports it narrower than a_fltWidth in the report
        /// font. It first tries a known abbreviation, then drops characters from the end and marks
        /// the result with an ellipsis.
        /// </summary>
        private string FormatPrintString(Graphics a_objGraphics, string a_strInput, 
            float a_fltWidth)
        {
            bool bStringFits = false;
            string strOutput = a_strInput;
            SizeF objSize;
            bool bEllipsis = false;
            while (!bStringFits)
            {
                objSize = a_objGraphics.MeasureString(strOutput,
                    m_objPrintHelpers.ReportFont);
                // The comparison uses >=, so text exactly as wide as the limit still counts as too
                // wide.
                if (objSize.Width >= a_fltWidth)
                {
                    // An abbreviation replaces only an exact whole-string match. If the
                    // abbreviation is still too wide, the next pass finds no match and starts
                    // cutting characters.
                    if (!StringToBeAbbreviated(ref strOutput))
                    {
                        strOutput = strOutput.Substring(0, strOutput.Length - 1);
                        bEllipsis = true;
                    }
                }
                else
                {
                    bStringFits = true;
                }
            }
            if (bEllipsis)
            {
                // The last three kept characters become "...". For example, a string cut down to
                // "Serial Num" is printed as "Serial ...".
                strOutput = strOutput.Substring(0, strOutput.Length - 3) + "...";
            }

            return strOutput;
        }

        /// <summary>
        /// Returns true and swaps in the abbreviated resource string when the value exactly equals
        /// one of five full resource strings; otherwise leaves it unchanged and returns false.
        /// </summary>
        private bool StringToBeAbbreviated(ref string a_strValue)
        {
            bool bAbbreviateString = true;
            if (a_strValue == resourceManager.GetString("srLoggerType"))
            {
                a_strValue = resourceManager.GetString("srLoggerTypeAbbr");
            }
            else if (a_strValue == resourceManager.GetString("srPhoneNumber"))
            {
                a_strValue = resourceManager.GetString("srPhoneNumberAbbr");
            }
            else if (a_strValue == resourceManager.GetString("srLoggingMethod"))
            {
                a_strValue = resourceManager.GetString("srLoggingMethodAbbr");
            }
            else if (a_strValue == resourceManager.GetString("srFCAL"))
            {
                a_strValue = resourceManager.GetString("srFCALAbbr");
            }
            else if (a_strValue == resourceManager.GetString("srPressureOffset"))
            {
                a_strValue = resourceManager.GetString("srPressureOffsetAbbr");
            }
            else
            {
                bAbbreviateString = false;
            }
            return bAbbreviateString;
        }

        #endregion

        #region Resources
        /// <summary>
        /// A static resource manager shared by all instances, reading keys from
        /// "DalleRex.Reporting.Language" in this assembly. It is ready before any constructor runs,
        /// so InitializeComponent's caller and the print code can use it.
        /// </summary>
        public static Valmebex.Utilities.ResourceManagerEx resourceManager = new 
            Valmebex.Utilities.ResourceManagerEx("DalleRex.Reporting.Language",
            System.Reflection.Assembly.GetExecutingAssembly());
        #endregion
	}
}
