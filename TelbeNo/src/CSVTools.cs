/*
 * Finds the widest line of comma-separated text and counts its lines, both by splitting the text
 * on CR LF, LF or CR, so no line handed on holds a line break.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TelbeNo
{
    public class CSVTools
    {
        static int GetMaxFieldCount(string source)
        {
            int maxFieldCount = 0;
            foreach (string line in GetLines(source))
            {
                // A line's field count is its commas plus one, so "a,b,,c" gives 4 and an empty
                // line gives 1; an empty source still splits into one empty line, so the result is
                // then 1.
                int currentCount = 1;        // minimal value is 1.
                foreach (char c in line)
                {
                    if (c == ',')
                        currentCount++;
                    if (c == '\n' || c == '\r')
                        break;
                }
                if (currentCount > maxFieldCount)
                {
                    maxFieldCount = currentCount;
                }
            }
            return maxFieldCount;
        }
        static IEnumerable<string> GetLines(string source)
        {
            return Regex.Split(source, @"\r?\n|\r");
        }
        static int GetLineCount(string source)
        {
            return GetLines(source).Count();
        }
    }
}
