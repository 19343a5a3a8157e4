/*
 * Gathers what describes one batch job into a single object: who created and last changed it, the
 * input file's type, path, header flag and delimiter, a fixed-width column layout, mapped node
 * values, the export settings and the export mappings. It only carries values, and nothing here
 * checks or fills them.
 */
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using System;
using System.Collections.Generic;

namespace ELDALIA.CYTARIX.Batch.Data.Models
{
    public class BatchJob
    {
        /// <summary>
        /// ID may be null here, while the ID on Jobs is a plain int.
        /// </summary>
        public Nullable<int> ID { get; set; }
        public string JobName { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDTG { get; set; }
        public string LastModifiedBy { get; set; }
        public string LastModifiedDTG { get; set; }
        public string FileType { get; set; }
        public int FileTypeID { get; set; }
        public string FilePathLocation { get; set; }
        public int HasHeaders { get; set; }
        public string FileDelimitor { get; set; }
        public int FileDelimitorID { get; set; }
        public string OtherDelimitor { get; set; }
        public string RunInOrder { get; set; }
        public List<FixedWidthColumnDefinition> FixedWidthColumnDefinitions { get; set; }
        public List<MappedXmlNodes> MappedNodesWithValue { get; set; }
        public JobExports JobExports { get; set; }
        public List<JobExportMappings> JobExportMappings { get; set; }

        public bool EmailNotification { get; set; }

    }
}
