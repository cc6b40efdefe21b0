/*
 * Holds one sensor's settings: its name and index are fixed once by the constructor, while every
 * other setting stays settable and, being nullable or an array, starts as null until assigned.
 */
using System;
using DalleRex.CommonData;
using Valmebex.MVVM;
using Valmebex.UILibrary;
using System.Windows.Threading;

namespace Valmebex.Logger.DeltaSeries.UI
{
    public class SensorProfile
    {
        public string Name { get; private set; }
        public int SensorIndex { get; private set; }
        public Nullable<bool> UseVoltageDoubler { get; set; }
        public Nullable<DigitalChannelLayout> Layout { get; set; }
        public Nullable<DigitalSensorType> SensorType { get; set; }
        public Nullable<bool> CombineFlows { get; set; }
        public LoggingFunctionEnum[] DataType { get; set; }
        public Nullable<bool> PoweredContinuously { get; set; }

        private SensorProfile()
        {

        }

        /// <summary>
        /// Chains to the private parameterless constructor; the index is stored as given, with no
        /// range check.
        /// </summary>
        public SensorProfile(string name,int index)
            : this()
        {
            Name = name;
            SensorIndex = index;
        }
    }
}
