/*
 * Builds text logger event data from a raw reply and then reads typed values out of it for each
 * command. The TextLoggerResponseEventArgs constructor strips the logger's response prefix and
 * splits the rest at the first '=' into Command and comma-separated Parameters, rejoining quoted
 * pieces that held commas. Each derived class implements ILoggerResponseEventArgs: ParseResponse
 * takes an already split reply and fills that class's fields from its Parameters, throwing
 * TextLoggerException when there are too few. Clear puts those fields back to their starting
 * values.
 */
using System;
using System.Collections;
using Valmebex.Utilities;
using Valmebex.Logger;

namespace Valmebex.Logger.Text {
	public class TextLoggerResponseEventArgs : LoggerResponseEventArgs {
		//Provides a combined response string, of the form RESPONSEID=P1,P2,...,Pn
		public string TextResponse {get {return Logger.ArrayToString(Response);}}
		/// <summary>
		/// Holds the name between the prefix and the first '='. If the reply does not start with
		/// the prefix, it stays the whole reply text.
		/// </summary>
		public string Command="";
		/// <summary>
		/// Left null when the prefix is missing or no '=' follows it. An empty tail after '=' gives
		/// one empty parameter.
		/// </summary>
		public string[] Parameters;

		/// <summary>
		/// Joins the parameters as Command=p1, p2, so Command INFO with {A, B} gives INFO=A, B.
		/// When Parameters is null or every entry is empty, it falls back to the base ToString.
		/// </summary>
		public override string ToString() {
			try {
				if(Parameters != null) {
					string strParameterList="";
					foreach(string strParameter in Parameters) {
						if(strParameterList.Length > 0) strParameterList += ", ";
						strParameterList += strParameter;
					}
					if(strParameterList.Length > 0) {
						return Command + "=" + strParameterList;
					}
				}
			} catch{}
			return base.ToString ();
		}

		public TextLoggerResponseEventArgs(LoggerResponseEventArgs objLoggerResponseEventArgs) : base() {
			Init(objLoggerResponseEventArgs);
		}

		public TextLoggerResponseEventArgs() : base() {}
		/// <summary>
		/// Runs the base copy first, then copies Command and Parameters only when the source is a
		/// text event. The Parameters array is shared with the source.
		/// </summary>
		public override void Init(LoggerResponseEventArgs objLoggerResponseEventArgs) {
			base.Init(objLoggerResponseEventArgs);
			if((objLoggerResponseEventArgs != null) && (objLoggerResponseEventArgs is TextLoggerResponseEventArgs)) {
				Command = ((TextLoggerResponseEventArgs)objLoggerResponseEventArgs).Command;
				Parameters = ((TextLoggerResponseEventArgs)objLoggerResponseEventArgs).Parameters;
			}
		}

		/// <summary>
		/// Rebuilds the response text from the stored bytes and parses it with the given logger's
		/// response prefix.
		/// </summary>
		public TextLoggerResponseEventArgs(LoggerResponseEventArgs objLoggerResponseEventArgs, ITextLogger objLogger) : this(objLoggerResponseEventArgs.SiteDesc, objLoggerResponseEventArgs.PhoneNumber, Logger.ArrayToString(objLoggerResponseEventArgs.Response), objLogger.LoggerResponsePrefix, objLoggerResponseEventArgs.Received) {}
		/// <summary>
		/// Example with prefix * and reply *INFO=abc,"x,y",5: Command becomes INFO, the tail
		/// abc,"x,y",5 splits into abc, "x, y" and 5, and the quote rejoin gives Parameters {abc,
		/// x,y, 5}.
		/// </summary>
		public TextLoggerResponseEventArgs(string strSiteName, DalleRex.CommonLib.PhoneNumber a_objPhoneNumber, string strResponse, string strLoggerResponsePrefix, DateTime dtReceived) : base(strSiteName, a_objPhoneNumber, Logger.StringToArray(strResponse), dtReceived) {
			Command = TextResponse;
			if(Command.StartsWith(strLoggerResponsePrefix)) {
				const char ARGUMENTSEPARATOR = ',';
				Command = Command.Substring(strLoggerResponsePrefix.Length);
				int nArgumentPos = Command.IndexOf('=');
				if(nArgumentPos >= 0) {					
					Command = Command.Substring(0,nArgumentPos);
					// The tail is cut from the full text, so it starts at the prefix length plus
					// the '=' position in the stripped text plus one for the '=' itself. With *
					// and INFO= that is 1 + 4 + 1 = 6.
					string strTheRest = TextResponse.Substring(strLoggerResponsePrefix.Length + nArgumentPos + 1);
					string[] arTemp = strTheRest.Split(ARGUMENTSEPARATOR);
					ArrayList parameterList = new ArrayList();
					//Join together comma-separated strings in quotes
					for(int i=0;i < arTemp.Length;i++) {
						// A piece that opens with a quote starts a quoted value. The opening quote
						// is dropped, and the following pieces are glued back on with the commas
						// that Split removed.
						if(arTemp[i].StartsWith("\"")) {
							string strCurrent = arTemp[i].Substring(1);
							// Each pass tests the piece just appended, so joining stops at the
							// first piece ending in a quote, or at the last piece when the quote
							// is never closed.
							while((!arTemp[i].EndsWith("\"")) && (i < arTemp.Length - 1)) {
								strCurrent += ("," + arTemp[++i]);
							}
							// Only a closing quote is removed, so an unclosed value keeps its text
							// to the end of the reply.
							if(strCurrent.EndsWith("\"")) strCurrent = strCurrent.Substring(0, strCurrent.Length - 1);
							parameterList.Add(strCurrent);
						} else parameterList.Add(arTemp[i]);
					}
					Parameters = new string[parameterList.Count];
					for(int i=0;i < parameterList.Count;i++) {
						Parameters[i] = (string)parameterList[i];
					}
				}
			}
		}
	}

	public class SleepResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs {
		public SleepResponseEventArgs() : base() {}
		public SleepResponseEventArgs(TextLoggerResponseEventArgs objLoggerResponseEventArgs) : base(objLoggerResponseEventArgs) {}

		/// <summary>
		/// A sleep reply has no values to read, so parsing succeeds without looking at the
		/// parameters.
		/// </summary>
		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger) {
			return true;
		}

		void ILoggerResponseEventArgs.Clear() {
		}
	}

	public class LoggerInformationResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs {
		public string LoggerDescription = "";
		public double PressureRating =0;
		public double HardwareVersion =0;
		public double SoftwareVersion =0;
		public string SerialNumber="";

		public LoggerInformationResponseEventArgs() : base() {}
		public LoggerInformationResponseEventArgs(TextLoggerResponseEventArgs objLoggerResponseEventArgs) : base(objLoggerResponseEventArgs) {}

		/// <summary>
		/// Needs at least five parameters, in the order description, pressure rating, hardware
		/// version, software version and serial number. Extra parameters are ignored, and the
		/// method returns true or throws, never false.
		/// </summary>
		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger) {
			bool bSucceeded=true;
			TextLoggerResponseEventArgs objTextLoggerResponseEventArgs = objLoggerResponseEventArgs as TextLoggerResponseEventArgs;
			if(objTextLoggerResponseEventArgs.Parameters.Length >= 5) {
				LoggerDescription = objTextLoggerResponseEventArgs.Parameters[0];
				PressureRating = TextLogger.EnglishDoubleParse(objTextLoggerResponseEventArgs.Parameters[1], true);
				HardwareVersion = TextLogger.EnglishDoubleParse(objTextLoggerResponseEventArgs.Parameters[2]);
				SoftwareVersion = TextLogger.EnglishDoubleParse(objTextLoggerResponseEventArgs.Parameters[3]);
				SerialNumber = objTextLoggerResponseEventArgs.Parameters[4];
				// A single control character anywhere discards the whole serial number rather than
				// keeping the printable part.
				foreach(char c in SerialNumber) {
					if(char.IsControl(c)) {
						SerialNumber = "";
						break;
					}
				}
			}
			else { 
				throw new TextLoggerException(objTextLoggerResponseEventArgs.SiteDesc, Logger.ResourceManager.GetString("srIncorrectCommandFormat"), objTextLoggerResponseEventArgs.TextResponse);
			}
			return bSucceeded;
		}

		void ILoggerResponseEventArgs.Clear() {
			LoggerDescription = "";
			PressureRating = 0;
			HardwareVersion = 0;
			SoftwareVersion = 0;
			SerialNumber = "";
		}
	}

	public class LoggerDateTimeResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs {
		public DateTime LoggerDateTime=DateTime.MinValue;

		public LoggerDateTimeResponseEventArgs() : base() {}
		public LoggerDateTimeResponseEventArgs(TextLoggerResponseEventArgs objLoggerResponseEventArgs) : base(objLoggerResponseEventArgs) {}

		/// <summary>
		/// Expects day/month/year followed by hour:minute with optional seconds. For example,
		/// 25/12/07 and 13:05 give 2007-12-25 13:05:00.
		/// </summary>
		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger) {
			bool bSucceeded=true;
			TextLoggerResponseEventArgs objTextLoggerResponseEventArgs = objLoggerResponseEventArgs as TextLoggerResponseEventArgs;
			if(objTextLoggerResponseEventArgs.Parameters.Length >= 2) {
				string strDate = objTextLoggerResponseEventArgs.Parameters[0];
				string[] arDatePieces = strDate.Split('/');
				if(arDatePieces.Length >= 3) {
					// Non-numeric pieces make int.Parse throw FormatException, which is not
					// wrapped. Only an out-of-range date from the DateTime constructor below
					// becomes LoggerInvalidDateTimeFormatException.
					int nDay = int.Parse(arDatePieces[0]);
					int nMonth = int.Parse(arDatePieces[1]);
					int nYear = int.Parse(arDatePieces[2]);
					// Years below 2000 are counted from 2000, so 7 becomes 2007.
					if(nYear < 2000) nYear += 2000;
					string strTime = objTextLoggerResponseEventArgs.Parameters[1];
					string[] arTimePieces = strTime.Split(':');
					if(arTimePieces.Length >= 2) {
						int nHour = int.Parse(arTimePieces[0]);
						int nMinute = int.Parse(arTimePieces[1]);
						int nSecond = 0;
						if(arTimePieces.Length >= 3) nSecond = int.Parse(arTimePieces[2]);
						try {
							LoggerDateTime = new DateTime(nYear, nMonth, nDay, nHour, nMinute, nSecond);
						} catch {
							throw new LoggerInvalidDateTimeFormatException(objTextLoggerResponseEventArgs.SiteDesc, objTextLoggerResponseEventArgs.TextResponse);
						}
					}
					else {
						throw new TextLoggerException(objTextLoggerResponseEventArgs.SiteDesc, Logger.ResourceManager.GetString("srIncorrectCommandFormat"), objTextLoggerResponseEventArgs.TextResponse);
					}
				}
				else {
					throw new TextLoggerException(objTextLoggerResponseEventArgs.SiteDesc, Logger.ResourceManager.GetString("srIncorrectCommandFormat"), objTextLoggerResponseEventArgs.TextResponse);
				}
			}
			else { 
				throw new TextLoggerException(objTextLoggerResponseEventArgs.SiteDesc, Logger.ResourceManager.GetString("srIncorrectCommandFormat"), objTextLoggerResponseEventArgs.TextResponse);
			}
			return bSucceeded;
		}

		void ILoggerResponseEventArgs.Clear() {
			LoggerDateTime = DateTime.MinValue;
		}
	}

	public class MemReadResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs {
		public int RAMPage = -1;
		public uint Address = 0;
		public byte[] Buffer = null;
		public int DataLength = 0;

		public MemReadResponseEventArgs(TextLoggerResponseEventArgs objLoggerResponseEventArgs) : base(objLoggerResponseEventArgs) {}

		/// <summary>
		/// With four or more parameters, the first is the RAM page and the rest shift by one; with
		/// three, the page stays -1. Example {2, 1A0, 4, 0a0b}: page 2, address from hex 1A0,
		/// DataLength 4 and Buffer {0x0A, 0x0B}.
		/// </summary>
		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger) {
			bool bSucceeded=true;
			TextLoggerResponseEventArgs objTextLoggerResponseEventArgs = objLoggerResponseEventArgs as TextLoggerResponseEventArgs;
			// Because bPagePresent already means four or more, the length test below comes down to
			// at least three.
			bool bPagePresent = (objTextLoggerResponseEventArgs.Parameters.Length >= 4);			
			if(objTextLoggerResponseEventArgs.Parameters.Length >= (bPagePresent ? 4 : 3)) {
				int nOffset = (bPagePresent ? 1 : 0);
				// Empty page, address or length fields fall back to -1, 0 and 0. The page and the
				// length are read as decimal.
				RAMPage = (bPagePresent && (objTextLoggerResponseEventArgs.Parameters[0] != "") ? Convert.ToInt32(objTextLoggerResponseEventArgs.Parameters[0]) : -1);
				Address = (uint)(objTextLoggerResponseEventArgs.Parameters[nOffset] != "" ? TextLogger.FromHexValue(objTextLoggerResponseEventArgs.Parameters[nOffset]) : 0);
				DataLength = (objTextLoggerResponseEventArgs.Parameters[nOffset + 1] != "" ? Convert.ToInt32(objTextLoggerResponseEventArgs.Parameters[nOffset + 1]) : 0);
				string strData = objTextLoggerResponseEventArgs.Parameters[nOffset + 2].ToUpper();
				// Odd-length hex is padded with a trailing zero nibble, so ABC decodes as {0xAB,
				// 0xC0}. The Buffer size follows the hex text, not DataLength.
				if((strData.Length & 1) == 1) strData += "0";
				Buffer = new byte[strData.Length / 2];
				for(int i=0;i < strData.Length; i += 2) {
					// A non-hex character gives IndexOf -1, and Convert.ToByte then throws
					// OverflowException for the negative value.
					byte cHigh = Convert.ToByte("0123456789ABCDEF".IndexOf(strData[i]) << 4);
					byte cLow = Convert.ToByte("0123456789ABCDEF".IndexOf(strData[i + 1]));
					Buffer[i / 2] = Convert.ToByte(cHigh | cLow);
				}
			}
			else { 
				throw new TextLoggerException(objTextLoggerResponseEventArgs.SiteDesc, Logger.ResourceManager.GetString("srIncorrectCommandFormat"), objTextLoggerResponseEventArgs.TextResponse);
			}
			return bSucceeded;
		}

		void ILoggerResponseEventArgs.Clear() {
			Address = 0;
			Buffer = null;
			DataLength = 0;
			RAMPage = -1;
		}
	}

	public class SignalTestResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs {
		public TimeSpan InitialDelay = TimeSpan.FromSeconds(0);
		public TimeSpan SampleInterval = TimeSpan.FromSeconds(0);
		public int MaxSamples =0;
		
		public SignalTestResponseEventArgs(TextLoggerResponseEventArgs objLoggerResponseEventArgs) : base(objLoggerResponseEventArgs) {}

		/// <summary>
		/// Needs three trimmed whole-number parameters: initial delay in seconds, sample interval
		/// in seconds and maximum samples. For example, 5, 60, 10 gives 5 s, 60 s and 10 samples.
		/// </summary>
		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger) {
			bool bSucceeded=true;
			TextLoggerResponseEventArgs objTextLoggerResponseEventArgs = objLoggerResponseEventArgs as TextLoggerResponseEventArgs;
			if(objTextLoggerResponseEventArgs.Parameters.Length >= 3) {
				InitialDelay = TimeSpan.FromSeconds(Convert.ToInt32(objTextLoggerResponseEventArgs.Parameters[0].Trim()));
				SampleInterval = TimeSpan.FromSeconds(Convert.ToInt32(objTextLoggerResponseEventArgs.Parameters[1].Trim()));
				MaxSamples = Convert.ToInt32(objTextLoggerResponseEventArgs.Parameters[2].Trim());
			}
			else { 
				throw new TextLoggerException(objTextLoggerResponseEventArgs.SiteDesc, Logger.ResourceManager.GetString("srIncorrectCommandFormat"), objTextLoggerResponseEventArgs.TextResponse);
			}

			return bSucceeded;
		}

		void ILoggerResponseEventArgs.Clear() {
			InitialDelay = TimeSpan.FromSeconds(0);
			SampleInterval = TimeSpan.FromSeconds(0);
			MaxSamples = 0;
		}
	}

	public class SignalTestResultsResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs {
		public static ResourceManagerEx TextResourceManager=new ResourceManagerEx("Valmebex.Logger.Language");
		public SignalTestResult[] SignalResults = null;
		public int RegisteredAverage = 0;
		public int NonRegisteredAverage = 0;
		public DateTime StartTime = DateTime.MinValue;
		public SignalTestResultsResponseEventArgs(TextLoggerResponseEventArgs objLoggerResponseEventArgs) : base(objLoggerResponseEventArgs) {}

		/// <summary>
		/// Parameter 0 is day/month/year and parameter 1 is hour:minute[:second], read as in the
		/// date-time reply. Here the piece counts are not checked, so a short date or time throws
		/// IndexOutOfRangeException. Every later parameter is one signal reading.
		/// </summary>
		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger) {
			bool bSucceeded=true;
			TextLoggerResponseEventArgs objTextLoggerResponseEventArgs = objLoggerResponseEventArgs as TextLoggerResponseEventArgs;
			if(objTextLoggerResponseEventArgs.Parameters.Length >= 2) {
				string strDate = objTextLoggerResponseEventArgs.Parameters[0].Trim();
				string[] arDatePieces = strDate.Split('/');
				int nDay = Convert.ToInt32(arDatePieces[0].Trim());
				int nMonth = Convert.ToInt32(arDatePieces[1].Trim());
				int nYear = Convert.ToInt32(arDatePieces[2].Trim());
				if(nYear < 2000) nYear += 2000;
				string strTime = objTextLoggerResponseEventArgs.Parameters[1].Trim();
				string[] arTimePieces = strTime.Split(':');
				int nHour = Convert.ToInt32(arTimePieces[0].Trim());
				int nMinute = Convert.ToInt32(arTimePieces[1].Trim());
				int nSecond = (arTimePieces.Length >=3) ? Convert.ToInt32(arTimePieces[2].Trim()) : 0;
				if(nYear > 0) {
					try {
						StartTime = new DateTime(nYear, nMonth, nDay, nHour, nMinute, nSecond);
					} catch(Exception oException) {
						// The wrapped exception carries the srNoSignalStrength text from this
						// class's language resource manager and no site description.
						throw new TextLoggerException(TextResourceManager.GetString("srNoSignalStrength"), oException.InnerException);
					}
				}
				// With only the date and time, SignalResults stays null and both averages keep
				// their current values.
				if(objTextLoggerResponseEventArgs.Parameters.Length > 2) {
					SignalResults = new SignalTestResult[objTextLoggerResponseEventArgs.Parameters.Length - 2];
					int nSignalResultIndex=0;
					int nRegisteredTotal = 0, nRegisteredCount = 0;
					int nNonRegisteredTotal = 0, nNonRegisteredCount = 0;
					for(int i=2;i < objTextLoggerResponseEventArgs.Parameters.Length;i++) {
						// The first character is the prefix and the rest is the reading, so R23
						// gives prefix R and reading 23. A reading that does not start with a
						// digit is stored as NO_READING.
						char cType = objTextLoggerResponseEventArgs.Parameters[i][0];
						string strSignalValue = objTextLoggerResponseEventArgs.Parameters[i].Substring(1, objTextLoggerResponseEventArgs.Parameters[i].Length - 1);
						byte cReading = (strSignalValue.Length > 0 && char.IsDigit(strSignalValue[0])?Convert.ToByte(strSignalValue):SignalTestResult.NO_READING);
						SignalResults[nSignalResultIndex++] = new SignalTestResult(cType, cReading);
						if(SignalResults[nSignalResultIndex-1].Prefix == 'R') {
							nRegisteredTotal += SignalResults[nSignalResultIndex-1].Reading;
							nRegisteredCount ++;
						}
						else if(SignalResults[nSignalResultIndex-1].Prefix == 'N') {
							nNonRegisteredTotal += SignalResults[nSignalResultIndex-1].Reading;
							nNonRegisteredCount ++;
						}
						else if(SignalResults[nSignalResultIndex-1].Prefix == '-') {
							// A '-' entry counts toward the non-registered average as a zero
							// reading.
							nNonRegisteredTotal += 0;
							nNonRegisteredCount ++;
						}
					}
					// Integer division truncates: R20 and R31 average to 25, while N10 and -
					// average to 5. Prefixes other than R, N and - are stored but left out of both
					// averages.
					if(nRegisteredCount > 0) RegisteredAverage = nRegisteredTotal / nRegisteredCount;
					if(nNonRegisteredCount > 0) NonRegisteredAverage = nNonRegisteredTotal / nNonRegisteredCount;
				}
			}
			else { 
				throw new TextLoggerException(objTextLoggerResponseEventArgs.SiteDesc, Logger.ResourceManager.GetString("srIncorrectCommandFormat"), objTextLoggerResponseEventArgs.TextResponse);
			}

			return bSucceeded;
		}

		void ILoggerResponseEventArgs.Clear() {
			StartTime = DateTime.MinValue;
			SignalResults = null;
			RegisteredAverage = 0;
			NonRegisteredAverage = 0;
		}

		public class SignalTestResult {
			/// <summary>
			/// Stored as the reading when the signal value is empty or does not start with a digit.
			/// </summary>
			public const byte NO_READING = 0xff;
			public readonly char Prefix;
			public readonly byte Reading;

			public SignalTestResult(char cPrefix, byte cReading) {
				Prefix = cPrefix;
				Reading = cReading;
			}
		}
	}

	public class StringResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs {
		public string Value="";
		
		public StringResponseEventArgs() : base() {}
		public StringResponseEventArgs(TextLoggerResponseEventArgs objLoggerResponseEventArgs) : base() {
			Init(objLoggerResponseEventArgs);
		}

		/// <summary>
		/// Takes the first parameter as Value. An empty list throws, so the initial false is never
		/// returned.
		/// </summary>
		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger) {
			bool bSucceeded=false;
			TextLoggerResponseEventArgs objTextLoggerResponseEventArgs = objLoggerResponseEventArgs as TextLoggerResponseEventArgs;
			if(objTextLoggerResponseEventArgs.Parameters.Length > 0) {
				Value = objTextLoggerResponseEventArgs.Parameters[0];
				bSucceeded=true;
			}
			else { 
				throw new TextLoggerException(objTextLoggerResponseEventArgs.SiteDesc, Logger.ResourceManager.GetString("srIncorrectCommandFormat"), objTextLoggerResponseEventArgs.TextResponse);
			}
			return bSucceeded;
		}

		void ILoggerResponseEventArgs.Clear() {
			Value = "";
		}
	}
}
