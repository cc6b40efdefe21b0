/*
 * Names the four modem type codes, stored as int values 0 to 3.
 */
namespace DalleRex.PrimeLogComms
{
    public enum enModemType : int
    {
        MODEM_NONE = 0,
        MODEM_HAYES = 1,
        MODEM_GSM = 2,
        MODEM_RESERVED = 3,
    }
}
