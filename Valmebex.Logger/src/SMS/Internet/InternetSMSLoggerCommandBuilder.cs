namespace Valmebex.Logger.SMS.Internet
{
	/// <summary>Builds the text commands of loggers reached through the Internet SMS gateway.</summary>
	public class InternetSMSLoggerCommandBuilder : SMSLoggerCommandBuilder
	{
		public InternetSMSLoggerCommandBuilder(InternetSMSLogger objLogger) : base(objLogger)
		{
		}
	}
}
