// Stands in for the host's log file library: the two text layouts of a log file, CSV (.csv, comma delimited through
// CsvHelper) and ASC (.asc, one record a line, fields separated by blanks, ';' starts a comment line).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace torneTec.BusNavigator.Internal
{
    /// <summary>One record of a log file: its fields and the line it was read from.</summary>
    internal class LogFileRecord
    {
        public LogFileRecord(long line, string[] fields)
        {
            Line = line;
            Fields = fields;
        }

        public long Line { get; private set; }
        public string[] Fields { get; private set; }
    }

    internal interface ILogFileRecordWriter : IDisposable
    {
        void Write(IList<string> fields);
    }

    internal abstract class LogFileFormat
    {
        public static readonly LogFileFormat Csv = new CsvLogFileFormat();
        public static readonly LogFileFormat Asc = new AscLogFileFormat();

        /// <summary>.asc files are ASC, every other file is CSV.</summary>
        public static LogFileFormat ByExtension(string path)
        {
            return string.Equals(System.IO.Path.GetExtension(path), ".asc", StringComparison.OrdinalIgnoreCase) ? Asc : Csv;
        }

        public abstract ILogFileRecordWriter CreateWriter(TextWriter writer);

        /// <summary>Lazily reads the records; malformed text throws CsvHelperException (CSV).</summary>
        public abstract IEnumerable<LogFileRecord> Read(TextReader reader);

        private class CsvLogFileFormat : LogFileFormat
        {
            private static CsvConfiguration Configuration()
            {
                return new CsvConfiguration(CultureInfo.InvariantCulture) { HasHeaderRecord = false, IgnoreBlankLines = true };
            }

            public override ILogFileRecordWriter CreateWriter(TextWriter writer)
            {
                return new CsvRecordWriter(new CsvWriter(writer, Configuration()));
            }

            public override IEnumerable<LogFileRecord> Read(TextReader reader)
            {
                using (var parser = new CsvParser(reader, Configuration()))
                {
                    while (parser.Read())
                        yield return new LogFileRecord(parser.RawRow, parser.Record);
                }
            }

            private class CsvRecordWriter : ILogFileRecordWriter
            {
                private readonly CsvWriter csv;

                public CsvRecordWriter(CsvWriter csv)
                {
                    this.csv = csv;
                }

                public void Write(IList<string> fields)
                {
                    foreach (var field in fields)
                        csv.WriteField(field);
                    csv.NextRecord();
                }

                public void Dispose()
                {
                    csv.Dispose();
                }
            }
        }

        private class AscLogFileFormat : LogFileFormat
        {
            private static readonly char[] Blanks = { ' ', '\t' };

            public override ILogFileRecordWriter CreateWriter(TextWriter writer)
            {
                return new AscRecordWriter(writer);
            }

            public override IEnumerable<LogFileRecord> Read(TextReader reader)
            {
                long line = 0;
                string text;
                while ((text = reader.ReadLine()) != null)
                {
                    line++;
                    text = text.Trim();
                    if (text.Length == 0 || text.StartsWith(";"))
                        continue;
                    yield return new LogFileRecord(line, text.Split(Blanks, StringSplitOptions.RemoveEmptyEntries));
                }
            }

            private class AscRecordWriter : ILogFileRecordWriter
            {
                private readonly TextWriter writer;

                public AscRecordWriter(TextWriter writer)
                {
                    this.writer = writer;
                }

                public void Write(IList<string> fields)
                {
                    writer.WriteLine(string.Join(" ", fields).TrimEnd());
                }

                public void Dispose()
                {
                    writer.Dispose();
                }
            }
        }
    }
}
