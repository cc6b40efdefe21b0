/*
 * Keeps a list of calibration units filtered by a logging data type, and tracks the selected unit
 * for binding. The full list comes from SetAvaliableUnits, which defaults to
 * CalibrationUnit.AvaliableUnits. Refresh narrows it to entries whose DataType equals DataType,
 * keeps the previous selection if it survives the filter, and otherwise picks the first match or
 * null. Every assignment of the selection raises UnitChanged. Convert and Inverse chain the
 * selected unit's own transform with a unit conversion, so both need a non-null selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.MVVM;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class CalibrationUnitsViewModel
        :ViewModelBase
    {
        #region public event EventHandler UnitChanged;

        /// <summary>
        /// Raised by every assignment to SelectedCalibrationUnit, including the one inside each
        /// Refresh, even when the same unit is assigned again.
        /// </summary>
        public event EventHandler UnitChanged;
        #endregion

        private CalibrationUnit m_SelectedCalibrationUnit;
        /// <summary>
        /// Unfiltered source list last passed to SetAvaliableUnits; m_Selection is always derived
        /// from it by Refresh.
        /// </summary>
        private IEnumerable<CalibrationUnit> m_OriginalSelection;
        private IEnumerable<CalibrationUnit> m_Selection;
        private LoggingFunctionEnum m_DataType;

        #region public LoggingFunctionEnum DataType

        public LoggingFunctionEnum DataType
        {
            get { return m_DataType; }
            set 
            { 
                m_DataType = value;
                // Refresh runs before the DataType notification, so by the time that change is
                // announced, Selection and SelectedCalibrationUnit are already updated and
                // UnitChanged has fired.
                Refresh();
                OnPropertyChanged(() => DataType);
            }
        }

        #endregion

        #region public IEnumerable<CalibrationUnit> Selection

        public IEnumerable<CalibrationUnit> Selection
        {
            get { return m_Selection; }
            private set 
            { 
                m_Selection = value;
                Refresh();
                OnPropertyChanged(() => Selection);
            }
        }

        #endregion

        #region public CalibrationUnit SelectedCalibrationUnit

        public CalibrationUnit SelectedCalibrationUnit
        {
            get { return m_SelectedCalibrationUnit; }
            set 
            { 
                m_SelectedCalibrationUnit = value;
                // No equality check is made, so this fires before the PropertyChanged notification
                // on every set.
                if (UnitChanged != null)
                    UnitChanged(this, EventArgs.Empty);

                OnPropertyChanged(() => SelectedCalibrationUnit);
            }
        }

        #endregion

        #region public CalibrationUnitsViewModel()

        /// <summary>
        /// Contructor
        /// </summary>
        public CalibrationUnitsViewModel() : base()
        {
            // SetAvaliableUnits already refreshes, so the following Refresh filters the same list
            // a second time. DataType is still the enum's default (zero) value at this point.
            SetAvaliableUnits(CalibrationUnit.AvaliableUnits);
            Refresh();
        }

        #endregion

        #region public void SetAvaliableUnits(IEnumerable<CalibrationUnit> units)

        /// <summary>
        /// Sets the selection of avaliable units.
        /// Typically this is called to overwrite the default list of CalibrationUnit.AvaliableUnits
        /// </summary>
        /// <param name="units"></param>
        public void SetAvaliableUnits(IEnumerable<CalibrationUnit> units)
        {
            // Replacing the source list can drop the current selection; Refresh then falls back to
            // the first match of the current DataType.
            m_OriginalSelection = units;
            Refresh();
        }

        #endregion

        #region public bool TrySetUnit(DataUnitsEnum unit)
        /// <summary>
        /// Tries to set the unit if it's in the Avaliable List
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public bool TrySetUnit(DataUnitsEnum unit)
        {
            // Searches only the filtered list, so a unit belonging to another DataType is not
            // found even if it is in the full list; when several entries share the unit, the first
            // one wins.
            var matchingCalibration = m_Selection.FirstOrDefault(p => p.DataUnit == unit);
            if (matchingCalibration != null)
            {
                SelectedCalibrationUnit = matchingCalibration;
            }

            // False means no match was found, and the selection and UnitChanged are left
            // untouched.
            return matchingCalibration != null;
        }
        #endregion

        #region public void Refresh()

        /// <summary>
        /// Refreshes the list of avaliable units,
        /// based upon the DataType.
        /// </summary>
        public void Refresh()
        {
            var previousSelection = SelectedCalibrationUnit;

            // Where is deferred: m_OriginalSelection is captured now, but DataType is read each
            // time the sequence is enumerated, so Contains and FirstOrDefault below each rerun the
            // filter.
            m_Selection = m_OriginalSelection.Where(p => p.DataType == DataType);

            // If the previous unit passes the new filter, it is reassigned and UnitChanged still
            // fires. If no entry matches DataType, FirstOrDefault yields null, and Convert and
            // Inverse are left without a unit.
            if (Selection.Contains(previousSelection))
                SelectedCalibrationUnit = previousSelection;
            else
                SelectedCalibrationUnit = Selection.FirstOrDefault();

            // m_Selection was written directly, bypassing the Selection setter (which itself calls
            // Refresh), so the notification is raised here.
            OnPropertyChanged(() => Selection);
        }
        #endregion

        #region public decimal Convert(decimal calibration, DataUnitsEnum loggingunit)

        /// <summary>
        /// Converts a decimal (in calibration) to a decimal in the DisplayUnit
        /// </summary>
        /// <param name="calibration"></param>
        /// <param name="loggingunit"></param>
        /// <returns></returns>
        public decimal Convert(decimal calibration, DataUnitsEnum loggingunit){
            
            // The selected unit's own transform maps the raw calibration value into that unit's
            // DataUnit, and ConvertUnits then carries it into loggingunit.
            decimal value = SelectedCalibrationUnit.Convert(calibration);
            value = DataUnitsType.ConvertUnits(value, SelectedCalibrationUnit.DataUnit, loggingunit);
            return value;
        }

        #endregion

        #region public decimal Inverse(decimal transformedValue, DataUnitsEnum displayUnit)

        /// <summary>
        /// Converts a decimal in the DisplayUnit to a decimal in Calibration
        /// </summary>
        /// <param name="transformedValue"></param>
        /// <param name="displayUnit"></param>
        /// <returns></returns>
        public decimal Inverse(decimal transformedValue, DataUnitsEnum displayUnit)
        {
            // Mirror of Convert with the steps reversed: the value is converted from displayUnit
            // back into the unit's DataUnit first, then the unit's Inverse is applied.
            decimal value = DataUnitsType.ConvertUnits(transformedValue, displayUnit, SelectedCalibrationUnit.DataUnit);
            // Qualified with System because inside this class the simple name Convert binds to the
            // instance method above.
            value = SelectedCalibrationUnit.Inverse(System.Convert.ToDecimal(value));
            return value;
        }

        #endregion
    }
}
