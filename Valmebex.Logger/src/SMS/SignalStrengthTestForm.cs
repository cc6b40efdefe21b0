/*
 * Hosts a signal strength test for one SMS logger as a plug-in form. The constructor builds a
 * SignalStrengthTestControl sized above the designer buttons. It initialises the control with the
 * logger, the port settings when the link is serial, and the phone number, then subscribes to the
 * control's events. The Start button calls the control's Start, and the control's CanStart and
 * TestComplete events drive the button states. Result requests from the button or from outside
 * callers go through Invoke onto the form's thread before the control sends its get-result
 * command.
 */
namespace Valmebex.Logger.SMS
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Reflection;
	using System.Windows.Forms;
	using DalleRex.PlugIn;

	using Valmebex.Utilities;

	public class SignalStrengthTestForm : System.Windows.Forms.Form, DalleRex.PlugIn.IPlugInForm
	{
		private System.Windows.Forms.Button button1;
		private SignalStrengthTestControl m_signalStrengthTestControl;
		private System.Windows.Forms.Button m_btnStart;
		private System.Windows.Forms.Button btnRequestResults;
		/// <summary>
		/// Comms type captured at construction; the test-complete handler reads it to decide
		/// whether results are fetched at once.
		/// </summary>
		private CommsType m_enCommsType;
		private System.ComponentModel.Container components;
		private System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SignalStrengthTestForm));

		#region PlugInInfo
		void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}

		private IPlugBI m_objSourcePlugIn;

		IPlugBI IPlugInForm.SourcePlugIn
		{
			get{ return m_objSourcePlugIn;}
		}

		bool IPlugInForm.CloseAfterCreate
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// No status bar panels, toolbars or property pages are contributed; the host receives null
		/// for each.
		/// </summary>
		PWStatusBarPanel[] IPlugInForm.StatusBarPanels
		{
			get{ return null;}
		}

		PWToolBar[] IPlugInForm.ToolBars
		{
			get{ return null;}
		}

		PWTabPage[] IPlugInForm.PropertyPages
		{
			get{return null;}
		}
		#endregion

		#region Constructors

		public SignalStrengthTestForm(IPlugBI a_objSourcePlugIn, SMSLogger a_objSMSLogger, string a_strSiteName) 
		{
			this.m_objSourcePlugIn = a_objSourcePlugIn;
			// Must run before the layout below, which reads this.Width and button1.Top from the
			// designer values.
			InitializeComponent();

			this.Text = string.Format("{0} {1}", a_strSiteName, this.Text);
			this.m_signalStrengthTestControl = new SignalStrengthTestControl();
			this.m_signalStrengthTestControl.Left	= 20;
			this.m_signalStrengthTestControl.Top	= 20;
			// Margins are 20 on each side, so a 400-wide form gives a 360-wide control. The height
			// stops 40 above the top of button1 so the buttons stay clear, and the anchor then
			// lets the control grow with the form.
			this.m_signalStrengthTestControl.Width	= this.Width - (this.m_signalStrengthTestControl.Top * 2);
			this.m_signalStrengthTestControl.Height	= this.button1.Top - (this.m_signalStrengthTestControl.Top * 2);
			this.m_signalStrengthTestControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.Controls.Add(this.m_signalStrengthTestControl);

			m_enCommsType = a_objSMSLogger.CommsType;
			// Only a serial logger has port settings to pass; other comms types give the control
			// null.
			if (a_objSMSLogger.CommsType == CommsType.Serial)
			{
				this.m_signalStrengthTestControl.Init(a_objSMSLogger, a_objSMSLogger.SerialPort.Settings,	a_objSMSLogger.LoggerPhoneNumber);
			}
			else
			{
				this.m_signalStrengthTestControl.Init(a_objSMSLogger, null,	a_objSMSLogger.LoggerPhoneNumber);
			}
			this.m_signalStrengthTestControl.evtTestComplete += new SignalStrengthTestControl.TestComplete(m_signalStrengthTestControl_evtTestComplete);
			this.m_signalStrengthTestControl.evtCanStart += new SignalStrengthTestControl.CanStart( this.m_signalStrengthTestControl_evtCanStart );
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion
	
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalStrengthTestForm));
			this.button1 = new System.Windows.Forms.Button();
			this.m_btnStart = new System.Windows.Forms.Button();
			this.btnRequestResults = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.AccessibleDescription = null;
			this.button1.AccessibleName = null;
			resources.ApplyResources(this.button1, "button1");
			this.button1.BackgroundImage = null;
			this.button1.Font = null;
			this.button1.Name = "button1";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// m_btnStart
			// 
			this.m_btnStart.AccessibleDescription = null;
			this.m_btnStart.AccessibleName = null;
			resources.ApplyResources(this.m_btnStart, "m_btnStart");
			this.m_btnStart.BackgroundImage = null;
			this.m_btnStart.Font = null;
			this.m_btnStart.Name = "m_btnStart";
			this.m_btnStart.Click += new System.EventHandler(this.m_btnStart_Click);
			// 
			// btnRequestResults
			// 
			this.btnRequestResults.AccessibleDescription = null;
			this.btnRequestResults.AccessibleName = null;
			resources.ApplyResources(this.btnRequestResults, "btnRequestResults");
			this.btnRequestResults.BackgroundImage = null;
			this.btnRequestResults.Font = null;
			this.btnRequestResults.Name = "btnRequestResults";
			this.btnRequestResults.Click += new System.EventHandler(this.btnRequestResults_Click);
			// 
			// SignalStrengthTestForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.btnRequestResults);
			this.Controls.Add(this.m_btnStart);
			this.Controls.Add(this.button1);
			this.Font = null;
			this.Name = "SignalStrengthTestForm";
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers
		private void button1_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void m_btnStart_Click(object sender, System.EventArgs e)
		{
			// Start is disabled while the control's Start runs and re-enabled afterwards whatever
			// it returns. A successful start also disables the request button, if visible, until
			// the test completes.
			m_btnStart.Enabled = false;
			if (this.m_signalStrengthTestControl.Start())
			{
				if (btnRequestResults.Visible == true)
				{
					btnRequestResults.Enabled = false;
				}
			}
			m_btnStart.Enabled = true;
		}

		private void m_signalStrengthTestControl_evtCanStart( bool IsOK )
		{
			this.m_btnStart.Enabled = IsOK;
		}

		#endregion

		public void SetSignalStrength( int a_intSignalStrengthPercentage)
		{
			this.m_signalStrengthTestControl.SetSignalStrength(a_intSignalStrengthPercentage);
		}
		
		public void GetResults()
		{
			// Invoke runs SendGetResultCommand on the thread that owns the form's handle and
			// blocks until it returns, so this may be called from a non-UI thread.
			GetSendResults cb = new GetSendResults( this.SendGetResultCommand );
			this.Invoke(cb);
		}

		

		private delegate void GetSendResults();
		
		private void SendGetResultCommand()
		{
			this.m_signalStrengthTestControl.SendGetResultCommand(true);
		}

		private void btnRequestResults_Click(object sender, System.EventArgs e)
		{
			this.GetResults();
		}

		private void m_signalStrengthTestControl_evtTestComplete( bool a_blnGetResults )
		{
			
			// When results are requested and comms is anything other than SMS, they are fetched
			// straight away. An SMS logger, or no request, instead puts the control into its
			// result panel mode.
			if (a_blnGetResults && m_enCommsType != CommsType.SMS) 
			{
				this.GetResults();
			}
			else
			{
				this.m_signalStrengthTestControl.GetResultPanelMode();
			}
			m_btnStart.Enabled = true;
			if (btnRequestResults.Visible == true)
			{
				btnRequestResults.Enabled = true;
			}
		}

		/// <summary>
		/// Public entry for outside callers; like the button, it goes through GetResults and so
		/// through Invoke.
		/// </summary>
		public void RequestSignalStrengthTestResults()
		{
			this.GetResults();
		}
		static private ResourceManagerEx resourceManager = new ResourceManagerEx("Valmebex.Logger.Language", Assembly.GetExecutingAssembly());
	}
}
