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

		/// <summary>Raised whenever WPF suggests that commands ask CanExecute again (CommandManager.RequerySuggested).</summary>
		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter)
		{
			return m_CanExecute == null || m_CanExecute(parameter);
		}

		public void Execute(object parameter)
		{
			m_Execute(parameter);
		}
	}
}
