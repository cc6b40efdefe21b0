/*
 * Answers SMS data requests. When the text starts with the logger's transmit prefix character, the
 * constructor hands it to a new thread. Process parses it into requests of the form
 * CODE=site:function,... and finds each site's matching logging functions in the database. It
 * sends one reply per function, listing recent readings newest first within 160 characters.
 * Unparseable text and exceptions get an error reply quoting the original text, and a request
 * without data gets a no-data reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using System.Threading;
using DalleRex.CommonLib;

namespace Valmebex.Logger.SMS.SMSMobile
{
	class SMSMessageProcessor
	{
		/// <summary>
		/// Replies get readings appended only while their length stays within this many characters.
		/// </summary>
		private const int MAX_SMS_SIZE=160;
		/// <summary>The loggers keep their totals as Total (DeltaSeries), Cumulative (XiLog) or Totalized (WMR): TOT asks for any of them.</summary>
		private static readonly ReadingsTypeEnum[] TOTALS={ReadingsTypeEnum.Total,ReadingsTypeEnum.TotalCumulative,ReadingsTypeEnum.Totalized};
		private SMSMobileLogger m_Logger=null;
		private DataBase m_Database=null;
		private string m_PhoneNumber="";
		private string m_Message="";

		public SMSMessageProcessor(string phoneNumber,string message,DataBase db,SMSMobileLogger logger)
		{
			m_Message=message;
			m_PhoneNumber=phoneNumber;
			m_Logger=logger;
			m_Database=db;

			// Without a logger, with empty text, or when the first character differs from the
			// prefix's first character, the message is ignored and gets no reply.
			if (m_Logger==null)
				return;
			if (m_Message.Length==0)
				return;
			if (m_Message[0]!=m_Logger.LoggerTransmitPrefix[0])
				return;

			// Runs on its own thread, so the constructor returns at once and each message is
			// handled independently.
			Thread t=new Thread(new ThreadStart(Process));
			t.Start();
		}

		
		/// <summary>
		/// Processes an SMS message
		/// </summary>
		private void Process()
		{
			try
			{
				LogMessage(m_PhoneNumber+": "+m_Message);
				ArrayList requests=GetRequests(m_Message);
				
				//is it a valid SMS request
				if (requests==null)
				{
					// Null means the text could not be parsed; an empty list, with no
					// site:function pair, sends nothing.
					string response=ResMan.GetString("srError")+m_Message;
					m_Logger.SendSMS(m_PhoneNumber,response);
					return;
				}

				//Send data
				foreach (MessageRequest req in requests)
				{
					ArrayList response=GetData(req);
					if (response != null)
					{
						foreach (string rsp in response)
						{
							m_Logger.SendSMS(m_PhoneNumber,rsp);
							LogMessage(m_PhoneNumber+": "+rsp);
						}
					}
				}
			}
			catch (Exception ex)
			{
				string response=ResMan.GetString("srError")+m_Message;
				m_Logger.SendSMS(m_PhoneNumber,response);
				SMSMobilePlugIn.LogError(this,ex);
			}
		}

		/// <summary>
		/// A request read out of an SMS text
		/// </summary>
		private class MessageRequest
		{
			public DalleRex.CommonData.LoggingFunctionEnum LoggingFunc=0;
			public DalleRex.CommonData.ReadingsTypeEnum Readings=ReadingsTypeEnum.None;
			public string SiteName="";
			public string RawMessage="";
		}
		private ArrayList GetRequests(string rawSMSMsg)
		{
			//replace the transmit prefix char
			string smsMsg=rawSMSMsg.Replace(m_Logger.LoggerTransmitPrefix[0],' ');

			// The text before '=' is the reading-type code and the text after is the instruction
			// list; anything after a second '=' is dropped. Example with prefix '#':
			// "#TOT=North:F1,South" gives code TOT and the instructions "North:F1" and "South".
			string[] parts=smsMsg.Split(new char[] {'='});
			if (parts.Length<2)
				return null;
			
			ArrayList requests=new ArrayList();

			ReadingsTypeEnum rType=ReadingsTypeEnum.None;
			string strLF=parts[0].Trim().ToUpper();
			switch (strLF)
			{
				case "TOT":
					rType=ReadingsTypeEnum.Total;
					break;
				case "AVG":
					rType=ReadingsTypeEnum.Average;
					break;
				case "MIN":
					rType=ReadingsTypeEnum.Min;
					break;
				case "MAX":
					rType=ReadingsTypeEnum.Max;
					break;
				case "PER":
					rType=ReadingsTypeEnum.Period;
					break;
				case "COM":
					rType=ReadingsTypeEnum.Computed;
					break;
				default:
					return null;
			}

			parts[1]=parts[1].Trim();
			string[] instructions=parts[1].Split(new char[] {','});
			foreach (string instruction in instructions)
			{
				string[] parms=instruction.Split(new char[] {':'});
				// Instructions without ':' are skipped, so "South" above adds nothing. Site names
				// are not trimmed, so a space after a comma stays in the name.
				if (parms.Length>1)
				{
					MessageRequest req=new MessageRequest();
					req.RawMessage=instruction;
					req.SiteName=parms[0];
					req.LoggingFunc=LoggingFunctionType.Parse(parms[1].Trim());
					req.Readings=rType;
					requests.Add(req);
				}
			}

			return requests;
		}

        /// <summary>
		/// Reads data based on the instructions provided
		/// </summary>
		/// <param name="req"></param>
		/// <returns></returns>
        private ArrayList GetData(MessageRequest req)
        {
            List<string> buffer = new List<string>();
            try
            {
                //is it a valid site
                PWObject pwSite = m_Database.Manager.FindObject(req.SiteName, ObjectType.Site, null, false);
                if (pwSite == null)
                {
                    string response = string.Format(ResMan.GetString("srErrorSiteNotFound"), req.SiteName);
                    buffer.Add(response);
                    return new ArrayList(buffer);
                }

                //find a log function which matches request
                ArrayList loggingFunctions = new ArrayList();
                foreach (PWObject o in pwSite.Children)
                {
                    if (o.DataObjectType == ObjectType.LoggingFunction)
                    {
						LoggingFunction lf = m_Database.GetLoggedData(o);
						// A function matches on its type and on either the exact readings type or,
						// for TOT, any type in TOTALS.
						if (lf.Type.LoggingFunctionEnum==req.LoggingFunc && (lf.ReadingsType.ReadingsTypeEnum==req.Readings || req.Readings==ReadingsTypeEnum.Total && Array.IndexOf(TOTALS,lf.ReadingsType.ReadingsTypeEnum)>=0))
							loggingFunctions.Add(lf);
                    }
                }

                //send back the last 10 readings
                foreach (LoggingFunction lf in loggingFunctions)
                {
                    double r;
					DateTime t=DateTime.Now;
                    string tempMessageBuffer = string.Format("{0},{1},{2} {3}",
                                                              req.SiteName,lf.FullDescription, lf.DataFinish.ToShortDateString(),GetTime(lf.DataFinish));
                    ArrayList tempValues = new ArrayList();
                    // Sliding window: each reading is appended, and the oldest is dropped once
                    // there are 11, leaving the last 10.
                    if (lf.GetFirstReading(out r,out t))
                    {
                        do
                        {
                            tempValues.Add(r);
                            if (tempValues.Count > 10)
                                tempValues.RemoveAt(0);
                        } while (lf.GetNextReading(out r,out t)); 
                    }

                    // Appends readings newest first as ",value" with two decimals and stops at the
                    // first that would exceed the limit. Example: a 150-character header plus
                    // ",12.35" is 156 and fits, but a further ",7.00" would make 161, so it stops.
                    for (int i = tempValues.Count - 1; i >= 0; i--)
                    {
                        if (tempValues[i] is double)
                        {
                            string msgSnippet = "," + ((double)tempValues[i]).ToString("F2");
                            if (msgSnippet.Length + tempMessageBuffer.Length > MAX_SMS_SIZE)
                                break;
                            tempMessageBuffer += msgSnippet;
                        }
                    }

                    buffer.Add(tempMessageBuffer);
                }
            }
            catch (Exception ex)
            {
                SMSMobilePlugIn.LogError(this, ex);
            }
            finally
            {
                // Runs on every path. A site without matching functions, or an exception before
                // any line was added, yields the no-data reply with the raw instruction; the
                // site-not-found reply already fills the buffer.
                if (buffer.Count == 0)
                    buffer.Add(ResMan.GetString("srErrorNoData") + req.RawMessage);
            }

            return new ArrayList(buffer);
        }

		private string GetTime(DateTime t)
		{
			// Rounds up to the next minute when seconds are non-zero: 14:05:30 becomes 14:06, and
			// 14:05:00 stays 14:05.
			if (t.Second>0)
				t=t.Add(new TimeSpan(0,0,1,0,0));
			return t.ToString("HH:mm");
		}

		private void LogMessage(string msg)
		{
			// Logging failures are swallowed so they never stop replies from being sent.
			try
			{
				SMSMobilePlugIn.LogMessage(msg);
			}
			catch
			{
			}
		}
	}
}
