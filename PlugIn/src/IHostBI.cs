using System.Collections;
using System.Threading;
using System.Windows.Forms;
using DalleRex.CommonData;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// The services the host offers to its plug-ins.
	/// </summary>
	public interface IHostBI
	{
		IPlugInForm GetPlugInForm(IPlugBI source, int formID);
		IPlugInForm CreatePlugInForm(IPlugBI source, int formID);
		IPlugInForm CreatePlugInForm(IPlugBI source, int formID, object data);
		IPlugInForm CreatePlugInForm(IPlugBI source, int formID, object data, PlugInFormFlags flags);

		bool Execute(PlugCmd cmd);
		bool ExecuteReturn(PlugCmd cmd, out ArrayList results);
		bool Register(IPlugBI plug);
		HostAppInfo GetAppInfo();
		Form MainForm { get; }
		PWContextMenuItem[] GetPlugInContextMenuItems(string loggerFamily, PWObject obj);
		SynchronizationContext GetSynchronizationContext();

		void Message(string message);
		void InternetMessage(string message);
		void ShowMessages(bool show);
		void ErrorMessage(bool showErrorWindow, string message);
		void ErrorMessage(string message);
		void WarningMessage(string message);
		void DebugMessage(string message);
	}
}
