/*
 * WPF view that creates a DeltaControlPanelController from the plugin, the manager and a context
 * built from this control's Dispatcher. It then binds its own DataContext to the controller's
 * ControlPanelViewModel, so the XAML bindings resolve against that view model. The Loaded handler
 * is attached but does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.Logger.DeltaSeries.Fields;
using DalleRex.CommonData;
using DalleRex.PlugIn;
using Valmebex.MVVM.Threading;

namespace Valmebex.Logger.DeltaSeries.UI.View
{
    /// <summary>
    /// Interaction logic for ControlPanelViewControl.xaml
    /// </summary>
    public partial class ControlPanelViewControl : UserControl
    {
        #region public DeltaControlPanelController Controller

        /// <summary>
        /// Gets the <see cref="Valmebex.Logger.DeltaSeries.UI.DeltaControlPanelController"/> for this control
        /// </summary>
        public DeltaControlPanelController Controller
        {
            get { return this.m_Controller; }
            private set { this.m_Controller = value; }
        }
        #endregion

        #region public ControlPanelViewControl(IPlugBI plugin, DeltaManager manager)

        private DeltaControlPanelController m_Controller;
        private DeltaManager m_Manager;

        /// <summary>
        /// Initializes a new instance of the ControlPanelViewControl class.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="manager">The manager.</param>
        public ControlPanelViewControl(IPlugBI plugin, DeltaManager manager)
        {
            this.m_Manager = manager;

            // Builds the XAML tree before the controller and DataContext are set up.
            this.InitializeComponent();
            
            // The context comes from the Dispatcher of the thread that created this control, and
            // is passed into the controller.
            this.m_Controller = new DeltaControlPanelController(plugin, manager, ContextFactory.GetContext(this.Dispatcher));


            this.Loaded += new RoutedEventHandler(ControlPanelViewControl_Loaded);

            // Set last, once the controller exists, so bindings in the control resolve against its
            // view model rather than against a null DataContext.
            this.DataContext = m_Controller.ControlPanelViewModel;
        }
#endregion


        #region private void ControlPanelViewControl_Loaded(object sender, RoutedEventArgs e)

        private void ControlPanelViewControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion
    }
}
