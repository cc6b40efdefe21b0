/*
 * A graph plug-in that the host drives through IPlugBI. Exec receives host commands and creates or
 * reuses the Graph form, then feeds it a whole object or logged data. CreateForm builds that form
 * as a GraphControl and wires its context menu into this class. PropertyPages and ApplyProperties
 * connect a GraphProperties page to the form. The form is never stored: every use asks the host
 * for it again. Init loads the grid and trace-thickness settings from the config file, and
 * GraphProperties writes them back.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Resources;

using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

using DalleRex.CommonLib;
using Valmebex.Utilities;

namespace DalleRex.Graph
{
	public class GraphInterface : IPlugBI
	{
		public GraphInterface ()
		{
		}
		private enum FormID
		{
			Graph
		}
		/// <summary>
		/// Looks up localised UI strings. It is static and shared by every instance, and TimeAxis
		/// uses the same base name.
		/// </summary>
		private static ResourceManager resourceManager = new ResourceManager("GraphControl.Language",Assembly.GetExecutingAssembly());

		//Local Member Variables
		private bool blnUseTraceThickness = false;
		/// <summary>
		/// Set from the config file in Init. GraphProperties reads it into its checkbox and writes
		/// it back on apply.
		/// </summary>
		public bool UseTraceThickness 
		{
			get{return blnUseTraceThickness;}//if already configured set
			set{blnUseTraceThickness = value;}
		}

		private IHostBI m_objHost = null;
		
		/// <summary>
		/// Holds the page built by the latest PropertyPages read, so ApplyProperties can recognise
		/// that page by reference.
		/// </summary>
		private GraphProperties m_objGraphProperties = null;

		//Local Member Fields
		private GraphControl m_frmGraph
		{
			// Each access asks the host for the form with FormID.Graph, so the result is null when
			// the host has no such form.
			get{return m_objHost.GetPlugInForm(this, (int)FormID.Graph) as GraphControl;}
		}

		#region IPlugBI Interface Members

		string DalleRex.PlugIn.IPlugBI.PlugID
		{
			get
			{
				return "Graph";
			}
		}

		string DalleRex.PlugIn.IPlugBI.Name
		{
			get
			{
				return "Graph (DalleRex Graph Plug-in)";
			}
		}

		string DalleRex.PlugIn.IPlugBI.Version
		{
			get
			{
				return "1.00.00";
			}
		}

		IHostBI DalleRex.PlugIn.IPlugBI.Host
		{
			get
			{
				return m_objHost;
			}
			set
			{
				m_objHost = value;
			}
		}

		bool DalleRex.PlugIn.IPlugBI.Exec(PlugCmd a_objPlugCommand)
		{
			bool rtn = false;

			switch (a_objPlugCommand.Cmd)
			{
				case "sentpwobject":
					// ArgIn must be a PWObject, or this cast throws.
					PWObject objPWO = (PWObject)a_objPlugCommand.ArgIn;
					// Graphing goes ahead only when the object has logging functions or events.
					// Otherwise a message naming the object is shown.
					if( DataBase.ContainsLoggingFunctions(objPWO, m_objHost) || DataBase.ContainsEvents(objPWO, m_objHost))
					{
						m_objHost.CreatePlugInForm(this, (int)FormID.Graph, null, PlugInFormFlags.None);
						// The trace count is read after the form exists but before GraphPWObject,
						// so comparing it afterwards shows whether traces were added.
						int iTracesCount = m_frmGraph.GraphWindow.GraphTraces.Count;
						m_frmGraph.GraphPWObject(objPWO);
						// For example, 2 traces before and 2 after gives true.
						bool blnSameTraceCount = (iTracesCount == m_frmGraph.GraphWindow.GraphTraces.Count);
						int iAttempted = m_frmGraph.m_iNewTracesAttempted;
						// A form that ends up with no traces is closed instead of being left
						// empty.
						if (m_frmGraph.GraphWindow.GraphTraces.Count == 0)
						{
							m_frmGraph.Close();
						}
						//if attempted to retrieve data, but not returned
						//sent from selected component
						#region No Data to Graph message
						if (blnSameTraceCount && iAttempted == 0)
						{
							// Reached when no trace was added and no retrieval was attempted. A
							// component with event-log children gets the message to graph events
							// separately. Everything else gets the plain no-data message.
							if (objPWO.DataObjectType == ObjectType.Component)
							{
								int iEventCount=0;
								foreach(PWObject o in objPWO.Children)
								{
									if(o.DataObjectType==ObjectType.EventLog)
										++iEventCount;
								}
								if(iEventCount>0)
								{
									ModelessMessageBox.Show(resourceManager.GetString("srGraphEventsSeparately"),
										resourceManager.GetString("srDalleRex"),MessageBoxButtons.OK, 
										MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
								}
								else
									ModelessMessageBox.Show(resourceManager.GetString("srNoDataToGraph"));
							}
							else
								ModelessMessageBox.Show(resourceManager.GetString("srNoDataToGraph"));
						}
						#endregion
					}
					else
					{
						ModelessMessageBox.Show(string.Format("{0}\n{1}",objPWO.Name,resourceManager.GetString("srNoLoggingFunctions")), resourceManager.GetString("srDalleRex"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
					}
					// Returns true for this command even when nothing was graphed.
					rtn = true;
					break;

				case "sentloggeddata":
					// ArgIn is expected to be a list with a LoggingFunction at 0 and a PWObject at
					// 1. A null list is ignored.
					ArrayList arData = (ArrayList)a_objPlugCommand.ArgIn;
					if (arData != null)
					{
						// Unlike the remote case, this branch does not create the form first.
						m_frmGraph.GraphLoggedData((LoggingFunction)arData[0], (PWObject)arData[1]);
					}
					rtn = true;
					break;
				case "graphremotedata":
					#region check if graph is created
					// Remote data creates the Graph form when the host has none yet.
					if (m_frmGraph == null)
					{
						m_objHost.CreatePlugInForm(this, (int)FormID.Graph, null, PlugInFormFlags.None);
					}
					if (m_frmGraph != null)
					{
						// Two argument shapes are accepted: a RemotePWObject whose PWObject data
						// is a LoggingFunction, or a bare LoggingFunction. Anything else leaves
						// the result false.
						RemotePWObject rPWO = a_objPlugCommand.ArgIn as RemotePWObject;
						if (rPWO != null)
						{
							object objData = rPWO.Data(DataTypes.PWObject);
							if (objData is LoggingFunction)
							{
								m_frmGraph.GraphLoggedData((LoggingFunction)objData, (RemotePWObject)rPWO);
								rtn = true;
							}
						}
						else if (a_objPlugCommand.ArgIn is LoggingFunction)
						{
							m_frmGraph.GraphLoggedData((LoggingFunction)a_objPlugCommand.ArgIn, (RemotePWObject)null);
							rtn = true;
						}
					}
					#endregion
					// Unknown commands fall through and return false.
					break;
			}
			return rtn;
		}
		#endregion

		bool DalleRex.PlugIn.IPlugBI.Support(string a_strAction)
		{
			// No actions are reported as supported.
			return false;
		}

		void DalleRex.PlugIn.IPlugBI.Init()
		{
			ConfigFile objConfig = new ConfigFile();
			// The current ShowGrid value is the default when the key is missing. Trace thickness
			// defaults to false.
			Axis.ShowGrid = objConfig.GetBoolean("Graph","showGrid",Axis.ShowGrid);
			blnUseTraceThickness = objConfig.GetBoolean("Graph","TraceThickness",false);
		}

		void DalleRex.PlugIn.IPlugBI.Term()
		{
		}

		DalleRex.PlugIn.IPlugInForm DalleRex.PlugIn.IPlugBI.CreateForm(int iPlugInFormID, object objData)
		{
			IPlugInForm objForm = null;
			// Any ID other than Graph returns null.
			FormID objFormID = (FormID) iPlugInFormID;
			switch (objFormID)
			{
				case FormID.Graph:
				{
					objForm = new GraphControl(this);
					GraphControl gc = objForm as GraphControl;
					// Each created form routes its context-menu clicks here, with the form itself
					// as sender.
					gc.ContextMenuItemClicked += new ContextMenuItemClickEventHandler(ContextMenuItemClick);
				}
				break;
			}
			return objForm;
		}

		DalleRex.PlugIn.PWStatusBarPanel[] DalleRex.PlugIn.IPlugBI.StatusBarPanels
		{
			get
			{
				// Null means no status bar panels; the toolbar and menu properties below do the
				// same.
				return null;
			}
		}

		DalleRex.PlugIn.PWToolBar[] DalleRex.PlugIn.IPlugBI.ToolBars
		{
			get
			{
				return null;
			}
		}

		DalleRex.PlugIn.PWMenuItem[] DalleRex.PlugIn.IPlugBI.MenuItems
		{
			get
			{
				return null;
			}
		}
		
		DalleRex.PlugIn.PWContextMenuItem[] DalleRex.PlugIn.IPlugBI.ContextMenuItems(string a_strLoggerFamily, PWObject objPWObject)
		{
			// Always the same single Graph item, whatever logger family or object is passed.
			PWContextMenuItem[] aobjContextmenu = new PWContextMenuItem[1];
			aobjContextmenu[0] = new PWContextMenuItem(resourceManager.GetString("srGraph"), ObjectType.Trace, this);
			return aobjContextmenu;
		}

		DalleRex.PlugIn.PWTabPage[] DalleRex.PlugIn.IPlugBI.PropertyPages
		{
			get
			{
				// Each read asks the host for a properties-only form and builds a new page that
				// replaces m_objGraphProperties. ApplyProperties therefore recognises only the
				// most recently built page.
				GraphControl objGraphControl = (GraphControl)m_objHost.CreatePlugInForm(this, (int)FormID.Graph, null, PlugInFormFlags.PropertiesOnly);
				m_objGraphProperties = new GraphProperties(objGraphControl);
				PWTabPage[] objTabPageControl = new PWTabPage[1];
				objTabPageControl[0] = new PWTabPage(resourceManager.GetString("srGraph"), this, m_objGraphProperties);
				return objTabPageControl;
			}
		}

		void DalleRex.PlugIn.IPlugBI.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
			if (m_frmGraph != null)
			{
				// Changes are applied only from the page built here. The legend is then rebuilt so
				// it shows the new values.
				if (e.PWTabPageControl.PropertyPageControl == m_objGraphProperties)
				{
					m_objGraphProperties.CheckChanges();
					m_frmGraph.ClearLegend();
					m_frmGraph.FillLegend();
				}
			}
		}

		#region IPlugInForm Related Functions

		public void UpdateControls()
		{
			// Uses the host's current Graph form. A null form is skipped by the overload.
			UpdateControls(m_frmGraph);
		}

		public void UpdateControls(GraphControl objGraphControl)
		{
			if ( objGraphControl != null)
			{
				objGraphControl.UpdateControls();
			}
		}

		#endregion

		#region Event Handlers
		private void ContextMenuItemClick(object sender, ContextMenuItemClickEventArgs e)
		{
			if (sender != null)
			{
				// The sender must be a GraphControl, as it is for forms wired in CreateForm.
				GraphControl curGraphControl = (GraphControl)sender;
				GraphMenuItem item = e.GraphMenuItem;
				
				switch (item)
				{
					case GraphMenuItem.mniZoomIn:
						// Each click toggles zoom-in mode, and UpdateControls refreshes the form's
						// controls to match.
						curGraphControl.GraphWindow.ZoomInMode = !(curGraphControl.GraphWindow.ZoomInMode);
						UpdateControls(curGraphControl);
						break;
					case GraphMenuItem.mniZoomOut:
						// Passes true only when the form is in Overlay mode.
						curGraphControl.GraphWindow.ZoomOut(curGraphControl.CurrentGraphMode == GraphWindow.GraphMode.Overlay);
						UpdateControls(curGraphControl);
						break;
					case GraphMenuItem.mniZoomRestore:
						curGraphControl.GraphWindow.RestoreGraph();
						UpdateControls(curGraphControl);
						break;
					case GraphMenuItem.mniInsertText:
						// Text labels can be added only in Normal mode; other modes show a message
						// instead.
						if(curGraphControl.GraphWindow.CurrentGraphMode==GraphWindow.GraphMode.Normal)
							curGraphControl.GraphWindow.CreateNewLabel(e.MousePosition);
						else
							ModelessMessageBox.Show(resourceManager.GetString("srCannotAddLabel"));
						break;
					case GraphMenuItem.mniPrint:
						// false prints directly, and the preview case below passes true.
						curGraphControl.GraphWindow.PrintGraph(false);
						break;
					case GraphMenuItem.mniPrintPreview:
						curGraphControl.GraphWindow.PrintGraph(true);
						break;
					case GraphMenuItem.mniRedraw:
						UpdateControls(curGraphControl);
						curGraphControl.GraphWindow.Invalidate();
						break;
					case GraphMenuItem.mniFileProperties:
						// The dialog lists the plug-in's pages first, then the form's pages. The
						// form's pages come from the host's current Graph form, not from the
						// sender.
						PropertiesForm objPropertiesForm = new PropertiesForm();
						
						//Add the Plug-In's related property pages
						foreach (PWTabPage objTabPage in ((IPlugBI)this).PropertyPages)
						{
							objPropertiesForm.AddTabPage(objTabPage);
						}
						
						//Add the Plug-In form's related property pages
						if (((IPlugInForm)m_frmGraph).PropertyPages != null)
						{
							foreach (PWTabPage objTabPage in ((IPlugInForm)m_frmGraph).PropertyPages)
							{
								objPropertiesForm.AddTabPage(objTabPage);
							}
						}

						objPropertiesForm.ShowDialog();
						break;
				}
			}
		}

		private void mniPrintPage_Click(object sender, EventArgs e)
		{
			// Routes printing through the context-menu handler, using the host's current Graph
			// form as sender.
			ContextMenuItemClick(m_frmGraph, new ContextMenuItemClickEventArgs(GraphMenuItem.mniPrint));
		}

		private void mniPrintPreview_Click(object sender, EventArgs e)
		{
			ContextMenuItemClick(m_frmGraph, new ContextMenuItemClickEventArgs(GraphMenuItem.mniPrintPreview));
		}
		#endregion
	}
}
