using System;
using System.Reflection;
using System.Windows.Forms;
using Valmebex.Utilities;

namespace QuateNex
{
	/// <summary>Help › About: program, version, copyright and how to reach the maker (or ADS).</summary>
	public class frmAbout : Form
	{
		public frmAbout()
		{
			ResourceManagerEx res = frmTop.resourceManager;
			bool ads = ADSUtilities.IsADSVersion();
			Text = res.GetString("srAbout");
			Width = 420;
			Height = 260;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;

			object[] copyright = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
			Label info = new Label();
			info.Dock = DockStyle.Fill;
			info.Padding = new Padding(12);
			info.Text = string.Join(Environment.NewLine, new string[] {
				res.GetString("srDalleRex"),
				Singleton.Instance.GetVersion(res.GetString("srVersion")),
				string.Format(res.GetString("srCopyright"), copyright.Length > 0 ? ((AssemblyCopyrightAttribute)copyright[0]).Copyright : DateTime.Now.Year.ToString()),
				"",
				res.GetString("strTelephone") + " " + res.GetString(ads ? "strADSphone" : "strPhoneNumber"),
				res.GetString("strFax") + " " + res.GetString(ads ? "strADSfax" : "strFaxNumber"),
				res.GetString("strEmail") + " " + res.GetString(ads ? "strADSemail" : "strLinkEmail"),
				res.GetString(ads ? "strADSwebPage" : "srValmebexWebSite") });

			Button ok = new Button();
			ok.Text = "OK";
			ok.Dock = DockStyle.Bottom;
			ok.DialogResult = DialogResult.OK;
			AcceptButton = ok;
			Controls.Add(info);
			Controls.Add(ok);
		}
	}
}
