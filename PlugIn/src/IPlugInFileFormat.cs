using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DalleRex.CommonData;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// An import/export file format plug-in. The export plug-in gives it the output folder and
	/// its settings, then calls ExportObject with the selected object (whose selected span is the
	/// range) and itself, through whose host the format reaches the database; after the database
	/// keeps new data it calls the LoggingFunction and EventData overloads for automatic export.
	/// </summary>
	public interface IPlugInFileFormat
	{
		Encoding TextEncoding { get; set; }
		string FormatID { get; }
		string DisplayName { get; }
		string[] FileExtensions { get; }
		string FileTypeDescription { get; }
		ObjectType SupportedObjectTypes { get; }

		void GetSettings(XmlElement objXmlNode);
		void SaveSettings(XmlElement objXmlNode);
		string OutputPath { get; set; }

		bool ImportSupport { get; }
		LoggingFunction[] ImportFile(string strFilename);
		bool ExportSupport { get; }

		bool EnableAdvancedExportOptions { get; }
		bool EnableMinuteOfDayExportOption { get; }
		bool EnableSelectedLocationExportOption { get; }
		bool EnableFrequencyExportOption { get; }
		bool CanExportAll { get; }
		void ExportAll(PWObject a_PWRoot, IPlugBI objExportPlugIn);
		bool CanExport(PWObject a_PWObject);
		FileAction FileActionProperty { get; set; }
		DialogResult ShowAdvancedExportOptions(IWin32Window objOwner, bool bAutoExport);

		/// <summary>Exports the object and all below it; returns how many exports succeeded.</summary>
		int ExportObject(PWObject objPWObject, IPlugBI objExportPlugIn);
		/// <summary>Exports new readings (lfnewdata, else lfexistingdata); data is an optional ExportInfo.</summary>
		void ExportObject(LoggingFunction lfexistingdata, LoggingFunction lfnewdata, object data);
		void ExportObject(EventData evt, object data);
		void CheckAutoExportDates(DateTime a_dtOriginalStartTime, PWObject a_objPWObject);
	}
}
