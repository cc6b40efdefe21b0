using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.PlugIn;
using Valmebex.Logger.PrimeMag.UI;
using Valmebex.SerialComms;

namespace Valmebex.Logger.PrimeProbe2.UI
{
	/// <summary>
	/// The PrimeProbe 2 menu: the basic setup wizard, the advanced pages, the full setup form, the
	/// PrimeMag's advanced pages, and the sensor's wake up, sleep, shipping mode and zero empty-pipe
	/// calibration. Every form gets its own sensor link on the serial port chosen on this plug-in's
	/// property page.
	/// </summary>
	public class PrimeProbe2PlugIn : IPlugBI
	{
		private enum FormID
		{
			Basic, Advanced, FullSetup, PrimeMagAdvanced
		}

		private static ResourceManager resourceManager = new ResourceManager("Valmebex.Logger.PrimeProbe2.UI.Language", Assembly.GetExecutingAssembly());

		private IHostBI m_objHost;
		private UserProperties m_UserProperties = new UserProperties();

		public string PlugID { get { return "PrimeProbe2"; } }
		public string Name { get { return "PrimeProbe 2"; } }
		public string Version { get { return "1.0.0.0"; } }
		public IHostBI Host { get { return m_objHost; } set { m_objHost = value; } }

		public bool Support(string strAction) { return false; }
		public void Init() { }
		public void Term() { }
		public bool Exec(PlugCmd cmd) { return false; }

		private PrimeProbe2Logger NewLogger()
		{
			return new PrimeProbe2Logger(new SerialPortSettings(m_UserProperties.Comport));
		}

		public IPlugInForm CreateForm(int formID, object data)
		{
			switch ((FormID)formID)
			{
				case FormID.Basic:
					return new ProgramBasic(NewLogger(), this);
				case FormID.Advanced:
					return new ProgramAdv(this, NewLogger());
				case FormID.PrimeMagAdvanced:
					return new PrimeMag.UI.ProgramAdv(this, NewLogger());
				case FormID.FullSetup:
					PrimeProbe2Program form = new PrimeProbe2Program(NewLogger(), this);
					if (form.StartReadback())
						return form;
					form.Dispose();
					break;
			}
			return null;
		}

		/// <summary>Sends one of the sensor's one-off commands and says how it went.</summary>
		private void SendCommand(PrimeProbe2Commands.Commands a_Command, string a_strSuccessKey)
		{
			PrimeProbe2Logger logger = NewLogger();
			Cursor.Current = Cursors.WaitCursor;
			bool sent = logger.Send(null, a_Command);
			Cursor.Current = Cursors.Default;
			MessageBox.Show(sent ? resourceManager.GetString(a_strSuccessKey) : string.Join("\r\n", logger.ErrorMessages.ToArray()), resourceManager.GetString("srPrimeProbe2"));
		}

		public PWMenuItem[] MenuItems
		{
			get
			{
				string group = resourceManager.GetString("srPrimeProbe2");
				return new PWMenuItem[]
				{
					new PWMenuItem(resourceManager.GetString("srBasic") + "...", group, this, delegate { m_objHost.CreatePlugInForm(this, (int)FormID.Basic); }),
					new PWMenuItem(resourceManager.GetString("srAdvanced") + "...", group, this, delegate { m_objHost.CreatePlugInForm(this, (int)FormID.Advanced); }),
					new PWMenuItem(resourceManager.GetString("srFullSetup") + "...", group, this, delegate { m_objHost.CreatePlugInForm(this, (int)FormID.FullSetup); }),
					new PWMenuItem(resourceManager.GetString("srPrimeMag") + "...", group, this, delegate { m_objHost.CreatePlugInForm(this, (int)FormID.PrimeMagAdvanced); }),
					new PWMenuItem("-", group, this),
					new PWMenuItem(resourceManager.GetString("srWakeUp"), group, this, delegate { SendCommand(PrimeProbe2Commands.Commands.WakeUp, "srWakeUpSuccess"); }),
					new PWMenuItem(resourceManager.GetString("srSleep"), group, this, delegate { SendCommand(PrimeProbe2Commands.Commands.Sleep, "srSleepSuccess"); }),
					new PWMenuItem(resourceManager.GetString("srShipping"), group, this, delegate { SendCommand(PrimeProbe2Commands.Commands.Shipping, "srShippingSuccess"); }),
					new PWMenuItem(resourceManager.GetString("srEmptyPipeCal") + "...", group, this, delegate
					{
						if (MessageBox.Show(resourceManager.GetString("srZeroEmptyPipeCal"), group, MessageBoxButtons.OKCancel) == DialogResult.OK)
							SendCommand(PrimeProbe2Commands.Commands.ZeroEmptyPipe, "srZeroEmptyPipeCalSuccess");
					})
				};
			}
		}

		public PWTabPage[] PropertyPages
		{
			get
			{
				PropertiesCtrl page = new PropertiesCtrl(m_UserProperties, new SerialPortSettings(m_UserProperties.Comport));
				return new PWTabPage[] { new PWTabPage(resourceManager.GetString("srPrimeProbe2"), this, page) };
			}
		}

		public PWStatusBarPanel[] StatusBarPanels { get { return null; } }
		public PWToolBar[] ToolBars { get { return null; } }
		public PWContextMenuItem[] ContextMenuItems(string loggerFamily, PWObject obj) { return null; }
		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e) { }
	}
}
