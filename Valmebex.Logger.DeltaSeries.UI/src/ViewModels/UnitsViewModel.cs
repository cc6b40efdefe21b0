using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Valmebex.MVVM;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// Lists the data types and the units they convert to, with the current selection of each, and
    /// lets subscribers narrow both lists through the filter events.
    /// </summary>
    public class UnitsViewModel : Valmebex.MVVM.ViewModelBase
    {
        /// <summary>
        /// While true, the setter of SelectedUnits does not raise SelectedUnitChanged, so that
        /// event fires once after a data type change and not twice.
        /// </summary>
        bool m_DeferUpdateEvents = false;
        IEnumerable<DataUnitsEnum> m_Units;
        IEnumerable<LoggingFunctionEnum> m_DataTypes;
        DataUnitsEnum m_SelectedUnits;
        LoggingFunctionEnum m_SelectedDataType;

        /// <summary>
        /// Occurs when a [selected unit changed].
        /// </summary>
        public event EventHandler SelectedUnitChanged;
        /// <summary>
        /// Occurs when a [selected data type changed].
        /// </summary>
        public event EventHandler SelectedDataTypeChanged;

        /// <summary>
        /// Occurs when [filter units].
        /// </summary>
        public event EventHandler<FilterEventArgs<DataUnitsEnum>> FilterUnits;
        /// <summary>
        /// Occurs when [filter data types].
        /// </summary>
        public event EventHandler<FilterEventArgs<LoggingFunctionEnum>> FilterDataTypes;

        /// <summary>
        /// Gets or sets the data types.
        /// </summary>
        /// <value>The data types.</value>
        public IEnumerable<LoggingFunctionEnum> DataTypes
        {
            get { return m_DataTypes; }
            set
            {
                m_DataTypes = value;

                OnPropertyChanged(() => DataTypes);
            }
        }

        /// <summary>
        /// Gets or sets the units.
        /// </summary>
        /// <value>The units.</value>
        public IEnumerable<DataUnitsEnum> Units
        {
            get { return m_Units; }
            set
            {
                m_Units = value;

                OnPropertyChanged(() => Units);
            }
        }
        /// <summary>
        /// Gets or sets the type of the selected data.
        /// </summary>
        /// <value>The type of the selected data.</value>
        public LoggingFunctionEnum SelectedDataType
        {
            get { return m_SelectedDataType; }
            set
            {
                m_SelectedDataType = value;

                // Units are refreshed before PropertyChanged for the data type is raised, so by
                // the time listeners react the unit list already matches the new type.
                OnSelectedDataTypeChangedInternal();

                OnPropertyChanged(() => SelectedDataType);
            }
        }
        /// <summary>
        /// Gets or sets the selected units.
        /// </summary>
        /// <value>The selected units.</value>
        public DataUnitsEnum SelectedUnits
        {
            get { return m_SelectedUnits; }
            set
            {
                m_SelectedUnits = value;

                // Deferral only stops the custom event; PropertyChanged for SelectedUnits is still
                // raised while units are refreshed.
                if (SelectedUnitChanged != null && !m_DeferUpdateEvents)
                    SelectedUnitChanged(this, EventArgs.Empty);

                OnPropertyChanged(() => SelectedUnits);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitsViewModel"/> class.
        /// </summary>
        public UnitsViewModel()
        {
            /*
             * Refresh the data types and units
             * 
             * The order of these is critical and will affect how the SelectedDataType and SelectedUnits init
             * Units use the selecteddatatype as a base, when the selecteddatatype is set, the units are refreshed internally also.
             */
            RefreshDataTypes();
            // Data types must be refreshed first, because setting SelectedDataType already
            // refreshes the units; this second call then runs the unit refresh again on the final
            // selection.
            RefreshUnits();
        }

        /// <summary>
        /// Refreshes the units.
        /// </summary>
        public void RefreshUnits()
        {
            /*
             * Try to keep the selected unit
             */
            DataUnitsEnum currentUnit = SelectedUnits;

            // The default units of the selected data type are the base for the list of units it
            // can convert to.
            LoggingFunctionType dataType = new LoggingFunctionType(SelectedDataType);

            // The query is deferred, so the filter events run again every time Units is
            // enumerated, both here and by bindings.
            Units = from unit in DataUnitsType.GetConvertableUnits(SelectedDataType, dataType.GetDefaultUnits())
                    where IsDataUnitValid((DataUnitsEnum)unit)
                    orderby unit.Description
                    select unit.DataUnitsEnum;

            // The current unit is kept if it is still in the list; otherwise the first unit is
            // chosen, and an empty list gives the enum's default value.
            SelectedUnits = Units.Contains(currentUnit) ? currentUnit : Units.FirstOrDefault();
        }
        /// <summary>
        /// Refreshes the data types.
        /// </summary>
        public void RefreshDataTypes()
        {
            /*
             * Try to keep the data type
             */
            LoggingFunctionEnum currentDataType = SelectedDataType;

            // Each value that passes the filter is sorted by its description, not by its numeric
            // value.
            DataTypes = from type in Enum.GetValues(typeof(LoggingFunctionEnum)).OfType<LoggingFunctionEnum>()
                        where IsDataTypeValid(type)
                        orderby new LoggingFunctionType(type).Description
                        select type;

            // If the filter rejects every type, the enum's default value becomes selected even
            // though it is not in the list.
            SelectedDataType = DataTypes.Contains(currentDataType) ? currentDataType : DataTypes.FirstOrDefault();
        }

        #region Private Logic


        /// <summary>
        /// Order matters here: units are refreshed with events deferred, then the data type event
        /// is raised, then a single unit event, even if the unit did not change.
        /// </summary>
        private void OnSelectedDataTypeChangedInternal()
        {
            m_DeferUpdateEvents = true;
            RefreshUnits();
            m_DeferUpdateEvents = false;


            if (SelectedDataTypeChanged != null)
                SelectedDataTypeChanged(this, EventArgs.Empty);

            if (SelectedUnitChanged != null)
                SelectedUnitChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Determines whether [is data type valid] [the specified data type].
        /// </summary>
        /// <param name="dataType">Type of the data.</param>
        /// <returns><c>true</c> if [is data type valid] [the specified data type]; otherwise, <c>false</c>.</returns>
        protected virtual bool IsDataTypeValid(LoggingFunctionEnum dataType)
        {
            // An item is accepted unless a handler sets Accepted to false, so with no subscribers
            // every item passes.
            FilterEventArgs<LoggingFunctionEnum> args = new FilterEventArgs<LoggingFunctionEnum>(dataType);
            if (FilterDataTypes != null)
                FilterDataTypes(this, args);

            return args.Accepted;
        }

        /// <summary>
        /// Determines whether [is data unit valid] [the specified data unit].
        /// </summary>
        /// <param name="dataUnit">The data unit.</param>
        /// <returns><c>true</c> if [is data unit valid] [the specified data unit]; otherwise, <c>false</c>.</returns>
        protected virtual bool IsDataUnitValid(DataUnitsEnum dataUnit)
        {
            FilterEventArgs<DataUnitsEnum> args = new FilterEventArgs<DataUnitsEnum>(dataUnit);
            if (FilterUnits != null)
                FilterUnits(this, args);

            return args.Accepted;
        }

        #endregion
    }
}
