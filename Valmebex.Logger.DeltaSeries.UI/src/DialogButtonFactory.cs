/*
 * Builds dialog buttons. Each call creates a new DialogCommand that pairs a label from the UI
 * string resources with the DialogResult it returns, and the pair helpers combine these commands.
 */
using System.Collections.Generic;

using Valmebex.MVVM;

namespace Valmebex.Logger.DeltaSeries.UI
{
    public class DialogButtonFactory
    {
        public static DialogCommand GetOk()
        {
            return new DialogCommand(DeltaSeries.UI.Resources.String_Dialog_OK, DialogResult.Ok);
        }

        public static DialogCommand GetCancel()
        {
            return new DialogCommand(DeltaSeries.UI.Resources.String_Dialog_Cancel, DialogResult.Cancel);
        }

        public static DialogCommand GetYes()
        {
            return new DialogCommand(DeltaSeries.UI.Resources.String_Dialog_Yes, DialogResult.Yes);
        }

        public static DialogCommand GetNo()
        {
            return new DialogCommand(DeltaSeries.UI.Resources.String_Dialog_No, DialogResult.No);
        }

        /// <summary>
        /// The affirmative button comes first in each pair, and a new array is built on every call.
        /// </summary>
        public static IEnumerable<DialogCommand> GetOkCancel()
        {
            return new DialogCommand[] { GetOk(), GetCancel() };
        }

        public static IEnumerable<DialogCommand> GetYesNo()
        {
            return new DialogCommand[] { GetYes(), GetNo() };
        }
    }
}
