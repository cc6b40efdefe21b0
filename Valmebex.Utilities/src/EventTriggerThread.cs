using System;
using System.Threading;

namespace Valmebex.Utilities
{
	/// <summary>Raises an event on a pool thread, so the raiser does not wait for its handlers.</summary>
	public static class EventTriggerThread
	{
		public static void Trigger(Delegate handler, object sender, EventArgs e)
		{
			if (handler == null)
				return;
			ThreadPool.QueueUserWorkItem(delegate(object state) { handler.DynamicInvoke(sender, e); });
		}
	}
}
