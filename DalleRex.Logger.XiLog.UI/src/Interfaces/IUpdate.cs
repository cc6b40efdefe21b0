/*
 * Contract for controls that TabControlEx walks to update or reset their data.
 */
namespace DalleRex.Logger.XiLog.UI.Interfaces
{
    internal interface IUpdate
    {
        void UpdateData();
        void ResetData();
    }
}
