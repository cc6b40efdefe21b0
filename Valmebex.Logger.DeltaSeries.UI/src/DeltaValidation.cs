/*
 * Checks a string one character at a time against GSMEncoding and reports both a pass or fail
 * result and the characters that failed.
 */
using Valmebex.Utilities;
using System.Collections.Generic;

namespace Valmebex.Logger.DeltaSeries.UI
{
    public class DeltaValidation
    {
        public static bool ValidateForGSM7(string input, out char[] invalidCharacters)
        {
            invalidCharacters = null;

            // Null or empty input passes, with invalidCharacters left null. Any other input gets
            // an array that is empty when every character passes, and otherwise holds each failing
            // character in input order, repeats included.
            if (!string.IsNullOrEmpty(input))
            {
               
                List<char> invalid = new List<char>();

                foreach (char c in input)
                {
                    if(!GSMEncoding.IsCharacterValid(c))
                    {
                        invalid.Add(c);
                    }
                }

                invalidCharacters = invalid.ToArray();

                return invalid.Count == 0;
            }

            return true;
        }
    }
}
