/*
 * Loads the job file records and gives each job a status entry marked not running. It then creates
 * one FileSystemWatcher per record, whose Created event hands the file path to that job's own
 * JobExecution. All executions share one JobStatus and one cancellation token. Stop disposes the
 * watchers, cancels the token and polls the running flags before dropping the status object.
 */
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ELDALIA.CYTARIX.Batch.WindowService
{
    class Service
    {
        JobStatus jobStatus = new JobStatus { JobStatusDetails = new List<JobStatusDetails>() };
        CancellationTokenSource _cts = new CancellationTokenSource();
        List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();

        public void Start()
        {
            try
            {
                var files = JobExecution.GetAllJobFiles();
                var parallelOptions = new ParallelOptions();
                parallelOptions.MaxDegreeOfParallelism = 20;
                parallelOptions.CancellationToken = _cts.Token;

                var details = new List<JobStatusDetails>();
                foreach (var item in files)
                {
                    details.Add(new JobStatusDetails() { JobID = item.JobID, JobRunning = false });
                }
                // The status list is in place before any watcher is enabled, so a handler never
                // looks up a job missing from it.
                jobStatus.JobStatusDetails = details;

                foreach (var detail in files)
                {
                    // The filter is the exact file name, so only that file appearing in that
                    // folder raises Created.
                    var watcher = new FileSystemWatcher(Path.GetDirectoryName(detail.FilePath), detail.FileName);
                    var jobExecution = new JobExecution();
                    jobExecution.JobID = detail.JobID;
                    jobExecution.Status = jobStatus;
                    // The lambda captures this iteration's jobExecution, giving each watcher its
                    // own instance.
                    watcher.Created += (s, e) => { jobExecution.JobFileCreatedAsync(e.FullPath, parallelOptions.CancellationToken); };
                    watcher.EnableRaisingEvents = true;
                    watchers.Add(watcher);
                    Logger.Debug("File watch set on " + detail.FilePath + ".");
                }
            }
            catch (Exception exp)
            {
                // An exception here is logged and passed on, so the service fails to start rather
                // than run without some of its watchers.
                Logger.Error("Exception in Start() method.", exp);
                throw;

            }
        }

        public void Stop()
        {
            // Removes the watchers so that no new file starts a job, signals cancellation, then
            // waits about three seconds at most for running jobs; jobs still running after that
            // are abandoned.
            watchers.ForEach(w => w.Dispose());
            watchers.Clear();
            _cts.Cancel();
            #region Wait for Jobs
            int iteration = 0;
            int jobsRunning = jobStatus.JobStatusDetails.Where(x => x.JobRunning == true).Count();

            // The count is taken before each one-second sleep. With jobs still running, the loop
            // ends after the third pass, about three seconds; with none running, it ends after one
            // pass.
            do
            {
                iteration++;
                jobsRunning = jobStatus.JobStatusDetails.Where(x => x.JobRunning == true).Count();
                Thread.Sleep(1000);
            } while (jobsRunning > 0 && iteration < 3 );
            #endregion Wait for Jobs

            jobStatus = null;
        }
    }
}
