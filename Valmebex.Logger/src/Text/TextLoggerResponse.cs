/*
 * Describes one expected text reply from a logger, recognised by its leading characters. The
 * prefix is turned into bytes for the base response and then read back from ResponseBytes into
 * ResponsePrefix. Match converts an incoming buffer to text the same way and tests StartsWith, so
 * both sides of the comparison come from the same conversion.
 */
using System;
using Valmebex.Utilities;

namespace Valmebex.Logger.Text
{
	public class TextLoggerResponse : LoggerResponse
	{
		public TextLoggerResponseReceivedHandler OnTextLoggerResponseReceivedHandler;
		public readonly string ResponsePrefix="";

		public TextLoggerResponse(string strResponsePrefix, TextLoggerCommandFlags eCommandFlag, Delegate objOnLoggerResponseReceivedHandler) : this(strResponsePrefix, eCommandFlag, objOnLoggerResponseReceivedHandler, "", null) { }
		public TextLoggerResponse(string strResponsePrefix, TextLoggerCommandFlags eCommandFlag, string strResponseDescription, Type typResponseArgs) : this(strResponsePrefix, eCommandFlag, null, strResponseDescription, typResponseArgs) { }
		public TextLoggerResponse(string strResponsePrefix, TextLoggerCommandFlags eCommandFlag, Delegate objOnLoggerResponseReceivedHandler, string strResponseDescription, Type typResponseArgs) : base(Logger.StringToArray(strResponsePrefix), (LoggerCommandFlags)eCommandFlag, objOnLoggerResponseReceivedHandler, strResponseDescription, typResponseArgs) {
			ResponsePrefix = Logger.ArrayToString(ResponseBytes);
		}

		/// <summary>
		/// Returns false when no text handler is set. Otherwise it returns the handler's result,
		/// after a cast that throws unless the event data is a TextLoggerResponseEventArgs.
		/// </summary>
		private bool OverrideLoggerResponseReceivedHandler(object sender, LoggerResponseEventArgs e) {
			if(OnTextLoggerResponseReceivedHandler == null) {
				return false;
			}
			return OnTextLoggerResponseReceivedHandler(sender, (TextLoggerResponseEventArgs)e);
		}

		public override bool Match(byte[] arBuffer) {
			string strResponse = Logger.ArrayToString(arBuffer);
			return strResponse.StartsWith(ResponsePrefix);
		}
	}
}
