/*
 * Holds configuration warning texts for display: the constructor copies the given sequence into a
 * new array, and replacing Warnings notifies bindings.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Linq;
using Valmebex.MVVM;



namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class ConfigWarningsViewModel : ViewModelSlim
    {
        private string[] m_Warnings;
        public string[] Warnings { get { return m_Warnings; } set { m_Warnings = value; OnPropertyChanged("Warnings"); } }

        public ConfigWarningsViewModel(IEnumerable<string> warnings)
        {
            // A null sequence throws here.
            m_Warnings = warnings.ToArray();
        }
    }
}
