/*
 * Host information block for a survey test. It holds a test name and a node as two ASCII text
 * fields, at ranges 0–29 and 30–59 of the block. The constructor selects the survey-test node
 * block. Decode fills both strings after a successful read, and SetCommand writes them into the
 * buffer before the base class builds the request.
 */
using System;


namespace DalleRex.PrimeLogComms
{
	public class CmdHostSurveyTest : CmdHostInfo
	{
		public CmdHostSurveyTest()
		{
			// Index must be set here so that the base class reads and writes the survey-test node
			// block.
			Index = enHostBlock.HOST_SURVEYTEST_NODE;
		}

		public string TestName
		{
			get
			{
				return m_strTestName;
			}
			set
			{
				m_strTestName = value;
			}
		}
		
		public string Node
		{
			get
			{
				return m_strNode;
			}
			set
			{
				m_strNode = value;
			}
		}

		public override RxTx.LoggerResponse Decode(byte [] receivebuffer,bool blnRead)
		{
			
			RxTx.LoggerResponse enuError;
			
			enuError = base.Decode(receivebuffer,blnRead);

			// check for good response
			if (enuError == RxTx.LoggerResponse.RESPONSE_NO_ERROR)
			{
				// make sure was a read command
				if (blnRead)
				{
					// ascii string
					m_strTestName = ByteArrayToString(0,29);
					
					m_strNode = ByteArrayToString(30,59);
				}
			}
			return enuError;
		}
		internal override byte[] SetCommand(CmdAddress commandAdd) 
		{
			StringToByteArray(m_strTestName,0,29);
			StringToByteArray(m_strNode,30,59);
			return base.SetCommand (commandAdd);
		}
	
		private string m_strTestName = "";
		private string m_strNode = "";
	}
}
