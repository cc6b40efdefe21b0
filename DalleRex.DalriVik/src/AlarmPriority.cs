/*
 * Five alarm priority levels; SLAFile writes P1 for functional events, P3 otherwise.
 */
namespace DalleRex.DalriVik
{
    public enum AlarmPriority { P1, P2, P3, P4, P5 };
}
