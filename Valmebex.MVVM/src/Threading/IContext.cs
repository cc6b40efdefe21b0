using System;
using System.Windows.Threading;

namespace Valmebex.MVVM.Threading
{
	/// <summary>
	/// The thread a view model's bindings live on: work is run there, waiting (Invoke) or not (BeginInvoke).
	/// </summary>
	public interface IContext
	{
		/// <summary>Runs the action on the context's thread and waits for it.</summary>
		void Invoke(Action action);

		/// <summary>Queues the action on the context's thread.</summary>
		void BeginInvoke(Action action);

		/// <summary>True when the caller is already on the context's thread.</summary>
		bool IsSynchronized { get; }
	}

	/// <summary>
	/// Makes contexts: one for a WPF dispatcher, or, with none, one that runs everything on the caller's thread.
	/// </summary>
	public static class ContextFactory
	{
		public static IContext GetContext(Dispatcher dispatcher)
		{
			return dispatcher == null ? (IContext)new SynchronousContext() : new DispatcherContext(dispatcher);
		}
	}

	/// <summary>A context on a WPF dispatcher.</summary>
	public class DispatcherContext : IContext
	{
		private Dispatcher m_Dispatcher;

		public DispatcherContext(Dispatcher dispatcher)
		{
			m_Dispatcher = dispatcher;
		}

		public void Invoke(Action action)
		{
			if (IsSynchronized)
				action();
			else
				m_Dispatcher.Invoke(DispatcherPriority.Normal, action);
		}

		public void BeginInvoke(Action action)
		{
			m_Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
		}

		public bool IsSynchronized
		{
			get { return m_Dispatcher.CheckAccess(); }
		}
	}

	/// <summary>A context without a user interface thread: every action runs at once on the caller's thread.</summary>
	public class SynchronousContext : IContext
	{
		public void Invoke(Action action)
		{
			action();
		}

		public void BeginInvoke(Action action)
		{
			action();
		}

		public bool IsSynchronized
		{
			get { return true; }
		}
	}
}
