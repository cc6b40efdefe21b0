/*
 * Starts the application as a single instance. If no other process with the same name is running,
 * it sets up settings and the error log, shows the top form's splash and runs the UI message loop
 * on that form. After that loop ends, it asks the host to save user settings to the database.
 * Otherwise it only shows an already-running message.
 */
using QuateNex;
using Valmebex.Utilities;
using System;
using System.Windows.Forms;

namespace DalleRex
{
    public class Program
	{
        const string DEV_MODE_COMMAND_PARAM = "-DEV";
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
		[STAThread]
        static void Main(string[] args) 
        {
			{
				Int32 nInstances = 1;

				System.Diagnostics.Process pw = System.Diagnostics.Process.GetCurrentProcess();
				// The count includes this process, so two running copies give 2 and take the else
				// branch.
				System.Diagnostics.Process[] ipsites = System.Diagnostics.Process.GetProcessesByName(pw.ProcessName);
				nInstances = ipsites.Length;
				if (nInstances == 1)
				{
					Application.EnableVisualStyles();

					DalleRex.PlugIn.PlugCmd oCommand = null;
					try
					{
						DalleRex.CommonLib.SystemSettings.Instance.Application = DalleRex.CommonLib.SystemSettings.AppType.DalleRex;
						ErrorLogger.Open();

						Singleton.Instance.FormTop.ShowSplash();
						ApplicationContext context = new ApplicationContext(Singleton.Instance.FormTop);
						Application.Run(context); // This runs the UI message loop.

						// Saving user's settings to database
						oCommand = new DalleRex.PlugIn.PlugCmd(null, "DataBase", "savedatabase", null);
						// Runs only after Application.Run returns, that is once the top form's
						// message loop has ended.
						Singleton.Instance.Host.Execute(oCommand);
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, resourceManager.GetString("srDalleRex"));
					}
				}
				else
				{
					MessageBox.Show(pw.ProcessName + resourceManager.GetString("srIsAlreadyRunning"), pw.ProcessName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

        public static Valmebex.Utilities.ResourceManagerEx resourceManager = new Valmebex.Utilities.ResourceManagerEx("DalleRex.Language", System.Reflection.Assembly.GetExecutingAssembly());
    }
}
