using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using DalleRex.PlugIn;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;



namespace QuateNex
{
	//Plug host
	public class PlugHost : DalleRex.PlugIn.IHostBI, DalleRex.PlugIn.IPlugBI
	{
		const string m_strHOSTID = "Host";
		const string m_strHOSTNAME = "Host switchboard";
		const string m_strHOSTVERSION = "1.00.00.00";

		private System.Threading.SynchronizationContext m_SyncContext;

		// ToolStrip
		private ToolStrip m_objToolStrip;

		// Array of PlugInFormInfo items, one for each open plug-in window.
		private ArrayList m_arPlugInForms = new ArrayList();

		// Culture-specific resources
		static System.Resources.ResourceManager resourceManager =
			new System.Resources.ResourceManager("DalleRex.Language", System.Reflection.Assembly.GetExecutingAssembly());


		/////////////////////////////////////////////////////////////
		public PlugHost()
		{
			// Created in the constructor, so it captures the thread that constructs the host;
			// GetSynchronizationContext hands this same instance to callers for marshalling work
			// back to that thread.
			m_SyncContext = new System.Windows.Forms.WindowsFormsSynchronizationContext();
		}

		// Plugin IDl
		string DalleRex.PlugIn.IPlugBI.PlugID
		{
			get
			{
				return m_strHOSTID;
			}
		}

		// Plugin name
		string DalleRex.PlugIn.IPlugBI.Name
		{
			get
			{
				return m_strHOSTNAME;
			}
		}

		// Plugin version
		string DalleRex.PlugIn.IPlugBI.Version
		{
			get
			{
				return m_strHOSTVERSION;
			}
		}

		// Support
		bool DalleRex.PlugIn.IPlugBI.Support(string strAction)
		{
			return false;
		}

		
		// Old host property
		DalleRex.PlugIn.IHostBI DalleRex.PlugIn.IPlugBI.Host
		{
			set
			{
			}
			get
			{
				return this;
			}
		}


		// Plugin initialization
		void DalleRex.PlugIn.IPlugBI.Init()
		{ 
		}

		// Plugin termination.
		void DalleRex.PlugIn.IPlugBI.Term()
		{ 
		}

		// Create plugin form not supported.
		DalleRex.PlugIn.IPlugInForm DalleRex.PlugIn.IPlugBI.CreateForm (int	iPlugInFormIndex, object objData)
		{
			return null;
		}

		// Status bar panels of the plugin.
		DalleRex.PlugIn.PWStatusBarPanel[] DalleRex.PlugIn.IPlugBI.StatusBarPanels
		{
			get
			{
				return null;
			}
		}

		// Tool bars of the plugin.
		DalleRex.PlugIn.PWToolBar[]	DalleRex.PlugIn.IPlugBI.ToolBars
		{
			get
			{
				return null;
			}
		}

		// Menu entries of the plugin.
		DalleRex.PlugIn.PWMenuItem[] DalleRex.PlugIn.IPlugBI.MenuItems
		{
			get
			{
				return null;
			}
		}

		// Context menu items for this plugin.
		DalleRex.PlugIn.PWContextMenuItem[] DalleRex.PlugIn.IPlugBI.ContextMenuItems (string a_strLoggerName, PWObject objPWObject)
		{
			return null;
		}

		// Property pages of the plugin
		DalleRex.PlugIn.PWTabPage[] DalleRex.PlugIn.IPlugBI.PropertyPages
		{
			get
			{
				return null;
			}
		}

		//Plugin command execution
		bool DalleRex.PlugIn.IPlugBI.Exec (DalleRex.PlugIn.PlugCmd	a_objPlugCommand)
		{
			bool fResult = false;

			try 
			{
				String strCommand;

				// Try to get the command name
				strCommand = a_objPlugCommand.Cmd;
				if (  strCommand != null ) 
				{
					if(strCommand.Equals("showerror"))
					{
						Exception e = (Exception)a_objPlugCommand.ArgIn;
						ErrorView	dlgError = new ErrorView(e);
						dlgError.SaveErrorLogger();
						dlgError.Show( "Error");
					}
					else if(strCommand.Equals("getreportplugins"))
					{
						//we have some request from reportview to list report plugins
						ArrayList	alRet = new ArrayList();
						foreach(PlugItem plugItem in Singleton.Instance.ReportPlugIns)
						{
							alRet.Add(plugItem.Instance);
						}
						a_objPlugCommand.ArgOut = alRet;
						fResult = true;
					}
					else if(strCommand.Equals("getimportexportplugins"))
					{
						// List the import/export plugins that support export
						ArrayList	alRet = new ArrayList();
						foreach(PlugItem plugItem in Singleton.Instance.ImportExportPlugIns)
						{
							// Every import/export plug-in is assumed to implement
							// IPlugInFileFormat; one that does not makes the cast yield null and
							// the whole command fails with PlugHostException.
							if((plugItem.Instance as DalleRex.PlugIn.IPlugInFileFormat).ExportSupport)
								alRet.Add(plugItem.Instance);
						}
						a_objPlugCommand.ArgOut = alRet;
						fResult = true;
					}
					else if(strCommand.Equals("createinstance"))
					{
						// Create an instance of the plugin type whose name ends with the given name
						String	strArgIn = (String)a_objPlugCommand.ArgIn;
						a_objPlugCommand.ArgOut = null;
						foreach(PlugItem plugItem in Singleton.Instance.Plugs)
						{
							try
							{
								if(plugItem != null && plugItem.Ass != null)
								{
									Type[] types = plugItem.Ass.Assmbly.GetTypes();
									foreach(Type type1 in types)
									{
												
										String strArgInForTypeCheck = strArgIn;
										// Only the text after the last occurrence of the
										// three-character sequence quote, slash, quote is matched;
										// if it is absent, the whole argument is used as the
										// suffix.
										Int32 intPos = strArgInForTypeCheck.LastIndexOf("'/'");
										if(intPos >= 0) strArgInForTypeCheck = strArgInForTypeCheck.Substring(intPos + 3);
										// Case-insensitive suffix match on the full type name, so
										// a short name such as "ReportView" can match
										// "Some.Namespace.ReportView"; the first matching type in
										// the first matching assembly wins.
										if(type1.ToString().ToUpper().EndsWith(strArgInForTypeCheck.ToUpper()))
										{
											a_objPlugCommand.ArgOut = plugItem.Ass.Assmbly.CreateInstance(type1.ToString());
											break;
										}
									}
									// Stops scanning further plug-ins once an instance was
									// created; a type that matches but fails to construct leaves
									// ArgOut null and the search goes on.
									if(a_objPlugCommand.ArgOut != null) break;
								}
							}
							catch{}
						}
						// Reports success even when no type matched; callers must check ArgOut for
						// null.
						fResult = true;
					}
					else if(strCommand.Equals("integratecontrol"))
					{
						Control objControl = (Control)a_objPlugCommand.ArgIn;

						objControl.Anchor = AnchorStyles.Top | AnchorStyles.Left;
						objControl.Dock = DockStyle.Fill; 

						// Add the browsing control to the main form
						Singleton.Instance.FormTop.AddBrowseControl(objControl);

						fResult = true;
					}
				}
			}
			catch(Exception e)
			{
				// Any failure inside a command, including a bad cast of ArgIn, reaches the caller
				// wrapped in PlugHostException with the original as inner exception.
				throw new PlugHostException( resourceManager.GetString("srHostexecerror"), e);
			}

			// False for a null command, for "showerror" and for any command name not handled here.
			return fResult;
		}

		
		// Plugin applying properties.
		void DalleRex.PlugIn.IPlugBI.ApplyProperties (object sender, DalleRex.PlugIn.PlugInPropertiesEventArgs e)
		{
		}
		


		//---------------------IHostBI----

		// Get an open plugin form of given plugin
		DalleRex.PlugIn.IPlugInForm DalleRex.PlugIn.IHostBI.GetPlugInForm (DalleRex.PlugIn.IPlugBI objSourcePlugIn, int iFormID)
		{
			DalleRex.PlugIn.IPlugInForm	objPlugInForm = null;

			foreach (PlugInFormInfo plugInFormInfo in m_arPlugInForms)
			{
				if(plugInFormInfo.SourcePlugIn == objSourcePlugIn && plugInFormInfo.FormID == iFormID)
				{
					objPlugInForm = plugInFormInfo.PlugInForm;
					break;
				}
			}

			return objPlugInForm;
		}

		DalleRex.PlugIn.IPlugInForm DalleRex.PlugIn.IHostBI.CreatePlugInForm (DalleRex.PlugIn.IPlugBI objSourcePlugIn, int iFormID)
		{
			return ((DalleRex.PlugIn.IHostBI)this).CreatePlugInForm(objSourcePlugIn, iFormID, null, PlugInFormFlags.None);
		}

		DalleRex.PlugIn.IPlugInForm DalleRex.PlugIn.IHostBI.CreatePlugInForm (DalleRex.PlugIn.IPlugBI objSourcePlugIn, int iFormID, object objData)
		{
			return ((DalleRex.PlugIn.IHostBI)this).CreatePlugInForm(objSourcePlugIn, iFormID, objData, PlugInFormFlags.None);
		}

		DalleRex.PlugIn.IPlugInForm DalleRex.PlugIn.IHostBI.CreatePlugInForm (DalleRex.PlugIn.IPlugBI objSourcePlugIn, int iFormID, object objData, DalleRex.PlugIn.PlugInFormFlags ePlugInFormFlags)
		{
			DalleRex.PlugIn.IPlugInForm	objPlugInForm = ((DalleRex.PlugIn.IHostBI)this).GetPlugInForm(objSourcePlugIn, iFormID);
			bool		bShow = false;

			// An open form for the same plug-in and form id is reused instead of creating a second
			// one.
			if(objPlugInForm == null)
			{
				// Create plugin form
				objPlugInForm = objSourcePlugIn.CreateForm(iFormID, objData);
				// A properties-only form only serves a property page: it is neither kept nor shown.
				if((ePlugInFormFlags & PlugInFormFlags.PropertiesOnly) != 0)
					return objPlugInForm;
				if(objPlugInForm != null)
				{
					// New plugin form created, now integrate it.
					if(objPlugInForm.SourcePlugIn != null)
					{
						// Source plugin available for save and restore
						// Save the source plug in and the resource id in the PlugInFormInfo structure
						bShow = true;
						// Recorded before the form is shown so a later GetPlugInForm finds it and
						// PlugInFormClosed can remove it.
						m_arPlugInForms.Add(new PlugInFormInfo(objPlugInForm, objSourcePlugIn, iFormID));

						// Create the event handler
						if(bShow)
						{
							// Set the connection for catching the click on the close button
							((Form)objPlugInForm).Hide(); 
							((Form)objPlugInForm).Closed += new EventHandler (this.PlugInFormClosed);
							// Do not show the form now
						}

						// Update the plugin resources
						if((ePlugInFormFlags & PlugInFormFlags.DONT_DISPLAY_FORM) == 0)
						{
							Singleton.Instance.FormTop.UpdatePlugInFormResources(objPlugInForm);
						}

						// else: this function does not show the window; hence it keeps 
						// showing the located toolbars and menu items

						// Integrate the form and show the plugin form
						if(bShow)
						{
							// With DONT_DISPLAY_FORM the form is made an MDI child but left
							// hidden, and the plug-in resources of the main window are left
							// unchanged.
							bShow = IntegrateForm( (Form)objPlugInForm, (ePlugInFormFlags & PlugInFormFlags.DONT_DISPLAY_FORM) == PlugInFormFlags.DONT_DISPLAY_FORM);
						}
					}
					else
						throw new Exception("No source plug-in associated with plug-in form");
				}
			}
			else
			{
				// There is an existing instance of given plugin form.
				bShow = true;
			}

			// Show the plugin that was just created.
			if(objPlugInForm != null && (ePlugInFormFlags & (PlugInFormFlags.DONT_DISPLAY_FORM | PlugInFormFlags.PropertiesOnly)) == 0)
			{
				// For a new form IntegrateForm has already shown it; this second Show also brings
				// a reused form to the front.
				if(bShow)
				{
					((Form)objPlugInForm).Show();
					((Form)objPlugInForm).BringToFront(); 
				}
			}
		
			return objPlugInForm;
		}


		// Excecute command for plugins
		bool DalleRex.PlugIn.IHostBI.Execute (DalleRex.PlugIn.PlugCmd aobjIn)
		{
			bool	f;
			ArrayList aobjOut;

			f = ((DalleRex.PlugIn.IHostBI)this).ExecuteReturn( aobjIn,out aobjOut);
			// ArgOut is cleared after routing, so callers of Execute never see output; use
			// ExecuteReturn to receive results.
			aobjIn.ArgOut = null;

			return f;
		}
		bool DalleRex.PlugIn.IHostBI.ExecuteReturn (DalleRex.PlugIn.PlugCmd aobjIn, out ArrayList aobjOut)
		{
			bool	f = false;
			aobjOut = null;

			// Both the command name and the target id are required before routing; either being
			// null throws without calling any plug-in.
			if(aobjIn.Cmd == null)
			{
				throw new PlugHostException( resourceManager.GetString("srErrorNullCmdPassed"));
			}

			if(aobjIn.TargetID == null )
			{
				throw new PlugHostException( resourceManager.GetString("srErrorNullCmdTargetIDPassed"));
			}
		
			try
			{				
				f = Singleton.Instance.Plugs.Executes( aobjIn, out aobjOut);
			}
			catch(Exception e)
			{
				throw new PlugHostException(string.Format("{0} '{1}'",resourceManager.GetString("srErrorprocessingcommand"),aobjIn.Cmd), e);
			}

			return f;
		}

		// Register plugs into the host
		bool DalleRex.PlugIn.IHostBI.Register (DalleRex.PlugIn.IPlugBI	objPlug)
		{
			bool r = false;
			try
			{
				bool found = false;

				foreach(PlugItem k in Singleton.Instance.Plugs)
				{
					// Duplicates are detected by object identity only, so two separate instances
					// of the same plug-in type are both registered.
					if ( Object.ReferenceEquals(k.Instance, objPlug) ) 
					{
						found = true;
						break;

					}
				}

				// Items plug-in is added even if there exists the same assembly.

				if(! found)
				{
					PlugItem item;

					item = new PlugItem();
				
					item.Instance = objPlug;
					Singleton.Instance.Plugs.Add( item);
					// Returns false, without throwing, when the same instance is already
					// registered.
					r = true;
				}
			}
			catch(Exception e)
			{
				throw new PlugHostException( resourceManager.GetString("srHostregistererror"), e);
			}

			return r;
		}

		HostAppInfo DalleRex.PlugIn.IHostBI.GetAppInfo()
		{
			HostAppInfo objHAI = new HostAppInfo (Singleton.Instance.FormTop, Singleton.Instance.Database);
			return objHAI;
		}

		System.Windows.Forms.Form DalleRex.PlugIn.IHostBI.MainForm 
		{
			get 
			{
				return Singleton.Instance.FormTop;
			}
		}

		// Get the context menu items of the plugins for a specified PWObject.
		DalleRex.PlugIn.PWContextMenuItem[] DalleRex.PlugIn.IHostBI.GetPlugInContextMenuItems(string a_strLoggerFamily, PWObject objPWObject)
		{
			ArrayList arMenuItems = new ArrayList();
			DalleRex.PlugIn.IPlugBI objPlugInterface;
			DalleRex.PlugIn.PWContextMenuItem[] menuItems;

			// Collect menu items of all plugins
			foreach(PlugItem objPlugItem in Singleton.Instance.Plugs)
			{
				// A registered item whose Instance is not an IPlugBI makes this null and the next
				// call throws.
				objPlugInterface = objPlugItem.Instance as DalleRex.PlugIn.IPlugBI;
				menuItems = objPlugInterface.ContextMenuItems(a_strLoggerFamily, objPWObject);
				if(menuItems != null)
				{
					foreach(DalleRex.PlugIn.PWContextMenuItem menuItem in menuItems)
					{
						arMenuItems.Add(menuItem);
					}
				}
			}

			// Convert ArrayList to an array
			DalleRex.PlugIn.PWContextMenuItem[] pwArray = new DalleRex.PlugIn.PWContextMenuItem[arMenuItems.Count];
			// Items keep plug-in registration order, then each plug-in's own order; the result is
			// empty, never null, when no plug-in supplies items.
			for(int i=0; i < pwArray.Length; i++)
			{
				pwArray[i] = (DalleRex.PlugIn.PWContextMenuItem)arMenuItems[i];
			}
			return pwArray;
		}

		// Create a plugin form in MDI manner
		private bool IntegrateForm( Form	frmPlugIn, bool bShowHidden)
		{
			frmPlugIn.TopMost = false;
			// Setting MdiParent before Show makes the plug-in window open inside the main window
			// rather than as a separate top-level window.
			frmPlugIn.MdiParent = (Form)Singleton.Instance.FormTop;

			// Arrange all mdi forms
			frmPlugIn.LayoutMdi ( MdiLayout.ArrangeIcons);

			bool showForm = bShowHidden;
			if(!bShowHidden)
			{
				
				try
				{
					frmPlugIn.Show();
					// A form may ask to be closed right after creation; it is then closed and not
					// positioned, and false is returned.
					if((frmPlugIn as DalleRex.PlugIn.IPlugInForm).CloseAfterCreate)
					{
						showForm = false;
						frmPlugIn.Close();
					}
					else
					{
						showForm = true;
					}
				}
				catch(InvalidOperationException)
				{
				}

				// Position the new plugin form
				if(showForm && !bShowHidden)
				{
					PlugInFormPosition posPlugInForm;
					// Try to find a position for the new plugin form
					posPlugInForm = Singleton.Instance.FormTop.FindPlugInFormPosition (frmPlugIn);
					// A stored position is looked up by the form and restored only if one was
					// saved when an earlier window of the same kind closed.
					if(posPlugInForm != null)
					{
						// Restore the stored position of the plugin form
						frmPlugIn.Left = posPlugInForm.Left;
						frmPlugIn.Top = posPlugInForm.Top;
						frmPlugIn.Width = posPlugInForm.Width;
						frmPlugIn.Height = posPlugInForm.Height;
						frmPlugIn.WindowState = posPlugInForm.WindowState;
					}

					if(!bShowHidden)
					{
						frmPlugIn.Show();
						frmPlugIn.Focus();
					}
				}
				else
				{
					// Close the form which requests not to be shown
					frmPlugIn.Close();
				}
			}

			return showForm;
		}

		/// <summary>
        /// Shows a message as "Application running"
        /// </summary>
        /// <param name="strMessage">Message</param>
		void DalleRex.PlugIn.IHostBI.Message(string strMessage)
		{
			Singleton.Instance.FormTop.Message(strMessage);
		}

		/// <summary>
        /// Shows a message as "Net service"
        /// </summary>
        /// <param name="strMessage">Message</param>
		void DalleRex.PlugIn.IHostBI.InternetMessage(string strMessage)
		{
			Singleton.Instance.FormTop.InternetMessage(strMessage);
		}

		/// <summary>
        /// Set/UnSet visible to the messages panel
        /// </summary>
        /// <param name="bShow">bool Set/UnSet</param>
		void DalleRex.PlugIn.IHostBI.ShowMessages(bool bShow)
		{
			Singleton.Instance.FormTop.ShowMessages(bShow);
		}

        /// <summary>
        /// Adds new error message to the log
        /// </summary>
        /// <param name="showErrorWindow">Boolean value indicating whether the host should show an error window, or a non-blocking message in the statusbar is enough.</param>
        /// <param name="strMessage">Message</param>
        void DalleRex.PlugIn.IHostBI.ErrorMessage(bool showErrorWindow, string strMessage)
        {
            Singleton.Instance.FormTop.ErrorMessage(showErrorWindow, strMessage);
        }

		/// <summary>
		/// Adds new error message to the log
		/// </summary>
		/// <param name="strMessage">Message</param>
		void DalleRex.PlugIn.IHostBI.ErrorMessage( string strMessage)
		{
			Singleton.Instance.FormTop.ErrorMessage(true, strMessage);
		}

		/// <summary>
        /// Adds new warning message to the log
        /// </summary>
        /// <param name="strMessage">Message</param>
		void DalleRex.PlugIn.IHostBI.WarningMessage(string strMessage)
		{
			Singleton.Instance.FormTop.WarningMessage(strMessage);
		}

		/// <summary>
        /// Adds new debug message to the log
        /// </summary>
        /// <param name="strMessage">Message</param>
		void DalleRex.PlugIn.IHostBI.DebugMessage(string strMessage)
		{
			Singleton.Instance.FormTop.DebugMessage(strMessage);
		}

		
		public SynchronizationContext GetSynchronizationContext()
		{
			return m_SyncContext;
		}

		// Close the plugin form
		private void PlugInFormClosed (object sender, EventArgs e)
		{
			// Remove an item from the list of open plugin forms.
			foreach (PlugInFormInfo plugInFormInfo in m_arPlugInForms)
			{
				// Removing inside the foreach is allowed only because the loop breaks right after
				// the removal.
				if((DalleRex.PlugIn.IPlugInForm)sender == plugInFormInfo.PlugInForm)
				{
					// Remove the PlugInFormInfo structure from the array
					m_arPlugInForms.Remove(plugInFormInfo);
					break;
				}
			}

			Form		frmPlugInForm = (Form)sender;

			// Get the position information
			PlugInFormPosition		posPlugInForm = Singleton.Instance.FormTop.FindPlugInFormPosition (frmPlugInForm);
			// A new position entry is recorded only for a form closed in Normal state; a maximized
			// or minimized form with no stored entry saves nothing.
			if(posPlugInForm == null)
			{
				if(frmPlugInForm.WindowState == FormWindowState.Normal)
				{
					posPlugInForm = new PlugInFormPosition(frmPlugInForm.GetType().ToString(), frmPlugInForm.Left, frmPlugInForm.Top,
						frmPlugInForm.Width, frmPlugInForm.Height, frmPlugInForm.WindowState);
					Singleton.Instance.FormTop.PlugInFormPositions.Add(posPlugInForm);
				}
			}
			// Bounds are saved only in Normal state, so the last normal size survives closing
			// while maximized; the window state is always updated when an entry exists.
			if(frmPlugInForm.WindowState == FormWindowState.Normal)
			{
				posPlugInForm.Left = frmPlugInForm.Left;
				posPlugInForm.Top = frmPlugInForm.Top;
				posPlugInForm.Width = frmPlugInForm.Width;
				posPlugInForm.Height = frmPlugInForm.Height;
			}
			if(posPlugInForm != null)
				posPlugInForm.WindowState = frmPlugInForm.WindowState;

			// Determine if there are any MDI children left
			if(Singleton.Instance.FormTop.MdiChildren.Length == 1 && Singleton.Instance.FormTop.MdiChildren[0] == frmPlugInForm)
			{
				Singleton.Instance.FormTop.UpdatePlugInFormResources(null);
			}
		}

	}

	public class PlugInFormInfo 
	{
		/// <summary>
		/// Initialised to -1 but always overwritten by the constructor.
		/// </summary>
		public readonly int	FormID = -1;									// ID supplied by source plugin
		public readonly DalleRex.PlugIn.IPlugInForm	PlugInForm;
		public readonly DalleRex.PlugIn.IPlugBI		SourcePlugIn;

		// Constructor with set-able fields
		public PlugInFormInfo( DalleRex.PlugIn.IPlugInForm objPlugInForm, DalleRex.PlugIn.IPlugBI objSourcePlugIn, int iFormID) : base()
		{
			PlugInForm = objPlugInForm;
			SourcePlugIn = objSourcePlugIn;
			FormID = iFormID;
		}
	}
}
