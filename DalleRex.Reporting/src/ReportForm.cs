/*
 * A plug-in form for building reports: the user collects items in a sample grid, picks a report
 * format from the report plug-ins that accept those items, and the form sends a report request to
 * the host. The constructor asks the host for the report plug-ins, then InitControls builds the
 * format list. InitControls runs again whenever the grid's item count changes. It flattens range
 * items into their leaf objects and keeps only the plug-ins that accept at least one of them. The
 * Generate button passes that flattened list to DoOperation, which issues a "ReportData" command
 * through the host.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DalleRex.PlugIn;
using DalleRex.CommonLib;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;

using Valmebex.Utilities;

namespace DalleRex.Reporting
{
	public class ReportForm : System.Windows.Forms.Form, IPlugInForm
	{
		/// <summary>
		/// The plug-in must be stored before the grid setup reads its Host, and the report plug-in
		/// list must be fetched before InitControls, which reads its count.
		/// </summary>
		public		ReportForm( IPlugBI objSourcePlugIn )
		{
			m_objSourcePlugIn = objSourcePlugIn;

			InitializeComponent();

			sampleGridControl1.m_objHost = m_objSourcePlugIn.Host;
			sampleGridControl1.DataTypes = ObjectType.Project | ObjectType.Observation | ObjectType.Report;

			ArrayList			PlugCommands;

			(this as IPlugInForm).SourcePlugIn.Host.ExecuteReturn( new PlugCmd( (this as IPlugInForm).SourcePlugIn, "", "getreportplugins", null ), out PlugCommands );

			// Only the first command whose ArgOut is not null supplies the plug-in list; any later
			// commands are ignored.
			foreach( PlugCmd curCmd in PlugCommands )
			{
					if( curCmd.ArgOut != null )
					{
						m_arReportPlugIns = curCmd.ArgOut as ArrayList;
						break;
					}
			}

			InitControls();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.sampleGridControl1 = new SamRange.SampleGridControl();
            this.btnGenerate = new System.Windows.Forms.Button();
            this.cmbFormat = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = null;
            this.groupBox1.AccessibleName = null;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this.sampleGridControl1);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Font = null;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // sampleGridControl1
            // 
            this.sampleGridControl1.AccessibleDescription = null;
            this.sampleGridControl1.AccessibleName = null;
            this.sampleGridControl1.AllowDrop = true;
            resources.ApplyResources(this.sampleGridControl1, "sampleGridControl1");
            this.sampleGridControl1.BackgroundImage = null;
            this.sampleGridControl1.CaptionText = "";
            this.sampleGridControl1.DateColumns = true;
            this.sampleGridControl1.Font = null;
            this.sampleGridControl1.Name = "sampleGridControl1";
            this.sampleGridControl1.Repaint = true;
            this.sampleGridControl1.ListCountChanged += new SamRange.SampleGridControlListCountChangeEventHandler(this.sampleGridControl1_ListCountChanged);
            // 
            // btnGenerate
            // 
            this.btnGenerate.AccessibleDescription = null;
            this.btnGenerate.AccessibleName = null;
            resources.ApplyResources(this.btnGenerate, "btnGenerate");
            this.btnGenerate.BackgroundImage = null;
            this.btnGenerate.Font = null;
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
            // 
            // cmbFormat
            // 
            this.cmbFormat.AccessibleDescription = null;
            this.cmbFormat.AccessibleName = null;
            resources.ApplyResources(this.cmbFormat, "cmbFormat");
            this.cmbFormat.BackgroundImage = null;
            this.cmbFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFormat.Font = null;
            this.cmbFormat.Name = "cmbFormat";
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            // 
            // ReportForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbFormat);
            this.Controls.Add(this.btnGenerate);
            this.Controls.Add(this.groupBox1);
            this.Font = null;
            this.Name = "ReportForm";
            this.ShowInTaskbar = false;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmReport_Closing);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

		void		InitControls()
		{
			Cursor			cLast = Cursor.Current;

			Cursor.Current = Cursors.WaitCursor;

			// The list is reused across calls and cleared first, so repeated rebuilds do not pile
			// up duplicate objects.
			if( m_basePWObjectList == null )
			{
				m_basePWObjectList = new ArrayList();
			}
			else
			{
				m_basePWObjectList.Clear();
			}

			foreach( BasePWObject curList in sampleGridControl1.Items  )
			{
				CreateBpwoList( curList ) ;
			}

			// The array is sized for the case where every plug-in matches, and cnt counts the
			// accepted ones. For example, with three plug-ins where only the second and third
			// accept some object, plugins ends as [p2, p3, null], cnt is 2, and validPlugins
			// becomes [p2, p3].
			IPlugInReport[] plugins = new IPlugInReport[ m_arReportPlugIns.Count ];

			int		cnt = 0;

			for( int i=0; i < plugins.Length; i++ )
			{
				IPlugInReport curPlugin = m_arReportPlugIns[i] as IPlugInReport;

				foreach( BasePWObject curObject in m_basePWObjectList )
				{
					// A plug-in is accepted as soon as any one object matches; the break keeps it
					// from being added once per matching object.
					if( curPlugin.ContainsData( curObject ) )
					{
						plugins[cnt++] = curPlugin;
						break;
					}
				}
			}
			IPlugInReport[] validPlugins = new IPlugInReport[ cnt ];

			Array.Copy( plugins, 0, validPlugins, 0, validPlugins.Length );

			// DisplayMember is set before DataSource so the combo shows each plug-in's
			// DisplayName.
			cmbFormat.DisplayMember = "DisplayName";
			cmbFormat.DataSource = validPlugins;

			if( validPlugins.Length == 0 )
			{
				btnGenerate.Enabled = false;

			}
			else
			{
				btnGenerate.Enabled = true;
			}
			Cursor.Current = cLast;
		}

		/// <summary>
		/// Range and OutOfRange items act as containers and only their children are walked; every
		/// other type is appended as a leaf, so nested ranges are flattened to any depth.
		/// </summary>
		private void CreateBpwoList( BasePWObject objItem )
		{
			if( objItem.DataObjectType == ObjectType.Range || objItem.DataObjectType == ObjectType.OutOfRange )
			{
				foreach( BasePWObject curChild in objItem.Children  )
				{
					CreateBpwoList( curChild );
				}
			}
			else
			{
				m_basePWObjectList.Add( objItem ) ;
			}
		}

		/// <summary>
		/// Sorts the grid and copies its items. It returns null rather than an empty list when the
		/// grid has no items.
		/// </summary>
		private ArrayList UpdateData()
		{
			ArrayList alstLocs = null;
			if( sampleGridControl1.Items.Count > 0 )
			{
				sampleGridControl1.StartEndSort();

				alstLocs = new ArrayList();

				foreach( PWObject curItem in sampleGridControl1.Items )
				{
					alstLocs.Add( curItem );
				}
			}

			return alstLocs;
		}

		private void ShowError( Exception e )
		{
            ModelessMessageBox.Show( string.Format( "Error: {0}", e.Message ), "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );
		}

		#region IPlugInForm Members

		IPlugBI						m_objSourcePlugIn = null;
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

		PWStatusBarPanel	m_objProgressStatusBarPanel = null;

		/// <summary>
		/// Each read creates a new panel and replaces the stored one. The width is the localized
		/// text measured with a throwaway StatusBar's font and graphics, plus 4 pixels.
		/// </summary>
		PWStatusBarPanel[] IPlugInForm.StatusBarPanels
		{
			get
			{
				m_objProgressStatusBarPanel = new PWStatusBarPanel();
				StatusBar		objMeasureStatusBar = new StatusBar();

				m_objProgressStatusBarPanel.Text = resourceManager.GetString( "srDragDropReport" );
				m_objProgressStatusBarPanel.Width = (int)objMeasureStatusBar.CreateGraphics().MeasureString( m_objProgressStatusBarPanel.Text, objMeasureStatusBar.Font ).Width + 4;
				return new PWStatusBarPanel[] { m_objProgressStatusBarPanel };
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

		void IPlugInForm.ApplyProperties( object sender, PlugInPropertiesEventArgs e )
		{
		}
		#endregion

		public void AddItem( BasePWObject objPWObject )
		{
			sampleGridControl1.AddItem( objPWObject );
		}

		/// <summary>
		/// Used as the RecurseObjectsHandler callback: it copies the selected start and end from
		/// the second argument onto the first.
		/// </summary>
		PWObject SetSelectedDate( PWObject a_objPWObject, object a_objBasePWObject, bool bPWObjectStart )
		{
			a_objPWObject.SelectedDataStart = ( a_objBasePWObject as PWObject ).SelectedDataStart;
			a_objPWObject.SelectedDataEnd = ( a_objBasePWObject as PWObject ).SelectedDataEnd;
			return null;
		}

		/// <summary>
		/// Returns true only if the ReportData command was issued without an exception. Any
		/// exception, including the ReportException for an empty list, is forwarded to the host's
		/// ShowError command and yields false.
		/// </summary>
		public bool DoOperation( IPlugInReport a_ReportPlugIn, ArrayList alstLocs )
		{
			bool		bSuccess = false;

			try
			{
				if( alstLocs.Count == 0 )
				{
					throw new ReportException( resourceManager.GetString( "srLocationsEmpty" ) );
				}

				DataBase				dbaLocDatabase = (this as IPlugInForm).SourcePlugIn.Host.GetAppInfo().Database as DataBase;

				foreach( BasePWObject objPWObject in alstLocs )
				{
					// Only PWObject entries go through RecurseObjects; other BasePWObject entries
					// are reported unchanged.
					if( objPWObject is PWObject )
					{
						dbaLocDatabase.RecurseObjects( new RecurseObjectsHandler( SetSelectedDate ), objPWObject as PWObject, objPWObject as PWObject );
					}
				}

				// The request carries the chosen plug-in's FormatID and the list, and it is
				// addressed by that plug-in's PlugID.
				ReportNativeArg		ReportArgs = new ReportNativeArg( a_ReportPlugIn.FormatID, alstLocs );

				(this as IPlugInForm).SourcePlugIn.Host.Execute( new PlugCmd( (this as IPlugInForm).SourcePlugIn, ( a_ReportPlugIn as IPlugBI ).PlugID, "ReportData", ReportArgs ) );
				bSuccess = true;
			}
			catch( Exception e )
			{
				( this as IPlugInForm ).SourcePlugIn.Host.Execute( new PlugCmd( ( this as IPlugInForm ).SourcePlugIn, "Host", "ShowError", e ) );
			}

			return bSuccess;
		}

		private void btnGenerate_Click(object sender, System.EventArgs e)
		{
			try
			{
				if( sampleGridControl1.Items.Count > 0 )
				{
					this.Cursor = Cursors.WaitCursor;

					btnGenerate.Enabled = false;

					sampleGridControl1.StartEndSort();

					// The flattened leaf list from InitControls is sent, not the raw grid items,
					// so range containers themselves are not reported.
					bool		bSuccess = DoOperation( cmbFormat.SelectedItem as IPlugInReport, m_basePWObjectList );

					// The format is saved under Report/format only after a successful request.
					if( bSuccess )
					{
						ConfigFile		CfgFile = new ConfigFile();
						CfgFile.SetString( "Report", "format", ( cmbFormat.SelectedItem as IPlugInReport ).FormatID );
					}
				}
				else
				{
					ModelessMessageBox.Show( resourceManager.GetString( "srNoRangesSelected" ) );
				}
			}
			catch( Exception curException )
			{
				ShowError( curException );
			}
			finally
			{
				// Runs on every path, restoring the cursor and re-enabling the button.
				this.Cursor = Cursors.Default;
				btnGenerate.Enabled = true;
			}
		}

		private void frmReport_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			sampleGridControl1.Clear();
		}

		private NativeList			m_lstNatives = new NativeList();
		private ArrayList			m_arReportPlugIns;
		private ArrayList			m_basePWObjectList;
		private System.Windows.Forms.GroupBox groupBox1;
		
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Localized strings come from the assembly's DalleRex.Reporting.Language resources, shared
		/// by all instances.
		/// </summary>
		private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager( "DalleRex.Reporting.Language", System.Reflection.Assembly.GetExecutingAssembly() );
		private System.Windows.Forms.Button btnGenerate;
		internal System.Windows.Forms.ComboBox cmbFormat;
		private System.Windows.Forms.Label label1;
		private SamRange.SampleGridControl sampleGridControl1;

		/// <summary>
		/// Any change in the grid's item count rebuilds the leaf list and the set of formats
		/// offered.
		/// </summary>
		private void sampleGridControl1_ListCountChanged( object sender, SamRange.SampleGridControlListCountChangeEventArgs e )
		{
			InitControls();
		}
	}

	/// <summary>
	/// Thrown by DoOperation for an empty list, and caught by that method's own handler.
	/// </summary>
	public class ReportException : ApplicationException
	{
		public ReportException( string astrMessage ) : base( astrMessage )
		{
		}

		public ReportException( string astrMessage, Exception ainnerException ) : base( astrMessage, ainnerException )
		{
		}
	}
}
