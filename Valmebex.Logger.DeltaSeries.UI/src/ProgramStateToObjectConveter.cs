/*
 * Maps ProgramState values to objects the caller assigns to the properties, for WPF bindings, and
 * maps them back again. Convert returns the object set for Success, Failed, Working or Idle.
 * ConvertBack compares the bound value against those objects in the order Idle, Working, Success,
 * Failed. Input that matches nothing gives Idle in both directions.
 */
using System;
using System.Windows.Data;
using Valmebex.Logger.DeltaSeries.UI.ViewModels;

namespace Valmebex.Logger.DeltaSeries.UI
{
    public class ProgramStateToObjectConveter:IValueConverter
    {
        public object Working { get; set; }
        public object Program { get; set; }
        public object Failed { get; set; }
        public object Idle { get; set; }
        public object Success { get; set; }


        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a ProgramState, including null, falls through to the Idle
            // object.
            if (value is ProgramState)
            {
                switch ((ProgramState)value)
                {
                    case ProgramState.Success: return Success;
                    case ProgramState.Failed: return Failed;
                    case ProgramState.Working: return Working;
                    case ProgramState.Idle: return Idle;
                }
            }
            return Idle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Idle is checked first, so when two properties hold equal objects the earlier check
            // wins: with Idle and Failed set to the same brush, that brush converts back to Idle.
            if (value.Equals(Idle))
            {
                return ProgramState.Idle;
            }
            if (value.Equals(Working))
            {
                return ProgramState.Working;
            }
            if (value.Equals(Success))
            {
                return ProgramState.Success;
            }
            if (value.Equals(Failed))
            {
                return ProgramState.Failed;
            }
            return ProgramState.Idle;
        }
        #endregion
    }
}
