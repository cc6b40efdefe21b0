/*
 * Carries one host data block made of three text fields, each held in a fixed byte range of the
 * block. The constructor selects the block through the inherited Index. Decode lets the base check
 * the reply first, and only on an error-free read copies ranges 0–35, 36–47 and 48–59 into the
 * strings. SetCommand writes the strings back into those same ranges before the base builds the
 * outgoing frame, so a read followed by a set round-trips the three fields.
 */
using System;

namespace DalleRex.PrimeLogComms
{
    public class CmdHostSurveyLocation : CmdHostInfo
    {
        #region variables
        private string m_strDMA = "";
        public string DMA
        {
            get { return m_strDMA; }
            set { m_strDMA = value; }
        }

        private string m_strGridRefEast = "";
        public string GridRefEast
        {
            get { return m_strGridRefEast; }
            set { m_strGridRefEast = value; }
        }

        private string m_strGridRefNorth = "";
        public string GridRefNorth
        {
            get { return m_strGridRefNorth; }
            set { m_strGridRefNorth = value; }
        }
       #endregion

       #region Constructor
       public CmdHostSurveyLocation()
       {
           Index = CmdHostInfo.enHostBlock.HOST_SURVEYLOCATION;
       }
       #endregion

       #region Methods
       public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
       {
           RxTx.LoggerResponse intReturn = base.Decode(receivebuffer, blnRead);
           // On any error the three strings keep their previous values, and on a write reply they
           // are left untouched.
           if (intReturn == RxTx.LoggerResponse.NoError)
           {
               if (blnRead)
               {
                   m_strDMA = ByteArrayToString(0, 35);
                   m_strGridRefEast = ByteArrayToString(36, 47);
                   m_strGridRefNorth = ByteArrayToString(48, 59);
               }   
           }
           return intReturn;
       }

        internal override byte[] SetCommand(CmdAddress commandAdd)
        {
            StringToByteArray(m_strDMA, 0, 35);
            StringToByteArray(m_strGridRefEast, 36, 47);
            StringToByteArray(m_strGridRefNorth, 48, 59);
            return base.SetCommand(commandAdd);

        }

        #endregion
    }
}
