/*
 * Exposes a settings check for SMS properties that reports true and leaves the passed properties
 * unchanged.
 */
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Valmebex.Logger.SMS.Internet {
	public class SettingsWizard {
		public SettingsWizard() { }
		public bool DetermineSettings(ref DalleRex.CommonLib.SMSProperties a_objSMSProperties) {
			return true;
		}
	}
}
