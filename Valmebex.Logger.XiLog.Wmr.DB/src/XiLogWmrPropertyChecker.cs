/*
 * Decides which configuration blocks must be sent to a logger by checking whether any changed
 * property name falls in each block's set. Every method lower-cases the names, so matching ignores
 * case, and returns true at the first name found or false if none is found. The module property
 * arrays are iterated without a null check, so they must not be null. Only the channel arrays may
 * be null or empty.
 */
using System;

namespace Valmebex.Logger.XiLog.Wmr.DB
{
	/// <summary>
	/// Summary description for XiLogWmrPropertyChecker.
	/// </summary>
	public class XiLogWmrPropertyChecker
	{
		/// <summary>
		/// Returns true when a module property such as sensortype or reporttype changed, or when
		/// flashfire, pir or frm changed on channel A or channel B.
		/// </summary>
		public static bool SendChannelConfigurationDigital(string[] a_arModProperties, string[] a_arChannelA, string[] a_arChannelB)
		{
			foreach(string strProperty in  a_arModProperties)
			{
				switch (strProperty.ToLower())
				{
					case "sensortype":
					case "smsreportflag":
					case "flowtotalunits":
					case "flowrateunits":
					case "reporttype":
					case "minflowratewindow":
						return true;
				}
			}
			
			if(a_arChannelA != null && a_arChannelA.Length > 0)
				foreach(string strProperty in a_arChannelA)
				{
					switch (strProperty.ToLower())
					{
						case "flashfire":
						case "pir":
						case "frm":
							return true;
					}
				}

			if(a_arChannelB != null && a_arChannelB.Length > 0)
				foreach(string strProperty in a_arChannelB)
				{
					switch (strProperty.ToLower())
					{
						case "flashfire":
						case "pir":
						case "frm":
							return true;
					}
				}
			return false;
		}

		/// <summary>
		/// messagetransmittime, period and day all belong to the transmit time block, so a change
		/// to any one of them resends it.
		/// </summary>
		public static bool SendMessageTransmitTime(string[] a_arModProperties)
		{
			foreach(string strProperty in a_arModProperties)
			{
				switch (strProperty.ToLower())
				{
					case "messagetransmittime":
					case "period":
					case "day":
						return true;
				}
			}
			return false;
		}

		public static bool SendMessageReceiveTime(string[] a_arModProperties)
		{
			foreach(string strProperty in a_arModProperties)
			{
				switch (strProperty.ToLower())
				{
					case "enablesmsreceipt":
					case "messagereceivetime":
						return true;
				}
			}
			return false;
		}

		public static bool SendEventTriggerDigital(string[] a_arModProperties)
		{
			foreach(string strProperty in a_arModProperties)
			{
				switch (strProperty.ToLower())
				{
					case "enablehighalarma":
					case "enablelowalarma":
					case "enablehighalarmb":
					case "enablelowalarmb":
					case "highalarma":
					case "lowalarma":
					case "highalarmb":
					case "lowalarmb":
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only meterflowindex triggers this, and a null or empty array returns false.
		/// </summary>
		public static bool SendFlowIndex(string[] a_arChanProperties)
		{
			if(a_arChanProperties != null && a_arChanProperties.Length > 0)
				foreach(string strProperty in a_arChanProperties)
					if(strProperty.ToLower() == "meterflowindex")
						return true;
			return false;
		}
		/// <summary>
		/// Site names, meter numbers, host and alarm numbers and credit together form the basic
		/// operating parameters.
		/// </summary>
		public static bool SendBasicOperatingParameters(string[] a_arModProperties)
		{
			foreach(string strProperty in a_arModProperties)
			{
				switch (strProperty.ToLower())
				{
					case "sitename":
					case "virtualsitename":
					case "meternumbera":
					case "meternumberb":
					case "hostnumber":
					case "alarmnumber":
					case "credit":
						return true;
				}
			}
			return false;
		}
	}
}
