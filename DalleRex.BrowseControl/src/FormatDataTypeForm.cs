using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace DalleRex.BrowseControl
{
	/// <summary>
	/// The Format Data Type window (a plug-in form of the browse panel): sets what a logging
	/// function measures and the units its readings are in (the readings are kept as they are),
	/// for the logging function, or for every logging function in the database of its name.
	/// </summary>
	public class FormatDataTypeForm : System.Windows.Forms.Form, IPlugInForm
	{
		private IPlugBI m_SourcePlugIn;
		private LoggingFunction m_LoggingFunction;

		private System.Windows.Forms.Label m_lblLoggingFunction;
		private System.Windows.Forms.Label m_lblType;
		private System.Windows.Forms.ComboBox m_cboType;
		private System.Windows.Forms.Label m_lblUnits;
		private System.Windows.Forms.ComboBox m_cboUnits;
		private System.Windows.Forms.CheckBox m_chkAllOfName;
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;

		public FormatDataTypeForm(IPlugBI sourcePlugIn, LoggingFunction loggingFunction)
		{
			InitializeComponent();
			m_SourcePlugIn = sourcePlugIn;
			foreach (LoggingFunctionEnum type in Distinct(typeof(LoggingFunctionEnum)))
			{
				m_cboType.Items.Add(new LoggingFunctionType(type));
			}
			foreach (DataUnitsEnum units in Distinct(typeof(DataUnitsEnum)))
			{
				m_cboUnits.Items.Add(new DataUnitsType(units));
			}
			LoggingFunction = loggingFunction;
		}

		private static List<object> Distinct(Type enumType)
		{
			List<object> values = new List<object>();
			foreach (object value in Enum.GetValues(enumType))
			{
				if (!values.Contains(value))
				{
					values.Add(value);
				}
			}
			return values;
		}

		/// <summary>The logging function shown; setting it shows its type and units.</summary>
		public LoggingFunction LoggingFunction
		{
			get { return m_LoggingFunction; }
			set
			{
				m_LoggingFunction = value;
				m_lblLoggingFunction.Text = value.SiteName + "\\" + value.FullDescription;
				m_chkAllOfName.Text = "Every logging function named '" + value.Name + "'";
				foreach (LoggingFunctionType type in m_cboType.Items)
				{
					if ((LoggingFunctionEnum)type == (LoggingFunctionEnum)value.Type)
					{
						m_cboType.SelectedItem = type;
					}
				}
				foreach (DataUnitsType units in m_cboUnits.Items)
				{
					if ((DataUnitsEnum)units == (DataUnitsEnum)value.DataUnits)
					{
						m_cboUnits.SelectedItem = units;
					}
				}
			}
		}

		private void m_btnOK_Click(object sender, EventArgs e)
		{
			DataBase db = m_SourcePlugIn.Host.GetAppInfo().Database as DataBase;
			List<LoggingFunction> changed = new List<LoggingFunction>();
			if (m_chkAllOfName.Checked)
			{
				foreach (PWObject node in db.RootPWObject.Select(delegate(PWObject obj) { return obj.IsLoggingFunction(); }, true))
				{
					LoggingFunction data = db.GetLoggedData(node);
					if (data != null && data.Name == m_LoggingFunction.Name)
					{
						changed.Add(data);
					}
				}
			}
			else
			{
				changed.Add(m_LoggingFunction);
			}
			foreach (LoggingFunction data in changed)
			{
				data.Type = (LoggingFunctionEnum)(LoggingFunctionType)m_cboType.SelectedItem;
				data.DataUnits = (DataUnitsEnum)(DataUnitsType)m_cboUnits.SelectedItem;
				// Handing the database its own function marks the site for saving and tells the
				// derived sites made from it.
				db.AddLoggingFunction(data);
			}
			Close();
		}

		private void m_btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		#region IPlugInForm

		public IPlugBI SourcePlugIn { get { return m_SourcePlugIn; } }
		public bool CloseAfterCreate { get { return false; } }
		public PWStatusBarPanel[] StatusBarPanels { get { return null; } }
		public PWToolBar[] ToolBars { get { return null; } }
		public PWTabPage[] PropertyPages { get { return null; } }

		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}

		#endregion

		private void InitializeComponent()
		{
			this.m_lblLoggingFunction = new System.Windows.Forms.Label();
			this.m_lblType = new System.Windows.Forms.Label();
			this.m_cboType = new System.Windows.Forms.ComboBox();
			this.m_lblUnits = new System.Windows.Forms.Label();
			this.m_cboUnits = new System.Windows.Forms.ComboBox();
			this.m_chkAllOfName = new System.Windows.Forms.CheckBox();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_lblLoggingFunction
			// 
			this.m_lblLoggingFunction.Location = new System.Drawing.Point(8, 8);
			this.m_lblLoggingFunction.Size = new System.Drawing.Size(320, 16);
			// 
			// m_lblType
			// 
			this.m_lblType.Location = new System.Drawing.Point(8, 35);
			this.m_lblType.Size = new System.Drawing.Size(80, 16);
			this.m_lblType.Text = "Data type";
			// 
			// m_cboType
			// 
			this.m_cboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cboType.Location = new System.Drawing.Point(96, 32);
			this.m_cboType.Name = "m_cboType";
			this.m_cboType.Size = new System.Drawing.Size(232, 21);
			// 
			// m_lblUnits
			// 
			this.m_lblUnits.Location = new System.Drawing.Point(8, 63);
			this.m_lblUnits.Size = new System.Drawing.Size(80, 16);
			this.m_lblUnits.Text = "Units";
			// 
			// m_cboUnits
			// 
			this.m_cboUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cboUnits.Location = new System.Drawing.Point(96, 60);
			this.m_cboUnits.Name = "m_cboUnits";
			this.m_cboUnits.Size = new System.Drawing.Size(232, 21);
			// 
			// m_chkAllOfName
			// 
			this.m_chkAllOfName.Location = new System.Drawing.Point(8, 90);
			this.m_chkAllOfName.Name = "m_chkAllOfName";
			this.m_chkAllOfName.Size = new System.Drawing.Size(320, 20);
			// 
			// m_btnOK
			// 
			this.m_btnOK.Location = new System.Drawing.Point(172, 120);
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.Size = new System.Drawing.Size(75, 23);
			this.m_btnOK.Text = "OK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.Location = new System.Drawing.Point(253, 120);
			this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
			this.m_btnCancel.Text = "Cancel";
			this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
			// 
			// FormatDataTypeForm
			// 
			this.AcceptButton = this.m_btnOK;
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(336, 151);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.m_lblLoggingFunction, this.m_lblType, this.m_cboType,
				this.m_lblUnits, this.m_cboUnits, this.m_chkAllOfName, this.m_btnOK, this.m_btnCancel });
			this.Text = Language.srFormatDataType;
			this.ResumeLayout(false);
		}
	}
}
