/*
 * Event data holding a progress kind and a text value, set once by the constructor and exposed
 * through read-only properties.
 */
using System;

using Valmebex.Logger.SMS;

using System.Web;


namespace Valmebex.Logger.SMS.Internet
{
    public class ProgressBarUpdateEventArgs : EventArgs
    {
        enProgressType  m_enProgressType;

        public enProgressType ProgressType { get { return m_enProgressType; } }

        public string ProgressValue { get { return m_strProgString; } }
        /// <summary>
        /// The constructor overwrites this initial empty string, so a null argument gives a null
        /// ProgressValue.
        /// </summary>
        string m_strProgString = "";

        public ProgressBarUpdateEventArgs(enProgressType a_enProgressType, string a_strProgString)
        {
            m_enProgressType    = a_enProgressType;
            m_strProgString     = a_strProgString;
        }

    }
}
