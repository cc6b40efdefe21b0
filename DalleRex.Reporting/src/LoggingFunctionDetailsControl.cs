/*
 * Shows one logging function's description, readings type and logging interval in read-only
 * fields, plus any extra label and value pairs its config supplies. The constructor builds the
 * designer controls, fills the fixed fields, and then asks the config for "getreportcontrols"
 * info, passing each pair to AddCustomTextBox. AddCustomTextBox stacks each new box and label one
 * row below the last one, using the two public lists as row counters.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using Valmebex.Utilities;

using DalleRex.CommonData;
using DalleRex.PlugIn;

namespace DalleRex.Reporting
{
	public class LoggingFunctionDetailsControl : System.Windows.Forms.UserControl
	{
		public System.Windows.Forms.GroupBox groupBox1;
		public System.Windows.Forms.TextBox txtDescription;
		public System.Windows.Forms.TextBox txtDataType;
		public System.Windows.Forms.TextBox txtLoggingInterval;
		public System.Windows.Forms.Label lblLoggingInterval;
		public System.Windows.Forms.Label lblDataType;
		public System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.Panel pnlInfo;
		private System.ComponentModel.Container components = null;

		public static ResourceManagerEx		resourceManager = new ResourceManagerEx("DalleRex.Reporting.Language", System.Reflection.Assembly.GetExecutingAssembly());

		public ArrayList m_arCustomLabels = new ArrayList();
		public ArrayList m_arCustomTextBoxes = new ArrayList();
		
		/// <summary>
		/// The interval text is the number in the best-fitting unit followed by that unit's name.
		/// That text plus the readings type becomes both the control's Text and the description.
		/// </summary>
		public LoggingFunctionDetailsControl(IPlugBI objSourcePlugIn, LoggingFunctionConfig objLoggingFunctionConfig)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			string m_strLogInterval = string.Format("{0} {1}", LoggingFunction.GetMostAppropriateTimeUnits(objLoggingFunctionConfig.DataInterval), LoggingFunction.GetMostAppropriateTimeUnitsDesc(objLoggingFunctionConfig.DataInterval));
            
			this.Text = string.Format("{0} {1}", m_strLogInterval, objLoggingFunctionConfig.ReadingsType);
			txtDescription.Text = this.Text;
			txtDataType.Text = objLoggingFunctionConfig.ReadingsType.ToString();
			txtLoggingInterval.Text = m_strLogInterval;

			ArrayList arCustomArgs = new ArrayList();
			// The list holds label and value pairs, so the loop steps by two. Control IDs keep
			// only the letters of the label, so a label like "Max. Value 2" gives lblMaxValue and
			// txtMaxValue.
			if (objLoggingFunctionConfig.GetCustomLoggingFunctionInfo("getreportcontrols", ref arCustomArgs))
			{
				for(int iCount = 0; iCount < arCustomArgs.Count; iCount+=2)
				{
					string m_strLabelID = "";
					
					for(int iIndex = 0; iIndex < ((string)arCustomArgs[iCount]).Length; iIndex++)
					{
						if (Char.IsLetter((string)arCustomArgs[iCount], iIndex))
						{
							m_strLabelID += ((string)arCustomArgs[iCount])[iIndex];
						}
					}

					AddCustomTextBox("lbl" + m_strLabelID, (string)arCustomArgs[iCount], "txt" + m_strLabelID, (string)arCustomArgs[iCount+1]);
				}
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is disposed only on an explicit Dispose, not from the
			// finalizer path.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoggingFunctionDetailsControl));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pnlInfo = new System.Windows.Forms.Panel();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblLoggingInterval = new System.Windows.Forms.Label();
			this.txtDataType = new System.Windows.Forms.TextBox();
			this.txtLoggingInterval = new System.Windows.Forms.TextBox();
			this.lblDataType = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.pnlInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.AccessibleDescription = null;
			this.groupBox1.AccessibleName = null;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.BackgroundImage = null;
			this.groupBox1.Controls.Add(this.pnlInfo);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Font = null;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
			// 
			// pnlInfo
			// 
			this.pnlInfo.AccessibleDescription = null;
			this.pnlInfo.AccessibleName = null;
			resources.ApplyResources(this.pnlInfo, "pnlInfo");
			this.pnlInfo.BackgroundImage = null;
			this.pnlInfo.Controls.Add(this.txtDescription);
			this.pnlInfo.Controls.Add(this.lblDescription);
			this.pnlInfo.Controls.Add(this.lblLoggingInterval);
			this.pnlInfo.Controls.Add(this.txtDataType);
			this.pnlInfo.Controls.Add(this.txtLoggingInterval);
			this.pnlInfo.Controls.Add(this.lblDataType);
			this.pnlInfo.Font = null;
			this.pnlInfo.Name = "pnlInfo";
			// 
			// txtDescription
			// 
			this.txtDescription.AccessibleDescription = null;
			this.txtDescription.AccessibleName = null;
			resources.ApplyResources(this.txtDescription, "txtDescription");
			this.txtDescription.BackgroundImage = null;
			this.txtDescription.Font = null;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.ReadOnly = true;
			// 
			// lblDescription
			// 
			this.lblDescription.AccessibleDescription = null;
			this.lblDescription.AccessibleName = null;
			resources.ApplyResources(this.lblDescription, "lblDescription");
			this.lblDescription.Font = null;
			this.lblDescription.Name = "lblDescription";
			// 
			// lblLoggingInterval
			// 
			this.lblLoggingInterval.AccessibleDescription = null;
			this.lblLoggingInterval.AccessibleName = null;
			resources.ApplyResources(this.lblLoggingInterval, "lblLoggingInterval");
			this.lblLoggingInterval.Font = null;
			this.lblLoggingInterval.Name = "lblLoggingInterval";
			// 
			// txtDataType
			// 
			this.txtDataType.AccessibleDescription = null;
			this.txtDataType.AccessibleName = null;
			resources.ApplyResources(this.txtDataType, "txtDataType");
			this.txtDataType.BackgroundImage = null;
			this.txtDataType.Font = null;
			this.txtDataType.Name = "txtDataType";
			this.txtDataType.ReadOnly = true;
			// 
			// txtLoggingInterval
			// 
			this.txtLoggingInterval.AccessibleDescription = null;
			this.txtLoggingInterval.AccessibleName = null;
			resources.ApplyResources(this.txtLoggingInterval, "txtLoggingInterval");
			this.txtLoggingInterval.BackgroundImage = null;
			this.txtLoggingInterval.Font = null;
			this.txtLoggingInterval.Name = "txtLoggingInterval";
			this.txtLoggingInterval.ReadOnly = true;
			// 
			// lblDataType
			// 
			this.lblDataType.AccessibleDescription = null;
			this.lblDataType.AccessibleName = null;
			resources.ApplyResources(this.lblDataType, "lblDataType");
			this.lblDataType.Font = null;
			this.lblDataType.Name = "lblDataType";
			// 
			// LoggingFunctionDetailsControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.groupBox1);
			this.Font = null;
			this.Name = "LoggingFunctionDetailsControl";
			this.groupBox1.ResumeLayout(false);
			this.pnlInfo.ResumeLayout(false);
			this.pnlInfo.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Each box is added to the list before it is placed, so the count is 1 for the first box.
		/// With the interval box at Top 40 and height 20, the first custom box goes at 64 and the
		/// second at 88. Tab order continues on from the interval box.
		/// </summary>
		public void AddCustomTextBox(string strLabelID, string strLabel, string strTextBoxID, string strValue)
		{
			TextBox objNewTextBox = new TextBox();
			
			m_arCustomTextBoxes.Add(objNewTextBox);

			pnlInfo.Controls.Add(objNewTextBox);
			objNewTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			objNewTextBox.Location = new Point(txtLoggingInterval.Left, txtLoggingInterval.Top + ((txtDataType.Height+4) * m_arCustomTextBoxes.Count));
			objNewTextBox.Name = strTextBoxID;
			objNewTextBox.ReadOnly = true;
			objNewTextBox.Size = txtLoggingInterval.Size;
			objNewTextBox.TabIndex = txtLoggingInterval.TabIndex + m_arCustomTextBoxes.Count;
			objNewTextBox.Text = strValue;


			Label objNewLabel = new Label();

			pnlInfo.Controls.Add(objNewLabel);
			m_arCustomLabels.Add(objNewLabel);
			// Labels step by the same row step as the text boxes.
			// Because of this, label and box rows stay aligned as more fields are added.
			objNewLabel.Location = new Point(lblLoggingInterval.Left, lblLoggingInterval.Top + ((txtDataType.Height+4) * m_arCustomLabels.Count));
			objNewLabel.Name = strLabelID;
			objNewLabel.Size = lblLoggingInterval.Size;
			// Labels are 50 pixels wider than the interval label, and all of them share tab index
			// 3.
			objNewLabel.Width+=50;
			objNewLabel.TabIndex = 3;
			objNewLabel.Text = strLabel;
		}

        /// <summary>
        /// Empty handler, wired to the group box's Enter event in InitializeComponent.
        /// </summary>
        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }
	}
}
