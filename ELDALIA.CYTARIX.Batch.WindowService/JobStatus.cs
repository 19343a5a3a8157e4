/*
 * Holds one running flag per job ID in a list that Service fills at start. JobExecution sets and
 * reads a job's flag, and Service.Stop counts the flags that are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.CYTARIX.Batch.WindowService
{
    class JobStatus
    {
        public List<JobStatusDetails> JobStatusDetails { get; set; }

        IProgress<bool> JobProgress = new Progress<bool>();

        public void ReportProgress( int jobID, bool jobRunning)
        {
            JobProgress.Report(jobRunning);
            // The job ID must have an entry; with none, FirstOrDefault returns null and the
            // assignment throws.
            JobStatusDetails.Where(x => x.JobID == jobID).FirstOrDefault().JobRunning = jobRunning;
            
        }

        public bool IsJobRunning(int jobID)
        {
            return JobStatusDetails.Where(x => x.JobID == jobID).FirstOrDefault().JobRunning;
        }
    }

    public class JobStatusDetails
    {
        public int JobID { get; set; }
        public bool JobRunning { get; set; }
    }
}
