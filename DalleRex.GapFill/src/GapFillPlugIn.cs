using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace DalleRex.GapFill
{
	/// <summary>
	/// The plug-in that joins GapFillCore to the program: after start-up it asks the logger
	/// plug-ins which families allow gap filling ("gapfillallowed"); its Gap Fill menu checks the
	/// database's sites for gaps and asks for them, each request going to the logger plug-ins as
	/// "fillgaps" with an ArrayList holding the GapsEventArgs. What was found and sent goes to the
	/// message log.
	/// </summary>
	public class GapFillPlugIn : IPlugBI
	{
		private const string MENU_TITLE = "Gap Fill";

		private IHostBI m_Host;
		private GapFillCore m_GapFillCore;
		private PWMenuItem[] m_MenuItems;

		public GapFillPlugIn()
		{
			m_MenuItems = new PWMenuItem[] {
				new PWMenuItem("Check Gaps", MENU_TITLE, this, new EventHandler(mnuCheckGaps_Click)),
				new PWMenuItem("Fill Gaps", MENU_TITLE, this, new EventHandler(mnuFillGaps_Click)) };
		}

		#region IPlugBI Members

		public string PlugID { get { return "GapFill"; } }
		public string Name { get { return MENU_TITLE; } }
		public string Version { get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }
		public IHostBI Host { get { return m_Host; } set { m_Host = value; } }

		public bool Support(string strAction)
		{
			return false;
		}

		public void Init()
		{
		}

		public void Term()
		{
		}

		/// <summary>
		/// On "postinitall" the core is made on the host's database and the families whose
		/// plug-ins answer "gapfillallowed" are listed in it.
		/// </summary>
		public bool Exec(PlugCmd cmd)
		{
			if (cmd.Cmd != "postinitall") return false;

			m_GapFillCore = new GapFillCore((DataBase)m_Host.GetAppInfo().Database);
			m_GapFillCore.SendGapRequest += new GapsEventHandler(m_GapFillCore_SendGapRequest);

			ArrayList results;
			m_Host.ExecuteReturn(new PlugCmd(this, "", "gapfillallowed", null), out results);
			List<string> families = new List<string>();
			foreach (PlugCmd result in results)
			{
				if (result.ArgOut is string) families.Add((string)result.ArgOut);
			}
			m_GapFillCore.UpdateLoggerList(families);
			m_Host.Message("Gap fill allowed for: " + (families.Count > 0 ? string.Join(", ", families.ToArray()) : "no logger family"));
			return true;
		}

		public IPlugInForm CreateForm(int formID, object data)
		{
			return null;
		}

		public PWStatusBarPanel[] StatusBarPanels { get { return null; } }
		public PWToolBar[] ToolBars { get { return null; } }
		public PWMenuItem[] MenuItems { get { return m_MenuItems; } }
		public PWTabPage[] PropertyPages { get { return null; } }

		public PWContextMenuItem[] ContextMenuItems(string loggerFamily, PWObject obj)
		{
			return null;
		}

		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}

		#endregion

		/// <summary>
		/// Checks every site of the database and reports the gaps now stored for each, of its own
		/// logging functions (a WMR site and its virtual site keep their gaps in one list).
		/// </summary>
		private void mnuCheckGaps_Click(object sender, EventArgs e)
		{
			PWObject root = m_GapFillCore.LocalDatabase.RootPWObject;
			m_GapFillCore.CheckGaps(root);
			int count = 0;
			foreach (PWObject site in root.Select(delegate(PWObject obj) { return obj.IsSite(); }, true))
			{
				foreach (Gaps gaps in m_GapFillCore.AssignConfigData(site).GapList)
				{
					if (m_GapFillCore.LocalDatabase.FindObject(gaps.LoggingFunctionName, ObjectType.LoggingFunction, site, false) == null)
						continue;
					m_Host.Message(string.Format("Gaps in {0}, {1}", site.Name, Describe(gaps)));
					count += gaps.GapPeriods.Count;
				}
			}
			m_Host.Message(string.Format("Check gaps: {0} gaps found", count));
		}

		/// <summary>Asks for the gaps of every site, with the default settings' scope.</summary>
		private void mnuFillGaps_Click(object sender, EventArgs e)
		{
			AutoGapSettings settings = new AutoGapSettings();
			settings.PwSettingsObject = m_GapFillCore.LocalDatabase.RootPWObject;
			int sent = m_GapFillCore.FillGapsRequest(new List<AutoGapSettings>(new AutoGapSettings[] { settings }));
			m_Host.Message(string.Format("Fill gaps: {0} messages sent", sent));
		}

		/// <summary>Hands the request on to the logger plug-ins and reports who took it.</summary>
		private void m_GapFillCore_SendGapRequest(object sender, GapsEventArgs e)
		{
			ArrayList results;
			m_Host.ExecuteReturn(new PlugCmd(this, "", "fillgaps", new ArrayList(new object[] { e })), out results);
			List<string> takenBy = new List<string>();
			foreach (PlugCmd result in results)
			{
				takenBy.Add(result.DestPlug.PlugID);
			}
			foreach (Gaps gaps in e.gapList)
			{
				m_Host.Message(string.Format("Fill gaps request for {0} taken by {1}, {2} messages sent; {3}",
					e.sitePWObject.Name, takenBy.Count > 0 ? string.Join(", ", takenBy.ToArray()) : "no logger plug-in",
					e.messagesSent, Describe(gaps)));
			}
		}

		private static string Describe(Gaps gaps)
		{
			List<string> periods = new List<string>();
			foreach (DateRange period in gaps.GapPeriods)
			{
				periods.Add(string.Format("{0:g} to {1:g}", period.Start, period.End));
			}
			return string.Format("{0}: {1} gaps {2}", gaps.LoggingFunctionName, gaps.GapPeriods.Count, string.Join("; ", periods.ToArray()));
		}
	}
}
