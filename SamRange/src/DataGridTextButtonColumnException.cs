using System;

namespace SamRange
{
 #region Exception

 /// <summary>
 /// Exception class for DataGridTextButtonColumn
 /// </summary>
 public class DataGridTextButtonColumnException : ApplicationException
 {
  #region Constructors

  /// <summary>
  /// Initializes the Message property with a message
  /// </summary>
  /// <param name="astrMessage">Exception Message</param>
  public DataGridTextButtonColumnException(string astrMessage)
   : base(astrMessage)
  {
  }

  /// <summary>
  /// Initializes the Message and InnerException properties with a message 
  /// and an exception object
  /// </summary>
  /// <param name="astrMessage">
  /// Exception Message
  /// </param>
  /// <param name="ainnerException">Inner exception</param>
  public DataGridTextButtonColumnException(string        astrMessage, 
                                           Exception ainnerException)
   : base(astrMessage, ainnerException)
  {
  }

  #endregion
 }

 #endregion
}
