using System;
using System.Windows.Input;

namespace Valmebex.MVVM
{
	/// <summary>
	/// A command that runs a delegate, allowed when its predicate (if any) says so.
	/// </summary>
	public class RelayCommand : ICommand
	{
		private Action<object> m_Execute;
		private Predicate<object> m_CanExecute;

		public RelayCommand(Action<object> execute)
			: this(execute, null)
		{
		}

		public RelayCommand(Action<object> execute, Predicate<object> canExecute)
		{
			m_Execute = execute;
			m_CanExecute = canExecute;
		}

		/// <summary>Raised by RaiseCanExecuteChanged, so a view asks CanExecute again.</summary>
		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return m_CanExecute == null || m_CanExecute(parameter);
		}

		public void Execute(object parameter)
		{
			m_Execute(parameter);
		}

		public void RaiseCanExecuteChanged()
		{
			EventHandler handler = CanExecuteChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
