using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using ConnectionMode = DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn.ConnectionMode;

namespace DalleRex.Logger.XiLog.UI.Interfaces
{
    /// <summary>
    /// Contract for pages that configure a logger over a given connection mode.
    /// </summary>
    internal interface IManageDevice
    {
        XiLogLogger Logger { get; set; }
        XiLogProperties Properties { get; set; }
        bool IsSerialOnly { get; }
        object ParentObject { get; set; }
        ConnectionMode ConnectionMode { get; set; }
    }

    /// <summary>
    /// A page of the program form; it is given the same logger, settings and mode as a device page.
    /// </summary>
    internal interface IProgram : IManageDevice
    {
    }

    /// <summary>
    /// Status page contract; PostInit and Run are driven by the hosting form.
    /// </summary>
    internal interface IStatus : IManageDevice
    {
        void Run();
        void ShowResult();
        void Upload();
        void PostInit();
        bool SaveRemote { get; set; }
    }

}
