using DalleRex.CommonData;
using System.Windows.Forms;

namespace DalleRex.Reporting
{
	/// <summary>The site page of the site configuration report: the site's name, group, sub group and notes, and its logger's type, phone and serial number.</summary>
	public class SiteDetailsControl : DetailsControl
	{
		public Label lblSiteName, lblSubGroup, lblGroup, lblNotes, lblLoggerType, lblPhoneNumber, lblSerialNumber;
		public TextBox txtSiteName, txtSubGroup, txtGroup, txtNotes, txtLoggerType, txtPhoneNumber, txtSerialNumber;

		/// <param name="objSite">The site's node in the database (its group and sub group are shown); may be null.</param>
		public SiteDetailsControl(PWObject objSite, LoggerConfig objLoggerConfig) : base(resourceManager.GetString("srSiteDetails"))
		{
			PWObject objParent = objSite == null ? null : objSite.Parent;
			PWObject objSubGroup = objParent != null && objParent.DataObjectType == ObjectType.SubGroup ? objParent : null;
			PWObject objGroup = objSubGroup != null ? objSubGroup.Parent : objParent;
			txtSiteName = AddRow(resourceManager.GetString("srSitename"), objLoggerConfig.SiteName, out lblSiteName);
			txtSubGroup = AddRow(resourceManager.GetString("srSubGroup"), objSubGroup == null ? "" : objSubGroup.Name, out lblSubGroup);
			txtGroup = AddRow(resourceManager.GetString("srGroup"), objGroup != null && objGroup.DataObjectType == ObjectType.Group ? objGroup.Name : "", out lblGroup);
			txtNotes = AddRow(resourceManager.GetString("srNotes"), objLoggerConfig.Notes, out lblNotes);
			txtLoggerType = AddRow(resourceManager.GetString("srLoggerType"), objLoggerConfig.LoggerDescription, out lblLoggerType);
			txtPhoneNumber = AddRow(resourceManager.GetString("srPhoneNumber"), objLoggerConfig.PhoneNumber, out lblPhoneNumber);
			txtSerialNumber = AddRow(resourceManager.GetString("srSerialNumber"), objLoggerConfig.SerialNumber, out lblSerialNumber);
		}
	}
}
