/*
 * Builds a command that switches the logger's GSM modem into one of four test modes. It has only a
 * set form, because the read code passed to the base is No_Command. The chosen mode can come from
 * the constructor or from Action. SetCommand writes it as one byte at offset 4 just before the
 * base builds the frame, so the value current at send time is the one used.
 */
using System;
using DalleRex.PrimeLogComms;

namespace DalleRex.PrimeLogComms
{
    public class CmdGSMTestModes : Command
    {
        #region Enumerations

        public enum enGSMTestMode
        {
            GSM_GO_OFFLINE = 0,
            GSM_STANDBY = 1,
            GSM_SCHEDULED_DIALOUT = 2,
            GSM_ALARM_DIALOUT = 3
        }

        #endregion

        #region Variables

        private enGSMTestMode m_enAction;

        #endregion

        #region Properties

        public enGSMTestMode Action
        {
            get { return m_enAction; }
            set { m_enAction = value; }
        }

        #endregion

        #region Constructor

        public CmdGSMTestModes() : this(enGSMTestMode.GSM_GO_OFFLINE) 
		{
		}
        public CmdGSMTestModes(enGSMTestMode a_enAction) : base( DalleRex.PrimeLogComms.CommandByte.No_Command, DalleRex.PrimeLogComms.CommandByte.GSM_Test_Mode)
        {
            setcommandLength = 4;
            m_enAction = a_enAction;
        }
        #endregion

        #region Methods

        internal override byte[] SetCommand(CmdAddress commandAdd)
        {
            SetByte(4, (byte)m_enAction);
            return base.SetCommand(commandAdd);
        }
        #endregion
    }
}
