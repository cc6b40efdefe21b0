using System.Collections.Concurrent;
using DalleRex;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.CommonLib;

namespace Valmebex.Logger.SMS.Internet
{
    public enum enProgressType
    {
        /// <summary>
        /// Kinds of progress update; order sets the underlying values.
        /// </summary>
        PROGRESS_SETTEXT,
        PROGRESS_SETVALUE,
        PROGRESS_SETMAX,
        PROGRESS_PERFORMSTEP,
        PROGRESS_CLEAR,
    }
}
