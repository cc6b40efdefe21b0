using System.Windows.Controls;

namespace Valmebex.Logger.DeltaSeries.UI.Alarms
{
    /// <summary>
    /// The alarm profile editor: a day graph whose handles set the profile and its envelope.
    /// </summary>
    public partial class AlarmProfileControl : UserControl
    {
        public AlarmProfileControl()
        {
            InitializeComponent();
        }
    }
}
