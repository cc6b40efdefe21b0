/*
 * Declares what a logger form exposes: connection mode, logger and its properties, along with
 * upload, page loading and a database-loaded call.
 */
using ConnectionMode = DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn.ConnectionMode;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;

namespace DalleRex.Logger.XiLog.UI.Interfaces
{
    internal interface IXiLogForm
    {
        ConnectionMode ConnectionMode { get; set; }
        XiLogLogger Logger { get; }
        XiLogProperties Properties { get; set; }
        bool Upload();
        void LoadPages();
        void DatabaseLoaded();
    }
}
