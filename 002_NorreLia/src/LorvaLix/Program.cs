using Mivolix.Logging;
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace LorvaLix
{
    static class Program
    {
        /// <summary>
        /// The firewall rule's name: the service's program name.
        /// </summary>
        private static readonly string FirewallRuleName = typeof(Program).Assembly.GetName().Name;

        /// <summary>
        /// The main entry point of the service. Run by the service manager it hands the service to
        /// ServiceBase.Run; started interactively, or with the argument "console", it runs the
        /// service in this process until its listener stops. "uninstall" removes the firewall rule.
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Contains("uninstall"))
            {
                LogFile.WriteToLogFile("Firewall rule removed: " + FirewallControl.Remove(FirewallRuleName).ToString(), "Info");
                return;
            }

            LogFile.WriteToLogFile("Firewall rule added: " + FirewallControl.Add(FirewallRuleName).ToString(), "Info");

            if (Environment.UserInteractive || args.Contains("console"))
            {
                LorvaLix service = new LorvaLix();
                service.Start(args);
                while (service.IsAlive())
                {
                    Thread.Sleep(1000);
                }
            }
            else
            {
                ServiceBase.Run(new LorvaLix());
            }
        }
    }
}
