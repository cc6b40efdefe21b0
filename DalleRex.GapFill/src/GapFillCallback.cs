/*
 * Pairs one AutoGapSettings entry with a ManualResetEvent so that both can travel as the single
 * state object of a thread callback. GapFillCore.FillGapsRequest(object) casts the state back,
 * processes the entry and then sets the event so a waiting thread can continue.
 */
using System.Threading;

namespace DalleRex.GapFill
{
    public class GapFillCallback
    {
        AutoGapSettings m_AutoGapSetting;
        public AutoGapSettings AssignedAutoGapSetting
        {
            get
            {
                return m_AutoGapSetting;
            }
            set
            {
                m_AutoGapSetting = value;
            }
        }

        ManualResetEvent m_SendingCompleted;
        public ManualResetEvent SendingCompleted
        {
            get
            {
                return m_SendingCompleted;
            }
            set
            {
                m_SendingCompleted = value;
            }
        }


        public GapFillCallback(AutoGapSettings a_AutoGapSetting, ManualResetEvent a_SendingCompleted)
        {
            m_AutoGapSetting = a_AutoGapSetting;
            m_SendingCompleted = a_SendingCompleted;
        }
    }
}
