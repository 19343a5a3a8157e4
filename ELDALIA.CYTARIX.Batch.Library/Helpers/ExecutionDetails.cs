using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;

namespace ELDALIA.CYTARIX.Batch.Library.Helpers
{
    /// <summary>
    /// Carries the state of one batch job run between the import, export and notification steps.
    /// </summary>
    public class ExecutionDetails
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutionDetails"/> class.
        /// </summary>
        /// <param name="jobID">The job identifier.</param>
        public ExecutionDetails(int jobID)
        {
            // The job is loaded once at construction; BatchJob has no setter, so the job cannot be
            // swapped later.
            BatchJob = new BatchJob().GetJob(jobID);
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public ExecutionStatus Status { get; set; }

        /// <summary>
        /// Gets the batch job.
        /// </summary>
        /// <value>
        /// The batch job.
        /// </value>
        public BatchJob BatchJob { get; }

        /// <summary>
        /// Gets or sets the progress updater.
        /// </summary>
        /// <value>
        /// The progress updater.
        /// </value>
        public Action<string> ProgressUpdater { get; set; }

        /// <summary>
        /// Gets or sets the started dtg.
        /// </summary>
        /// <value>
        /// The started dtg.
        /// </value>
        public DateTime StartedDTG { get; set; }

        /// <summary>
        /// Gets or sets the completed dtg.
        /// </summary>
        /// <value>
        /// The completed dtg.
        /// </value>
        public DateTime CompletedDTG { get; set; }

        /// <summary>
        /// Gets or sets the XML requests.
        /// </summary>
        /// <value>
        /// The XML requests.
        /// </value>
        public List<string> XmlRequests { get; set; }

        /// <summary>
        /// Gets or sets the export table.
        /// </summary>
        /// <value>
        /// The export table.
        /// </value>
        public DataTable ExportTable { get; set; }

        /// <summary>
        /// Gets or sets the processed records.
        /// </summary>
        /// <value>
        /// The processed records.
        /// </value>
        public List<ProcessedRecord> ProcessedRecords { get; set; }

        /// <summary>
        /// Gets or sets the place holders.
        /// </summary>
        /// <value>
        /// The place holders.
        /// </value>
        public List<PlaceHolder> PlaceHolders { get; set; }

        /// <summary>
        /// Gets or sets the cancel token.
        /// </summary>
        /// <value>
        /// The cancel token.
        /// </value>
        public CancellationToken CancelToken { get; set; }
    }
}
