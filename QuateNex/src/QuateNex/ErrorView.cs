/*
 * Shows an exception and its chain of inner exceptions in an frmErrorView dialog, and can also
 * write that chain to Valmebex.Utilities.ErrorLogger. Show fills the dialog's text box from
 * ErrorText and its list from BuildList, then blocks in ShowDialog. SaveErrorLogger works on its
 * own from the same stored exception.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace QuateNex
{
	public class ErrorView
	{
		#region Data & Interface

		/// <summary>
		/// Strings are looked up under the DalleRex.Language base name in the executing assembly;
		/// here only the log header uses it.
		/// </summary>
		static private System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("DalleRex.Language", System.Reflection.Assembly.GetExecutingAssembly());

		private Exception mobjErr;
		private frmErrorView mfrmView = new frmErrorView();

		#endregion

		#region Constructors & Destructors

		public ErrorView(Exception aobjErr)
		{
			mobjErr = aobjErr;
		}

		#endregion

		#region Events

		public void Show(string astrTitle)
		{
			mfrmView.Text = astrTitle;
			mfrmView.txtErr.Text = ErrorText(mobjErr);
			BuildList();
			mfrmView.ShowDialog();
		}

		#endregion

		#region Private Methods

		private string ErrorText(Exception ex)
		{
			string errText, stackText;
			// The outer exception gives its message, method, source and type on one line. Each
			// inner exception adds only its message on a new line, and all stack traces follow
			// under a "Stack Trace" heading.
			errText = errText = ex.Message;
			stackText=ex.StackTrace;
			if (ex.TargetSite != null)
				errText = errText + " " + ex.TargetSite.ReflectedType.Name + "." + ex.TargetSite.Name + "; ";
			errText = errText + ex.Source + " ";
			if(ex.GetType() != null)
				errText = errText + ex.GetType().ToString() + " ";
			while(ex.InnerException!=null) 
			{
                ex = ex.InnerException;
				errText = errText + "\r\n" + ex.Message;
				stackText = stackText + "\r\n" + ex.StackTrace;
			}
			return(errText + "\r\n\r\nStack Trace\r\n\r\n" + stackText);
		}

		public void SaveErrorLogger()
		{
			string strLog;
			Exception error;
			Type ot;

			error = mobjErr;
			strLog = "";

			Valmebex.Utilities.ErrorLogger.WriteLine(resourceManager.GetString("srError"));
			// Each exception in the chain, outermost first, becomes one log line with its fields
			// separated by "; ".
			while (error != null)
			{
				strLog= "";
				strLog =strLog + error.Message + "; ";
				if (error.TargetSite != null)
					strLog =strLog + error.TargetSite.ReflectedType.Name + "." + error.TargetSite.Name + "; ";
				strLog =strLog + error.Source + "; ";
				ot = error.GetType();
				if(ot != null)
					strLog =strLog  + ot.ToString() + "; ";
				Valmebex.Utilities.ErrorLogger.WriteLine(strLog);
				error = error.InnerException;
			}

		}

		private void BuildList()
		{
			Exception err;
			ListView lv;
			ListViewItem itemTmp;

			err = mobjErr;
			lv = mfrmView.lstErr;
			// One row is added per exception in the chain. Sub-items are appended in order, so
			// when TargetSite is null the source and type move one column left.
			while (err != null)
			{
				itemTmp = new ListViewItem(err.Message);
				if (err.TargetSite != null)
					itemTmp.SubItems.Add((err.TargetSite.ReflectedType.Name + "." + err.TargetSite.Name));
				itemTmp.SubItems.Add(err.Source);
				if(err.GetType() != null)
					itemTmp.SubItems.Add(err.GetType().ToString());
				lv.Items.Add(itemTmp);
				err = err.InnerException;
			}

		}

		#endregion
	}
}
