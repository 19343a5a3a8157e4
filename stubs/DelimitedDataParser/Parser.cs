// Stand-in for DelimitedDataParser (not served here). Reads delimited text with the framework's
// TextFieldParser, quoted fields honoured, and hands the rows back as a data reader.
using Microsoft.VisualBasic.FileIO;
using System.Data;
using System.IO;
using System.Threading;

namespace DelimitedDataParser
{
    public class Parser
    {
        public char FieldSeparator { get; set; } = ',';

        public bool UseFirstRowAsColumnHeaders { get; set; } = true;

        public IDataReader ParseReader(TextReader reader, CancellationToken cancellationToken)
        {
            var table = new DataTable();
            using (var parser = new TextFieldParser(reader))
            {
                parser.SetDelimiters(FieldSeparator.ToString());
                parser.HasFieldsEnclosedInQuotes = true;
                parser.TrimWhiteSpace = false;
                var headerPending = UseFirstRowAsColumnHeaders;
                while (!parser.EndOfData)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var fields = parser.ReadFields();
                    if (headerPending)
                    {
                        foreach (var name in fields)
                            table.Columns.Add(name);
                        headerPending = false;
                        continue;
                    }
                    // Columns without a header are named Column1, Column2, ... by the DataTable.
                    while (table.Columns.Count < fields.Length)
                        table.Columns.Add();
                    table.Rows.Add(fields);
                }
            }
            return table.CreateDataReader();
        }
    }
}
