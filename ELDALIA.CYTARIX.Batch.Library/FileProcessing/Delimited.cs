/*
 * Loads a delimited text file named by a batch job into a DataTable through the
 * DelimitedDataParser library, using the job's separator and header flag. Counting, previewing,
 * returning data and listing columns all go through the private loader.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using System.Data;
using System.IO;
using System.Text;
using System.Linq;
using DelimitedDataParser;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Threading;

namespace ELDALIA.CYTARIX.Batch.Library.FileProcessing
{
    /// <summary>
    /// Every public member rereads and reparses the whole file, so Count, preview and GetData each
    /// cost one full load.
    /// </summary>
    public class Delimited
    {
        private BatchJob JobToProcess { get; }

        public Delimited(BatchJob jobToProcess) => JobToProcess = jobToProcess;

        private DataTable LoadData()
        {
            DataTable dataTable = new DataTable();
            // Encoding.Default is the machine's ANSI code page, so non-ASCII text depends on the
            // Windows locale.
            using (TextReader reader = new StreamReader(JobToProcess.FilePathLocation, Encoding.Default))
            {
                // Headers are used only when HasHeaders is exactly 1; any other value reads the
                // first line as data.
                Parser parser = new Parser
                {
                    FieldSeparator = JobToProcess.GetDelimitorValue(),
                    UseFirstRowAsColumnHeaders = JobToProcess.HasHeaders == 1
                };
                // The default token can never be cancelled, so a large file is always parsed to
                // the end.
                var dataReader = parser.ParseReader(reader, default(CancellationToken));
                
                // Rows are copied before the using block disposes the underlying reader.
                dataTable.Load(dataReader);
            }
            return dataTable;
        }

        public int Count() => LoadData().Rows.Count;

        public void PreviewImport(DataGrid gv)
        {
            var data = LoadData();
            // CopyToDataTable throws on an empty sequence, so an empty table is bound as is; 100
            // rows show 25, while 3 show all 3.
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
