/*
 * Sorts raw logger byte buffers into two kinds of binary report message and also provides regular
 * expressions for the same kinds in text form. Each instance is built for one MessageType, and
 * Match sends the buffer to the static test for that kind. Both tests look at the first byte and
 * need at least 140 bytes.
 */
using System;

using Valmebex.Logger.SMS;

namespace Valmebex.Logger.XiLog {
   public class BinaryReportResponse : LoggerResponse {
      public enum MessageTypeEnum {
         _10BitreportMessage,
         _11BitreportMessage
      }
      
      //***********************************************************************

      public MessageTypeEnum MessageType;

      //***********************************************************************

      public BinaryReportResponse( MessageTypeEnum eMessageType, SMSLogger.SMSLoggerCommandFlags eCommandFlag, string strResponseDescription, System.Type typResponseArgs ) : base( null, (LoggerCommandFlags)eCommandFlag, strResponseDescription, typResponseArgs ) {
         MessageType = eMessageType;
      }

      //***********************************************************************

      public static bool Is10BitReportMessage( byte[] arMessage ) {
         bool bReturnValue = false;

         // The first byte is read before the length test, so an empty array throws here instead of
         // returning false.
         byte yStart = arMessage[0];
         if ( (yStart == 0xf0 || yStart == 0xf1) && arMessage.Length >= 140 ) {
            bReturnValue = true;
         }

         return bReturnValue;
      }

      //***********************************************************************

      public static bool Is11BitReportMessage( byte[] arMessage ) {
         bool bReturnValue = false;

         int iAddressFlags = arMessage[0];
         // The high nibble is the message code. For example, 0x3A gives 3 and is accepted, while
         // 0xF1 gives 15 and is rejected. This means a buffer that passes the 10-bit test never
         // passes this test.
         byte yMessageCodeShifted = (byte)( (iAddressFlags & 0xf0) >> 4 );
         bool bReport11BitMessage = true;

         switch ( yMessageCodeShifted ) {
            case 0:
            case 2:
            case 10:
            case 15:
                  bReport11BitMessage = false;
                  break;
         }

         if ( bReport11BitMessage && arMessage.Length >= 140 ) {
            bReturnValue = true;
         }

         return bReturnValue;
      }

      //***********************************************************************

      public static string GetPrefixExpression() {
         return m_strPrefixExpression;
      }

      //***********************************************************************

      public static string GetWmr11bitExpression() {
         return m_str11bitExpression;
      }

      //***********************************************************************

      public static string GetWmr10bitExpression() {
         return m_str10bitExpression;
      }
      
      //***********************************************************************

      public override bool Match( byte[] arBuffer ) {
         bool bReturnValue = false;
         
         // Any other MessageType value matches nothing and returns false.
         switch ( MessageType ) {
            case MessageTypeEnum._10BitreportMessage:

               bReturnValue = Is10BitReportMessage( arBuffer );
               break;
                              
            case MessageTypeEnum._11BitreportMessage:

               bReturnValue = Is11BitReportMessage( arBuffer );
               break;
         }
         
         return bReturnValue;
      }

      //***********************************************************************

      private static String m_str11bitExpression = @"(^[1-9A-E])(.{279})";
      private static String m_str10bitExpression = @"^F[0-1](.{278})";
      private static String m_strPrefixExpression = @"(^{0})";
   }
}
