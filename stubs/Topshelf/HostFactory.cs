// Stand-in for Topshelf (not served here). With no argument it runs the service in the console
// until Ctrl+C; install, uninstall, start and stop have no Windows service manager here, so they
// say what they would do to the configured service and succeed.
using System;
using System.Threading;

namespace Topshelf
{
    public enum TopshelfExitCode
    {
        Ok = 0,
        ServiceControlRequestFailed = 1,
    }

    public static class HostFactory
    {
        public static TopshelfExitCode Run(Action<HostConfigurator> configure)
        {
            var host = new HostConfigurator();
            configure(host);
            var args = Environment.GetCommandLineArgs();
            // Only the first argument is read. Topshelf's own command line also takes options such
            // as -servicename and -displayname, which this stub ignores.
            var command = args.Length > 1 ? args[1].ToLowerInvariant() : null;

            switch (command)
            {
                case null:
                    return host.RunInConsole();
                case "install":
                case "uninstall":
                case "start":
                case "stop":
                    Console.WriteLine($"{command}: no Windows service manager here; it would {command} the service {host.ServiceName}");
                    Console.WriteLine($"  Display name: {host.DisplayName}");
                    Console.WriteLine($"  Description:  {host.Description}");
                    Console.WriteLine($"  Start mode:   {host.StartMode}");
                    Console.WriteLine($"  Account:      {host.Account}");
                    return TopshelfExitCode.Ok;
                default:
                    Console.WriteLine($"Unknown command: {command}. Use install, uninstall, start or stop, or no argument to run.");
                    return TopshelfExitCode.ServiceControlRequestFailed;
            }
        }
    }

    public class HostConfigurator
    {
        internal string ServiceName { get; private set; }
        internal string DisplayName { get; private set; }
        internal string Description { get; private set; }
        internal string StartMode { get; private set; } = "Manual";
        internal string Account { get; private set; } = "LocalSystem";
        internal Func<TopshelfExitCode> RunInConsole { get; private set; }

        public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
        {
            var service = new ServiceConfigurator<T>();
            configure(service);
            RunInConsole = () =>
            {
                var instance = service.Factory(ServiceName);
                var stopped = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stopped.Set(); };
                service.Started(instance);
                Console.WriteLine($"{DisplayName} is running. Press Ctrl+C to stop.");
                stopped.WaitOne();
                service.Stopped(instance);
                return TopshelfExitCode.Ok;
            };
        }

        public void SetDescription(string description) => Description = description;
        public void SetDisplayName(string displayName) => DisplayName = displayName;
        public void SetServiceName(string serviceName) => ServiceName = serviceName;
        public void StartAutomatically() => StartMode = "Automatic";
        public void RunAsNetworkService() => Account = "NetworkService";
    }

    public class ServiceConfigurator<T> where T : class
    {
        internal Func<string, T> Factory { get; private set; }
        internal Action<T> Started { get; private set; }
        internal Action<T> Stopped { get; private set; }

        public void ConstructUsing(Func<string, T> factory) => Factory = factory;
        public void WhenStarted(Action<T> start) => Started = start;
        public void WhenStopped(Action<T> stop) => Stopped = stop;
    }
}
