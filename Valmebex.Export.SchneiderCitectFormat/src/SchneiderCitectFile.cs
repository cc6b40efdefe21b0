/*
 * Writes logging-function readings to a CSV text file that opens with a bracketed section line.
 * Export(FileInfo) creates or truncates the file and hands its stream to Export(Stream).
 * Export(Stream) merges the readings of every logging function into one date-ordered sequence and
 * drops NO_VALUE entries. WriteToStream then writes a "[Data]" line, a header naming the first
 * reading's site, and one quoted tag line per reading. When no readings are found the file stays
 * empty and is deleted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DalleRex.CommonData;

namespace Valmebex.Export.SchneiderCitectFormat
{
    public class SchneiderCitectFile
    {
        private struct ValuePair
        {
            public DateTime Date;
            public double Value;
            public LoggingFunction LoggingFunction;
        }

        public Encoding Encoding { get; private set; }

        /// <summary>
        /// Uses local time to the second, so the name is the site, a space, the date and time, then
        /// ".csv". Two calls for one site within the same second give the same name.
        /// </summary>
        public static string GetFileName(string sitename)
        {
            return string.Format("{0} {1:yyyyMMdd HHmmss}.csv", sitename, DateTime.Now);
        }

        public SchneiderCitectFile(Encoding encoding)
        {
            Encoding = encoding;
        }

        public void Export(FileInfo file, IEnumerable<LoggingFunction> loggingFunctions)
        {
            using (var stream = file.Open(FileMode.OpenOrCreate))
            {
                // OpenOrCreate keeps any existing content, so the length is cut to zero to replace
                // the file rather than write over the start of it.
                stream.SetLength(0);
                this.Export(stream, loggingFunctions);
            }
            // FileInfo caches its length, so Refresh is needed to read the size just written. A
            // zero length means Export(Stream) returned early without writing.
            file.Refresh();
            if (file.Length == 0)
                file.Delete();
        }

        public void Export(Stream stream, IEnumerable<LoggingFunction> loggingFunctions)
        {
            // This query is deferred, so Any, First and the foreach in WriteToStream each run
            // GetValues again over every logging function.
            var values = from lf in loggingFunctions
                         from
                             p in GetValues(lf)
                         orderby p.Date
                         select p;

            if (!values.Any()) return;
            WriteToStream(stream, Encoding, values);
        }

        private static List<ValuePair> GetValues(LoggingFunction lf)
        {
            var result = new List<ValuePair>();

            DateTime dt;
            double value;
            // The first reading is tested before GetNextReading is called. The loop ends when
            // GetNextReading returns false.
            lf.GetFirstReading(out value, out dt, true);
            do
            {
                if (value != LoggingFunction.NO_VALUE)
                    result.Add(new ValuePair { Date = dt, Value = value, LoggingFunction = lf });
            } while (lf.GetNextReading(out value, out dt));
            return result;
        }

        private static void WriteToStream(Stream stream, Encoding encoding, IEnumerable<ValuePair> values)
        {
            var dateFormat = CultureInfo.InvariantCulture.DateTimeFormat;
            var valueFormat = CultureInfo.InvariantCulture.NumberFormat;

            var userWriter = new StreamWriter(stream, encoding);
            userWriter.WriteLine("[Data]");
            userWriter.WriteLine(String.Format("\"Tagname({0})\",TimeStamp, Value", values.First().LoggingFunction.SiteName));
            userWriter.Flush();
            foreach (var p in values)
            {
                // The invariant culture keeps a decimal point, so 12.5 prints as "12.5" on any
                // machine locale. The tag is the site name, a hyphen and the lowercased type
                // description.
                userWriter.WriteLine(string.Format("\"{0}-{1}\",{2}, {3}", p.LoggingFunction.SiteName, p.LoggingFunction.Type.Description.ToLower(), p.Date.ToString("g", dateFormat), p.Value.ToString(valueFormat)));
                userWriter.Flush();
            }
            userWriter.Flush();
        }
    }

}
