using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DalleRex.PlugIn;
using Valmebex.Logger.DeltaSeries.UI.View;
using Valmebex.UILibrary.Wpf;

namespace Valmebex.Logger.DeltaSeries.UI
{
    /// <summary>
    /// Plug-in window that hosts the WPF control panel inside Windows Forms and supplies no
    /// toolbars, status panels or property pages.
    /// </summary>
    public class DeltaUIForm : Form, IPlugInForm
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DeltaUIForm"/> class.
        /// </summary>
        /// <param name="sourcePlugin">The source plugin.</param>
        /// <param name="deltaManager">The delta manager.</param>
        public DeltaUIForm(IPlugBI sourcePlugin, DeltaManager deltaManager)
        {
            InitializeComponent();

            this.Text = Resources.String_OpenPanel;

            m_SourcePlugin = sourcePlugin;
            m_ControlPanel = new ControlPanelViewControl(sourcePlugin, deltaManager);

            // The WPF panel is attached only after InitializeComponent has created the host.
            elementHost1.Child = m_ControlPanel;
        }
        #endregion

        #region Public API
        /// <summary>
        /// Changes the selected logger.
        /// </summary>
        /// <param name="newLogger">The new logger.</param>
        public void ChangeSelectedLogger(DeltaLogger newLogger)
        {
            m_ControlPanel.Controller.SelectLogger(newLogger);
            // Selecting a logger also brings back a window that a user close had only hidden.
            this.Visible = true;
        }

        /// <summary>
        /// Displays the logger connected dialog.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public void DisplayLoggerConnectedDialog(DeltaLogger logger)
        {
        }

        /// <summary>
        /// Displays the errors occured dialog.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="errors">The errors.</param>
        public void DisplayErrorsOccuredDialog(DeltaLogger logger, List<EventReport> errors)
        {
            m_ControlPanel.Controller.LoggerErrorsOccured(logger, errors);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the control panel.
        /// </summary>
        /// <value>The control panel.</value>
        public ControlPanelViewControl ControlPanel { get { return m_ControlPanel; } }
        #endregion

        #region IPlugInForm Members
        /// <summary>
        /// Gets the source plug in.
        /// </summary>
        /// <value>The source plug in.</value>
        public IPlugBI SourcePlugIn
        {
            get { return m_SourcePlugin; }
        }

        /// <summary>
        /// Gets a value indicating whether [close after create].
        /// </summary>
        /// <value><c>true</c> if [close after create]; otherwise, <c>false</c>.</value>
        public bool CloseAfterCreate
        {
            get { return false; }
        }


        /// <summary>
        /// Gets the status bar panels.
        /// </summary>
        /// <value>The status bar panels.</value>
        public PWStatusBarPanel[] StatusBarPanels
        {
            get { return new PWStatusBarPanel[0]; }
        }

        /// <summary>
        /// Gets the tool bars.
        /// </summary>
        /// <value>The tool bars.</value>
        public PWToolBar[] ToolBars
        {
            get { return new PWToolBar[0]; }
        }

        /// <summary>
        /// Gets the property pages.
        /// </summary>
        /// <value>The property pages.</value>
        public PWTabPage[] PropertyPages
        {
            get { return new PWTabPage[0]; }
        }

        /// <summary>
        /// Applies the properties.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DalleRex.PlugIn.PlugInPropertiesEventArgs"/> instance containing the event data.</param>
        public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
        {

        }
        #endregion
        /// <summary>
        /// When the user closes the window it is hidden instead of closed, so the control panel and
        /// its state survive; closes for any other reason still go ahead.
        /// </summary>
        void DeltaUIForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        #region Initialization
        /// <summary>
        /// Initialises the component.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeltaUIForm));
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            //  
            // elementHost1  
            //  
            resources.ApplyResources(this.elementHost1, "elementHost1");
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = null;
            //  
            // DeltaUIForm  
            //  
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.elementHost1);
            this.Name = "DeltaUIForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(DeltaUIForm_FormClosing);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Stops the controller.
        /// </summary>
        public void Stop()
        {
            // The form itself stays open; only the controller is stopped.
            m_ControlPanel.Controller.Stop();
        }

        /// <summary>
        /// Shows the dialog message.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="content">The content.</param>
        /// <returns>The button chosen; None when the dialog closed without one. Blocks until
        /// answered: not for the panel's own thread.</returns>
        public Valmebex.UILibrary.Wpf.DialogResult ShowDialogMessage(object header, object content)
        {
            return (m_ControlPanel.Controller.ShowDialog(header, content).Wait() as Valmebex.UILibrary.Wpf.DialogResult?) ?? Valmebex.UILibrary.Wpf.DialogResult.None;
        }

        #region Fields
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private IPlugBI m_SourcePlugin;
        private ControlPanelViewControl m_ControlPanel;

        #endregion
    }
}
