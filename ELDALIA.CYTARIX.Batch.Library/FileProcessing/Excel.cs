/*
 * Reads the first worksheet of a job's spreadsheet into a DataTable with ExcelDataReader. Each
 * public method calls LoadData again, so every call reopens and rereads the file, and the results
 * reflect the file as it is at that moment. Count, preview, full data and column names therefore
 * all come from the same loading rules.
 */
using System.Data;
using System.IO;
using System.Windows.Controls;
using System.Collections.Generic;
using ExcelDataReader;
using System.Linq;
using ELDALIA.CYTARIX.Batch.Data.Models;

namespace ELDALIA.CYTARIX.Batch.Library.FileProcessing
{
    public class Excel
    {
        private BatchJob JobToProcess { get; }

        public Excel(BatchJob jobToProcess) => JobToProcess = jobToProcess;



        private DataTable LoadData()
        {
            using (var stream = File.Open(JobToProcess.FilePathLocation, FileMode.Open, FileAccess.Read))
            {
                // Auto-detect format, supports:
                //  - Binary Excel files (2.0-2003 format; *.xls)
                //  - OpenXml Excel files (2007 format; *.xlsx)
                using (var reader = ExcelReaderFactory.CreateReader(stream))
                {
                    // When HasHeaders is 1 the first row supplies the column names and is not
                    // counted as data; any other value keeps that row as data.
                    var dataSet = reader.AsDataSet(new ExcelDataSetConfiguration()
                    {
                        ConfigureDataTable = (_) => new ExcelDataTableConfiguration()
                        {
                            // Gets or sets a value indicating whether to use a row from the 
                            // data as column names.
                            UseHeaderRow = JobToProcess.HasHeaders == 1
                        }
                    });
                    var table = new DataTable();
                    // Only the first sheet is read; any later sheets are ignored. Loading it into
                    // a new table detaches it from the dataset.
                    table.Load(dataSet.Tables[0].CreateDataReader());
                    return table;
                }
            }
        }

        public int Count() => LoadData().Rows.Count;

        public void PreviewData(DataGrid gv)
        {
            var data = LoadData();
            // At most 25 rows are shown. An empty table is bound directly because CopyToDataTable
            // throws on a sequence with no rows.
            gv.ItemsSource = (data.Rows.Count > 0 ? data.AsEnumerable().Take(25).CopyToDataTable() : data).DefaultView;
        }

        public DataTable GetData() => LoadData();

        public List<ImportColumnNames> GetColumnNames()
        {
            List<ImportColumnNames> list = new List<ImportColumnNames>();
            var data = LoadData();

            foreach (DataColumn dc in data.Columns)
            {
                list.Add(new ImportColumnNames()
                {
                    Name = dc.ColumnName
                });
            }
            return list;
        }
    }
}
