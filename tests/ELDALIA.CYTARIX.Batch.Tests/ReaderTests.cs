/*
 * Checks how a job's delimitor text maps to a separator character, how record counts come from the
 * reader that fits the job's file kind, and how the Delimited, FixedWidth and Excel readers treat
 * headers. The database is recreated before each test because file type and delimitor IDs come
 * from its seeded rows.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.FileProcessing;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace ELDALIA.CYTARIX.Batch.Tests
{
    /// <summary>
    /// The delimitor and header rules the three readers apply to a job's file.
    /// </summary>
    public class ReaderTests
    {
        public ReaderTests() => TestEnvironment.FreshDatabase();

        [Fact]
        public void DelimitorTextGivesTheSeparator()
        {
            char Separator(string text, string other = null) => new BatchJob { FileDelimitor = text, OtherDelimitor = other }.GetDelimitorValue();

            Assert.Equal(',', Separator("COMMA"));
            Assert.Equal('|', Separator("PIPE"));
            Assert.Equal('\t', Separator("TAB"));
            Assert.Equal(';', Separator("OTHER", ";"));
            // A null delimitor falls back to a comma.
            Assert.Equal(',', Separator(null));
        }

        [Fact]
        public void RecordCountsComeFromTheReaderOfTheJobsFileKind()
        {
            var folder = TestEnvironment.NewFolder();
            var fixedWidth = new JobFileTypeDelimitors().GetFixedWidthDelimitor();
            File.WriteAllText(Path.Combine(folder, "data.txt"), "A1|x\nB2|y\nC3|z\n");
            var job = new BatchJob { FilePathLocation = Path.Combine(folder, "data.txt"), FileTypeID = new JobFileTypes().GetDelimitedType().ID, FileDelimitor = "PIPE", HasHeaders = 1 };
            // Three pipe-delimited lines with headers on give 3 - 1 = 2 records.
            Assert.Equal(2, job.GetRecordCounts());

            // Setting the fixed-width delimitor ID switches to the fixed-width reader even though
            // FileTypeID still says delimited. With no header, all 3 lines count.
            job.FileDelimitorID = fixedWidth.ID;
            job.FixedWidthColumnDefinitions = new List<FixedWidthColumnDefinition> { new FixedWidthColumnDefinition { Name = "Line", Width = 4 } };
            job.HasHeaders = 0;
            Assert.Equal(3, job.GetRecordCounts());

            job.FileTypeID = new JobFileTypes().GetExcelType().ID;
            job.FilePathLocation = Path.Combine(TestEnvironment.RepositoryRoot, "tests/data/orders.xlsx");
            // The Excel type uses the workbook's rows. With HasHeaders still 0, all four rows
            // count, where with headers on it would be three.
            Assert.Equal(4, job.GetRecordCounts());
        }

        [Fact]
        public void DelimitedReaderHonoursHeadersQuotesAndTheOtherDelimitor()
        {
            var path = Path.Combine(TestEnvironment.NewFolder(), "data.txt");
            // The second row has a quoted field that contains the ";" delimitor.
            File.WriteAllText(path, "Code;Name\nA1;\"Smith; John\"\nB2;Jones\n");
            var job = new BatchJob { FilePathLocation = path, FileDelimitor = "OTHER", OtherDelimitor = ";", HasHeaders = 1 };

            var data = new Delimited(job).GetData();
            Assert.Equal(new[] { "Code", "Name" }, new Delimited(job).GetColumnNames().Select(c => c.Name));
            // The quotes are removed and the ";" inside them stays part of the value.
            Assert.Equal("Smith; John", data.Rows[0]["Name"]);
            Assert.Equal(2, new Delimited(job).Count());

            job.HasHeaders = 0;
            // Without headers, names are generated as Column1, Column2, and so on, and the header
            // line counts as a record, giving 3.
            Assert.Equal(new[] { "Column1", "Column2" }, new Delimited(job).GetColumnNames().Select(c => c.Name));
            Assert.Equal(3, new Delimited(job).Count());
        }

        [Fact]
        public void FixedWidthReaderSkipsTheHeaderLineOnly()
        {
            var path = Path.Combine(TestEnvironment.NewFolder(), "data.txt");
            // Each line is exactly 4 + 6 = 10 characters, matching the two widths.
            File.WriteAllLines(path, new[] { "CODENAME  ", "A1  Smith ", "B2  Jones " });
            var job = new BatchJob
            {
                FilePathLocation = path,
                HasHeaders = 1,
                FixedWidthColumnDefinitions = new List<FixedWidthColumnDefinition> { new FixedWidthColumnDefinition { Name = "Code", Width = 4 }, new FixedWidthColumnDefinition { Name = "Name", Width = 6 } }
            };

            var data = new FixedWidth(job).GetData();
            Assert.Equal(new[] { "Code", "Name" }, new FixedWidth(job).GetColumnNames().Select(c => c.Name));
            // Fields keep their padding, for example "A1  " for width 4, so they are trimmed
            // before comparing. The header line is not a data row.
            Assert.Equal(new[] { "A1", "B2" }, data.Rows.Cast<System.Data.DataRow>().Select(r => r["Code"].ToString().Trim()));

            job.HasHeaders = 0;
            Assert.Equal(3, new FixedWidth(job).Count());
        }

        [Fact]
        public void ExcelReaderTakesColumnNamesFromTheFirstRowOnlyWithHeaders()
        {
            var job = new BatchJob { FilePathLocation = Path.Combine(TestEnvironment.RepositoryRoot, "tests/data/orders.xlsx"), HasHeaders = 1 };

            // With headers on, column names come from the first row and match the ShipmentColumns
            // values.
            Assert.Equal(TestEnvironment.ShipmentColumns.Values, new Excel(job).GetColumnNames().Select(c => c.Name));
            Assert.Equal("Acme, Inc.", new Excel(job).GetData().Rows[0]["CompanyName"]);
            Assert.Equal(3, new Excel(job).Count());

            job.HasHeaders = 0;
            // Without headers, names are generated and the header row is counted as data, giving 4
            // instead of 3.
            Assert.Equal("Column1", new Excel(job).GetColumnNames()[0].Name);
            Assert.Equal(4, new Excel(job).Count());
        }
    }
}
