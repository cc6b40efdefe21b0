using Valmebex.Logger.Text;

namespace Valmebex.Logger.SMS
{
	/// <summary>Builds the text commands of loggers reached by SMS: those of every text logger.</summary>
	public class SMSLoggerCommandBuilder : TextLoggerCommandBuilder
	{
		public SMSLoggerCommandBuilder(SMSLogger objLogger) : base(objLogger)
		{
		}
	}
}
