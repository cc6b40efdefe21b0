namespace Valmebex.Logger.PrimeMag.UI
{
	// The calls a worker thread posts to the Progress dialog's thread with BeginInvoke.
	public delegate void Progress_SetText(string a_strText);
	public delegate void Progress_SetValue(int a_intValue);
	public delegate void Progress_SetMax(int a_intMax);
	public delegate void Progress_Increment();
	public delegate void Progress_Clear();
}
