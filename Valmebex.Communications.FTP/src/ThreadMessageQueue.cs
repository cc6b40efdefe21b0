using System.Collections.Generic;
using System.Threading;

namespace Valmebex.Communications.FTP
{
	/// <summary>A first-in first-out queue that several threads may put to and take from.</summary>
	public class ThreadMessageQueue<T>
	{
		private Queue<T> m_Queue = new Queue<T>();

		public void Put(T item)
		{
			lock (m_Queue)
			{
				m_Queue.Enqueue(item);
				Monitor.PulseAll(m_Queue);
			}
		}

		/// <summary>The oldest item; when empty, waits for one if asked to, else gives default(T).</summary>
		public T Get(bool wait)
		{
			lock (m_Queue)
			{
				while (wait && m_Queue.Count == 0)
					Monitor.Wait(m_Queue);
				return m_Queue.Count > 0 ? m_Queue.Dequeue() : default(T);
			}
		}

		public int Count
		{
			get { lock (m_Queue) { return m_Queue.Count; } }
		}

		public void Clear()
		{
			lock (m_Queue) { m_Queue.Clear(); }
		}
	}
}
