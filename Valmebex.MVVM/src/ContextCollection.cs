using System.Collections.Generic;
using System.Collections.ObjectModel;
using Valmebex.MVVM.Threading;

namespace Valmebex.MVVM
{
	/// <summary>
	/// An observable list whose changes are made on its context's thread, so bindings on that thread
	/// see every change even when a worker thread adds or removes items.
	/// </summary>
	public class ContextCollection<T> : ObservableCollection<T>
	{
		private IContext m_Context;

		public ContextCollection(IContext context)
		{
			m_Context = context;
		}

		/// <summary>Adds the items in order.</summary>
		public void AddRange(IEnumerable<T> items)
		{
			foreach (T item in items)
				Add(item);
		}

		protected override void InsertItem(int index, T item)
		{
			m_Context.Invoke(() => base.InsertItem(index, item));
		}

		protected override void RemoveItem(int index)
		{
			m_Context.Invoke(() => base.RemoveItem(index));
		}

		protected override void SetItem(int index, T item)
		{
			m_Context.Invoke(() => base.SetItem(index, item));
		}

		protected override void MoveItem(int oldIndex, int newIndex)
		{
			m_Context.Invoke(() => base.MoveItem(oldIndex, newIndex));
		}

		protected override void ClearItems()
		{
			m_Context.Invoke(() => base.ClearItems());
		}
	}
}
