using System;
using System.Linq;
using System.Globalization;
using DalleRex.CommonLib;

namespace Valmebex
{
    namespace Logger
    {
        namespace Text
        {
            public class TextLoggerCommandBuilder : LoggerCommandBuilder
            {
                #region Constants

                /// <summary>
                /// Gets command for reading and setting the logger's date time value.
                /// <para><c>DT</c></para>
                /// </summary>
                public const string LC_LOGGER_DATE_TIME = "DT";

                /// <summary>
                /// Get command for reading memory from serial flash.
                /// </summary>
                public const string LC_EE_READ = "EER";

                /// <summary>
                /// Get command for writing memory to serial flash.
                /// </summary>
                public const string LC_EE_WRITE = "EEW";

                /// <summary>
                /// Gets command for reading the logger's information.
                /// <para><c>LI</c></para>
                /// </summary>
                public const string LC_LOGGER_INFORMATION = "LI";

                /// <summary>
                /// Get command for reading memory from RAM.
                /// </summary>
                public const string LC_RAM_READ = "RAMR";

                /// <summary>
                /// Get command for writing memory to RAM.
                /// </summary>
                public const string LC_RAM_WRITE = "RAMW";

                /// <summary>
                /// Gets command for reading or setting the logger's commissining mode.
                /// <para><c>CM[ON/OFF/0/1]</c></para>
                /// </summary>
                public const string LC_COMMISSIONING_MODE = "CM";

                /// <summary>
                /// Gets command for resetting the logger.
                /// <para><c>RESET</c></para>
                /// </summary>
                public const string LC_RESET = "RESET";


                /// <summary>
                /// Gets command for querying the results of the last signal test.
                /// <para><c>SIGRES</c></para>
                /// </summary>
                public const string LC_SIGNAL_TEST_RESULTS = "SIGRES";
                /// <summary>
                /// Gets command for running a signal test
                /// <para><c>SIGTST</c></para>
                /// </summary>
                public const string LC_SIGNAL_TEST = "SIGTST";



                /// <summary>
                /// Gets command for comanding the logger to sleep (turn off)
                /// <para><c>SLEEP</c></para>
                /// </summary>
                public const string LC_SLEEP = "SLEEP";

                #endregion Constants



                /// <summary>
                /// One formatting provider per builder, so numbers and dates use its separators
                /// rather than those of the current thread culture.
                /// </summary>
                private LanguageConversion m_lcDefault = new LanguageConversion();



                /// <summary>
                /// The text logger becomes the parent Logger held by the base class.
                /// </summary>
                public TextLoggerCommandBuilder(TextLogger objTextLogger)
                    : base(objTextLogger)
                {
                }



                #region Command generation

                #region Query


                /// <summary>
                /// Gets command for reading the time from the logger.
                /// </summary>
                /// <returns>Time query test.</returns>
                public virtual string QueryLoggerDateTimeCommand()
                {
                    // The bare code is the query; SetDateCommand reuses the same code followed by
                    // "=" and the values.
                    return LC_LOGGER_DATE_TIME;
                }

                /// <summary>
                /// Gets command for reading the logger information.
                /// </summary>
                /// <returns>Logger info query text.</returns>
                public virtual string QueryLoggerInformationCommand()
                {
                    return LC_LOGGER_INFORMATION;
                }

                /// <summary>
                /// Gets command for reading memory from the logger EE memory.
                /// </summary>
                /// <param name="eAddress">Address to read from.</param>
                /// <param name="iDataLength">Length of data to read.</param>
                /// <returns>EE memory read command text.</returns>
                public virtual string QueryEEMemoryCommand(LoggerEEMemoryLocations eAddress, int iDataLength)
                {
                    // The enum value itself is the address. Passing -1 leaves out the page, so
                    // location 0x10 with length 4 gives "EER=0x10,4".
                    return string.Format("{0}={1}", LC_EE_READ, GetMemoryCommandAddressSuffix((uint)eAddress, iDataLength, -1));
                }

                /// <summary>
                /// Gets command for reading memory from the logger RAM memory.
                /// </summary>
                /// <param name="iAddress">Address to read from.</param>
                /// <param name="iDataLength">Length of data to read.</param>
                /// <param name="iRAMPage">Page number to read from.</param>
                /// <returns>RAM memory read command text.</returns>
                public virtual string QueryRAMMemoryCommand(uint iAddress, int iDataLength, int iRAMPage)
                {
                    // A page of zero or more goes first: address 0x1A, length 16, page 2 gives
                    // "RAMR=2,0x1A,16". A negative page leaves it out.
                    return string.Format("{0}={1}", LC_RAM_READ, GetMemoryCommandAddressSuffix(iAddress, iDataLength, iRAMPage));
                }

                /// <summary>
                /// Gets command for reading the loggers commissioning mode status.
                /// </summary>
                /// <returns>Commissioning status query text.</returns>
                public virtual string QueryCommissioningModeCommand()
                {
                    // Sent bare to query; SetCommissioningModeCommand appends ON or OFF directly,
                    // with no "=".
                    return LC_COMMISSIONING_MODE;
                }

                #endregion Query


                #region Set

                /// <summary>
                /// Gets command for setting the logger's date and time.
                /// </summary>
                /// <param name="dtLoggerDateTime">Date-time to set to the logger.</param>
                /// <returns>date/time set command string.</returns>
                public virtual string SetDateCommand(DateTime dtLoggerDateTime)
                {
                    // "/" and ":" in these formats are replaced by the provider's date and time
                    // separators. "yy" keeps only the last two digits of the year, and "HH" is the
                    // 24-hour clock.
                    return string.Format("{0}={1},{2}"
                        , LC_LOGGER_DATE_TIME
                        , TextLoggerParameter(dtLoggerDateTime, "dd/MM/yy")
                        , TextLoggerParameter(dtLoggerDateTime, "HH:mm:ss")
                    );
                }

                /// <summary>
                /// Gets command for writing memory to the logger EE memory.
                /// </summary>
                /// <param name="eAddress">Address to write to.</param>
                /// <param name="iDataLength">Length of data to write.</param>
                /// <param name="arData">Array containing bytes to write.</param>
                /// <returns>EE memory write command text.</returns>
                public virtual string SetEEMemoryCommand(LoggerEEMemoryLocations eAddress, int iDataLength, byte[] arData)
                {
                    // The length field comes from iDataLength and the hex payload from arData, and
                    // each byte adds two characters. A null arData throws inside ArrayToHexString.
                    // Location 0x10, length 2 and bytes {0x0A, 0xFF} give "EEW=0x10,2,0AFF".
                    return string.Format("{0}={1},{2}", LC_EE_WRITE, GetMemoryCommandAddressSuffix((uint)eAddress, iDataLength, -1), ArrayToHexString(arData));
                }

                /// <summary>
                /// Gets command for writing memory to the logger RAM memory.
                /// </summary>
                /// <param name="iAddress">Address to write to.</param>
                /// <param name="iDataLength">Length of data to write.</param>
                /// <param name="iRAMPage">Page number to write to.</param>
                /// <param name="arData">Array containing bytes to write.</param>
                /// <returns>RAM memory write command text.</returns>
                public virtual string SetRAMMemoryCommand(uint iAddress, int iDataLength, int iRAMPage, byte[] arData)
                {
                    // Same layout as the EE write, with the page before the address:
                    // "RAMW=2,0x1A,2,0AFF".
                    return string.Format("{0}={1},{2}", LC_RAM_WRITE, GetMemoryCommandAddressSuffix(iAddress, iDataLength, iRAMPage), ArrayToHexString(arData));
                }

                /// <summary>
                /// Gets command for writing the loggers commissioning mode status.
                /// </summary>
                /// <param name="bActive">Indicates whether commissioning mode should be active or not.</param>
                /// <returns>Commissioning status write text.</returns>
                public virtual string SetCommissioningModeCommand(bool bActive)
                {
                    // Produces "CMON" or "CMOFF".
                    return string.Format("{0}{1}", LC_COMMISSIONING_MODE, bActive ? "ON" : "OFF");
                }

                #endregion Set




                /// <summary>
                /// Gets command for resetting the logger.
                /// </summary>
                /// <returns>Reset command text.</returns>
                public virtual string ResetCommand()
                {
                    return LC_RESET;
                }



                /// <summary>
                /// Gets the suffix for setting and querying memory on the logger
                /// </summary>
                /// <param name="iAddress">Address to read from.</param>
                /// <param name="iDataLength">Length of data to read.</param>
                /// <param name="iRAMPage">Page number to read from.</param>
                /// <returns>Command suffix.</returns>
                public virtual string GetMemoryCommandAddressSuffix(uint iAddress, int iDataLength, int iRAMPage)
                {
                    // X1 writes at least one uppercase hex digit with no zero padding, so 5 gives
                    // "0x5" and 0x1A0 gives "0x1A0". The length stays decimal.
                    string strAddressSuffix = string.Format("0x{0:X1},{1}", iAddress, iDataLength);
                    // Only negative values mean "no page"; page 0 is still written.
                    if (iRAMPage >= 0)
                    {
                        strAddressSuffix = string.Format("{0},", iRAMPage) + strAddressSuffix;
                    }
                    return strAddressSuffix;
                }



                #region Utilities

                #region TextLoggerParameter

                /// <summary>
                /// Returns input string value, or empty string if the input value is null.
                /// </summary>
                /// <param name="strValue">Input value.</param>
                /// <returns>Input value, or empty string if the input value is null.</returns>
                protected string TextLoggerParameter(string strValue)
                {
                    return strValue == null ? "" : strValue;
                }

                /// <summary>
                /// Returns string representation of the input number, or empty string if the input value is Int32.MinValue.
                /// </summary>
                /// <param name="iValue">Input value.</param>
                /// <returns>String representation of number, or empty string if the input value is Int32.MinValue.</returns>
                protected string TextLoggerParameter(int iValue)
                {
                    return iValue == Int32.MinValue ? "" : iValue.ToString();
                }

                /// <summary>
                /// Returns string representation of the input number, or empty string if the input value is double.NaN.
                /// </summary>
                /// <param name="dValue">Input value.</param>
                /// <returns>String representation of number, or empty string if the input value is double.NaN.</returns>
                protected string TextLoggerParameter(double dValue)
                {
                    // The provider's number format fixes the decimal separator regardless of the
                    // machine culture.
                    return double.IsNaN(dValue) ? "" : dValue.ToString(m_lcDefault.NumberFormat);
                }

                /// <summary>
                /// Returns string representation of the input number, or empty string if the input value is float.NaN.
                /// </summary>
                /// <param name="dValue">Input value.</param>
                /// <returns>String representation of number, or empty string if the input value is float.NaN.</returns>
                protected string TextLoggerParameter(float dValue)
                {
                    return float.IsNaN(dValue) ? "" : dValue.ToString(m_lcDefault.NumberFormat);
                }

                /// <summary>
                /// Returns "0" if the value is <c>false</c>, "1" if it is <c>true</c>, or empty string if 
                /// the value is <c>void</c>.
                /// </summary>
                /// <param name="bValue">Input value.</param>
                /// <returns>"0" if the value is <c>false</c>, "1" if it is <c>true</c>, or empty string if the value is <c>void</c>.</returns>
                protected string TextLoggerParameter(bool bValue)
                {
                    return Convert.ToByte(bValue) == 0xFF ? "" : bValue ? "1" : "0";
                }

                /// <summary>
                /// Gets the <paramref name="dtValue"/> as a string according to the given date-time format string (<seealso cref="LanguageConversion.DateTimeFormat"/> and <see cref="LanguageConversion.DateStringFormat"/>).
                /// </summary>
                /// <param name="dtValue">The date time value to convert.</param>
                /// <param name="strFormat">Date time format string (<seealso cref="LanguageConversion.DateTimeFormat"/> and <see cref="LanguageConversion.DateStringFormat"/>).</param>
                protected string TextLoggerParameter(DateTime dtValue, string strFormat)
                {
                    return dtValue.ToString(strFormat, m_lcDefault.DateTimeFormat);
                }

                /// <summary>
                /// Gets the <paramref name="tsValue"/> as a string according to the given date-time format string (<seealso cref="LanguageConversion.DateTimeFormat"/> and <see cref="LanguageConversion.DateStringFormat"/>).
                /// </summary>
                /// <param name="tsValue">The timespan to convert.</param>
                /// <param name="strFormat">Date time format string (<seealso cref="LanguageConversion.DateTimeFormat"/> and <see cref="LanguageConversion.DateStringFormat"/>).</param>
                protected string TextLoggerParameter(TimeSpan tsValue, string strFormat)
                {
                    // Only hours, minutes and seconds are kept, and days and milliseconds are
                    // dropped: 1 day 2:03:04 formats as "02:03:04" with "HH:mm:ss". A negative
                    // span gives negative parts, and the DateTime constructor then throws.
                    DateTime dtTime = new DateTime(1, 1, 1, tsValue.Hours, tsValue.Minutes, tsValue.Seconds);
                    return dtTime.ToString(strFormat, m_lcDefault.DateTimeFormat);
                }


                #endregion TextLoggerParameter
                #endregion Utilities

                /// <summary>
                /// Bare query for the results of the last signal test.
                /// </summary>
                public string GetQuerySignalTestResultsCommand()
                {
                    return LC_SIGNAL_TEST_RESULTS;
                }

                /// <summary>
                /// The delay and interval are sent as seconds: 30 s, 2 min and 10 samples give
                /// "SIGTST=30,120,10".
                /// </summary>
                public string GetSignalTestCommand(TimeSpan tsInitialDelay, TimeSpan tsSampleInterval, int iMaxSamples)
                {
                    // These ToString() calls take the invariant culture, so fractional seconds
                    // always use a point as the decimal separator.
                    return string.Format("{0}={1},{2},{3}", LC_SIGNAL_TEST, tsInitialDelay.TotalSeconds.ToString(CultureInfo.InvariantCulture), 
                        tsSampleInterval.TotalSeconds.ToString(CultureInfo.InvariantCulture), iMaxSamples.ToString(CultureInfo.InvariantCulture));
                }

                
                /// <summary>
                /// Each byte becomes two uppercase hex digits with no separators; an empty array
                /// gives "".
                /// </summary>
                public static string ArrayToHexString(byte[] arData)
                {
                    string strData = "";
                    string strByte;
                    foreach (byte iByte in arData)
                    {
                        strByte = iByte.ToString("X");
                        // "X" gives a single digit below 0x10, so pad to keep every byte two
                        // characters wide: 0x0A becomes "0A", not "A".
                        if (strByte.Length < 2)
                        {
                            strByte = "0" + strByte;
                        }
                        strData += strByte;
                    }
                    return strData;
                }



                #endregion Command generation
            }
        }
    }
}
