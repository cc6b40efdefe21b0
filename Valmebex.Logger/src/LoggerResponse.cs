/*
 * Holds one kind of reply a logger can send: the leading bytes that identify it, the command flag
 * it answers, a handler delegate, a description, the event-args type to build for it, and the most
 * recent parsed reply. Match tests a received buffer against the leading bytes.
 */
using System;

namespace Valmebex.Logger
{
	/// <summary>
	/// Describes a response a logger can send and the handler for it.
	/// </summary>
	public class LoggerResponse
	{
		public readonly byte[] ResponseBytes;
		public readonly LoggerCommandFlags CommandFlag;
		/// <summary>
		/// Not readonly, so handlers can be combined into it and removed later; the
		/// description-based constructor sets it to null.
		/// </summary>
		public System.Delegate OnLoggerResponseReceivedHandler;
		public readonly System.Type ResponseArgsType;
		/// <summary>
		/// Holds the most recent parsed reply, which callers read after a command succeeds.
		/// </summary>
		public LoggerResponseEventArgs LastResponseEventArgs;

		public LoggerResponse(byte[] arResponseBytes, LoggerCommandFlags eCommandFlag, System.Delegate objOnLoggerResponseReceivedHandler)
			: this(arResponseBytes, eCommandFlag, objOnLoggerResponseReceivedHandler, "", null)
		{
		}

		public LoggerResponse(byte[] arResponseBytes, LoggerCommandFlags eCommandFlag, string strResponseDescription, System.Type typResponseArgs)
			: this(arResponseBytes, eCommandFlag, null, strResponseDescription, typResponseArgs)
		{
		}

		/// <summary>
		/// Every constructor chains to the five-argument one, which overwrites this default.
		/// </summary>
		public readonly string ResponseDescription = "";

		public LoggerResponse(byte[] arResponseBytes, LoggerCommandFlags eCommandFlag, System.Delegate objOnLoggerResponseReceivedHandler, string strResponseDescription, System.Type typResponseArgs)
		{
			ResponseBytes = arResponseBytes;
			CommandFlag = eCommandFlag;
			OnLoggerResponseReceivedHandler = objOnLoggerResponseReceivedHandler;
			ResponseDescription = strResponseDescription;
			ResponseArgsType = typResponseArgs;
		}

		/// <summary>
		/// Match
		/// </summary>
		/// <param name="arBuffer"></param>
		/// <returns></returns>
		public virtual bool Match(byte[] arBuffer)
		{
			// An empty ResponseBytes matches anything. A buffer shorter than ResponseBytes fails
			// the match.
			bool bMatch = true;
			// This is a prefix test, and bytes past the pattern are ignored. With pattern
			// {0x41,0x42}, buffer {0x41,0x42,0x43} matches, and buffer {0x41} fails at c=1.
			for (int c = 0; c < ResponseBytes.Length; c++)
			{
				if (c >= arBuffer.Length || ResponseBytes[c] != arBuffer[c])
				{
					bMatch = false;
					break;
				}
			}
			return bMatch;
		}
	}
}
