namespace Valmebex.Logger.XiLog.HW.Args
{
	public delegate void LoggerCurrentValuesResponseReceivedHandler(object sender, LoggerCurrentValuesArgs e);
	public delegate void FlowTotalResponseReceivedHandler(object sender, FlowTotalResponseEventArgs e);
	public delegate void AnalogueChannelArgsReceivedHandler(object sender, AnalogueChannelArgs e);
	public delegate void DigitalChannelReceivedHandler(object sender, DigitalChannelArgs e);
	public delegate void AlarmResponseReceivedHandler(object sender, AlarmResponseEventArgs e);
}
