using DalleRex;
using DalleRex.CommonLib;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;

namespace Valmebex.Logger
{
	/// <summary>
	/// Summary description for ILogger.
	/// </summary>
	public interface ILogger
	{
		string LoggerDescription { get;  }
		string LoggerFamilyName { get; }
		string SiteDesc { get; }
		LoggerResponse [] LoggerResponses { get; }

		/// <summary>
		/// Each call returns a command builder for this logger.
		/// </summary>
		LoggerCommandBuilder CreateCommandBuilder();
	}
}
