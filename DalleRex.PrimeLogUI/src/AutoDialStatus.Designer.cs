namespace DalleRex.PrimeLogUI
{
    public class AutoDialStatus : System.ComponentModel.Component
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenu AutoDialContext;
        private System.Windows.Forms.NotifyIcon m_objStatusIcon;

        public System.Windows.Forms.NotifyIcon StatusIcon
        {
            get
            {
                return m_objStatusIcon;
            }

            set
            {
                m_objStatusIcon = value;
            }
        }

        public AutoDialStatus(System.ComponentModel.IContainer container)
        {
            // Required for Windows.Forms Class Composition Designer support
            container.Add(this);

            //'This call is required by the Designer.
            InitializeComponent();

            //'Add any initialization after the InitializeComponent() call

        }

        public AutoDialStatus()
        {
            //'This call is required by the Designer.
            InitializeComponent();
            //'Add any initialization after the InitializeComponent() call
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //'NOTE: The following procedure is required by the Component Designer
        //'It can be modified using the Component Designer.  
        //'Do not modify it using the code editor.

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AutoDialStatus));
            m_objStatusIcon = new System.Windows.Forms.NotifyIcon(components);
            AutoDialContext = new System.Windows.Forms.ContextMenu();
            //'m_objStatusIcon
            m_objStatusIcon.ContextMenu = this.AutoDialContext;
            m_objStatusIcon.Icon = (System.Drawing.Icon)(resources.GetObject("m_objStatusIcon.Icon"));
            m_objStatusIcon.Text = "Auto Dial";
            m_objStatusIcon.Visible = true;
        }
    }
}
