using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.MVVM;
using DalleRex.CommonData;
using Valmebex.MVVM.Threading;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// One row on the installation screen for a single digital or analogue channel, holding its
    /// display rows and auto-zero state.
    /// </summary>
    public class ChannelValueViewModel : ViewModelBase
    {
        #region Fields

        float m_AutoCalOffset;
        DataUnitsType m_AutoCalUnits;
        bool m_ShowAutoZeroOptions;
        String m_Description;
        bool m_CanAutoCal;
        RelayCommand m_HideAutoZero;
        RelayCommand m_AutoCalCommand;
        ChannelIndex m_Index;
        IEnumerable<ChannelValue> m_Values;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the offset applied during auto calibration.
        /// </summary>
        public float AutoCalOffset
        {
            get { return m_AutoCalOffset; }
            set
            {
                m_AutoCalOffset = value;
                OnPropertyChanged(() => AutoCalOffset);
            }
        }

        /// <summary>
        /// Gets or sets the units for the auto cal process.
        /// </summary>
        public DataUnitsType AutoCalUnits
        {
            get { return m_AutoCalUnits; }
            set
            {
                m_AutoCalUnits = value;
                OnPropertyChanged(() => AutoCalUnits);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show auto zero options].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [show auto zero options]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowAutoZeroOptions
        {
            get { return m_ShowAutoZeroOptions; }
            set
            {
                m_ShowAutoZeroOptions = value;
                OnPropertyChanged(() => ShowAutoZeroOptions);
            }
        }

        /// <summary>
        /// Gets if a description exists.
        /// </summary>
        public bool HasDescription
        {
            get { return !string.IsNullOrEmpty(Description); }
        }

        /// <summary>
        /// Gets or sets the description of the channel value.
        /// </summary>
        public String Description
        {
            get { return m_Description; }
            set
            {
                m_Description = value;
                OnPropertyChanged(()=>Description);

                OnPropertyChanged(() => HasDescription);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can be auto calibrated.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance can auto cal; otherwise, <c>false</c>.
        /// </value>
        public Boolean CanAutoCal
        {
            get { return m_CanAutoCal; }
            set
            {
                m_CanAutoCal = value;
                OnPropertyChanged(() => CanAutoCal);
            }
        }

        public RelayCommand HideAutoZero
        {
            get { return m_HideAutoZero; }
            set
            {
                m_HideAutoZero = value;
                OnPropertyChanged(() => HideAutoZero);
            }
        }

        public RelayCommand AutoCalCommand
        {
            get { return m_AutoCalCommand; }
            set
            {
                m_AutoCalCommand = value;
                OnPropertyChanged(() => AutoCalCommand);
            }
        }

        /// <summary>
        /// Gets or sets the index of the chanel this view model represents.
        /// </summary>
        public ChannelIndex Index
        {
            get { return m_Index; }
            set
            {
                m_Index = value;
                OnPropertyChanged(() => Index);
            }
        }

        /// <summary>
        /// Gets whether the model has values associated with it or not.
        /// </summary>
        public Boolean HasValues
        {
            get { return Values != null && Values.Any(); }
        }

        /// <summary>
        /// Gets or sets the current values for the channels.
        /// </summary>
        public IEnumerable<ChannelValue> Values
        {
            get { return m_Values; }
            set
            {
                m_Values = value;
                OnPropertyChanged(()=>Values);
                OnPropertyChanged(()=>HasValues);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The context argument is not used. HideAutoZero only closes the options panel and sends
        /// nothing to the logger.
        /// </summary>
        public ChannelValueViewModel(IContext context)
        {

            HideAutoZero = new RelayCommand(p => { ShowAutoZeroOptions = false; });
        }

        #endregion

        #region Methods

        void m_Values_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

        #endregion
    }
}
