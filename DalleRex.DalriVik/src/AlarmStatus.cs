namespace DalleRex.DalriVik
{
    /// <summary>
    /// The two alarm states written as the status header line of SLA files.
    /// </summary>
    public enum AlarmStatus { Alarm, Cleared };
}
