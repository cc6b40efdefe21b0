/*
 * A properties page for one GraphControl. It edits the graph title, time-axis title, their
 * colours, the current trace colour, grid visibility and trace thickness. SetOwnerGraph copies the
 * graph's values into the controls. CheckChanges writes them back, saves grid and thickness to the
 * config file, and redraws. AddScaleAxisTab builds a tab holding an AxisControl for a given scale
 * axis.
 */
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Valmebex.Utilities;
using DalleRex.CommonData;
using DalleRex.PlugIn;
using System.Globalization;
using System.Resources;
using Azuria.Controls.ColorPicker;



namespace DalleRex.Graph
{
	public class GraphProperties : System.Windows.Forms.UserControl
	{
		private GraphControl m_objGraphControl;
		/// <summary>
		/// Collects the AxisControl instances that AddScaleAxisTab creates.
		/// </summary>
		private ArrayList m_arAxisControls = new ArrayList();
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtGraphTitle;
		private System.Windows.Forms.TextBox txtTimeAxisTitle;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox chkShowGrid;
		private ColorPicker cpGraphTitle, cpTimeAxis, cpTrace;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox chkThickness;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public GraphProperties(GraphControl a_objGraphControl)
		{
			//the colour picker returns localised colour names only when the
			//UI culture matches the current culture
			System.Threading.Thread.CurrentThread.CurrentUICulture = 
				System.Globalization.CultureInfo.CurrentCulture;
			// This call is required by the Windows.Forms Designer. 
			InitializeComponent();
			// Lists are assigned after InitializeComponent, which sets Items to null. They come
			// before SetOwnerGraph, so colours are selected from filled lists.
			cpGraphTitle.Items=new KnownColorCollection(KnownColorFilter.BasicColors);
			cpTimeAxis.Items=new KnownColorCollection(KnownColorFilter.BasicColors);
			cpTrace.Items=new KnownColorCollection(KnownColorFilter.BasicColors);
			SetOwnerGraph(a_objGraphControl);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GraphProperties));
			this.label1 = new System.Windows.Forms.Label();
			this.cpGraphTitle = new Azuria.Controls.ColorPicker.ColorPicker();
			this.cpTimeAxis = new Azuria.Controls.ColorPicker.ColorPicker();
			this.label2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.txtGraphTitle = new System.Windows.Forms.TextBox();
			this.txtTimeAxisTitle = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.chkShowGrid = new System.Windows.Forms.CheckBox();
			this.cpTrace = new Azuria.Controls.ColorPicker.ColorPicker();
			this.label3 = new System.Windows.Forms.Label();
			this.chkThickness = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cpGraphTitle
			// 
			resources.ApplyResources(this.cpGraphTitle, "cpGraphTitle");
			this.cpGraphTitle.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cpGraphTitle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cpGraphTitle.Items = null;
			this.cpGraphTitle.Name = "cpGraphTitle";
			// 
			// cpTimeAxis
			// 
			resources.ApplyResources(this.cpTimeAxis, "cpTimeAxis");
			this.cpTimeAxis.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cpTimeAxis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cpTimeAxis.Items = null;
			this.cpTimeAxis.Name = "cpTimeAxis";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// txtGraphTitle
			// 
			resources.ApplyResources(this.txtGraphTitle, "txtGraphTitle");
			this.txtGraphTitle.Name = "txtGraphTitle";
			// 
			// txtTimeAxisTitle
			// 
			resources.ApplyResources(this.txtTimeAxisTitle, "txtTimeAxisTitle");
			this.txtTimeAxisTitle.Name = "txtTimeAxisTitle";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// chkShowGrid
			// 
			resources.ApplyResources(this.chkShowGrid, "chkShowGrid");
			this.chkShowGrid.Name = "chkShowGrid";
			// 
			// cpTrace
			// 
			resources.ApplyResources(this.cpTrace, "cpTrace");
			this.cpTrace.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cpTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cpTrace.Items = null;
			this.cpTrace.Name = "cpTrace";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// chkThickness
			// 
			resources.ApplyResources(this.chkThickness, "chkThickness");
			this.chkThickness.Name = "chkThickness";
			// 
			// GraphProperties
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.chkThickness);
			this.Controls.Add(this.cpTrace);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.chkShowGrid);
			this.Controls.Add(this.txtTimeAxisTitle);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.txtGraphTitle);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cpTimeAxis);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cpGraphTitle);
			this.Controls.Add(this.label1);
			this.Name = "GraphProperties";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public void SetOwnerGraph(GraphControl a_objGraphControl)
		{
			m_objGraphControl = a_objGraphControl;

			cpGraphTitle.SelectedColor=m_objGraphControl.GraphWindow.TitleBrush.Color;
			cpTimeAxis.SelectedColor=m_objGraphControl.GraphWindow.TimeAxis.AxisColour;
			// With no current trace, the trace picker is disabled and keeps whatever value it had.
			cpTrace.Enabled = (m_objGraphControl.GraphWindow.CurrentTrace != null);
			if (cpTrace.Enabled)
			{
				cpTrace.SelectedColor = m_objGraphControl.GraphWindow.CurrentTrace.TracePen.Color;
			}
			
			txtGraphTitle.Text=m_objGraphControl.GraphWindow.Title;
			txtTimeAxisTitle.Text=m_objGraphControl.GraphWindow.TimeAxis.Label;
			
			chkShowGrid.Checked=Axis.ShowGrid;

			//TRACE THICKNESS
			chkThickness.Checked = (((IPlugInForm)m_objGraphControl).SourcePlugIn as GraphInterface).UseTraceThickness;
			// Thickness can be changed only while the graph has no traces: 0 traces enables it, 3
			// disables it.
			chkThickness.Enabled = (m_objGraphControl.GraphWindow.GraphTraces.Count==0)?true:false;
		}

		public void CheckChanges()
		{
			// Every value is written back even when unchanged.
			m_objGraphControl.GraphWindow.TitleBrush.Color=cpGraphTitle.SelectedColor;
			m_objGraphControl.GraphWindow.TimeAxis.AxisColour=cpTimeAxis.SelectedColor;
			if (m_objGraphControl.GraphWindow.CurrentTrace != null)
			{
				try
				{
					// A failure setting the trace pen colour is ignored, so the remaining settings
					// still apply.
					m_objGraphControl.GraphWindow.CurrentTrace.TracePen.Color=cpTrace.SelectedColor;
				}
				catch
				{
				}
			}			
			m_objGraphControl.GraphWindow.Title=txtGraphTitle.Text;
			m_objGraphControl.GraphWindow.TimeAxis.Label=txtTimeAxisTitle.Text;
			
			// ShowGrid is static on Axis, so the setting affects every graph.
			Axis.ShowGrid = chkShowGrid.Checked;
			(((IPlugInForm)m_objGraphControl).SourcePlugIn as GraphInterface).UseTraceThickness = chkThickness.Checked;
			ConfigFile objFile = new ConfigFile();
			// These are the same section and keys that GraphInterface.Init reads.
			objFile.SetBoolean("Graph","showGrid",Axis.ShowGrid);
			objFile.SetBoolean("Graph","TraceThickness",chkThickness.Checked);
			
			// The redraw comes last so it reflects all the values set above.
			m_objGraphControl.GraphWindow.UpdateGraph();
		}

		public TabPage AddScaleAxisTab(ScaleAxis a_objScaleAxis)
		{
			TabPage objreturnvalue=null;
			if (a_objScaleAxis!=null)
			{
				// A null axis returns null. Otherwise the tab is titled with the logging function
				// type followed by " Axis".
				objreturnvalue=new TabPage(new LoggingFunctionType(a_objScaleAxis.LoggingFunction).ToString()+" Axis");
				AxisControl objAxisControl=new AxisControl(a_objScaleAxis,m_objGraphControl.GraphWindow);
				m_arAxisControls.Add(objAxisControl);
				objreturnvalue.Controls.Add(objAxisControl);
				objAxisControl.Location = new Point(0,0);
				// The control takes the tab's size at creation; no anchoring is set here.
				objAxisControl.Size = new Size(objreturnvalue.Width,objreturnvalue.Height);
			}
			return objreturnvalue;
		}

	}
}
