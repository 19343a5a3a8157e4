/*
 * Reads a fixed-width text file into a DataTable, using the column names and widths defined on the
 * job in their stored order. As in the spreadsheet reader, every public method calls LoadData
 * again, so each call rereads the file. Column names always come from the job's definitions and
 * never from the file; a header line is only skipped.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using Microsoft.VisualBasic.FileIO;
using System.Data;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.CYTARIX.Batch.Library.FileProcessing
{
    public class FixedWidth
    {        
        private BatchJob JobToProcess { get; }

        public FixedWidth(BatchJob jobToProcess) => JobToProcess = jobToProcess;

        private DataTable LoadData()
        {
            DataTable dataTable = new DataTable();
            // widths runs parallel to the table's columns: the nth definition gives both the nth
            // column name and the nth field width.
            int[] widths = new int[JobToProcess.FixedWidthColumnDefinitions.Count];
            int widthCount = 0;

            foreach (FixedWidthColumnDefinition column in JobToProcess.FixedWidthColumnDefinitions)
            {
                dataTable.Columns.Add(column.Name);                
                widths[widthCount] = column.Width;
                widthCount++;
            }

            using (TextFieldParser parser = FileSystem.OpenTextFieldParser(JobToProcess.FilePathLocation))
            {
                parser.TextFieldType = FieldType.FixedWidth;
                // The parser cuts each line by these widths in order, e.g. widths {3, 5} split
                // "ABCdefgh" into "ABC" and "defgh".
                parser.FieldWidths = widths;
                bool hasHeaders = JobToProcess.HasHeaders == 1;
                int headerIndex = 0;
                while (!parser.EndOfData)
                {
                    string[] fields = parser.ReadFields();
                    
                    if(hasHeaders)
                    {
                        // Skips only the first line when HasHeaders is 1; every later line becomes
                        // a row.
                        if (headerIndex > 0)
                        {
                            DataRow dr = dataTable.NewRow();
                            int columnCount = 0;
                            foreach (string field in fields)
                            {
                                // Fields are stored by position, so field n lands in the column of
                                // the nth definition.
                                dr[columnCount] = field;
                                columnCount++;
                            }
                            dataTable.Rows.Add(dr);
                        }
                    }
                    else
                    {
                        DataRow dr = dataTable.NewRow();
                        int columnCount = 0;
                        foreach (string field in fields)
                        {
                            dr[columnCount] = field;
                            columnCount++;
                        }
                        dataTable.Rows.Add(dr);
                    }
                    headerIndex++;                    
                }
            }
            return dataTable;
        }
        public int Count() => LoadData().Rows.Count;

        public void PreviewImport(DataGrid gv)
        {
            var data = LoadData();
            // Shows at most 25 rows; an empty table is bound directly because CopyToDataTable
            // throws when there are no rows.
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
