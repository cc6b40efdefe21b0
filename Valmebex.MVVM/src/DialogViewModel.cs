using System.Collections.Generic;
using System.Threading;

namespace Valmebex.MVVM
{
	/// <summary>
	/// A question shown by a dialog host: content, header and the buttons (commands) to answer with.
	/// A worker thread can Wait for the answer; choosing a button closes the dialog.
	/// </summary>
	public class DialogViewModel : ViewModelBase
	{
		private ManualResetEvent m_Answered = new ManualResetEvent(false);
		private object m_Result;

		public DialogViewModel(object content, object header, params DialogCommand[] commands)
			: this(content, header, (IEnumerable<DialogCommand>)commands)
		{
		}

		public DialogViewModel(object content, object header, IEnumerable<DialogCommand> commands)
		{
			Content = content;
			Header = header;
			Commands = new List<DialogCommand>(commands);
			foreach (DialogCommand command in Commands)
				command.Command = new RelayCommand(p => Close(command.Result));
		}

		public object Content { get; private set; }

		public object Header { get; private set; }

		/// <summary>The buttons, in the order given.</summary>
		public List<DialogCommand> Commands { get; private set; }

		/// <summary>The result of the button chosen; null until then, or when closed without one.</summary>
		public object Result
		{
			get { return m_Result; }
		}

		/// <summary>Closes the dialog without a result.</summary>
		public void Close()
		{
			Close(null);
		}

		/// <summary>Closes the dialog with a result and releases Wait.</summary>
		public void Close(object result)
		{
			m_Result = result;
			m_Answered.Set();
			RequestClose();
		}

		/// <summary>Blocks until the dialog is closed and gives its result. Never call it on the dialog host's thread.</summary>
		public object Wait()
		{
			m_Answered.WaitOne();
			return m_Result;
		}
	}

	/// <summary>One button of a dialog: its text and the result it answers with.</summary>
	public class DialogCommand
	{
		public DialogCommand(string text, object result)
		{
			Text = text;
			Result = result;
		}

		public string Text { get; private set; }

		public object Result { get; private set; }

		/// <summary>Set by the dialog: closes it with Result.</summary>
		public RelayCommand Command { get; internal set; }
	}

	/// <summary>Something that shows dialogs: the dialogs it shows now.</summary>
	public interface IDialogHost
	{
		IList<DialogViewModel> Dialogs { get; }
	}
}
