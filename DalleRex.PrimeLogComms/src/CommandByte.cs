/*
 * Lists the one-byte command codes that command classes hand to their base constructor. Set and
 * read codes mostly sit in adjacent pairs, such as Set_Phone_Numbers 0x10 and Read_Phone_Numbers
 * 0x11. No_Command (0x00) fills the slot of a command lacking a read or set form, as in CmdLogData
 * and CmdGSMTestModes.
 */
namespace DalleRex.PrimeLogComms
{
    /// <summary>
    /// Backed by byte so a value casts directly into a frame byte.
    /// </summary>
    public enum CommandByte : byte
    {
        Read_Logger_Information = 0x04,
        Set_Time_And_Date = 0x05,
        Read_Time_And_Date = 0x06,
        Set_Phone_Numbers = 0x10,
        Read_Phone_Numbers = 0x11,
        Modem_HangUp = 0x12,
        Set_GSM_Configuration = 0x13,
        Read_GSM_Configuration = 0x14,
        Set_Modem_Initialisation_String = 0x16,
        Set_Modem_Dial_String  = 0x17,
        Set_Modem_Answer_String = 0x18,
        Set_Modem_Offline_String = 0x19,
        Set_Modem_Hangup_String = 0x1A,
        Read_Modem_Initialisation_String = 0x1B,
        Read_Modem_Dial_String = 0x1C,
        Read_Modem_Answer_String = 0x1D,
        Read_Modem_Offline_String = 0x1E,
        Read_Modem_Hangup_String = 0x1F,
        Set_Sensor_Configuration = 0x20,
        Read_Sensor_Configuration = 0x21,
        Read_Current_Value_Registers = 0x22,
        Set_Current_Value_Registers = 0x23,
        Read_Analogue_Pressure_And_Zero_Correction = 0x24,
        Set_Flow_Sample_Rate_Table = 0x25,
        Read_Flow_Sample_Rate_Table = 0x26,
        Set_Logging_Function = 0x40,
        Read_Specific_Logging_Function = 0x41,
        Read_Next_Logging_Function = 0x42,
        Stop_Logging_Function = 0x44,
        Read_Logged_Data = 0x45,
        /// <summary>
        /// 0x050 equals 0x50; the extra leading zero has no effect.
        /// </summary>
        Set_Event_Trigger = 0x050,
        Set_Output_Control_Trigger = 0x051,
        Read_Event_Trigger = 0x52,
        Read_Output_Control_Trigger = 0x53,
        Set_Conversion_Table = 0x54,
        Read_Conversion_Table = 0x55,
        Read_Event_Status = 0x58,
        Read_Event_Data = 0x59,
        Set_Event_Memory_Allocation = 0x5F,
        Set_Host_Data_Block = 0x60,
        Read_Host_Data_Block = 0x61,
        Read_Current_Memory_Allocation = 0x6C,
        Set_Dial_Out_Condition = 0x6E,
        Set_Clear_Logging_Memory = 0x6F,
        Read_RAM = 0x70, 
        Set_RAM = 0x71,
        Read_NVR = 0x72,
        Set_NVR = 0x73,
        Read_IO = 0x74,
        Set_IO = 0x75,
        Factory_Reset = 0x7B,
        GSM_Test_Mode = 0x7E,            
        No_Command = 0x00
    };
}
