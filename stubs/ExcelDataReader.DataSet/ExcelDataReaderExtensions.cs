// Stand-in for ExcelDataReader.DataSet (not served here). AsDataSet reads every sheet through the
// served ExcelDataReader's IExcelDataReader into one DataTable per sheet.
using System;
using System.Data;

namespace ExcelDataReader
{
    public class ExcelDataTableConfiguration
    {
        public bool UseHeaderRow { get; set; }
    }

    public class ExcelDataSetConfiguration
    {
        public Func<IExcelDataReader, ExcelDataTableConfiguration> ConfigureDataTable { get; set; }
    }

    public static class ExcelDataReaderExtensions
    {
        public static DataSet AsDataSet(this IExcelDataReader reader, ExcelDataSetConfiguration configuration = null)
        {
            var dataSet = new DataSet();
            do
            {
                var tableConfiguration = configuration?.ConfigureDataTable?.Invoke(reader) ?? new ExcelDataTableConfiguration();
                var table = new DataTable(reader.Name);
                var headerPending = tableConfiguration.UseHeaderRow;
                while (reader.Read())
                {
                    if (headerPending)
                    {
                        for (var i = 0; i < reader.FieldCount; i++)
                        {
                            var name = Convert.ToString(reader.GetValue(i));
                            // Blank or repeated header names get the DataTable's default Column1,
                            // Column2 names here, unlike ExcelDataReader, which names blanks by a
                            // prefix and column index and makes repeats unique with a suffix.
                            table.Columns.Add(string.IsNullOrEmpty(name) || table.Columns.Contains(name) ? null : name);
                        }
                        headerPending = false;
                        continue;
                    }
                    while (table.Columns.Count < reader.FieldCount)
                        table.Columns.Add(null, typeof(object));
                    var values = new object[table.Columns.Count];
                    for (var i = 0; i < reader.FieldCount; i++)
                        values[i] = reader.GetValue(i);
                    table.Rows.Add(values);
                }
                dataSet.Tables.Add(table);
            } while (reader.NextResult());
            return dataSet;
        }
    }
}
