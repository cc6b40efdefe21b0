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
        /// <summary>
        /// The names the WMR forms use for the same kinds.
        /// </summary>
        Text = PROGRESS_SETTEXT,
        Value = PROGRESS_SETVALUE,
        Max = PROGRESS_SETMAX,
        Increment = PROGRESS_PERFORMSTEP,
        Clear = PROGRESS_CLEAR,
        SET_TEXT = PROGRESS_SETTEXT,
        SET_VALUE = PROGRESS_SETVALUE,
        SET_MAXVALUE = PROGRESS_SETMAX,
        INCREMENT = PROGRESS_PERFORMSTEP,
        ITEMS_CLEAR = PROGRESS_CLEAR,
    }
}
