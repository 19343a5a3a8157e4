/*
 * Hosts Service through Topshelf, which calls Start and Stop when the service starts and stops.
 * The service starts automatically under the Network Service account, and Topshelf's exit code
 * becomes the process exit code.
 */
using System;
using Topshelf;

namespace ELDALIA.CYTARIX.Batch.WindowService
{
    class Program
    {
        static void Main(string[] args)
        {
            var exitCode = HostFactory.Run(x =>
            {
                x.Service<Service>(s =>
                {
                    s.ConstructUsing(name => new Service());
                    s.WhenStarted(tc => tc.Start());
                    s.WhenStopped(tc => tc.Stop());
                });
                x.SetDescription("CYTARIX Automated Batch Processing Service");
                x.SetDisplayName("CYTARIX Batch Processing");
                x.SetServiceName("CytarixBatch");
                x.StartAutomatically();
                x.RunAsNetworkService();
            });

            Environment.ExitCode = (int)exitCode;
        }
    }
}
