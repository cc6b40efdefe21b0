/*
 * Connects a host application to an internet SMS service. The constructor subscribes to the shared
 * InternetSMSInterface singleton's new-message event and builds three pieces: the traffic window,
 * the settings page and a two-button toolbar. The host then sets Host and calls Init. A later
 * "postinitall" command starts a worker thread that reads SMSProperties and then either connects
 * the interface or disconnects it. Incoming messages are broadcast to all plugins through the
 * host, and the public Error, Message, SentMessage and ReceivedMessage methods log into the
 * traffic window. Term unsubscribes and forces a disconnect.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;

using DalleRex.CommonLib;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace Valmebex.Logger.SMS.Internet
{
	public class InternetSMSPlugIn :  IPlugBI, IInternetSMSController 
	{
		public enum FormID:int
		{
			CheckMessages=0,
			Traffic,
		}

		/// <summary>
		/// Static, so all instances share one traffic window, and each constructor call replaces
		/// it.
		/// </summary>
		private static InternetTrafficFrm m_Traffic;
		/// <summary>
		/// Static like the traffic window; Error, the toolbar handler and Init dereference it, so
		/// Host must be set before they run.
		/// </summary>
		private static IHostBI m_objHost=null;
		private PWToolBar m_ToolBar=null;

		private DataBase m_Database;
		private SMSMessagingPropertiesControl m_SMSMsgProps;
		/// <summary>
		/// One shared interface object, which every instance of this class subscribes to and
		/// configures.
		/// </summary>
		private InternetSMSInterface m_Internet=InternetSMSInterface.Instance;

		public InternetSMSPlugIn()
		{
			// Term removes this handler with a new delegate of the same target and method, which
			// delegate equality matches.
			m_Internet.NewInternetSMS+=new InternetSMSInterface.NewSMSReceived(m_Internet_NewInternetSMS);
			m_Traffic=new InternetTrafficFrm(this);
			// The settings page gets this plugin so its Check Messages button can open a form
			// bound to it.
			m_SMSMsgProps = new SMSMessagingPropertiesControl(m_Traffic,this);
			CreateToolbar();
		}

		private void CreateToolbar()
		{
			ImageList imageList = new ImageList();
			System.Reflection.Assembly assem= System.Reflection.Assembly.GetAssembly(typeof(InternetSMSPlugIn));
			Bitmap bitmap = Valmebex.Utilities.ResourceManagerEx.GetImage("CheckMessages",assem,false);
			// Each bitmap is copied through a GDI handle and added with white as its transparent
			// colour; the order of the adds gives the image indexes 0 and 1 used by the buttons
			// below.
			imageList.Images.Add(System.Drawing.Image.FromHbitmap(bitmap.GetHbitmap()),Color.White);
			bitmap = Valmebex.Utilities.ResourceManagerEx.GetImage("Traffic",assem,false);
			imageList.Images.Add(System.Drawing.Image.FromHbitmap(bitmap.GetHbitmap()),Color.White);
            
			// An existing toolbar is kept as it is.
			if (m_ToolBar==null)
			{
				ToolStripButton checkMessagesButton = new ToolStripButton();
				checkMessagesButton.ImageIndex=0;
				checkMessagesButton.ToolTipText=ResMan.GetString("srCheckMessages");

				ToolStripButton trafficButton = new ToolStripButton();
				trafficButton.ImageIndex=1;
				trafficButton.ToolTipText=ResMan.GetString("srInternetSMSTraffic");

				m_ToolBar=new PWToolBar();
				m_ToolBar.Name="InternetSMSBar";
				// Item order matters: m_ToolBar_ButtonClick maps position 0 to Check Messages and
				// 1 to Traffic.
				m_ToolBar.Items.Add(checkMessagesButton);
				m_ToolBar.Items.Add(trafficButton);
				m_ToolBar.Font=new Font("Tahoma",9,FontStyle.Regular,GraphicsUnit.Point,0);
				m_ToolBar.ItemClicked+=new ToolStripItemClickedEventHandler(m_ToolBar_ButtonClick);
				m_ToolBar.ImageList=imageList;
			}
		}

		private void ConfigureInternetSMSInterface()
		{
			// Runs the configuration on a worker thread, so Exec returns without waiting for
			// Connect.
			Thread thread = new Thread(ConfigureInternetSMSInterfaceThread);
			thread.Start();
		}
		private void ConfigureInternetSMSInterfaceThread()
		{
			m_Internet.Controller=this;

			// Read fresh on each call rather than taken from the settings page's copy.
			SMSProperties properties=new SMSProperties();

			// Connects only when SMS is enabled and internet is selected; any other combination
			// disconnects, so turning either off and applying drops the connection.
			if (properties.EnableSMS && properties.Internet)
			{
				// With DBLoggersOnly set, the interface gets the site phone numbers; otherwise
				// PhoneNumbers is null.
				if (properties.DBLoggersOnly)
					m_Internet.PhoneNumbers=GetLoggerPhoneNumbers();
				else
					m_Internet.PhoneNumbers=null;

				m_Internet.Connect(properties);
			}
			else
			{
				m_Internet.Disconnect();
			}
		}

		/// <summary>
		/// Keeps the non-empty numbers of all sites outside the excluded family, duplicates
		/// included; when none qualify the result is an empty array.
		/// </summary>
		public string[] GetLoggerPhoneNumbers()
		{
			ArrayList arr=new ArrayList();

			foreach (PWObject o in Database.Manager.Sites)
			{
				//Exclude PrimeLog
				if (o.LoggerFamily != "PrimeLog" && o.PhoneNumber!="")
					arr.Add(o.PhoneNumber);
			}

			return (string[])arr.ToArray(typeof(string));
		}
		#region IPlugBI Members

		/// <summary>
		/// If read before Init has set the field, it creates and populates a separate DataBase, and
		/// Init then keeps that one because the field is no longer null.
		/// </summary>
		public DataBase Database
		{
			get
			{
				//constructor runs ahead of SetAppInfo
				if (m_Database == null)
				{
					m_Database = new DataBase("");
					m_Database.PopulateData(true);
				}
				return m_Database;
			}
		}

		public PWMenuItem[] MenuItems
		{
			get{return null;}
		}

		/// <summary>
		/// Needs Host first; the 'as' cast leaves the field null if the host's database is not a
		/// DataBase.
		/// </summary>
		public void Init()
		{
			//constructor runs ahead of SetAppInfo
			if (m_Database == null)
				m_Database = m_objHost.GetAppInfo().Database as DataBase;
		}

		public PWStatusBarPanel[] StatusBarPanels
		{
			get{return null;}
		}

		/// <summary>
		/// Check Messages builds a new form per call, Traffic returns the one shared window, and
		/// any other ID yields null.
		/// </summary>
		public IPlugInForm CreateForm(int iPlugInFormID, object objData)
		{
			IPlugInForm form=null;

			switch (iPlugInFormID)
			{
                case (int)FormID.CheckMessages:
					form=new CheckNewMessagesForm(this);
					break;
				case (int)FormID.Traffic:
					form=m_Traffic;
					break;
			}

			return form;
		}

		public PWTabPage[] PropertyPages
		{
			get
			{
				//Read props
				m_SMSMsgProps.LoadSettings();

				PWTabPage[] tabs=new PWTabPage[1];
				tabs[0]=new PWTabPage(ResMan.GetString("srSMSMessaging"),this,m_SMSMsgProps);
				return tabs;
			}
		}

		public PWToolBar[] ToolBars
		{
			get 
			{
				if (m_ToolBar==null)
					CreateToolbar();

				// Visibility follows the settings page's properties object: shown only with SMS
				// enabled and internet selected.
				if (!m_SMSMsgProps.Properties.EnableSMS || !m_SMSMsgProps.Properties.Internet)
					m_ToolBar.Visible=false;
				else
					m_ToolBar.Visible=true;
				
				PWToolBar[] toolBars=new PWToolBar[1];
				toolBars[0]=m_ToolBar;
				return toolBars;				
			}
		}

		public bool Support(string Action)
		{
			return false;
		}

		public void Term()
		{
			m_Internet.NewInternetSMS-=new InternetSMSInterface.NewSMSReceived(m_Internet_NewInternetSMS);

            //force disconnect
            m_Internet.Disconnect();
		}

		public IHostBI Host
		{
			get{return m_objHost;}
			set
			{
				m_objHost=value;
				// Also makes the host's main form the owner of the traffic window; a null host
				// throws here.
				m_Traffic.OwnerEx(m_objHost.MainForm);
			}
		}

		public string PlugID
		{
			get{return "InternetSMSPlugIn";}
		}
		public string Name
		{
			get{return "DalleRex (DalleRex Internet SMSr Plug-in)";}
		}

		public void ApplyProperties(object sender,PlugInPropertiesEventArgs e)
		{
			// Persists the page first, so the reconfiguration below reads the new settings; unlike
			// the startup path, it runs on the calling thread.
			m_SMSMsgProps.Save();

			if (!m_SMSMsgProps.Properties.EnableSMS || !m_SMSMsgProps.Properties.Internet)
				m_ToolBar.Visible=false;
			else
				m_ToolBar.Visible=true;

			//reconfigure InternetSMSInterface
			ConfigureInternetSMSInterfaceThread();

			m_Internet.LoadSettings();
		}

		/// <summary>
		/// Unknown commands, and "sendmessages" without a sequence of SMSTextMessage in ArgIn,
		/// return false.
		/// </summary>
		public bool Exec(PlugCmd Cmd)
		{
			bool success=false;

			switch (Cmd.Cmd)
			{
				case "postinitall":
					ConfigureInternetSMSInterface();
					break;
				case "isinternetsmsenabled":
					SMSProperties properties=new SMSProperties();
					// ArgOut is true only when SMS is enabled and internet is selected; the
					// command reports success either way.
					if (properties.EnableSMS)
					{
						bool connection=properties.Internet;
						Cmd.ArgOut=connection;
						success=true;
					}
					else
					{
						Cmd.ArgOut=false;
						success=true;
					}
					break;

				case "sendmessages":
					//send an array of SMS messages
					System.Collections.Generic.IEnumerable<DalleRex.CommonData.SMSTextMessage> messages = Cmd.ArgIn as System.Collections.Generic.IEnumerable<DalleRex.CommonData.SMSTextMessage>;
					if (messages == null)
						break;
					// Each message goes to its number's international form; an exception from
					// SendMessage propagates out of Exec.
					foreach (DalleRex.CommonData.SMSTextMessage message in messages)
						m_Internet.SendMessage(message.PhoneNumber.InternationalNumber, message.Content);
					success = true;
					break;
			}

			return success;
		}

		public string Version
		{
			get{ return "1.0.0.0";}
		}

		public PWContextMenuItem[] ContextMenuItems(string a_strLoggerFamily, PWObject objPWObject)
		{
			return null;
		}

		#endregion

		private void m_ToolBar_ButtonClick(object sender,ToolStripItemClickedEventArgs e)
		{
			// Clicks do nothing unless SMS is enabled with internet selected; the clicked button's
			// position picks the form.
			if (m_SMSMsgProps.Properties.EnableSMS && m_SMSMsgProps.Properties.Internet)
			{
				int iButtonIndex=m_ToolBar.Items.IndexOf(e.ClickedItem);

				switch (iButtonIndex)
				{
						//Check
					case 0:
						//Show Check Messages
						m_objHost.CreatePlugInForm(this,(int)FormID.CheckMessages,null,default(PlugInFormFlags));
						break;
						//Traffic
					case 1:
						//Show Traffic
						m_objHost.CreatePlugInForm(this,(int)FormID.Traffic,null,default(PlugInFormFlags));
						break;
				}
			}
		}

		public void Error(string msg)
		{
			// Does nothing while the traffic window is null; otherwise it logs and also raises a
			// host warning.
			if (m_Traffic != null)
			{ 
				m_Traffic.Log((int)InternetTrafficFrm.MessageType.Error,msg);
				m_objHost.WarningMessage(msg);
			}
		}

		public void Message(string msg)
		{
			if (m_Traffic != null)
				m_Traffic.Log((int)InternetTrafficFrm.MessageType.Information,msg);
		}

		public void SentMessage(DateTime time, string number, string message)
		{
			if (m_Traffic != null)
				m_Traffic.Sent(time,number,message);
		}

		public void ReceivedMessage(DateTime time, string number, string message)
		{
			if (m_Traffic != null)
				m_Traffic.Received(time,number,message);
		}

		/// <summary>
		/// Broadcasts the message to all plugins as "newinternetsmsmessage" and returns true once
		/// any reply's ArgOut text parses as true. Example: replies with ArgOut null, "False" and
		/// true give skip, false, true, so the loop stops at the third; text that is not a boolean
		/// leaves read false.
		/// </summary>
		private bool m_Internet_NewInternetSMS(object sender, InternetMessage message)
		{
			bool read = false;

			//send to each plugin
			PlugCmd cmd = new PlugCmd(null, "", "newinternetsmsmessage", message);
			ArrayList cmds = new ArrayList();
			m_objHost.ExecuteReturn(cmd, out cmds);
			if (cmds != null)
			{
				//look for a successful plugin handler
				foreach (PlugCmd c in cmds)
				{
					if (c != null && c.ArgOut != null)
					{ 
						bool.TryParse(c.ArgOut.ToString(), out read);
						if (read)
							break;
					}
				}
			}
			return read;
		}
	}
}
