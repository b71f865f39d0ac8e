// Stand-in for the LumenWorks CSV reader: the members the program calls, handed on to CsvHelper.
using System;
using System.Globalization;
using System.IO;

namespace LumenWorks.Framework.IO.Csv
{
    /// <summary>
    /// Reads a CSV text record by record; with headers, the first row names the fields and a field
    /// is read by its name.
    /// </summary>
    public class CsvReader : IDisposable
    {
        private readonly CsvHelper.CsvReader _reader;
        private readonly bool _hasHeaders;
        private bool _headersRead;

        public CsvReader(TextReader reader, bool hasHeaders)
        {
            _reader = new CsvHelper.CsvReader(reader, CultureInfo.InvariantCulture);
            _hasHeaders = hasHeaders;
        }

        /// <summary>The field names of the header row (empty without headers).</summary>
        public string[] GetFieldHeaders()
        {
            ReadHeaders();
            return _reader.HeaderRecord ?? new string[0];
        }

        /// <summary>Moves to the next record; false at the end of the text.</summary>
        public bool ReadNextRecord()
        {
            ReadHeaders();
            return _reader.Read();
        }

        public string this[string field] => _reader.GetField(field);

        public void Dispose()
        {
            _reader.Dispose();
        }

        private void ReadHeaders()
        {
            if (_headersRead || !_hasHeaders)
                return;
            _headersRead = true;
            if (_reader.Read())
                _reader.ReadHeader();
        }
    }
}
