using System.Drawing.Printing;

namespace DalleRex.PlugIn
{
	/// <summary>A plug-in form that File › Print, Print Preview and Page Setup act on.</summary>
	public interface IPlugInFormPrinting
	{
		bool EnableFilePrint { get; }
		bool EnableFilePrintPreview { get; }
		void Print();
		void PrintPreview();
		PageSettings PrinterSettings { get; set; }
	}
}
