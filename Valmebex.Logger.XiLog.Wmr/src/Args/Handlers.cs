namespace Valmebex.Logger.XiLog.Wmr
{
	public delegate void AlarmResponseReceivedHandler(object sender, AlarmResponseEventArgs e);
	public delegate void _10BitWMRMessageResponseReceivedHandler(object sender, _10BitWMRMessageResponseEventArgs e);
	public delegate void BasicOperatingParametersResponseReceivedHandler(object sender, BasicOperatingParametersResponseEventArgs e);
	public delegate void ChannelConfigurationDigitalResponseReceivedHandler(object sender, ChannelConfigurationDigitalResponseEventArgs e);
	public delegate void FlowIndexResponseReceivedHandler(object sender, FlowIndexResponseEventArgs e);
	public delegate void MessageTransmitTimeResponseReceivedHandler(object sender, MessageTransmitTimeResponseEventArgs e);
}
