/*
 * Event codes written as the two-digit last column of each exported reading line.
 */
namespace DalleRex.SerckFormat
{
	public enum SerckEventType
	{
		Normal = 0,
		BelowThreshold = 1,
		AboveThreshold = 2,
		ReportTimeLog = 32
	}

}
